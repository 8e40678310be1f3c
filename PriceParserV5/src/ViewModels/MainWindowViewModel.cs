/*
 * Holds the main window's bindable state: the open project, the product selection, marketplace
 * flags, price-rule and export options, grid column layout, licence data and the commands the
 * window invokes. The wrapped properties store their value and then raise a change notification
 * through OnPropertyChanged, so bound controls refresh. Setting a marketplace property to true
 * while a project is open calls DisableMarketplaces and updates the displayed marketplace name and
 * currency symbol. It then writes the marketplace and currency into both OpenedProject.Settings
 * and OpenedProjectSettings and saves them with SaveProjectSettings, all before the flag itself is
 * stored. Exceptions from that path are caught and logged rather than rethrown, so a binding never
 * receives one from these setters.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using PriceParser.Helpers;
using PriceParser.Model;
using PriceParser.Parser;
using PriceParser.Views;
using BelnoTo.Model.Administration;

#pragma warning disable 1591

namespace PriceParser.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {

        #region Properties

        private int progressProductsCount = 0;
        /// <summary>
        /// These four flags are public fields that back the properties further down. Assigning a
        /// field directly skips the change notification its property raises, so bound controls keep
        /// showing the old value.
        /// </summary>
        public bool _isProjectOpened;
        public bool _importAmazonAllEnabled;
        public bool _selectMarketplaceEnabled;
        public bool _selectMarketplaceItemsEnabled;
        /// <summary>
        /// Backing fields for SelectedProductdetails and SelectedProduct. Their setters compare the
        /// new value against these before notifying.
        /// </summary>
        private ProductDetail _selectedProductdetails;
        private Product _selectedProduct;

        /// <summary>
        /// One flag per marketplace. Each shown Marketplace* setter writes its flag only after that
        /// setter's settings update has finished without throwing.
        /// </summary>
        private bool _marketplaceGermany;
        private bool _marketplaceFrance;
        private bool _marketplaceSpain;
        private bool _marketplaceItaly;
        private bool _marketplaceNetherlands;
        private bool _marketplaceSweden;
        private bool _marketplacePoland;
        private bool _marketplaceEngland;
        private bool _marketplaceBelgium;
        private bool _marketplaceIreland;
        private bool _marketplaceUSA;
        private bool _marketplaceAustralia;
        private bool _marketplaceBrazil;
        private bool _marketplaceCanada;
        private bool _marketplaceChina;
        private bool _marketplaceIndia;
        private bool _marketplaceJapan;
        private bool _marketplaceMexico;
        private bool _marketplaceTurkey;
        private bool _marketplaceUnitedArabEmirates;

        /// <summary>
        /// Price-rule options, all false to begin with, so none applies until something sets it.
        /// </summary>
        private bool _priceRuleSmallerMinMinPriceBiggerMaxMaxPrice = false;
        private bool _priceRuleSmallerMinMinPriceBiggerMaxMyPrice = false;
        private bool _priceRuleSmallerMinMyPriceBiggerMaxMaxPrice = false;
        private bool _priceRuleSmallerMinMyPriceBiggerMaxMyPrice = false;
        private bool _priceRuleMaxPriceOnSoleSeller = false;

        /// <summary>
        /// Export options, likewise all false to begin with.
        /// </summary>
        private bool _exportNo0NewPrice = false;
        private bool _exportAll0NewPriceAsWithOldPrice = false;
        private bool _exportAll0NewPriceAsWithMyPrice = false;
        private bool _exportConsiderNoSellerName = false;
        private bool _exportNoSellerNameNoExport = false;
        /// <summary>
        /// A plain public field with no change notification, so bindings that read it are not told
        /// when it changes.
        /// </summary>
        public bool AutoProcessOn = false;
        /// <summary>
        /// Starts empty. It is replaced with a marketplace's symbol when a marketplace property is
        /// switched on while a project is open, for example "kr" for Sweden or "$" for the USA.
        /// </summary>
        private string _currencySymbol = string.Empty;
        private ExportToAmazonData selectedExport;

        /// <summary>
        /// Observable collections, so entries added to or removed from an existing instance show up
        /// in bound lists.
        /// </summary>
        private ObservableCollection<LogEntry> _errorLog;
        private ObservableCollection<ActionLogEntry> _actionLog;
        private ObservableCollection<ResultPlausibilityCheck> _pausibilityResults;

        private string name;
        private AmazonSpApiCompareProducts amazonAPI;
        private ResourceManager rm;
        private ResourceManager rmloc;
        /// <summary>
        /// Keeping a separate CancellationTokenSource per kind of operation lets one operation be
        /// cancelled without touching the others. A source that has been cancelled stays cancelled,
        /// so a fresh run needs a new instance.
        /// </summary>
        private CancellationTokenSource ctsProject;
        private CancellationTokenSource ctsImportAmazon;
        private CancellationTokenSource ctsExportAmazon;
        private CancellationTokenSource ctsAutoProcess;
        private CancellationTokenSource ctsParse;
        private CancellationTokenSource ctsOther;
        /// <summary>
        /// One BackgroundWorker per kind of background job, so jobs of different kinds each run on
        /// their own worker.
        /// </summary>
        private BackgroundWorker backgroundWorkerProject;
        private BackgroundWorker backgroundWorkerImportCSV;
        private BackgroundWorker backgroundWorkerImportAmazon;
        private BackgroundWorker backgroundWorkerExportAmazon;
        private BackgroundWorker backgroundWorkerAutoProcess;
        private BackgroundWorker backgroundWorkerImportFromDB;
        private BackgroundWorker backgroundWorkerOther;
        private WaitScreen waitScreen;
        private PleaseWaitScreen pleaseWaitScreen;
        /// <summary>
        /// Each selection-changed task field pairs with an int counter of the same stem below, one
        /// pair each for details, name and competitors.
        /// </summary>
        private Task SelectionChangedTaskDetails;
        private Task SelectionChangedTaskName;
        private Task SelectionChangedTaskCompetitors;
        private int SelectionChangedTaskDetailsCounter;
        private int SelectionChangedTaskCompetitorsCounter;
        private int SelectionChangedTaskNameCounter;
        private string _productdetailsHeader;
        private string _imgUrl;
        private string _buyBoxPrice;
        private string _buyBoxVersandInfos;
        private string _buyBoxVerkaeufer;

        /// <summary>
        /// Visibility flags for the product grid columns. Each flag has an index field of the same
        /// stem in the next group.
        /// </summary>
        private bool _columnNoVisible;
        private bool _columnSKUVisible;
        private bool _columnNameVisible;
        private bool _columnASINVisible;
        private bool _columnCategoryVisible;
        private bool _columnConditionVisible;
        private bool _columnSubConditionVisible;
        private bool _columnQuantityVisible;
        private bool _columnHasProductDetailsVisible;
        private bool _columnFBAVisible;
        private bool _columnMyPriceVisible;
        private bool _columnMyShippingVisible;
        private bool _columnLowestPriceVisible;
        private bool _columnLowestPriceShippingVisible;
        private bool _columnSellerVisible;
        private bool _columnSoleSellerVisible;
        private bool _columnPriceAdjustmentVisible;
        private bool _columnNewPriceVisible;
        private bool _columnActiveVisible;
        private bool _columnBuyBoxVisible;
        private bool _columnDifferenzpreisVisible;
        private bool _columnDifferenzpreisInProzentVisible;
        private bool _columnDifferenzpreisNewPriceVisible;
        private bool _columnDifferenzpreisInProzentNewPriceVisible;
        private bool _salesRankVisible;
        private bool _commissionVisible;

        /// <summary>
        /// Column index fields. _columnSyncIndex has no visibility flag above.
        /// _columnSalesRankIndex and _columnCommissionIndex pair with _salesRankVisible and
        /// _commissionVisible despite those flags' shorter names.
        /// </summary>
        private int _columnSyncIndex;
        private int _columnNoIndex;
        private int _columnSKUIndex;
        private int _columnNameIndex;
        private int _columnASINIndex;
        private int _columnCategoryIndex;
        private int _columnConditionIndex;
        private int _columnSubConditionIndex;
        private int _columnQuantityIndex;
        private int _columnHasProductDetailsIndex;
        private int _columnFBAIndex;
        private int _columnMyPriceIndex;
        private int _columnMyShippingIndex;
        private int _columnLowestPriceIndex;
        private int _columnLowestPriceShippingIndex;
        private int _columnSellerIndex;
        private int _columnSoleSellerIndex;
        private int _columnPriceAdjustmentIndex;
        private int _columnNewPriceIndex;
        private int _columnBuyBoxIndex;
        private int _columnActiveIndex;
        private int _columnDifferenzpreisIndex;
        private int _columnDifferenzpreisInProzentIndex;
        private int _columnDifferenzpreisNewPriceIndex;
        private int _columnDifferenzpreisInProzentNewPriceIndex;
        private int _columnSalesRankIndex;
        private int _columnCommissionIndex;

        /// <summary>
        /// Licence data is a plain auto-property, so replacing it raises no change notification.
        /// </summary>
        public LicenseData Pp5LicenseData { get; set; }

        /// <summary>
        /// Replacing either collection raises no notification because these are plain
        /// auto-properties. Only changes to the items inside the current collection reach bound
        /// lists.
        /// </summary>
        public ObservableCollection<Release> ListReleases { get; set; }
        public ObservableCollection<Change> ListChanges { get; set; }
        /// <summary>
        /// The trial and subscription values are plain auto-properties too, so a binding is not
        /// refreshed when they change.
        /// </summary>
        public bool Trial { get; set; }
        public bool TrialExpired { get; set; }
        public TimeSpan TimeLeftTrial { get; set; }
        public bool ActiveSubscription { get; set; }

        /// <summary>
        /// Commands are plain settable auto-properties. They need to be assigned before the window
        /// binds to them, because assigning a command later raises no change notification.
        /// </summary>
        public ICommand NewProjectCommand { get; set; }
        public ICommand OpenProjectCommand { get; set; }
        public ICommand SaveProjectCommand { get; set; }
        public ICommand SaveAsProjectCommand { get; set; }
        public ICommand ImportCSVNormalCommand { get; set; }
        public ICommand ImportCSVLagerbestandCommand { get; set; }
        public ICommand ImportCSVPriceRulesCommand { get; set; }
        public ICommand ImportCSVPP2Command { get; set; }
        public ICommand ImportCSVWizardCommand { get; set; }
        public ICommand ImportASINsFromDBProdukteDECommand { get; set; }
        public ICommand ImportASINsFromDBAmazonDECommand { get; set; }
        public ICommand ImportSettingsCommand { get; set; }

        public ICommand ExportCSVAmazonCommand { get; set; }
        public ICommand ExportCSVAmazonWOQuantityCommand { get; set; }
        public ICommand ExportCSVLagerbestandCommand { get; set; }
        public ICommand ExportCSVTestformatCommand { get; set; }
        public ICommand ExportCSVAllDataCommand { get; set; }
        public ICommand ExportCSVCommand { get; set; }
        public ICommand ExportExportsToCSVCommand { get; set; }
        public ICommand ExportErrorLogCommand { get; set; }


        public ICommand StartCommand { get; set; }
        public ICommand GetAsinCommand { get; set; }
        public ICommand TestSQLConnectionCommand { get; set; }
        public ICommand UpdatePricesInDBCommand { get; set; }
        public ICommand StopCommand { get; set; }
        public ICommand ExportCVSCommand { get; set; }
        public ICommand ImportCVSCommand { get; set; }
        public ICommand ImportAmazonCommand { get; set; }
        public ICommand ImportAmazonActivCommand { get; set; }
        public ICommand ImportAmazonActivStockCommand { get; set; }
        public ICommand ImportAmazonUpdateCommand { get; set; }
        public ICommand ImportAmazonUpdateDeleteCommand { get; set; }
        public ICommand ImportAmazonNewCommand { get; set; }
        public ICommand ImportAmazonNewActiveCommand { get; set; }

        public ICommand ExportAmazonCommand { get; set; }
        public ICommand ErrorLogCommand { get; set; }
        public ICommand ShippingCommand { get; set; }
        public ICommand GlobalePriceRulesCommand { get; set; }
        public ICommand SelectPriceRulePathCommand { get; set; }
        public ICommand SelectPriceRulePathInternetCommand { get; set; }

        public ICommand SelectProductFileCommand { get; set; }
        public ICommand SelectProductFilePathInternetCommand { get; set; }

        public ICommand SelectExportPathCommand { get; set; }
        public ICommand StartProcessCommand { get; set; }
        public ICommand StopProcessCommand { get; set; }
        public ICommand ViewExportsCommand { get; set; }
        public ICommand ConditionCommand { get; set; }
        public ICommand ActivationCommand { get; set; }
        public ICommand PriceDifferenceCommand { get; set; }
        public ICommand SettingsComparisonCommand { get; set; }
        public ICommand SaveProductDetailsCommand { get; set; }
        public ICommand AmazonComparisonCommand { get; set; }
        public ICommand PausibilityCheckCommand { get; set; }

        //auto process
        public ICommand ShowAutoProcessCommand { get; set; }
        public ICommand AddProjectToProcessCommand { get; set; }
        public ICommand OpenProcessSettingsCommand { get; set; }
        public ICommand SaveProcessSettingsCommand { get; set; }
        public ICommand StartAutoProcessCommand { get; set; }
        public ICommand StopAutoProcessCommand { get; set; }

        /// <summary>
        /// Setting these project properties does not notify. Code that changes one must raise
        /// OnPropertyChanged itself, as the marketplace setters do for OpenedProjectMartketplace.
        /// </summary>
        public string OpenedProjectPath { get; set; }
        public string OpenedProjectName { get; set; }
        public int OpenedProjectProductCount { get; set; }
        public string OpenedProjectProductCountText { get; set; }
        public string OpenedProjectFilterProductCountText { get; set; }

        public string BarProgressText { get; set; }
        public string OpenedProjectMartketplace { get; set; }

        /// <summary>
        /// The marketplace setters use OpenedProject as their guard. While it is null, switching a
        /// marketplace on stores only the flag and changes no settings.
        /// </summary>
        public Project OpenedProject { get; set; }

        /// <summary>
        /// The marketplace setters write to OpenedProjectSettings as well as
        /// OpenedProject.Settings, so both must be non-null whenever OpenedProject is. If
        /// OpenedProjectSettings is null, CurrencySymbol, the DifferenceTyp call and
        /// OpenedProject.Settings.Marketplace have already run when the null access throws. The
        /// exception is logged and the flag is not stored.
        /// </summary>
        public ProjectSettings OpenedProjectSettings { get; set; }
        public Shipping OpenedProjectShipping { get; set; }

        /// <summary>
        /// Notifies on every assignment, even when the value is unchanged, unlike SelectedProduct
        /// further down.
        /// </summary>
        public bool IsProjectOpened
        {
            get => _isProjectOpened;
            set
            {
                _isProjectOpened = value;
                this.OnPropertyChanged(x => x.IsProjectOpened);
            }
        }


        public bool ImportAmazonAllEnabled
        {
            get => _importAmazonAllEnabled;
            set
            {
                _importAmazonAllEnabled = value;
                this.OnPropertyChanged(x => x.ImportAmazonAllEnabled);
            }
        }

        /// <summary>
        /// Same unconditional store-then-notify shape, so assigning false over false still raises a
        /// PropertyChanged event.
        /// </summary>
        public bool SelectMarketplaceEnabled
        {
            get => _selectMarketplaceEnabled;
            set
            {
                _selectMarketplaceEnabled = value;
                this.OnPropertyChanged(x => x.SelectMarketplaceEnabled);
            }
        }

        public bool SelectMarketplaceItemsEnabled
        {
            get => _selectMarketplaceItemsEnabled;
            set
            {
                _selectMarketplaceItemsEnabled = value;
                this.OnPropertyChanged(x => x.SelectMarketplaceItemsEnabled);
            }
        }

        /// <summary>
        /// A plain auto-property: assigning a new collection does not notify, while adding or
        /// removing items in the current one does.
        /// </summary>
        public ObservableCollection<Product> Products { get; set; }


        public ProductDetail SelectedProductdetails
        {
            get => _selectedProductdetails;
            set
            {
                // Assigning the value already held returns before notifying, so setting the same
                // details again does not refresh dependent views.
                if (_selectedProductdetails == value)
                {
                    return;
                }

                _selectedProductdetails = value;

                this.OnPropertyChanged(x => x.SelectedProductdetails);
            }
        }

        /// <summary>
        /// Uses the same early return as SelectedProductdetails, comparing with ==, so only a value
        /// that differs by that comparison is stored and announced.
        /// </summary>
        public Product SelectedProduct
        {
            get => _selectedProduct;
            set
            {
                if (_selectedProduct == value)
                {
                    return;
                }

                _selectedProduct = value;

                this.OnPropertyChanged(x => x.SelectedProduct);
            }
        }

        /// <summary>
        /// Get-only and expression-bodied, so each read returns the current backing collection and
        /// bindings cannot replace it. Changes to the selection have to be made inside that
        /// collection.
        /// </summary>
        public ObservableCollection<Product> SelectedProducts => _selectedProducts;

        // Auto process
        public ObservableCollection<AutoProcessProject> AutoProcessProjects { get; set; }
        /// <summary>
        /// Same shape as SelectedProducts: get-only, returning the backing collection of selected
        /// auto-process projects.
        /// </summary>
        public ObservableCollection<AutoProcessProject> SelectedProjects => _selectedProjects;
        /// <summary>
        /// A plain auto-property, so replacing the settings object raises no notification.
        /// </summary>
        public AutoProcessSettings AutoProcessSettings { get; set; }
        public string ActualMarketplaceOnAutoProcess { get; set; }

        /// <summary>
        /// Setting true with a project open switches the project to this marketplace. Setting
        /// false, or setting true with no project open, only stores the flag and notifies. Example
        /// with a project open: the display name is set, CurrencySymbol becomes "€", DifferenceTyp
        /// receives "€", both settings objects get Amazon_AmazonDe and "€", the settings are saved,
        /// and then _marketplaceGermany becomes true.
        /// </summary>
        public bool MarketplaceGermany
        {
            get => _marketplaceGermany;
            set
            {
                try
                {
                    // Both conditions are needed. Without the OpenedProject check the writes below
                    // would dereference a null project. Without the value check, turning a
                    // marketplace off would also switch the project to it.
                    if (OpenedProject != null && value)
                    {
                        // DisableMarketplaces runs before this property's own field is assigned,
                        // so whatever it changes is followed by the store of true at the end of
                        // this setter.
                        DisableMarketplaces();
                        // OpenedProjectMartketplace has a plain setter, so its notification is
                        // raised by hand on the next line.
                        OpenedProjectMartketplace = "Deutschland";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);
                        // CurrencySymbol is assigned before DifferenceTyp is called and the same
                        // symbol is passed in, so the call gets the new marketplace's currency
                        // rather than the previous one's.
                        CurrencySymbol = "€";
                        DifferenceTyp(CurrencySymbol);
                        // Marketplace and currency are each written to both OpenedProject.Settings
                        // and OpenedProjectSettings so the two objects agree. A new marketplace
                        // setter needs all four writes.
                        OpenedProject.Settings.Marketplace = MarketplaceNames.Amazon_AmazonDe;
                        OpenedProjectSettings.Marketplace = MarketplaceNames.Amazon_AmazonDe;
                        OpenedProjectSettings.CurrencySymbol = "€";
                        OpenedProject.Settings.CurrencySymbol = "€";
                        // Saving comes after every write, so what is saved already holds the new
                        // marketplace and currency. If it throws, the in-memory settings keep
                        // their new values while the flag below is not stored.
                        SaveProjectSettings();
                    }
                    // Reached only when nothing above threw. This store and the notification run
                    // for true and false alike.
                    _marketplaceGermany = value;
                    this.OnPropertyChanged(x => x.MarketplaceGermany);
                }
                catch (Exception e)
                {
                    // The exception is logged and swallowed so a failing update never reaches the
                    // binding. The project path is passed when a project is open, and an empty
                    // string otherwise.
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, "MarketplaceGermany");
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", "MarketplaceGermany");
                    }
                }
            }
        }
        /// <summary>
        /// France takes the same steps as Germany, with Amazon_AmazonFr and "€".
        /// </summary>
        public bool MarketplaceFrance
        {
            get => _marketplaceFrance;
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Frankreich";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);
                        CurrencySymbol = "€";
                        DifferenceTyp(CurrencySymbol);
                        OpenedProject.Settings.Marketplace = MarketplaceNames.Amazon_AmazonFr;
                        OpenedProjectSettings.Marketplace = MarketplaceNames.Amazon_AmazonFr;
                        OpenedProjectSettings.CurrencySymbol = "€";
                        OpenedProject.Settings.CurrencySymbol = "€";
                        SaveProjectSettings();
                    }
                    _marketplaceFrance = value;
                    this.OnPropertyChanged(x => x.MarketplaceFrance);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, "MarketplaceFrance");
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", "MarketplaceFrance");
                    }
                }
            }
        }
        /// <summary>
        /// Spain takes the same steps, with Amazon_AmazonEs and "€".
        /// </summary>
        public bool MarketplaceSpain
        {
            get => _marketplaceSpain;
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Spanien";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);
                        CurrencySymbol = "€";
                        DifferenceTyp(CurrencySymbol);
                        OpenedProject.Settings.Marketplace = MarketplaceNames.Amazon_AmazonEs;
                        OpenedProjectSettings.Marketplace = MarketplaceNames.Amazon_AmazonEs;
                        OpenedProjectSettings.CurrencySymbol = "€";
                        OpenedProject.Settings.CurrencySymbol = "€";
                        SaveProjectSettings();
                    }
                    _marketplaceSpain = value;
                    this.OnPropertyChanged(x => x.MarketplaceSpain);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, "MarketplaceSpain");
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", "MarketplaceSpain");
                    }
                }
            }
        }
        /// <summary>
        /// Italy takes the same steps, with Amazon_AmazonIt and "€".
        /// </summary>
        public bool MarketplaceItaly
        {
            get => _marketplaceItaly;
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Italien";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);
                        CurrencySymbol = "€";
                        DifferenceTyp(CurrencySymbol);
                        OpenedProject.Settings.Marketplace = MarketplaceNames.Amazon_AmazonIt;
                        OpenedProjectSettings.Marketplace = MarketplaceNames.Amazon_AmazonIt;
                        OpenedProjectSettings.CurrencySymbol = "€";
                        OpenedProject.Settings.CurrencySymbol = "€";
                        SaveProjectSettings();
                    }
                    _marketplaceItaly = value;
                    this.OnPropertyChanged(x => x.MarketplaceItaly);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, "MarketplaceItaly");
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", "MarketplaceItaly");
                    }
                }
            }
        }
        /// <summary>
        /// The Netherlands take the same steps, with Amazon_AmazonNl and "€".
        /// </summary>
        public bool MarketplaceNetherlands
        {
            get => _marketplaceNetherlands;
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Niederlande";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);
                        CurrencySymbol = "€";
                        DifferenceTyp(CurrencySymbol);
                        OpenedProject.Settings.Marketplace = MarketplaceNames.Amazon_AmazonNl;
                        OpenedProjectSettings.Marketplace = MarketplaceNames.Amazon_AmazonNl;
                        OpenedProjectSettings.CurrencySymbol = "€";
                        OpenedProject.Settings.CurrencySymbol = "€";
                        SaveProjectSettings();
                    }
                    _marketplaceNetherlands = value;
                    this.OnPropertyChanged(x => x.MarketplaceNetherlands);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, "MarketplaceNetherlands");
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", "MarketplaceNetherlands");
                    }
                }
            }
        }
        /// <summary>
        /// Sweden uses "kr". After this setter runs with a project open, CurrencySymbol, both
        /// settings objects and the argument passed to DifferenceTyp all hold "kr" instead of "€".
        /// </summary>
        public bool MarketplaceSweden
        {
            get => _marketplaceSweden;
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Schweden";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);
                        CurrencySymbol = "kr";
                        DifferenceTyp(CurrencySymbol);
                        OpenedProject.Settings.Marketplace = MarketplaceNames.Amazon_AmazonSe;
                        OpenedProjectSettings.Marketplace = MarketplaceNames.Amazon_AmazonSe;
                        OpenedProjectSettings.CurrencySymbol = "kr";
                        OpenedProject.Settings.CurrencySymbol = "kr";
                        SaveProjectSettings();
                    }
                    _marketplaceSweden = value;
                    this.OnPropertyChanged(x => x.MarketplaceSweden);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, "MarketplaceSweden");
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", "MarketplaceSweden");
                    }
                }
            }
        }
        /// <summary>
        /// Poland uses "zł" for the CurrencySymbol property, the DifferenceTyp argument and both
        /// settings objects, with Amazon_AmazonPl as the marketplace.
        /// </summary>
        public bool MarketplacePoland
        {
            get => _marketplacePoland;
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Polen";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);
                        CurrencySymbol = "zł";
                        DifferenceTyp(CurrencySymbol);
                        OpenedProject.Settings.Marketplace = MarketplaceNames.Amazon_AmazonPl;
                        OpenedProjectSettings.Marketplace = MarketplaceNames.Amazon_AmazonPl;
                        OpenedProjectSettings.CurrencySymbol = "zł";
                        OpenedProject.Settings.CurrencySymbol = "zł";
                        SaveProjectSettings();
                    }
                    _marketplacePoland = value;
                    this.OnPropertyChanged(x => x.MarketplacePoland);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, "MarketplacePoland");
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", "MarketplacePoland");
                    }
                }
            }
        }
        public bool MarketplaceEngland
        {
            get => _marketplaceEngland;
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "England";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);
                        // This marketplace uses "£". The same character is written to both
                        // settings objects below and must be kept in step with this one.
                        CurrencySymbol = "£";
                        DifferenceTyp(CurrencySymbol);
                        // This setter's marketplace value is Amazon_AmazonUk, written to both
                        // settings objects just as the currency is.
                        OpenedProject.Settings.Marketplace = MarketplaceNames.Amazon_AmazonUk;
                        OpenedProjectSettings.Marketplace = MarketplaceNames.Amazon_AmazonUk;
                        OpenedProjectSettings.CurrencySymbol = "£";
                        OpenedProject.Settings.CurrencySymbol = "£";
                        SaveProjectSettings();
                    }
                    _marketplaceEngland = value;
                    this.OnPropertyChanged(x => x.MarketplaceEngland);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, "MarketplaceEngland");
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", "MarketplaceEngland");
                    }
                }
            }
        }
        /// <summary>
        /// Belgium takes the same steps, with Amazon_AmazonBe and "€".
        /// </summary>
        public bool MarketplaceBelgium
        {
            get => _marketplaceBelgium;
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Belgien";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);
                        CurrencySymbol = "€";
                        DifferenceTyp(CurrencySymbol);
                        OpenedProject.Settings.Marketplace = MarketplaceNames.Amazon_AmazonBe;
                        OpenedProjectSettings.Marketplace = MarketplaceNames.Amazon_AmazonBe;
                        OpenedProjectSettings.CurrencySymbol = "€";
                        OpenedProject.Settings.CurrencySymbol = "€";
                        SaveProjectSettings();
                    }
                    _marketplaceBelgium = value;
                    this.OnPropertyChanged(x => x.MarketplaceBelgium);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, "MarketplaceBelgium");
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", "MarketplaceBelgium");
                    }
                }
            }
        }
        /// <summary>
        /// Ireland takes the same steps, with Amazon_AmazonIe and "€".
        /// </summary>
        public bool MarketplaceIreland
        {
            get => _marketplaceIreland;
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "Irland";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);
                        CurrencySymbol = "€";
                        DifferenceTyp(CurrencySymbol);
                        OpenedProject.Settings.Marketplace = MarketplaceNames.Amazon_AmazonIe;
                        OpenedProjectSettings.Marketplace = MarketplaceNames.Amazon_AmazonIe;
                        OpenedProjectSettings.CurrencySymbol = "€";
                        OpenedProject.Settings.CurrencySymbol = "€";
                        SaveProjectSettings();
                    }
                    _marketplaceIreland = value;
                    this.OnPropertyChanged(x => x.MarketplaceIreland);
                }
                catch (Exception e)
                {
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, "MarketplaceIreland");
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", "MarketplaceIreland");
                    }
                }
            }
        }
        /// <summary>
        /// The USA traces the same way. With a project open, true leads to CurrencySymbol "$",
        /// DifferenceTyp("$"), Amazon_AmazonUsa and "$" written to both settings objects, a save,
        /// and then _marketplaceUSA set to true.
        /// </summary>
        public bool MarketplaceUSA
        {
            get => _marketplaceUSA;
            set
            {
                try
                {
                    if (OpenedProject != null && value)
                    {
                        DisableMarketplaces();
                        OpenedProjectMartketplace = "USA";
                        this.OnPropertyChanged(x => x.OpenedProjectMartketplace);
                        CurrencySymbol = "$";
                        DifferenceTyp(CurrencySymbol);
                        OpenedProject.Settings.Marketplace = MarketplaceNames.Amazon_AmazonUsa;
                        OpenedProjectSettings.Marketplace = MarketplaceNames.Amazon_AmazonUsa;
                        OpenedProjectSettings.CurrencySymbol = "$";
                        OpenedProject.Settings.CurrencySymbol = "$";
                        SaveProjectSettings();
                    }
                    _marketplaceUSA = value;
                    this.OnPropertyChanged(x => x.MarketplaceUSA);
                }
                catch (Exception e)
                {
                    // Each setter passes its own property name to Logging.WriteLog, so a logged
                    // entry shows which marketplace switch failed.
                    if (OpenedProject != null)
                    {
                        Logging.WriteLog(e, 1, OpenedProjectPath, "MarketplaceUSA");
                    }
                    else
                    {
                        Logging.WriteLog(e, 1, "", "MarketplaceUSA");
                    }

                }
            }
        }
        #endregion

    }
}
