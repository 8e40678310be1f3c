/*
 * Holds the bindable state of the main window's view model and its constructor: log collections,
 * product detail and buy box text, and a visibility flag and an integer index for each product
 * grid column. Properties with backing fields raise PropertyChanged through the expression-based
 * OnPropertyChanged on every set, so WPF bindings refresh. The auto-properties raise nothing when
 * assigned. The constructor sets the title and currency, builds two resource managers, binds every
 * command to its handler, seeds defaults and hooks a global unobserved task exception logger. It
 * then checks for updates, closes the splash screen and loads license data, discarding any
 * exception from the update check or the license load.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using FikaAmazonAPI.AmazonSpApiSDK.Models.Feeds;
using PriceParser.ImportExport;
using PriceParser.Model;
using PriceParser.Views;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using System.Windows;

namespace PriceParser.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The setter swaps the whole collection and notifies, so bound lists switch to the new
        /// instance. Adding or removing items in the current collection is reported by
        /// ObservableCollection itself and does not pass through this setter.
        /// </summary>
        public ObservableCollection<LogEntry> ErrorLog
        {
            get => _errorLog;
            set { _errorLog = value; OnPropertyChanged(x => x.ErrorLog); }
        }

        public ObservableCollection<ActionLogEntry> ActionLog
        {
            get => _actionLog;
            set { _actionLog = value; OnPropertyChanged(x => x.ActionLog); }
        }

        /// <summary>
        /// The misspelled name is used in the notification too, so XAML bindings must use exactly
        /// this spelling or they will never update.
        /// </summary>
        public ObservableCollection<ResultPlausibilityCheck> PausibilityResults
        {
            get => _pausibilityResults;
            set { _pausibilityResults = value; OnPropertyChanged(x => x.PausibilityResults); }
        }

        /// <summary>
        /// Name is the only property in this group that skips the notification when the value is
        /// unchanged. The == operator on strings compares by value, so assigning equal text raises
        /// nothing.
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                if (name == value)
                    return;

                name = value;
                OnPropertyChanged(x => x.Name);
            }
        }

        /// <summary>
        /// The constructor sets this to "LightGray". Because it is a plain auto-property, later
        /// assignments are not announced to bindings.
        /// </summary>
        public string ThemeName { get; set; }

        public ObservableCollection<String> SellerNames { get; set; }

        /// <summary>
        /// The constructor does not set this, so it stays null until some caller assigns a
        /// dispatcher.
        /// </summary>
        public System.Windows.Threading.Dispatcher CurrentDispatcher { get; set; }
        /// <summary>
        /// The progress values are plain auto-properties. Assigning them raises no change
        /// notification, so a bound progress bar only shows a new value when something else raises
        /// PropertyChanged for these names.
        /// </summary>
        public double CurrentValueProgressBar { get; set; }
        public double MaxValueProgressBar { get; set; }
        public double StepProgressBar { get; set; }
        /// <summary>
        /// The percentage is kept as display text, separate from the numeric current, maximum and
        /// step values above.
        /// </summary>
        public string ProcentProgressBar { get; set; }
        public AutoProcessView AutoProcessWindow { get; set; }
        /// <summary>
        /// Assigned once in the constructor from its parameter, which gives the view model a direct
        /// reference to the DevExpress grid control.
        /// </summary>
        public GridControl GridProducts { get; set; }
        public bool ShowAutoProcessIsEnabled { get; set; }
        public bool IsOnly250 { get; set; }

        /// <summary>
        /// The constructor fills this with "€" and then "%", so index 0 is the currency-amount
        /// choice and index 1 is the percentage choice.
        /// </summary>
        public ObservableCollection<string> DifferenceType { get; set; }
        public ObservableCollection<string> PriceRuleCollection { get; set; }

        public string ProductdetailsHeader
        {
            get => _productdetailsHeader;
            set { _productdetailsHeader = value; OnPropertyChanged(x => x.ProductdetailsHeader); }
        }

        public string ImgUrl
        {
            get => _imgUrl;
            set { _imgUrl = value; OnPropertyChanged(x => x.ImgUrl); }
        }

        public string BuyBoxPrice
        {
            get => _buyBoxPrice;
            set { _buyBoxPrice = value; OnPropertyChanged(x => x.BuyBoxPrice); }
        }
        public string BuyBoxVersandInfos
        {
            get => _buyBoxVersandInfos;
            set { _buyBoxVersandInfos = value; OnPropertyChanged(x => x.BuyBoxVersandInfos); }
        }
        public string BuyBoxVerkaeufer
        {
            get => _buyBoxVerkaeufer;
            set { _buyBoxVerkaeufer = value; OnPropertyChanged(x => x.BuyBoxVerkaeufer); }
        }
        /// <summary>
        /// The product detail fields below are plain auto-properties. Unlike ProductdetailsHeader,
        /// ImgUrl and the buy box texts above them, they do not notify bindings when set.
        /// </summary>
        public string ProductDetailsPriceRule { get; set; }
        public string PriceDifferenceFBAType { get; set; }
        public string PriceDifferenceStandardType { get; set; }
        public Visibility VisibilitySellers { get; set; }
        public string ProductName { get; set; }

        public ObservableCollection<Product> ProductDetailsListNew { get; set; }
        public ObservableCollection<Product> ProductDetailsListUsed { get; set; }
        public ObservableCollection<Product> ProductDetailsListCollectible { get; set; }
        /// <summary>
        /// Both selection collections are readonly and start empty from the [] collection
        /// expression. The reference can never be replaced, so anything holding them always sees
        /// the same instance, and the contents change only through Add, Remove or Clear.
        /// </summary>
        readonly ObservableCollection<Product> _selectedProducts = [];
        readonly ObservableCollection<AutoProcessProject> _selectedProjects = [];

        /// <summary>
        /// Each column flag below raises a notification on every set, even when the value has not
        /// changed, so a binding may refresh more often than needed. This differs from Name, which
        /// returns early on equal values.
        /// </summary>
        public bool ColumnNoVisible
        {
            get => _columnNoVisible;
            set { _columnNoVisible = value; OnPropertyChanged(x => x.ColumnNoVisible); }
        }

        public bool ColumnSKUVisible
        {
            get => _columnSKUVisible;
            set { _columnSKUVisible = value; OnPropertyChanged(x => x.ColumnSKUVisible); }
        }

        public bool ColumnNameVisible
        {
            get => _columnNameVisible;
            set { _columnNameVisible = value; OnPropertyChanged(x => x.ColumnNameVisible); }
        }

        public bool ColumnASINVisible
        {
            get => _columnASINVisible;
            set { _columnASINVisible = value; OnPropertyChanged(x => x.ColumnASINVisible); }
        }

        public bool ColumnCategoryVisible
        {
            get => _columnCategoryVisible;
            set { _columnCategoryVisible = value; OnPropertyChanged(x => x.ColumnCategoryVisible); }
        }

        public bool ColumnConditionVisible
        {
            get => _columnConditionVisible;
            set { _columnConditionVisible = value; OnPropertyChanged(x => x.ColumnConditionVisible); }
        }

        public bool ColumnSubConditionVisible
        {
            get => _columnSubConditionVisible;
            set { _columnSubConditionVisible = value; OnPropertyChanged(x => x.ColumnSubConditionVisible); }
        }

        public bool ColumnQuantityVisible
        {
            get => _columnQuantityVisible;
            set { _columnQuantityVisible = value; OnPropertyChanged(x => x.ColumnQuantityVisible); }
        }

        public bool ColumnHasProductDetailsVisible
        {
            get => _columnHasProductDetailsVisible;
            set { _columnHasProductDetailsVisible = value; OnPropertyChanged(x => x.ColumnHasProductDetailsVisible); }
        }

        public bool ColumnFBAVisible
        {
            get => _columnFBAVisible;
            set { _columnFBAVisible = value; OnPropertyChanged(x => x.ColumnFBAVisible); }
        }

        public bool ColumnMyPriceVisible
        {
            get => _columnMyPriceVisible;
            set { _columnMyPriceVisible = value; OnPropertyChanged(x => x.ColumnMyPriceVisible); }
        }

        public bool ColumnMyShippingVisible
        {
            get => _columnMyShippingVisible;
            set { _columnMyShippingVisible = value; OnPropertyChanged(x => x.ColumnMyShippingVisible); }
        }

        public bool ColumnLowestPriceVisible
        {
            get => _columnLowestPriceVisible;
            set { _columnLowestPriceVisible = value; OnPropertyChanged(x => x.ColumnLowestPriceVisible); }
        }

        public bool ColumnLowestPriceShippingVisible
        {
            get => _columnLowestPriceShippingVisible;
            set { _columnLowestPriceShippingVisible = value; OnPropertyChanged(x => x.ColumnLowestPriceShippingVisible); }
        }

        public bool ColumnSellerVisible
        {
            get => _columnSellerVisible;
            set { _columnSellerVisible = value; OnPropertyChanged(x => x.ColumnSellerVisible); }
        }

        public bool ColumnSoleSellerVisible
        {
            get => _columnSoleSellerVisible;
            set { _columnSoleSellerVisible = value; OnPropertyChanged(x => x.ColumnSoleSellerVisible); }
        }

        public bool ColumnPriceAdjustmentVisible
        {
            get => _columnPriceAdjustmentVisible;
            set { _columnPriceAdjustmentVisible = value; OnPropertyChanged(x => x.ColumnPriceAdjustmentVisible); }
        }

        public bool ColumnNewPriceVisible
        {
            get => _columnNewPriceVisible;
            set { _columnNewPriceVisible = value; OnPropertyChanged(x => x.ColumnNewPriceVisible); }
        }

        public bool ColumnActiveVisible
        {
            get => _columnActiveVisible;
            set { _columnActiveVisible = value; OnPropertyChanged(x => x.ColumnActiveVisible); }
        }

        public bool ColumnBuyBoxVisible
        {
            get => _columnBuyBoxVisible;
            set { _columnBuyBoxVisible = value; OnPropertyChanged(x => x.ColumnBuyBoxVisible); }
        }

        public bool ColumnDifferenzpreisVisible
        {
            get => _columnDifferenzpreisVisible;
            set { _columnDifferenzpreisVisible = value; OnPropertyChanged(x => x.ColumnDifferenzpreisVisible); }
        }

        public bool ColumnDifferenzpreisInProzentVisible
        {
            get => _columnDifferenzpreisInProzentVisible;
            set { _columnDifferenzpreisInProzentVisible = value; OnPropertyChanged(x => x.ColumnDifferenzpreisInProzentVisible); }
        }

        public bool ColumnDifferenzpreisNewPriceVisible
        {
            get => _columnDifferenzpreisNewPriceVisible;
            set { _columnDifferenzpreisNewPriceVisible = value; OnPropertyChanged(x => x.ColumnDifferenzpreisNewPriceVisible); }
        }

        public bool ColumnDifferenzpreisInProzentNewPriceVisible
        {
            get => _columnDifferenzpreisInProzentNewPriceVisible;
            set { _columnDifferenzpreisInProzentNewPriceVisible = value; OnPropertyChanged(x => x.ColumnDifferenzpreisInProzentNewPriceVisible); }
        }

        /// <summary>
        /// The backing field is named _salesRankVisible, without the column prefix the other flags
        /// use. The notification still uses the property name ColumnSalesRankVisible, which is what
        /// bindings must match.
        /// </summary>
        public bool ColumnSalesRankVisible
        {
            get => _salesRankVisible;
            set { _salesRankVisible = value; OnPropertyChanged(x => x.ColumnSalesRankVisible); }
        }

        /// <summary>
        /// Same pattern as sales rank: the backing field _commissionVisible breaks the prefix
        /// convention, and the notification goes out under ColumnCommissionVisible.
        /// </summary>
        public bool ColumnCommissionVisible
        {
            get => _commissionVisible;
            set { _commissionVisible = value; OnPropertyChanged(x => x.ColumnCommissionVisible); }
        }

        /// <summary>
        /// The index properties pair with the visibility flags by name and also notify on every
        /// set. ColumnSyncIndex has no visibility flag among the properties in this file.
        /// </summary>
        public int ColumnSyncIndex
        {
            get => _columnSyncIndex;
            set { _columnSyncIndex = value; OnPropertyChanged(x => x.ColumnSyncIndex); }
        }

        public int ColumnNoIndex
        {
            get => _columnNoIndex;
            set { _columnNoIndex = value; OnPropertyChanged(x => x.ColumnNoIndex); }
        }

        public int ColumnSKUIndex
        {
            get => _columnSKUIndex;
            set { _columnSKUIndex = value; OnPropertyChanged(x => x.ColumnSKUIndex); }
        }

        public int ColumnNameIndex
        {
            get => _columnNameIndex;
            set { _columnNameIndex = value; OnPropertyChanged(x => x.ColumnNameIndex); }
        }

        public int ColumnASINIndex
        {
            get => _columnASINIndex;
            set { _columnASINIndex = value; OnPropertyChanged(x => x.ColumnASINIndex); }
        }

        public int ColumnCategoryIndex
        {
            get => _columnCategoryIndex;
            set { _columnCategoryIndex = value; OnPropertyChanged(x => x.ColumnCategoryIndex); }
        }

        public int ColumnConditionIndex
        {
            get => _columnConditionIndex;
            set { _columnConditionIndex = value; OnPropertyChanged(x => x.ColumnConditionIndex); }
        }

        public int ColumnSubConditionIndex
        {
            get => _columnSubConditionIndex;
            set { _columnSubConditionIndex = value; OnPropertyChanged(x => x.ColumnSubConditionIndex); }
        }

        public int ColumnQuantityIndex
        {
            get => _columnQuantityIndex;
            set { _columnQuantityIndex = value; OnPropertyChanged(x => x.ColumnQuantityIndex); }
        }

        public int ColumnHasProductDetailsIndex
        {
            get => _columnHasProductDetailsIndex;
            set { _columnHasProductDetailsIndex = value; OnPropertyChanged(x => x.ColumnHasProductDetailsIndex); }
        }

        public int ColumnFBAIndex
        {
            get => _columnFBAIndex;
            set { _columnFBAIndex = value; OnPropertyChanged(x => x.ColumnFBAIndex); }
        }

        public int ColumnMyPriceIndex
        {
            get => _columnMyPriceIndex;
            set { _columnMyPriceIndex = value; OnPropertyChanged(x => x.ColumnMyPriceIndex); }
        }

        public int ColumnMyShippingIndex
        {
            get => _columnMyShippingIndex;
            set { _columnMyShippingIndex = value; OnPropertyChanged(x => x.ColumnMyShippingIndex); }
        }

        public int ColumnLowestPriceIndex
        {
            get => _columnLowestPriceIndex;
            set { _columnLowestPriceIndex = value; OnPropertyChanged(x => x.ColumnLowestPriceIndex); }
        }

        public int ColumnLowestPriceShippingIndex
        {
            get => _columnLowestPriceShippingIndex;
            set { _columnLowestPriceShippingIndex = value; OnPropertyChanged(x => x.ColumnLowestPriceShippingIndex); }
        }

        public int ColumnSellerIndex
        {
            get => _columnSellerIndex;
            set { _columnSellerIndex = value; OnPropertyChanged(x => x.ColumnSellerIndex); }
        }

        public int ColumnSoleSellerIndex
        {
            get => _columnSoleSellerIndex;
            set { _columnSoleSellerIndex = value; OnPropertyChanged(x => x.ColumnSoleSellerIndex); }
        }

        public int ColumnPriceAdjustmentIndex
        {
            get => _columnPriceAdjustmentIndex;
            set { _columnPriceAdjustmentIndex = value; OnPropertyChanged(x => x.ColumnPriceAdjustmentIndex); }
        }

        public int ColumnNewPriceIndex
        {
            get => _columnNewPriceIndex;
            set { _columnNewPriceIndex = value; OnPropertyChanged(x => x.ColumnNewPriceIndex); }
        }

        /// <summary>
        /// The buy box index is declared before the active index, while the visibility flags
        /// declare active before buy box. When matching pairs, go by name, not by position in the
        /// file.
        /// </summary>
        public int ColumnBuyBoxIndex
        {
            get => _columnBuyBoxIndex;
            set { _columnBuyBoxIndex = value; OnPropertyChanged(x => x.ColumnBuyBoxIndex); }
        }

        public int ColumnActiveIndex
        {
            get => _columnActiveIndex;
            set { _columnActiveIndex = value; OnPropertyChanged(x => x.ColumnActiveIndex); }
        }

        public int ColumnDifferenzpreisIndex
        {
            get => _columnDifferenzpreisIndex;
            set { _columnDifferenzpreisIndex = value; OnPropertyChanged(x => x.ColumnDifferenzpreisIndex); }
        }

        public int ColumnDifferenzpreisInProzentIndex
        {
            get => _columnDifferenzpreisInProzentIndex;
            set { _columnDifferenzpreisInProzentIndex = value; OnPropertyChanged(x => x.ColumnDifferenzpreisInProzentIndex); }
        }

        public int ColumnDifferenzpreisNewPriceIndex
        {
            get => _columnDifferenzpreisNewPriceIndex;
            set { _columnDifferenzpreisNewPriceIndex = value; OnPropertyChanged(x => x.ColumnDifferenzpreisNewPriceIndex); }
        }

        public int ColumnDifferenzpreisInProzentNewPriceIndex
        {
            get => _columnDifferenzpreisInProzentNewPriceIndex;
            set { _columnDifferenzpreisInProzentNewPriceIndex = value; OnPropertyChanged(x => x.ColumnDifferenzpreisInProzentNewPriceIndex); }
        }

        /// <summary>
        /// The backing field here keeps the column prefix (_columnSalesRankIndex), unlike the
        /// matching visibility flag's field, so the two sales rank fields do not share a naming
        /// pattern.
        /// </summary>
        public int ColumnSalesRankIndex
        {
            get => _columnSalesRankIndex;
            set { _columnSalesRankIndex = value; OnPropertyChanged(x => x.ColumnSalesRankIndex); }
        }

        public int ColumnCommissionIndex
        {
            get => _columnCommissionIndex;
            set { _columnCommissionIndex = value; OnPropertyChanged(x => x.ColumnCommissionIndex); }
        }

        /// <summary>
        /// Construction order matters. Commands and collections exist before the update check and
        /// license load run, and the splash screen closes between those two steps. An exception
        /// from either try block is swallowed, so construction continues regardless.
        /// </summary>
        public MainWindowViewModel(GridControl gridProducts)
        {
            // Title and CurrencySymbol are set before anything else, so bindings read valid text
            // when the window first renders.
            Title = "PRICEPARSER";
            CurrencySymbol = "€";
            // The two managers find their assembly in different ways: one through the
            // StringResources type and one through the executing assembly. The ResourceManager
            // constructor does not check the base name. A wrong name fails later with
            // MissingManifestResourceException at the first lookup, not here.
            rm = new ResourceManager("PriceParserV5.Resources.StringResources",
                        typeof(Resources.StringResources).Assembly);
            rmloc = new ResourceManager("PriceParserV5.Resources.Strings",
                        System.Reflection.Assembly.GetExecutingAssembly());

            // Each DelegateCommand wraps a parameterless handler with no CanExecute delegate, so
            // the command reports itself as executable at all times.
            NewProjectCommand = new DelegateCommand(NewProject);
            OpenProjectCommand = new DelegateCommand(OpenProject);
            SaveProjectCommand = new DelegateCommand(SaveProject);
            SaveAsProjectCommand = new DelegateCommand(SaveAsProject);
            // Command names do not always match their handler names. ImportCSVPriceRulesCommand
            // runs ImportCSVPriceRule, ImportCSVWizardCommand runs ImportCSV, and ExportCSVCommand
            // runs ExportCSVWizard. Search by handler, not by command name.
            ImportCSVNormalCommand = new DelegateCommand(ImportCSVNormal);
            ImportCSVLagerbestandCommand = new DelegateCommand(ImportCSVLagerbestand);
            ImportCSVPriceRulesCommand = new DelegateCommand(ImportCSVPriceRule);
            ImportCSVPP2Command = new DelegateCommand(ImportCSVPP2);
            ImportCSVWizardCommand = new DelegateCommand(ImportCSV);
            ImportSettingsCommand = new DelegateCommand(ImportSettings);
            ExportCSVAmazonCommand = new DelegateCommand(ExportCSVAmazon);
            ExportCSVAmazonWOQuantityCommand = new DelegateCommand(ExportCSVAmazonWOQuantity);
            ExportCSVLagerbestandCommand = new DelegateCommand(ExportCSVLagerbestand);
            ExportCSVTestformatCommand = new DelegateCommand(ExportCSVTestformat);
            ExportCSVAllDataCommand = new DelegateCommand(ExportCSVAllData);
            ExportCSVCommand = new DelegateCommand(ExportCSVWizard);
            ExportExportsToCSVCommand = new DelegateCommand(ExportAmazonExports);
            ExportErrorLogCommand = new DelegateCommand(ExportErrorLog);
            // ImportAmazonActivCommand runs ImportAmazonAllActive, and ExportExportsToCSVCommand
            // above runs ExportAmazonExports, so the names again differ.
            ImportAmazonCommand = new DelegateCommand(ImportAmazon);
            ImportAmazonActivCommand = new DelegateCommand(ImportAmazonAllActive);
            ImportAmazonActivStockCommand = new DelegateCommand(ImportAmazonActivStock);
            ImportAmazonUpdateCommand = new DelegateCommand(ImportAmazonUpdate);
            ImportAmazonUpdateDeleteCommand = new DelegateCommand(ImportAmazonUpdateDelete);
            ExportAmazonCommand = new DelegateCommand(ExportAmazon);

            ImportAmazonNewCommand = new DelegateCommand(ImportAmazonNew);
            ImportAmazonNewActiveCommand = new DelegateCommand(ImportAmazonNewActive);
            ShippingCommand = new DelegateCommand(ShowShipping);
            PriceDifferenceCommand = new DelegateCommand(ShowPriceDifference);
            SettingsComparisonCommand = new DelegateCommand(ShowSettingsComparison);
            AmazonComparisonCommand = new DelegateCommand(CompareWithAmazon);
            // PausibilityCheckCommand keeps the misspelling used by PausibilityResults, while its
            // handler is spelled StartPlausibilityCheck.
            PausibilityCheckCommand = new DelegateCommand(StartPlausibilityCheck);
            StopCommand = new DelegateCommand(Stop);
            SaveProductDetailsCommand = new DelegateCommand(SaveProductDetails);
            ShowAutoProcessCommand = new DelegateCommand(ShowAutoProcess);
            AddProjectToProcessCommand = new DelegateCommand(AddProjectToProcess);
            OpenProcessSettingsCommand = new DelegateCommand(OpenProcessSettings);
            SaveProcessSettingsCommand = new DelegateCommand(SaveProcessSettings);
            StartAutoProcessCommand = new DelegateCommand(StartAutoProcess);
            StopAutoProcessCommand = new DelegateCommand(StopAutoProcess);

            // The "€" and "%" options are added here so the difference-type selectors have their
            // choices before any view binds to them.
            DifferenceType = [];
            DifferenceType.Add("€");
            DifferenceType.Add("%");
            ThemeName = "LightGray";
            SellerNames = [];
            // AutoProcessProjects starts as an empty collection, and AutoProcessSettings is a
            // fresh instance. Period3 is switched on by default on that instance.
            AutoProcessProjects = [];
            AutoProcessSettings = new AutoProcessSettings();
            AutoProcessSettings.Period3 = true;
            GridProducts = gridProducts;
            // UnobservedTaskException is a static event, so each constructed view model adds one
            // more handler. Two instances would log every unobserved exception twice. The event
            // fires when a faulted task whose exception was never read is finalized.
            TaskScheduler.UnobservedTaskException += (sender, args) =>
            {
                // args.Exception is an AggregateException. Each inner exception is logged on its
                // own, with the constant 1 passed to WriteLog.
                foreach (var ex in args.Exception.InnerExceptions)
                {
                    Helpers.Logging.WriteLog(ex, 1);
                }

                // SetObserved marks the exceptions as handled so the runtime does not escalate
                // them after they have been logged.
                args.SetObserved();
            };

            // The auto-process view starts enabled for every new instance.
            ShowAutoProcessIsEnabled = true;
            // The update check runs while the splash screen is still showing. The empty catch
            // discards any failure, such as a network error, so startup always reaches the splash
            // close.
            try
            {
                CheckForUpdatesOnline();
            }
            catch (Exception)
            { }
            // The splash screen is closed after the update check and before license loading, so
            // any later UI appears without the splash in front of it.
            DXSplashScreen.Close();
            try
            {

                // Failures in license loading are discarded as well, so the constructor never
                // throws from this call. The view model is still returned even if license data did
                // not load.
                LoadLicenseData();
            }
            catch (Exception)
            { }
        }
    }
}
