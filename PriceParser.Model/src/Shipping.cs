/*
 * Holds a project's shipping choice as one database row: shipping as Amazon reports it, or a
 * manual shipping that is either one standard amount or staggered.
 */
using SQLite;

namespace PriceParser.Model
{
    public class Shipping
    {
        [AutoIncrement, PrimaryKey]
        public int ID { get; set; }
        public bool ShippingAPIChecked { get; set; }
        public bool ShippingManuelChecked { get; set; }
        public bool StandardShippingChecked { get; set; }
        public bool StaggeredShippingChecked { get; set; }
        public decimal StandardShipping { get; set; }

        /// <summary>
        /// Staggered shipping for a product. No tier table is stored with the project, so the one
        /// stored amount, StandardShipping, is the only tier and every product gets it.
        /// </summary>
        public decimal CalculateShipping(Product product)
        {
            return StandardShipping;
        }
    }
}
