/*
 * Stores a CSV import profile as a database row: a profile name, a CanBeSaved flag, the separator
 * text and one int for each product or product-detail field. The field names match the bool flags
 * of the export profile. Like that profile, it implements INotifyPropertyChanged through private
 * helpers that turn a property lambda into a name and raise PropertyChanged with it. All values
 * are plain auto-properties, stored and loaded unchanged.
 */
using SQLite;
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace PriceParser.Model
{
    public class ImportCSVProfile 
        : INotifyPropertyChanged
    {
        [AutoIncrement, PrimaryKey]
		public int ID { get; set; }
         public string ProfileName { get; set; }
         public bool CanBeSaved { get; set; }
		/// <summary>
		/// A string, so any separator text can be stored. Nothing here checks that it is a single
		/// character or not empty.
		/// </summary>
		public string SeparatorChar { get; set; }
        /// <summary>
        /// Every int from here on is named after a Product field or product-detail field. Unlike
        /// the export profile, which stores true or false under the same names, these hold integers
        /// that this class stores without checking range or uniqueness.
        /// </summary>
        public int ProductSKU { get; set; }
		public int ProductASIN { get; set; }
		public int ProductName { get; set; }
		public int ProductMyPrice { get; set; }
		public int ProductMyShipping { get; set; }
		public int ProductQuantity { get; set; }
		public int ProductLowestPrice { get; set; }
		public int ProductLowestPriceShipping { get; set; }
		public int ProductLowestPriceFBA { get; set; }
		public int ProductNewPrice { get; set; }
		public int ProductPriceAdjustment { get; set; }
		public int ProductSeller { get; set; }
		public int ProductSoleSeller { get; set; }
		public int ProductCategory { get; set; }
		public int ProductCondition { get; set; }
		public int ProductSubCondition { get; set; }
		public int ProductDetailsOptimizeProduct { get; set; }
		public int ProductDetailsUseFixedPrice { get; set; }
		public int ProductDetailsFixedPrice { get; set; }
		public int ProductDetailsPurchasePrice { get; set; }
		public int ProductDetailsMinPrice { get; set; }
		public int ProductDetailsMaxPrice { get; set; }
		public int ProductDetailsUseGlobalSettings { get; set; }
		public int ProductDetailsUseProductSpecificSettings { get; set; }
		public int ProductDetailsPriceRule { get; set; }
		public int ProductDetailsPriceDifferenceStandard { get; set; }
		public int ProductDetailsPriceDifferenceStandardType { get; set; }
		public int ProductDetailsPriceDifferenceFBA { get; set; }
		public int ProductDetailsPriceDifferenceFBAType { get; set; }
		public int ProductDetailsShippingStandard { get; set; }
		public int ProductDetailsShippingFBA { get; set; }
		public int ProductDetailsConsiderSeller0Days { get; set; }
		public int ProductDetailsConsiderSeller3Days { get; set; }
		public int ProductDetailsConsiderSeller8Days { get; set; }
		public int ProductDetailsConsiderSeller14Days { get; set; }
		public int ProductDetailsConsiderSeller98Percent { get; set; }
		public int ProductDetailsConsiderSeller95Percent { get; set; }
		public int ProductDetailsConsiderSeller90Percent { get; set; }
		public int ProductDetailsConsiderSeller80Percent { get; set; }
		public int ProductDetailsConsiderSeller70Percent { get; set; }
		public int ProductDetailsConsiderSeller69Percent { get; set; }
		public int ProductDetailsConsiderSellerJustLaunched { get; set; }
		public int ProductDetailsMaxPriceOnSoleSeller { get; set; }
		public int ProductDetailsMiddlePrice { get; set; }
		public int ProductDetailsMiddlePriceOnSoleSeller { get; set; }
		public int ProductDetailsMinPriceOnSoleSeller { get; set; }

         /// <summary>
         /// Null until a handler subscribes; OnPropertyChanged(string) checks for that before
         /// raising.
         /// </summary>
         public event PropertyChangedEventHandler PropertyChanged;

         /// <summary>
         /// The lambda parameter is typed as ExportCSVProfile, so callers pass a projection over
         /// that class, such as p =&gt; p.ProfileName. Only the member name it yields reaches
         /// PropertyChanged.
         /// </summary>
         private void OnPropertyChanged<T>(Expression<Func<ExportCSVProfile, T>> projection)
         {
             this.OnPropertyChanged(PropertyName(projection));
         }

         /// <summary>
         /// Needs the lambda body to be a plain member access, because the cast to MemberExpression
         /// throws InvalidCastException for anything else. For example, p =&gt; p.ID gives "ID",
         /// but p =&gt; p.ID * 2 throws.
         /// </summary>
         private static string PropertyName<T>(Expression<Func<ExportCSVProfile, T>> projection)
         {
             MemberExpression expression = (MemberExpression)projection.Body;
             return expression.Member.Name;
         }

         private void OnPropertyChanged(string propertyName)
         {
             // Raises nothing when no handler is attached.
             if (this.PropertyChanged != null)
             {
                 this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
             }
         }
	}
}
