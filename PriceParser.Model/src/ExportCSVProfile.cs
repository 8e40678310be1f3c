/*
 * Stores a CSV export profile as a database row: a profile name, the separator text, row-selection
 * flags and one bool for each product or product-detail field. It implements
 * INotifyPropertyChanged through a private helper chain. A property lambda is reduced to its
 * member name, and that name is raised through PropertyChanged. The properties themselves are
 * auto-properties, so they persist and bind as plain stored values.
 */
using SQLite;
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace PriceParser.Model
{
    public class ExportCSVProfile
        : INotifyPropertyChanged
    {
        [AutoIncrement, PrimaryKey]
		public int ID { get; set; }
        public string ProfileName { get; set; }
        public bool CanBeSaved { get; set; }
		/// <summary>
		/// Held as a string, so the stored separator can be more than one character. Nothing in
		/// this class limits its length or content.
		/// </summary>
		public string SeparatorChar { get; set; }
		/// <summary>
		/// ExportAll and ExportOnlyMarked are two independent stored flags. Nothing in this class
		/// keeps them from both being true or both false.
		/// </summary>
		public bool ExportAll { get; set; }
		public bool ExportOnlyMarked { get; set; }
		public bool ExportWithQuotationMarks { get; set; }
		/// <summary>
		/// Each bool from here on carries the name of a Product field or product-detail field. The
		/// profile only stores the flags and attaches no behaviour to them.
		/// </summary>
		public bool ProductSKU { get; set; }
		public bool ProductASIN { get; set; }
		public bool ProductName { get; set; }
		public bool ProductMyPrice { get; set; }
		public bool ProductMyShipping { get; set; }
		public bool ProductQuantity { get; set; }
		public bool ProductLowestPrice { get; set; }
		public bool ProductLowestPriceShipping { get; set; }
		public bool ProductLowestPriceFBA { get; set; }
		public bool ProductNewPrice { get; set; }
		public bool ProductPriceAdjustment { get; set; }
		public bool ProductSeller { get; set; }
		public bool ProductSoleSeller { get; set; }
		public bool ProductCategory { get; set; }
		public bool ProductCondition { get; set; }
		public bool ProductSubCondition { get; set; }
		public bool ProductSalesRank { get; set; }
		public bool ProductCommission { get; set; }
		public bool ProductDetailsOptimizeProduct { get; set; }
		public bool ProductDetailsUseFixedPrice { get; set; }
		public bool ProductDetailsFixedPrice { get; set; }
		public bool ProductDetailsPurchasePrice { get; set; }
		public bool ProductDetailsMinPrice { get; set; }
		public bool ProductDetailsMaxPrice { get; set; }
		public bool ProductDetailsUseGlobalSettings { get; set; }
		public bool ProductDetailsUseProductSpecificSettings { get; set; }
		public bool ProductDetailsPriceRule { get; set; }
		public bool ProductDetailsPriceDifferenceStandard { get; set; }
		public bool ProductDetailsPriceDifferenceStandardType { get; set; }
		public bool ProductDetailsPriceDifferenceFBA { get; set; }
		public bool ProductDetailsPriceDifferenceFBAType { get; set; }
		public bool ProductDetailsShippingStandard { get; set; }
		public bool ProductDetailsShippingFBA { get; set; }
		public bool ProductDetailsConsiderSeller0Days { get; set; }
		public bool ProductDetailsConsiderSeller3Days { get; set; }
		public bool ProductDetailsConsiderSeller8Days { get; set; }
		public bool ProductDetailsConsiderSeller14Days { get; set; }
		public bool ProductDetailsConsiderSeller98Percent { get; set; }
		public bool ProductDetailsConsiderSeller95Percent { get; set; }
		public bool ProductDetailsConsiderSeller90Percent { get; set; }
		public bool ProductDetailsConsiderSeller80Percent { get; set; }
		public bool ProductDetailsConsiderSeller70Percent { get; set; }
		public bool ProductDetailsConsiderSeller69Percent { get; set; }
		public bool ProductDetailsConsiderSellerJustLaunched { get; set; }
		public bool ProductDetailsMaxPriceOnSoleSeller { get; set; }
		public bool ProductDetailsMiddlePrice { get; set; }
		public bool ProductDetailsMiddlePriceOnSoleSeller { get; set; }
		public bool ProductDetailsMinPriceOnSoleSeller { get; set; }

        /// <summary>
        /// Stays null until a handler subscribes, which is why OnPropertyChanged(string) checks it
        /// before raising.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Resolves the lambda to a property name first. For example, p =&gt; p.ProfileName raises
        /// PropertyChanged with "ProfileName".
        /// </summary>
        private void OnPropertyChanged<T>(Expression<Func<ExportCSVProfile, T>> projection)
        {
            this.OnPropertyChanged(PropertyName(projection));
        }

        /// <summary>
        /// Casts the body directly to MemberExpression, so only a plain member access works. p
        /// =&gt; p.SeparatorChar gives "SeparatorChar". A body like p =&gt; p.ID + 1, or a bool
        /// property read with T as object (which wraps the member in a conversion), throws
        /// InvalidCastException instead.
        /// </summary>
        private static string PropertyName<T>(Expression<Func<ExportCSVProfile, T>> projection)
        {
            MemberExpression expression = (MemberExpression)projection.Body;
            return expression.Member.Name;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscriber, nothing is raised and no event arguments are created.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
	}
}
