/*
 * Checks a CSV column mapping: CheckAssignment reads the label assigned to each column from a
 * dynamic row, notes which roles are present, sets ContainsProducts and ContainsPriceRules, and
 * then judges the mapping against the selected import mode.
 */
using System.ComponentModel;


using DevExpress.Xpf.Core;

using FikaAmazonAPI.Utils;

using PriceParser.Helpers;
using PriceParser.Model;


namespace PriceParser.ViewModels
{
    public partial class ImportCSVWizardViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Both flags are reset and recomputed on each call, so read them only after calling.
        /// </summary>
        private bool CheckAssignment(DynamicObject dynamicObject)
        {
            bool product_identifier = false;
            bool own_price = false;
            bool low_price = false;
            bool high_price = false;
            bool purchase_price = false;

            ContainsProducts = false;
            ContainsPriceRules = false;

            for (int i = 0; i < Columns.Length; i++)
            {
                dynamic columnValue = dynamicObject.GetProperty(Columns[i]);
                // Labels must match exactly; only the listed spellings count for each role.
                if (columnValue != null && columnValue == "SKU")
                {
                    product_identifier = true;
                }

                if (columnValue != null && (columnValue == "Mein Preis" || columnValue == "MyPrice"))
                {
                    own_price = true;
                }

                if (columnValue != null && (columnValue == "Minimal Preis" || columnValue == "MinPreis"))
                {
                    low_price = true;
                }

                if (columnValue != null && (columnValue == "Maximal Preis" || columnValue == "MaxPreis"))
                {
                    high_price = true;
                }

                if (columnValue != null && (columnValue == "EKPreis" || columnValue == "Einkaufspreis"))
                {
                    purchase_price = true;
                }
            }

            if (product_identifier && own_price)
            {
                ContainsProducts = true;
            }

            // && binds tighter than ||, so SKU plus EKPreis alone qualifies, as does SKU plus both
            // min and max.
            if (product_identifier && (low_price && high_price || purchase_price))
            {
                ContainsPriceRules = true;
            }

            if (ImportChecked || OnlyNewChecked)
            {
                if (product_identifier && own_price)
                {
                    return true;
                }

                // Unlike ContainsPriceRules, a purchase price without min and max does not pass
                // here.
                if (product_identifier && low_price && high_price)
                {
                    return true;
                }

                return false;
            }

            if (UpdateChecked)
            {
                // Any second column, whatever its label, is enough.
                if (product_identifier && Columns.Length > 1)
                {
                    return true;
                }

                return false;
            }

            // With no mode checked, every mapping passes.
            return true;
        }
    }
}
