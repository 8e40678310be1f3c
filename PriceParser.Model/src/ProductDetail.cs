/*
 * Holds the price rule of one product as a database row, matched to its product by SKU: the
 * purchase, min, max, middle and fixed prices, the price differences, shipping, which sellers the
 * comparison considers and what to do when the seller is alone on the listing. The four
 * sole-seller flags raise PropertyChanged, so a bound view shows when one clears the others.
 */
using System.ComponentModel;
using SQLite;

namespace PriceParser.Model
{
    public class ProductDetail : INotifyPropertyChanged
    {
        private bool _maxPriceOnSoleSeller;
        private bool _minPriceOnSoleSeller;
        private bool _middlePriceOnSoleSeller;
        private bool _noChangeOnSoleSeller;

        public ProductDetail() { }

        /// <summary>
        /// A price rule for one product with its prices; the seventh argument is the fixed price.
        /// It gets the defaults the program gives a new rule: optimised with the global settings,
        /// "€" for both price-difference types, sellers with 98/95 percent, just launched, 0 and 3
        /// days considered, and price rule 1.
        /// </summary>
        public ProductDetail(string asin, string sku, decimal minPrice, decimal maxPrice, decimal middlePrice, decimal purchasePrice, decimal fixedPrice = 0)
        {
            ASIN = asin;
            SKU = sku;
            MinPrice = minPrice;
            MaxPrice = maxPrice;
            MiddlePrice = middlePrice;
            PurchasePrice = purchasePrice;
            FixedPrice = fixedPrice;
            OptimizeProduct = true;
            UseGlobalSettings = true;
            PriceDifferenceStandardType = "€";
            PriceDifferenceFBAType = "€";
            ConsiderSeller98Percent = true;
            ConsiderSeller95Percent = true;
            ConsiderSellerJustLaunched = true;
            ConsiderSeller0Days = true;
            ConsiderSeller3Days = true;
            PriceRule = 1;
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string SKU { get; set; }
        public string ASIN { get; set; }
        public string ProductName { get; set; }
        public string PriceDifferenceStandardType { get; set; }
        public string PriceDifferenceFBAType { get; set; }
        public decimal PurchasePrice { get; set; }
        public decimal MinPrice { get; set; }
        public decimal MaxPrice { get; set; }
        public decimal MiddlePrice { get; set; }
        public decimal FixedPrice { get; set; }
        public decimal PriceDifferenceStandard { get; set; }
        public decimal PriceDifferenceFBA { get; set; }
        public decimal ShippingStandard { get; set; }
        public decimal ShippingFBA { get; set; }
        public int PriceRule { get; set; }
        public bool OptimizeProduct { get; set; }
        public bool UseFixedPrice { get; set; }
        public bool UseGlobalSettings { get; set; }
        public bool UseProductSpecificSettings { get; set; }
        public bool ConsiderSeller0Days { get; set; }
        public bool ConsiderSeller3Days { get; set; }
        public bool ConsiderSeller8Days { get; set; }
        public bool ConsiderSeller14Days { get; set; }
        public bool ConsiderSeller98Percent { get; set; }
        public bool ConsiderSeller95Percent { get; set; }
        public bool ConsiderSeller90Percent { get; set; }
        public bool ConsiderSeller80Percent { get; set; }
        public bool ConsiderSeller70Percent { get; set; }
        public bool ConsiderSeller69Percent { get; set; }
        public bool ConsiderSellerJustLaunched { get; set; }
        public bool MaxPriceOnSoleSeller
        {
            get => _maxPriceOnSoleSeller;
            set { _maxPriceOnSoleSeller = value; OnPropertyChanged(nameof(MaxPriceOnSoleSeller)); }
        }
        public bool MinPriceOnSoleSeller
        {
            get => _minPriceOnSoleSeller;
            set { _minPriceOnSoleSeller = value; OnPropertyChanged(nameof(MinPriceOnSoleSeller)); }
        }
        public bool MiddlePriceOnSoleSeller
        {
            get => _middlePriceOnSoleSeller;
            set { _middlePriceOnSoleSeller = value; OnPropertyChanged(nameof(MiddlePriceOnSoleSeller)); }
        }
        public bool NoChangeOnSoleSeller
        {
            get => _noChangeOnSoleSeller;
            set { _noChangeOnSoleSeller = value; OnPropertyChanged(nameof(NoChangeOnSoleSeller)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
