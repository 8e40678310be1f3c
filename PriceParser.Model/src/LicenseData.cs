/*
 * Holds licence details in one table row. Only ID, StripeMail and StripeCode are stored. The
 * subscription fields marked [Ignore] are never written to or read from the table, so they have to
 * be filled in again after each load. The Category and DisplayName attributes group and label
 * values for a property-grid display.
 */
using SQLite;
using System.ComponentModel;

namespace PriceParser.Model
{
    public class LicenseData
    {
        [AutoIncrement, PrimaryKey]
        public int ID { get; set; }

        /// <summary>
        /// The attributes here affect display only; the German strings are the labels shown to the
        /// user.
        /// </summary>
        [Description("")]
        [Category("Lizenzdaten")]
        [DisplayName("E-Mail")]
        public string StripeMail { get; set; }

        [Category("Lizenzdaten")]
        [DisplayName("Lizenz Code")]
        public string StripeCode { get; set; }

        [Ignore]
        public bool CorrectSubscription { get; set; }

        [Ignore]
        [Category("Abodaten")]
        [DisplayName("Abo Typ")]
        public string LicenseType { get; set; }

        [Ignore]
        [Category("Abodaten")]
        [DisplayName("Preis pro Monat")]
        public string PricePerMonth { get; set; }

        [Ignore]
        [Category("Abodaten")]
        [DisplayName("Maximale Produkte")]
        public string MaxProductsText { get; set; }

        /// <summary>
        /// MaxProducts is an int and MaxProductsText is a separate string for display. Nothing in
        /// this class keeps the two in step.
        /// </summary>
        [Ignore]
        public int MaxProducts { get; set; }
    }
}
