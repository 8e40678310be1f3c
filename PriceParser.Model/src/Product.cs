/*
 * Represents one listing as both a SQLite-net table row and a bindable object. Every property with
 * a backing field raises PropertyChanged from its setter, so a bound view refreshes after each
 * assignment. Members marked [Ignore] are never stored, and Url and LowestPriceWithShipping are
 * computed on each read. Setting a non-zero NewPrice also recomputes the absolute and percentage
 * difference from LowestPrice, so LowestPrice must already hold the wanted value. ShallowCopy
 * gives a second instance that shares every reference-typed member with the original.
 */
using System;
using System.ComponentModel;
using SQLite;

namespace PriceParser.Model
{
    public class Product : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the notifying properties below. Writing a field directly skips the
        /// PropertyChanged call, so views bound to it are not told about the change.
        /// </summary>
        private bool _hasProductDetails;
        private string _cSellerSKU;
        private string _name;
        private string _asin;
        private decimal _myPrice;
        private decimal _myShipping;
        private decimal _lowestPrice;
        private decimal _lowestPriceShipping;
        private bool _lowestPriceSellerFBA;
        private decimal _newPrice;
        private string _verkaeufer;
        private bool _synchronize;
        private int _quantity;
        private decimal _differenzpreis;
        private decimal _differenzpreisInProzent;
        private decimal _differenzpreisNewPrice;
        private decimal _differenzpreisInProzentNewPrice;
        private decimal _priceAdjustment;
        private bool _soleSeller;
        private string _category;
        private string _condition;
        private string _subCondition;
        private bool _fba;
        private string _purchasePrice;
        private string _minPrice;
        private string _maxPrice;
        private string _middlePrice;
        private int? _salesRank;
        private decimal? _commission;
        private bool _buyBox;
        private bool _active;

        /// <summary>
        /// Assigns through the properties, so each assignment raises PropertyChanged. LowestPrice
        /// is set before NewPrice, which lets the NewPrice setter compute its differences from the
        /// passed lowestPrice. Moving NewPrice above LowestPrice would compute them against zero,
        /// which gives a percentage of 0. Differenzpreis and DifferenzpreisInProzent are taken as
        /// given and not derived.
        /// </summary>
        public Product(string csellersku, string name, string asin, decimal myPrice, decimal myshipping,
                        decimal lowestPrice, decimal lowestPriceShipping, decimal newPrice, string verkaeufer, bool synchronize,
                        int quantity, decimal differenzpreis, decimal differenzpreisInProzent, decimal priceAdjustment, bool soleSeller, string category)
        {
            cSellerSKU = csellersku;
            Name = name;
            Asin = asin;
            MyPrice = myPrice;
            MyShipping = myshipping;
            LowestPrice = lowestPrice;
            LowestPriceShipping = lowestPriceShipping;
            NewPrice = newPrice;
            Verkaeufer = verkaeufer;
            Synchronize = synchronize;
            Quantity = quantity;
            Differenzpreis = differenzpreis;
            DifferenzpreisInProzent = differenzpreisInProzent;
            PriceAdjustment = priceAdjustment;
            SoleSeller = soleSeller;
            Category = category;
        }

        /// <summary>
        /// Used when SQLite-net or a caller creates an empty row to fill in. All prices start at 0,
        /// all strings at null and the nullable fields at null.
        /// </summary>
        public Product()
        {
        }

        /// <summary>
        /// MemberwiseClone copies every field value. ProductDetails and the PropertyChanged
        /// delegate are therefore shared with the original, so handlers attached to the original
        /// also receive changes made on the copy. Value fields such as prices change independently.
        /// </summary>
        public Product ShallowCopy()
        {
            return (Product)MemberwiseClone();
        }

        /// <summary>
        /// Assigned by SQLite on insert; a new, unsaved instance keeps 0.
        /// </summary>
        [AutoIncrement, PrimaryKey]
        public int ID { get; set; }
        public int TotalSellers { get; set; }
        public bool Banned { get; set; }
        /// <summary>
        /// Not stored, so it is false after every load unless a caller sets it.
        /// </summary>
        [Ignore]
        public bool SavedInDB { get; set; }
        /// <summary>
        /// Not stored with the row; after loading it stays null until a caller attaches details.
        /// </summary>
        [Ignore]
        public ProductDetail ProductDetails { get; set; }
        [Ignore]
        public string Url
        {
            get
            {
                return @"http://www.amazon.de/gp/offer-listing/" + _asin;
            }
        }

        /// <summary>
        /// Like every notifying setter here, it stores the value and raises with a literal name. A
        /// renamed property needs its string changed too, or bindings stop updating.
        /// </summary>
        public bool HasProductDetails
        {
            get
            {
                return _hasProductDetails;
            }
            set
            {
                _hasProductDetails = value;
                RaisePropertyChanged("HasProductDetails");
            }
        }

        /// <summary>
        /// The lowercase name is used as it stands, both in the event string and, through
        /// SQLite-net, as the column name.
        /// </summary>
        public string cSellerSKU
        {
            get
            {
                return _cSellerSKU;
            }
            set
            {
                _cSellerSKU = value;
                RaisePropertyChanged("cSellerSKU");
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string Asin
        {
            get
            {
                return _asin;
            }
            set
            {
                _asin = value;
                RaisePropertyChanged("Asin");
            }
        }
        public decimal MyPrice
        {
            get
            {
                return _myPrice;
            }
            set
            {
                _myPrice = value;
                RaisePropertyChanged("MyPrice");
            }
        }
        public decimal MyShipping
        {
            get
            {
                return _myShipping;
            }
            set
            {
                _myShipping = value;
                RaisePropertyChanged("MyShipping");
            }
        }

        public decimal LowestPrice
        {
            get
            {
                return _lowestPrice;
            }
            set
            {
                _lowestPrice = value;
                RaisePropertyChanged("LowestPrice");
            }
        }

        /// <summary>
        /// Computed on every read and has no setter. For example, LowestPrice 12.50 plus
        /// LowestPriceShipping 3.99 gives 16.49.
        /// </summary>
        public decimal LowestPriceWithShipping
        {
            get
            {
                return _lowestPriceShipping + _lowestPrice;
            }
        }

        public decimal LowestPriceShipping
        {
            get
            {
                return _lowestPriceShipping;
            }
            set
            {
                _lowestPriceShipping = value;
                RaisePropertyChanged("LowestPriceShipping");
            }
        }

        public bool LowestPriceSellerFBA
        {
            get
            {
                return _lowestPriceSellerFBA;
            }
            set
            {
                _lowestPriceSellerFBA = value;
                RaisePropertyChanged("LowestPriceSellerFBA");
            }
        }

        /// <summary>
        /// Recomputes the differences only when the new value is non-zero. Setting 0 keeps the
        /// previous DifferenzpreisNewPrice and DifferenzpreisInProzentNewPrice. The differences use
        /// LowestPrice as it is at the time of the call, and later changes to LowestPrice do not
        /// recompute them.
        /// </summary>
        public decimal NewPrice
        {
            get
            {
                return _newPrice;
            }
            set
            {
                _newPrice = value;

                if (value != 0)
                {
                    // Worked example: NewPrice 19.50 and LowestPrice 20.00 give -0.50. Math.Round
                    // on a decimal uses round-half-to-even, so an exact half rounds to the even
                    // digit.
                    DifferenzpreisNewPrice = Math.Round(_newPrice - LowestPrice, 2);

                    // Guards the division: with LowestPrice at 0 or below, or a negative NewPrice,
                    // the percentage is set to 0 instead of dividing.
                    if (_newPrice > 0 && LowestPrice > 0)
                    {
                        // Gives NewPrice as a percentage of LowestPrice, not the change in
                        // percent. For example, 10.00 against 12.00 gives 83.333… and rounds to
                        // 83.33, and equal prices give 100.
                        DifferenzpreisInProzentNewPrice = Math.Round((_newPrice / LowestPrice) * 100, 2);
                    }
                    else
                    {
                        DifferenzpreisInProzentNewPrice = 0;
                    }

                    // Notifys
                    RaisePropertyChanged("DifferenzpreisNewPrice");
                    RaisePropertyChanged("DifferenzpreisInProzentNewPrice");
                }

                // Notifys
                RaisePropertyChanged("NewPrice");
            }
        }

        public string Verkaeufer
        {
            get
            {
                return _verkaeufer;
            }
            set
            {
                _verkaeufer = value;
                RaisePropertyChanged("Verkaeufer");
            }
        }

        public bool Synchronize
        {
            get
            {
                return _synchronize;
            }
            set
            {
                _synchronize = value;
                RaisePropertyChanged("Synchronize");
            }
        }

        public int Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                _quantity = value;
                RaisePropertyChanged("Quantity");
            }
        }
        /// <summary>
        /// Set only from outside, unlike DifferenzpreisNewPrice, which the NewPrice setter derives.
        /// </summary>
        public decimal Differenzpreis
        {
            get
            {
                return _differenzpreis;
            }
            set
            {
                _differenzpreis = value;
                RaisePropertyChanged("Differenzpreis");
            }
        }
        public decimal DifferenzpreisInProzent
        {
            get
            {
                return _differenzpreisInProzent;
            }
            set
            {
                _differenzpreisInProzent = value;
                RaisePropertyChanged("DifferenzpreisInProzent");
            }
        }

        public decimal DifferenzpreisNewPrice
        {
            get
            {
                return _differenzpreisNewPrice;
            }
            set
            {
                _differenzpreisNewPrice = value;
                RaisePropertyChanged("DifferenzpreisNewPrice");
            }
        }

        public decimal DifferenzpreisInProzentNewPrice
        {
            get
            {
                return _differenzpreisInProzentNewPrice;
            }
            set
            {
                _differenzpreisInProzentNewPrice = value;
                RaisePropertyChanged("DifferenzpreisInProzentNewPrice");
            }
        }

        public decimal PriceAdjustment
        {
            get
            {
                return _priceAdjustment;
            }
            set
            {
                _priceAdjustment = value;
                RaisePropertyChanged("PriceAdjustment");
            }
        }

        public bool SoleSeller
        {
            get
            {
                return _soleSeller;
            }
            set
            {
                _soleSeller = value;
                RaisePropertyChanged("SoleSeller");
            }
        }
        public string Category
        {
            get
            {
                return _category;
            }
            set
            {
                _category = value;
                RaisePropertyChanged("Category");
            }
        }
        public string Condition
        {
            get
            {
                return _condition;
            }
            set
            {
                _condition = value;
                RaisePropertyChanged("Condition");
            }
        }
        public string SubCondition
        {
            get
            {
                return _subCondition;
            }
            set
            {
                _subCondition = value;
                RaisePropertyChanged("SubCondition");
            }
        }
        public bool FBA
        {
            get
            {
                return _fba;
            }
            set
            {
                _fba = value;
                RaisePropertyChanged("FBA");
            }
        }
        /// <summary>
        /// PurchasePrice, MinPrice, MaxPrice and MiddlePrice are held as strings. No parsing or
        /// range check happens here, so an empty or non-numeric value is stored as given.
        /// </summary>
        public string PurchasePrice
        {
            get
            {
                return _purchasePrice;
            }
            set
            {
                _purchasePrice = value;
                RaisePropertyChanged("PurchasePrice");
            }
        }
        public string MinPrice
        {
            get
            {
                return _minPrice;
            }
            set
            {
                _minPrice = value;
                RaisePropertyChanged("MinPrice");
            }
        }
        public string MaxPrice
        {
            get
            {
                return _maxPrice;
            }
            set
            {
                _maxPrice = value;
                RaisePropertyChanged("MaxPrice");
            }
        }
        public string MiddlePrice
        {
            get
            {
                return _middlePrice;
            }
            set
            {
                _middlePrice = value;
                RaisePropertyChanged("MiddlePrice");
            }
        }
        /// <summary>
        /// Nullable, so an unknown rank stays null rather than 0 and is stored as a NULL column.
        /// </summary>
        public int? SalesRank
        {
            get
            {
                return _salesRank;
            }
            set
            {
                _salesRank = value;
                RaisePropertyChanged("SalesRank");
            }
        }
        /// <summary>
        /// Nullable for the same reason; null means no value, which is distinct from a commission
        /// of 0.
        /// </summary>
        public decimal? Commission
        {
            get
            {
                return _commission;
            }
            set
            {
                _commission = value;
                RaisePropertyChanged("Commission");
            }
        }
        /// <summary>
        /// An auto-property, so setting it raises no PropertyChanged.
        /// </summary>
        public DateTime? LastUpdated { get; set; }
        /// <summary>
        /// PositivAssessment, Assessment and the BuyBox price, shipping and seller strings are
        /// ignored by SQLite, so they are held in memory only and are empty after each load.
        /// </summary>
        [Ignore]
        public string PositivAssessment { get; set; }
        [Ignore]
        public string Assessment { get; set; }
        [Ignore]
        public string BuyBoxPrice { get; set; }
        [Ignore]
        public string BuyBoxShipping { get; set; }
        [Ignore]
        public string BuyBoxSeller { get; set; }
        /// <summary>
        /// Unlike the ignored BuyBox strings above, this flag is stored and raises PropertyChanged.
        /// </summary>
        public bool BuyBox
        {
            get
            {
                return _buyBox;
            }
            set
            {
                _buyBox = value;
                RaisePropertyChanged("BuyBox");
            }
        }
        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                RaisePropertyChanged("Active");
            }
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Protected, so derived types can raise for their own properties. It does nothing while no
        /// handler is attached.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
