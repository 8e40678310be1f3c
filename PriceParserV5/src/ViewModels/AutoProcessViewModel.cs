using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Mvvm;
using FikaAmazonAPI;
using FikaAmazonAPI.Utils;
using Microsoft.WindowsAPICodePack.Taskbar;
using Microsoft.Win32;
using PriceParser.DBSQLite;
using PriceParser.Helpers;
using PriceParser.ImportExport;
using PriceParser.Model;
using PriceParser.Model.Enums;
using PriceParser.Model.EventArugments;
using PriceParser.Parser;
using PriceParser.Resources;
using WPFLocalizeExtension.Engine;

namespace PriceParser.ViewModels
{
    public class AutoProcessViewModel : INotifyPropertyChanged
    {
        #region Members

        public ObservableCollection<AutoProcessProject> AutoProcessProjects { get; set; }
        private readonly ObservableCollection<AutoProcessProject> _selectedProjects = new ObservableCollection<AutoProcessProject>();
        public ObservableCollection<AutoProcessProject> SelectedProjects
        {
            get { return _selectedProjects; }
        }
        private ObservableCollection<AutoProcessActionLogEntry> _actionLog;

        public ObservableCollection<AutoProcessActionLogEntry> ActionLog
        {
            get { return _actionLog; }
            set
            {
                _actionLog = value;
                OnPropertyChanged(x => x.ActionLog);
            }
        }

        public ICommand AddProjectToProcessCommand { get; set; }
        public ICommand RemoveProjectToProcessCommand { get; set; }
        public ICommand SaveProcessSettingsCommand { get; set; }
        public ICommand OpenProcessSettingsCommand { get; set; }
        public ICommand StartAutoProcessCommand { get; set; }
        public ICommand StopAutoProcessCommand { get; set; }

        public AutoProcessSettings AutoProcessSettings { get; set; }

        public bool AutoProcessOn { get; set; }

        public System.Threading.CancellationTokenSource CancellationTokenSource { get; set; }
        public BackgroundWorker backgroundWorkerAutoProcess { get; set; }

        private int progressProductsCount;
        private System.Resources.ResourceManager rm;
        private System.Resources.ResourceManager rmloc;

        private TaskbarManager Taskbar;
        private AmazonConnection amazonConnection;
        public string Status { get; set; }
        public string OpenProjectName { get; set; }
        public int ProjectFrom { get; set; }
        public int ProjectTo { get; set; }
        public string TimeTotal { get; set; }
        public string TimeToNextTransition { get; set; }
        public int Transition { get; set; }
        public string MessageTop { get; set; }
        public string MessageBottom { get; set; }
        public double ProgressBarValue { get; set; }
        public Project OpenedProject { get; set; }
        public string OpenedProjectPath { get; set; }
        public ObservableCollection<Product> Products { get; set; }
        public ObservableCollection<ProductDetail> ProductDetails { get; set; }
        public ProjectSettings OpenedProjectSettings { get; set; }
        public Shipping OpenedProjectShipping { get; set; }
        public string OpenedProjectName { get; set; }

        public int PDProductCount { get; set; }
        public int PDProductDetailsCount { get; set; }
        public string PDProjectName { get; set; }
        public string PDProjectPath { get; set; }
        public string PDMartketplace { get; set; }

        public event EventHandler AutoProcessFinished;

        public bool IsBatchMode { get; private set; }

        public ObservableCollection<ExportCSVProfile> ExportProfiles { get; private set; }

        public Dispatcher CurrentDispatcher { get; set; }

        #endregion

        #region Constructors

        public AutoProcessViewModel(AmazonConnection amazonConnection)
        {
            AddProjectToProcessCommand = new DelegateCommand(AddProjectToProcess);
            RemoveProjectToProcessCommand = new DelegateCommand(RemoveProject);
            SaveProcessSettingsCommand = new DelegateCommand(SaveProcessSettings);
            OpenProcessSettingsCommand = new DelegateCommand(OpenProcessSettings);
            StartAutoProcessCommand = new DelegateCommand(StartAutoProcess);
            StopAutoProcessCommand = new DelegateCommand(StopAutoProcess);

            AutoProcessProjects = new ObservableCollection<AutoProcessProject>();
            AutoProcessSettings = new AutoProcessSettings();
            AutoProcessSettings.Period3 = true;

            SelectedProjects.CollectionChanged += Selection_CollectionChanged;

            MainWindowViewModel.ProductDeletedEvent += MainWindowViewModelOnProductDeletedEvent;

            if (TaskbarManager.IsPlatformSupported)
            {
                Taskbar = TaskbarManager.Instance;
            }

            Helpers.Logging.InitializeLog();

            rm = new System.Resources.ResourceManager("PriceParser.Resources.StringResources",
    typeof(Resources.StringResources).Assembly);


            rmloc = new System.Resources.ResourceManager("PriceParserV5.Resources.Strings",
                                      Assembly.GetExecutingAssembly());

            Status = rmloc.GetString("AutoProcessView_StatusStopped", LocalizeDictionary.Instance.Culture);
            ExportProfiles = ExportCSVDialogViewModel.LoadProfiles(false);

            this.amazonConnection = amazonConnection;
        }

        #endregion

        #region Methods

        public void StartAutoProcess(bool batchMode)
        {
            if (AutoProcessProjects.Count > 0)
            {
                CancellationTokenSource = new CancellationTokenSource();

                IsBatchMode = batchMode;
                OnPropertyChanged(x => x.IsBatchMode);

                backgroundWorkerAutoProcess = new BackgroundWorker();
                backgroundWorkerAutoProcess.DoWork += DoWorkAutoProcess;
                backgroundWorkerAutoProcess.ProgressChanged += ProgressChangedAutoProcess;
                backgroundWorkerAutoProcess.WorkerReportsProgress = true;
                backgroundWorkerAutoProcess.RunWorkerAsync();
            }
            else
            {
                MessageBox.Show(rmloc.GetString("StartAutoProcessNoProjectText", LocalizeDictionary.Instance.Culture),
                    rmloc.GetString("StartAutoProcessNoProjectTitle", LocalizeDictionary.Instance.Culture),
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
        }

        private void DoWorkAutoProcess(object sender, DoWorkEventArgs e)
        {
            try
            {


                if (TaskbarManager.IsPlatformSupported)
                {
                    Taskbar.SetProgressState(TaskbarProgressBarState.Normal);
                }


                Task.Factory.StartNew((t) =>
                {
                    DateTime startTime = DateTime.Now;
                    while (!CancellationTokenSource.IsCancellationRequested)
                    {
                        Thread.Sleep(1000);

                        TimeSpan timeSpan = DateTime.Now - startTime;

                        TimeTotal = string.Format(rmloc.GetString("AutoProcessView_TimeTotalFormat", LocalizeDictionary.Instance.Culture), timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                        OnPropertyChanged(x => x.TimeTotal);
                    }

                }, CancellationTokenSource);

                IOrderedEnumerable<AutoProcessProject> appsOrdered = AutoProcessProjects.OrderBy(x => x.OrderNumber);

                AutoProcessOn = true;
                Transition = 0;

                //Autoprozess Schleife
                while (!CancellationTokenSource.IsCancellationRequested)
                {
                    DateTime startTransition = DateTime.Now;

                    if (!IsBatchMode)
                    {
                        TimeSpan gesamtzeit = UseFullMethods.GetTimeSpanForPeriod(AutoProcessSettings);
                        TimeSpan aktuell = DateTime.Now - startTransition;
                        TimeSpan spanBis = gesamtzeit - aktuell;
                        DateTime nextTransition = DateTime.Now + spanBis;

                        TimeToNextTransition = rmloc.GetString("AutoProcessView_EarliestAt", LocalizeDictionary.Instance.Culture) + nextTransition.ToString("dd.MM.yyyy HH:mm:ss");
                        OnPropertyChanged(x => x.TimeToNextTransition);
                    }

                    Transition++;
                    OnPropertyChanged(x => x.Transition);

                    Status = rmloc.GetString("AutoProcessView_StatusStarted", LocalizeDictionary.Instance.Culture);
                    OnPropertyChanged(x => x.Status);

                    ProjectTo = appsOrdered.Count();
                    ProjectFrom = 0;
                    OnPropertyChanged(x => x.ProjectTo);

                    foreach (AutoProcessProject AutoProject in appsOrdered)
                    {
                        try
                        {
                            ProjectFrom++;
                            OnPropertyChanged(x => x.ProjectFrom);

                            OpenedProjectName = AutoProject.ProjectName;
                            OnPropertyChanged(x => x.OpenedProjectName);

                            OpenedProjectPath = AutoProject.ProjectPath;

                            if (OpenProject(AutoProject))
                            {
                                amazonConnection = new AmazonConnection(
                                    new AmazonCredential
                                    {
                                        AccessKey = "<AWS_ACCESS_KEY>",
                                        SecretKey = "<AWS_SECRET_KEY>",
                                        RoleArn = "<AWS_ROLE_ARN>",
                                        ClientId = "<LWA_CLIENT_ID>",
                                        ClientSecret = "<LWA_CLIENT_SECRET>",
                                        RefreshToken = OpenedProject.Settings.AuthToken,
                                        MarketPlace = MarketPlace.GetMarketPlaceByID(UseFullMethods.GetMarketplaceID(OpenedProject.Settings.Marketplace))
                                    });

                                AmazonSpApiCompareProducts amazonAPI;
                                amazonAPI = new AmazonSpApiCompareProducts(OpenedProjectSettings, OpenedProjectShipping, "0,1",
                                    Products, OpenedProjectPath, amazonConnection);

                                Console.WriteLine("Autoprozess-Start: " + DateTime.Now.ToString());
                                List<ResultPlausibilityCheck> ResultsPC = PausibilityCheck.CheckMinMaxMiddlePrice(Products.ToList());
                                int countPC = ResultsPC.FindAll(r => r.Typ == ResultTypsPlausibilityCheck.Error).Count;
                                string strPC = "";
                                foreach (var erg in ResultsPC)
                                {
                                    if (erg.Typ == ResultTypsPlausibilityCheck.Error)
                                    {
                                        strPC = strPC + erg.Asin + ";" + erg.Sku + ";" + erg.Comment + "\n";
                                    }
                                }
                                if (countPC > 0)
                                {
                                    Helpers.Logging.WriteLog(null, 1, OpenedProjectPath, "Im Autoprozess hatte die Projektdatei noch " + countPC.ToString() + " Fehler beim Plausibilitätscheck!", strPC);
                                }

                                if (!CancellationTokenSource.IsCancellationRequested)
                                {
                                    backgroundWorkerAutoProcess.ReportProgress(5,
                                        new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + AutoProject.ProjectName,
                                        rmloc.GetString("AutoProcessView_Msg_ComparingWithAmazon", LocalizeDictionary.Instance.Culture),
                                        40));
                                    Parse(amazonAPI);

                                    if (OpenedProject.Settings.ParseMethodeAmazon && amazonAPI != null && !CancellationTokenSource.IsCancellationRequested)
                                    {

                                        while (!amazonAPI.ParsingFinished)
                                        {
                                            Thread.Sleep(5000);
                                        }
                                    }

                                    Console.WriteLine("Autoprozess-Export: " + DateTime.Now.ToString());
                                    if (!CancellationTokenSource.IsCancellationRequested)
                                    {
                                        ExportCSVProfile profile = string.IsNullOrEmpty(AutoProject.ExportProfile)
                                            ? null
                                            : ExportProfiles.FirstOrDefault(x => string.Equals(x.ProfileName,
                                                AutoProject.ExportProfile, StringComparison.CurrentCultureIgnoreCase));

                                        if (IsBatchMode)
                                        {
                                            backgroundWorkerAutoProcess.ReportProgress(5,
                                                new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + AutoProject.ProjectName,
                                                rmloc.GetString("AutoProcessView_Msg_ExportingData", LocalizeDictionary.Instance.Culture),
                                                80));

                                            if (!string.IsNullOrEmpty(AutoProject.PathExport))
                                            {
                                                Directory.CreateDirectory(AutoProject.PathExport);

                                                try
                                                {
                                                    ObservableCollection<Product> exports = new ObservableCollection<Product>();
                                                    foreach (var product in Products)
                                                    {
                                                        if (AutoProject.ExportsWithAllData)
                                                        {
                                                            exports.Add(product);
                                                        }
                                                        else if (product.Synchronize)
                                                        {
                                                            exports.Add(product);
                                                        }
                                                    }

                                                    var csvExport = new CSVExport(exports);
                                                    File.WriteAllText(Path.Combine(AutoProject.PathExport, AutoProject.ProjectName + "_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".csv"), profile == null
                                                            ? csvExport.Export(AutoProject.Marketplace, false)
                                                            : csvExport.ExportUserDefined(AutoProject.Marketplace, profile), Encoding.UTF8);

                                                    backgroundWorkerAutoProcess.ReportProgress(5,
                                                    new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + AutoProject.ProjectName,
                                                    rmloc.GetString("AutoProcessView_Msg_DataExported", LocalizeDictionary.Instance.Culture),
                                                    100));
                                                }

                                                catch (Exception ex)
                                                {
                                                    Logging.WriteLog(ex, 2, OpenedProjectPath, "Fehler im automatischen Prozess", "Fehler beim Export in eine Datei!");
                                                    backgroundWorkerAutoProcess.ReportProgress(5,
                                                        new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + AutoProject.ProjectName,
                                                        rmloc.GetString("AutoProcessView_Msg_ExportError", LocalizeDictionary.Instance.Culture),
                                                        100));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            backgroundWorkerAutoProcess.ReportProgress(5,
                                            new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + AutoProject.ProjectName,
                                            rmloc.GetString("AutoProcessView_Msg_TransferringToAmazon", LocalizeDictionary.Instance.Culture),
                                            80));

                                            int quantityExport = 0;
                                            int exportID = -1;
                                            quantityExport = ExportDataToAmazon(out exportID);

                                            if (AutoProject.ExportsToFile && !string.IsNullOrEmpty(AutoProject.PathExport))
                                            {
                                                Directory.CreateDirectory(AutoProject.PathExport);

                                                try
                                                {
                                                    ObservableCollection<Product> exports = new ObservableCollection<Product>();
                                                    foreach (var product in Products)
                                                    {
                                                        if (AutoProject.ExportsWithAllData)
                                                        {
                                                            exports.Add(product);
                                                        }
                                                        else if (product.Synchronize)
                                                        {
                                                            exports.Add(product);
                                                        }
                                                    }

                                                    var csvExport = new CSVExport(exports);
                                                    File.WriteAllText(Path.Combine(AutoProject.PathExport, "ExportDatenAnAmazon" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".csv"),
                                                        profile == null
                                                        ? csvExport.Export(AutoProject.Marketplace, false)
                                                        : csvExport.ExportUserDefined(AutoProject.Marketplace, profile), Encoding.UTF8);
                                                }

                                                catch (Exception ex)
                                                {
                                                    Logging.WriteLog(ex, 2, OpenedProjectPath, "Fehler im automatischen Prozess", "Fehler beim Export in eine Datei!");
                                                    backgroundWorkerAutoProcess.ReportProgress(5,
                                                        new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + AutoProject.ProjectName,
                                                        rmloc.GetString("AutoProcessView_Msg_ExportError", LocalizeDictionary.Instance.Culture),
                                                        90));
                                                    Thread.Sleep(30000);
                                                }
                                            }

                                            Thread.Sleep(1000);
                                            if (quantityExport == 0)
                                            {
                                                CurrentDispatcher.Invoke(new Action(() =>
                                                {
                                                    Helpers.Logging.WriteLog(AutoProject.ProjectName, AutoProject.ProjectPath, "Kein Export nach Amazon notwendig", exportID);
                                                }), DispatcherPriority.Send);

                                                backgroundWorkerAutoProcess.ReportProgress(5,
                                                    new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + AutoProject.ProjectName,
                                                    rmloc.GetString("AutoProcessView_Msg_NoExportNeeded", LocalizeDictionary.Instance.Culture),
                                                    100));
                                            }

                                            else
                                            {
                                                CurrentDispatcher.Invoke(new Action(() =>
                                                {
                                                    Helpers.Logging.WriteLog(AutoProject.ProjectName, AutoProject.ProjectPath, "Geladene Produkte: " + Products.Count + Environment.NewLine +
                                                    "Anzahl exportierter Preise: " + quantityExport, exportID);
                                                }), DispatcherPriority.Send);

                                                backgroundWorkerAutoProcess.ReportProgress(5,
                                                    new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + AutoProject.ProjectName,
                                                    string.Format(rmloc.GetString("AutoProcessView_Msg_RecordsTransferredFormat", LocalizeDictionary.Instance.Culture), quantityExport),
                                                    100));
                                            }
                                        }
                                    }
                                }

                            }

                            else
                            {
                                Helpers.Logging.WriteLog(AutoProject.ProjectName, AutoProject.ProjectPath,
                                    "Fehler beim öffnen des Projekts" + Environment.NewLine +
                                    "Sollte sich dieses wiederholen wenden Sie sich bitte an den Hersteller!", -1);
                            }
                        }
                        catch (Exception ex)
                        {
                            CurrentDispatcher.Invoke(new Action(() =>
                            {
                                Helpers.Logging.WriteLog(ex, 1, OpenedProjectPath);
                                Helpers.Logging.WriteLog(AutoProject.ProjectName, AutoProject.ProjectPath,
                                    "Fehler beim Projekt" + Environment.NewLine +
                                    "Sollte sich dieses wiederholen wenden Sie sich bitte an den Hersteller!", -1);
                            }), DispatcherPriority.Send);


                            backgroundWorkerAutoProcess.ReportProgress(5,
                                new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + AutoProject.ProjectName,
                                rmloc.GetString("AutoProcessView_Msg_AmazonError", LocalizeDictionary.Instance.Culture),
                                100));

                            Thread.Sleep(new TimeSpan(0, 3, 0));
                        }
                    }

                    //Wenn manuell Synchronisierung nur einmal ausführen und dann Schleife verlassen
                    if (IsBatchMode)
                    {
                        StopAutoProcess();
                        break;
                    }

                    TimeSpan start = DateTime.Now - startTransition;
                    TimeSpan wait = UseFullMethods.GetTimeSpanForPeriod(AutoProcessSettings);

                    while (start < wait)
                    {
                        if (TaskbarManager.IsPlatformSupported)
                        {
                            Taskbar.SetProgressState(TaskbarProgressBarState.Paused);
                        }
                        Thread.Sleep(1000);
                        start = DateTime.Now - startTransition;

                        if (CancellationTokenSource.IsCancellationRequested)
                        {
                            break;
                        }
                    }
                }

                AutoProcessOn = false;

                if (TaskbarManager.IsPlatformSupported)
                {
                    Taskbar.SetProgressState(TaskbarProgressBarState.NoProgress);
                }

                AutoProcessFinished?.Invoke(this, EventArgs.Empty);
            }

            catch (Exception ex)
            {
                CurrentDispatcher.Invoke(new Action(() =>
                {
                    if (OpenedProject != null)
                    {
                        Helpers.Logging.WriteLog(ex, 1, OpenedProjectPath, "Autoprozess");
                    }

                    else
                    {
                        Helpers.Logging.WriteLog(ex, 1, "", "Autoprozess");
                    }

                    Helpers.Logging.WriteLog("", "", "Komplettabruch des Autoprozess wegen Fehler." + Environment.NewLine +
                        "Sollte sich dieses wiederholen wenden Sie sich bitte an den Hersteller!", -1);
                }), DispatcherPriority.Send);


                AutoProcessOn = false;

                if (TaskbarManager.IsPlatformSupported)
                {
                    Taskbar.SetProgressState(TaskbarProgressBarState.Error);
                }

                AutoProcessFinished?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ProgressChangedAutoProcess(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState != null && e.UserState.GetType() == typeof(SetAutoProcess))
            {
                SetAutoProcess sap = (SetAutoProcess)e.UserState;
                MessageTop = sap.MessageTop;
                MessageBottom = sap.MessageBottom;
                ProgressBarValue = sap.ProgressBar;

                OnPropertyChanged(x => x.MessageTop);
                OnPropertyChanged(x => x.MessageBottom);
                OnPropertyChanged(x => x.ProgressBarValue);

                if (TaskbarManager.IsPlatformSupported)
                {
                    Taskbar.SetProgressValue((int)ProgressBarValue, 100);
                }
            }
        }

        private void ChangeProcent(object sender, ChangeProcentEventArgs cpea)
        {
            progressProductsCount += (int)cpea.Steps;

            int Max = Products.Count;

            if (Max < progressProductsCount)
            {
                progressProductsCount = Max;
            }

            MessageBottom = String.Format(rmloc.GetString("AutoProcessView_ProductsComparedFormat", LocalizeDictionary.Instance.Culture), progressProductsCount, Max);
            OnPropertyChanged(x => x.MessageBottom);
        }

        private void ChangeProgress(object sender, ChangeProgressEventArgs cpea)
        {
            MessageTop = cpea.MessageTop;
            MessageBottom = cpea.MessageBottom;
            ProgressBarValue = cpea.ProgressBar;

            OnPropertyChanged(x => x.MessageTop);
            OnPropertyChanged(x => x.MessageBottom);
            OnPropertyChanged(x => x.ProgressBarValue);
        }

        private void StartAutoProcess()
        {
            StartAutoProcess(false);
        }

        private void StopAutoProcess()
        {
            AutoProcessOn = false;
            CancellationTokenSource.Cancel();
        }

        private bool OpenProject(AutoProcessProject app)
        {
            try
            {
                progressProductsCount = 0;

                backgroundWorkerAutoProcess.ReportProgress(0,
                    new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + app.ProjectName,
                    rmloc.GetString("AutoProcessView_Msg_LoadingProject", LocalizeDictionary.Instance.Culture),
                    10));

                PriceParserDB db = new PriceParserDB(app.ProjectPath);
                OpenedProject = new Project();
                OpenedProject.ProjectPath = OpenedProjectPath;
                OnPropertyChanged("OpenedProjectPath");

                if (IsBatchMode)
                {
                    if (AutoProcessOn && !CancellationTokenSource.IsCancellationRequested)
                    {
                        backgroundWorkerAutoProcess.ReportProgress(0,
                        new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + app.ProjectName,
                        rmloc.GetString("AutoProcessView_Msg_LoadingProductImport", LocalizeDictionary.Instance.Culture),
                        10));

                        ImportProducts(app);
                    }
                }

                else
                {
                    if (AutoProcessOn && !CancellationTokenSource.IsCancellationRequested)
                    {
                        backgroundWorkerAutoProcess.ReportProgress(0,
                        new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + app.ProjectName,
                        rmloc.GetString("AutoProcessView_Msg_LoadingProducts", LocalizeDictionary.Instance.Culture),
                        15));

                        LoadProducts(db);
                    }

                    if (AutoProcessOn && !CancellationTokenSource.IsCancellationRequested)
                    {
                        backgroundWorkerAutoProcess.ReportProgress(0,
                        new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + app.ProjectName,
                        rmloc.GetString("AutoProcessView_Msg_LoadingProductDetails", LocalizeDictionary.Instance.Culture),
                        15));

                        LoadProductDetails(db);
                    }

                    if (AutoProcessOn && !CancellationTokenSource.IsCancellationRequested)
                    {
                        backgroundWorkerAutoProcess.ReportProgress(0,
                        new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + app.ProjectName,
                        rmloc.GetString("AutoProcessView_Msg_AssignDetails", LocalizeDictionary.Instance.Culture),
                        20));

                        ModelHelper.AssignDetailsToProduct(Products, ProductDetails);
                        OnPropertyChanged(x => x.Products);
                    }

                    if (AutoProcessOn && !CancellationTokenSource.IsCancellationRequested && app.ImportPriceRules)
                    {
                        backgroundWorkerAutoProcess.ReportProgress(0,
                        new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + app.ProjectName,
                        rmloc.GetString("AutoProcessView_Msg_ImportingPriceRules", LocalizeDictionary.Instance.Culture),
                        25));

                        ImportPriceRules(app);
                    }
                }

                if (AutoProcessOn && !CancellationTokenSource.IsCancellationRequested)
                {
                    backgroundWorkerAutoProcess.ReportProgress(0,
                        new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + app.ProjectName,
                        rmloc.GetString("AutoProcessView_Msg_LoadingSettings", LocalizeDictionary.Instance.Culture),
                        30));

                    OpenedProject.Settings = db.GetProjectSettings();

                    if (OpenedProject.Settings == null) return false;

                    OpenedProjectSettings = OpenedProject.Settings;
                    OnPropertyChanged("OpenedProjectSettings");

                    string[] Namen = OpenedProjectPath.Split('\\');
                    OpenedProjectName = Path.GetFileNameWithoutExtension(Namen[Namen.Length - 1]);

                    OnPropertyChanged("OpenedProjectName");
                    OpenedProject.Settings.ProjectName = OpenedProjectName;
                    OpenedProject.Shipping = db.GetShipping();

                    if (OpenedProject.Shipping == null)
                    {
                        OpenedProject.Shipping = new Shipping();
                    }
                    OpenedProjectShipping = OpenedProject.Shipping;

                    int? p = db.GetMarketplace();

                    if (p != null && p > 0)
                        OpenedProject.Settings.Marketplace = (int)p;
                }

                if (AutoProcessOn && !CancellationTokenSource.IsCancellationRequested)
                {
                    backgroundWorkerAutoProcess.ReportProgress(0,
                    new SetAutoProcess(rmloc.GetString("AutoProcessView_ProjectColon", LocalizeDictionary.Instance.Culture) + app.ProjectName,
                    rmloc.GetString("AutoProcessView_Msg_ProjectLoaded", LocalizeDictionary.Instance.Culture),
                    35));
                }

                else
                {
                    OpenedProject = null;
                }

                CurrentDispatcher.Invoke(new Action(() =>
                {
                    Helpers.Logging.WriteLog("Projekt geöffnet", OpenedProjectPath, "Anzahl Produkte: " + Products.Count + Environment.NewLine +
                        "Anzahl Produktdetails: " + ProductDetails.Count + Environment.NewLine +
                        "Marktplatz: " + OpenedProjectSettings.Marketplace);
                }), DispatcherPriority.Send);

                return true;
            }

            catch (Exception ex)
            {
                CurrentDispatcher.Invoke(new Action(() =>
                {
                    Helpers.Logging.WriteLog(ex, 1, OpenedProjectPath);
                }), DispatcherPriority.Send);

                return false;
            }
        }

        private void LoadProducts(PriceParserDB db)
        {
            Products = db.GetProducts();

            foreach (var p in Products)
            {
                p.SavedInDB = true;
                p.LowestPrice = 0;
                p.LowestPriceSellerFBA = false;
                p.LowestPriceShipping = 0;
                p.SoleSeller = false;
                p.NewPrice = 0;
                p.PriceAdjustment = 0;
                p.Synchronize = false;
            }

            if (OpenedProject.Products == null || OpenedProject.Products.Count == 0)
                OpenedProject.Products = Products;

            OnPropertyChanged("Products");
        }

        private void ImportProducts(AutoProcessProject app)
        {
            CSVImport csv = new CSVImport();
            bool Succes;
            ObservableCollection<Product> Products = csv.Import(app.PathImport, ImportModeCSV.OverwriteProductsAndProductDetails, out Succes);

            foreach (var p in Products)
            {
                p.SavedInDB = true;
                p.LowestPrice = 0;
                p.LowestPriceSellerFBA = false;
                p.LowestPriceShipping = 0;
                p.SoleSeller = false;
                p.NewPrice = 0;
                p.PriceAdjustment = 0;
                p.Synchronize = false;

                try
                {
                    decimal PurchasePrice;
                    decimal.TryParse(p.PurchasePrice,
                                     NumberStyles.Currency, CultureInfo.GetCultureInfo("de-DE"),
                                             out PurchasePrice);

                    decimal MaxPrice;
                    decimal.TryParse(p.MaxPrice,
                                     NumberStyles.Currency, CultureInfo.GetCultureInfo("de-DE"),
                                             out MaxPrice);

                    decimal MinPrice;
                    decimal.TryParse(p.MinPrice,
                                     NumberStyles.Currency, CultureInfo.GetCultureInfo("de-DE"),
                                             out MinPrice);

                    decimal MiddlePrice;
                    decimal.TryParse(p.MiddlePrice,
                                     NumberStyles.Currency, CultureInfo.GetCultureInfo("de-DE"),
                                             out MiddlePrice);

                    Product prod = Products.FirstOrDefault(x => x.cSellerSKU == p.cSellerSKU);

                    if (prod != null)
                    {
                        ProductDetail pd;
                        if (prod.ProductDetails != null)
                        {
                            pd = prod.ProductDetails;
                            pd.MinPrice = MinPrice;
                            pd.MaxPrice = MaxPrice;
                            pd.MiddlePrice = MiddlePrice;
                            pd.PurchasePrice = PurchasePrice;
                        }

                        else
                        {
                            pd = new ProductDetail(p.Asin, p.cSellerSKU, MinPrice, MaxPrice, MiddlePrice, PurchasePrice, 0);
                        }

                        prod.ProductDetails = pd;
                        prod.HasProductDetails = true;
                    }
                }

                catch (Exception ex)
                {
                    Helpers.Logging.WriteLog(ex, 2, OpenedProjectPath, "Fehler beim Import der Daten", "ImportProducts in AutoProcessViewModel", "SKU: " + p.cSellerSKU);
                }
            }

            this.Products = Products;
            OnPropertyChanged("Products");
            OpenedProject.Products = Products;

            this.ProductDetails = new ObservableCollection<ProductDetail>(Products.Select(x => x.ProductDetails).OfType<ProductDetail>());
            OpenedProject.ProductDetails = this.ProductDetails;
        }

        private void ImportPriceRules(AutoProcessProject app)
        {
            CSVImport csv = new CSVImport();
            bool Succes;

            ObservableCollection<Product> priceRules = csv.Import(app.PathImportPriceRule, ImportModeCSV.OverwritePriceRulesInProductDetails, out Succes);

            PriceParserDB db = new PriceParserDB(OpenedProjectPath);

            foreach (var pr in priceRules)
            {
                try
                {
                    decimal PurchasePrice;
                    decimal.TryParse(pr.PurchasePrice,
                                                NumberStyles.Currency, CultureInfo.GetCultureInfo("de-DE"),
                                                        out PurchasePrice);

                    decimal MaxPrice;
                    decimal.TryParse(pr.MaxPrice,
                                     NumberStyles.Currency, CultureInfo.GetCultureInfo("de-DE"),
                                             out MaxPrice);

                    decimal MinPrice;
                    decimal.TryParse(pr.MinPrice,
                                     NumberStyles.Currency, CultureInfo.GetCultureInfo("de-DE"),
                                             out MinPrice);

                    decimal MiddlePrice;
                    decimal.TryParse(pr.MiddlePrice,
                                     NumberStyles.Currency, CultureInfo.GetCultureInfo("de-DE"),
                                             out MiddlePrice);

                    if (PurchasePrice != 0 && MaxPrice != 0 && MinPrice != 0)
                    {
                        var sameProducts = Products.Where(pro => pro.cSellerSKU == pr.cSellerSKU);
                        if (sameProducts.Count() > 0)
                        {
                            var firstProduct = sameProducts.First(); //bei einer Datei mit unterschiedlichen Preisen muss DISTINCT sku aufgerufen werden
                            ProductDetail pd = null;

                            if (firstProduct.ProductDetails != null)
                            {
                                pd = firstProduct.ProductDetails;
                                pd.MinPrice = MinPrice;
                                pd.MaxPrice = MaxPrice;
                                pd.MiddlePrice = MiddlePrice;
                                pd.PurchasePrice = PurchasePrice;
                            }

                            else
                            {
                                pd = new ProductDetail(
                                    pr.Asin,
                                    pr.cSellerSKU,
                                    MinPrice,
                                    MaxPrice,
                                    MiddlePrice,
                                    PurchasePrice,
                                    0
                                    );
                            }

                            db.InsertProductDetails(pd);
                            firstProduct.ProductDetails = pd;
                            firstProduct.HasProductDetails = true;
                        }
                    }
                }

                catch (Exception ex)
                {
                    Helpers.Logging.WriteLog(ex, 2, OpenedProjectPath, "Fehler beim Import der Price Rule Daten", "ImportPriceRuleData in AutoProcessViewModel", "SKU: " + pr.cSellerSKU);
                }
            }
        }

        private void LoadProductDetails(PriceParserDB db)
        {
            ProductDetails = db.GetProductsDetails();

            if (ProductDetails != null)
                OpenedProject.ProductDetails = ProductDetails;

            else
                OpenedProject.ProductDetails = new ObservableCollection<ProductDetail>();
        }

        private void Parse(AmazonSpApiCompareProducts amazonAPI)
        {
            try
            {
                if (amazonAPI != null)
                {
                    amazonAPI.ChangeProgressEvent += ChangeProgress;
                    amazonAPI.ChangeProcentEvent += ChangeProcent;
                }

                var ct = new CancellationTokenSource();

                Task.Factory.StartNew(p =>
                {
                    amazonAPI.StartParsing(false);
                }, ct.Token);
            }

            catch (Exception ex)
            {
                Helpers.Logging.WriteLog(ex, 1, OpenedProjectPath);
            }
        }

        public void UpdateProduct(object sender, UpdateProductEventArgs e)
        {
            if (e.CheapestProduct)
            {
                foreach (var p in Products)
                {
                    if (p.cSellerSKU == e.ProductToUpdate.cSellerSKU)
                    {
                        p.Name = e.ProductToUpdate.Name;
                        p.MyShipping = e.ProductToUpdate.MyShipping;
                        p.LowestPrice = e.ProductToUpdate.LowestPrice;
                        p.LowestPriceShipping = e.ProductToUpdate.LowestPriceShipping;
                        p.Quantity = e.ProductToUpdate.Quantity;
                        p.NewPrice = e.ProductToUpdate.NewPrice;
                        p.Verkaeufer = e.ProductToUpdate.Verkaeufer;
                        p.PriceAdjustment = e.ProductToUpdate.PriceAdjustment;
                        p.Differenzpreis = Math.Round(e.ProductToUpdate.Differenzpreis, 2);
                        p.DifferenzpreisInProzent = Math.Round(e.ProductToUpdate.DifferenzpreisInProzent);
                        p.SoleSeller = false;
                        p.Synchronize = e.ProductToUpdate.Synchronize;
                        p.LastUpdated = DateTime.UtcNow;
                        break;
                    }
                }
            }

            else
            {
                foreach (var p in Products)
                {
                    if (p.cSellerSKU == e.ProductToUpdate.cSellerSKU)
                    {
                        p.Name = e.ProductToUpdate.Name;
                        p.MyPrice = Math.Round(e.ProductToUpdate.MyPrice, 2);
                        p.MyShipping = e.ProductToUpdate.MyShipping;
                        p.Quantity = e.ProductToUpdate.Quantity;

                        if (e.ProductToUpdate.NewPrice > 0)
                        {
                            p.NewPrice = e.ProductToUpdate.NewPrice;
                        }

                        else
                        {
                            p.NewPrice = 0;
                        }

                        p.Verkaeufer = "-";
                        p.PriceAdjustment = 0;
                        p.SoleSeller = true;

                        if (e.ProductToUpdate.NewPrice > 0)
                        {
                            p.Synchronize = true;
                        }
                        else
                        {
                            p.Synchronize = false;
                        }

                        break;
                    }
                }
            }
        }

        private int ExportDataToAmazon(out int exportID)
        {
            exportID = -1;

            try
            {
                if (OpenedProjectSettings != null && OpenedProjectSettings.Marketplace >= 1)
                {
                    string marketplaceID = UseFullMethods.GetMarketplaceID(OpenedProjectSettings.Marketplace);
                    StringBuilder sb = new StringBuilder();
                    sb.Append("sku\tprice\n");
                    int Quantity;

                    if (OpenedProjectSettings.ExportAll0NewPriceAsWithMyPrice)
                    {
                        foreach (var product in Products)
                        {
                            product.Synchronize = true;
                        }
                    }

                    Quantity = CreateExportStringForAmazon(marketplaceID, sb);

                    if (Quantity > 0)
                    {
                        AmazonService.ExportToAmazon(amazonConnection, OpenedProjectSettings, OpenedProjectSettings.TraderID, "", Products);
                        PriceParserDB db = new PriceParserDB(OpenedProject.ProjectPath);
                        byte[] Zip = UseFullMethods.Compress(UseFullMethods.StringToByteArray(sb.ToString()));
                        exportID = db.InsertExportToAmazonData(Zip, DateTime.Now, OpenedProjectSettings.TraderID, marketplaceID, "", 1);

                        Thread.Sleep(5000);
                        UpdateMyPriceAfterExportToAmazon(marketplaceID);

                        if (backgroundWorkerAutoProcess != null && !AutoProcessOn)
                        {
                            backgroundWorkerAutoProcess.ReportProgress(0,
                            new SetAutoProcess()
                            {
                                ProgressBar = 100,
                                MessageBottom = "Es wurden " + Quantity + " Datensätze nach Amazon übertragen!"
                            });
                        }
                    }

                    return Quantity;
                }

                else
                {
                    Helpers.Logging.WriteLog(new Exception(), 2, OpenedProjectPath, "Marktplatz konnte nicht ausgelesen werden aus Projektdatei. Kein Export nach Amazon Möglich beim AutoProzess!");
                    return 0;
                }
            }

            catch (Exception ex)
            {
                Helpers.Logging.WriteLog(ex, 2, OpenedProjectPath, "Export nach Amazon");

                if (OpenedProjectSettings.AccessKey == "" || OpenedProjectSettings.AccessKey == null || OpenedProjectSettings.SecretKey == "" || OpenedProjectSettings.SecretKey == null ||
                OpenedProjectSettings.TraderID == "" || OpenedProjectSettings.TraderID == null)
                {
                    backgroundWorkerAutoProcess.ReportProgress(0,
                    new SetAutoProcess()
                    {
                        ProgressBar = 100,
                        MessageBottom = rmloc.GetString("AutoProcessView_Msg_NoAmazonCredentials", LocalizeDictionary.Instance.Culture),
                        MessageTop = rmloc.GetString("AutoProcessView_Msg_NoAmazonData", LocalizeDictionary.Instance.Culture)
                    });
                }

                else
                {
                    backgroundWorkerAutoProcess.ReportProgress(0,
                    new SetAutoProcess()
                    {
                        ProgressBar = 100,
                        MessageBottom = rmloc.GetString("AutoProcessView_Msg_NoDataTransferred", LocalizeDictionary.Instance.Culture),
                        MessageTop = rmloc.GetString("AutoProcessView_Msg_ExportFailed", LocalizeDictionary.Instance.Culture)
                    });
                }

                return 0;
            }
        }

        private int CreateExportStringForAmazon(string marketplaceID, StringBuilder sb)
        {
            int Quantity = 0;

            foreach (var p in Products)
            {
                if (p.Synchronize)
                {
                    if (!OpenedProjectSettings.ParseMethodeWebside ||
                        !OpenedProjectSettings.ExportNoSellerNameNoExport ||
                        OpenedProjectSettings.ParseMethodeWebside && OpenedProjectSettings.ExportNoSellerNameNoExport &&
                        p.Verkaeufer != "" && p.Verkaeufer != null && p.Verkaeufer.Trim() != StringResources.NoSellerName)
                    {
                        string NeuerPreis = "";
                        if (marketplaceID == Marketplaces.MarketplaceEngland || marketplaceID == Marketplaces.MarketplaceUSA)
                        {
                            NeuerPreis = p.NewPrice.ToString("F", CultureInfo.CreateSpecificCulture("en-GB"));
                        }
                        else
                        {
                            NeuerPreis = p.NewPrice.ToString("F", CultureInfo.CreateSpecificCulture("de-DE"));
                        }

                        if (OpenedProjectSettings.ExportNo0NewPrice && p.NewPrice != 0)
                        {
                            sb.Append(p.cSellerSKU + "\t" + NeuerPreis + Environment.NewLine);
                            Quantity++;
                        }
                        if (OpenedProjectSettings.ExportAll0NewPriceAsWithOldPrice)
                        {
                            if (p.NewPrice != 0)
                            {
                                sb.Append(p.cSellerSKU + "\t" + NeuerPreis + Environment.NewLine);
                            }
                            else
                            {
                                sb.Append(p.cSellerSKU + "\t" + p.MyPrice.ToString() + Environment.NewLine);
                            }
                            Quantity++;
                        }
                        if (OpenedProjectSettings.ExportAll0NewPriceAs0 && p.NewPrice != 0)
                        {
                            sb.Append(p.cSellerSKU + "\t" + NeuerPreis + Environment.NewLine);
                            Quantity++;
                        }
                        if (OpenedProjectSettings.ExportAll0NewPriceAsWithMyPrice)
                        {
                            if (p.NewPrice != 0)
                            {
                                sb.Append(p.cSellerSKU + "\t" + NeuerPreis + Environment.NewLine);
                            }
                            else
                            {
                                string PreisExport = "";
                                if (marketplaceID == Marketplaces.MarketplaceEngland || marketplaceID == Marketplaces.MarketplaceUSA)
                                {
                                    PreisExport = p.MyPrice.ToString("F", CultureInfo.CreateSpecificCulture("en-GB"));
                                }
                                else
                                {
                                    PreisExport = p.MyPrice.ToString("F", CultureInfo.CreateSpecificCulture("de-DE"));
                                }
                                sb.Append(p.cSellerSKU + "\t" + PreisExport + Environment.NewLine);
                            }
                            Quantity++;
                        }
                    }
                }
            }

            return Quantity;
        }

        private void UpdateMyPriceAfterExportToAmazon(string marketplaceID)
        {
            ObservableCollection<Product> updateSynchronizedProducts = new ObservableCollection<Product>();

            foreach (var p in Products)
            {
                if (p.Synchronize)
                {
                    if (!OpenedProjectSettings.ParseMethodeWebside ||
                        !OpenedProjectSettings.ExportNoSellerNameNoExport ||
                        OpenedProjectSettings.ParseMethodeWebside && OpenedProjectSettings.ExportNoSellerNameNoExport &&
                        p.Verkaeufer != "" && p.Verkaeufer != null && p.Verkaeufer.Trim() != StringResources.NoSellerName)
                    {
                        string PreisNeu = "";
                        if (marketplaceID == Marketplaces.MarketplaceEngland || marketplaceID == Marketplaces.MarketplaceUSA)
                        {
                            PreisNeu = p.NewPrice.ToString("F", CultureInfo.CreateSpecificCulture("en-GB"));
                        }
                        else
                        {
                            PreisNeu = p.NewPrice.ToString("F", CultureInfo.CreateSpecificCulture("de-DE"));
                        }

                        if (OpenedProjectSettings.ExportNo0NewPrice && p.NewPrice != 0)
                        {
                            p.MyPrice = p.NewPrice;
                        }
                        if (OpenedProjectSettings.ExportAll0NewPriceAsWithOldPrice && p.NewPrice != 0)
                        {
                            p.MyPrice = p.NewPrice;
                        }
                        if (OpenedProjectSettings.ExportAll0NewPriceAs0 && p.NewPrice != 0)
                        {
                            p.MyPrice = p.NewPrice;
                        }
                        if (OpenedProjectSettings.ExportAll0NewPriceAsWithMyPrice && p.NewPrice != 0)
                        {
                            p.MyPrice = p.NewPrice;
                        }
                    }

                    updateSynchronizedProducts.Add(p);
                }
            }

            PriceParserDB db = new PriceParserDB(OpenedProjectPath);
            db.UpdateProducts(updateSynchronizedProducts);
        }

        public void Selection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BackgroundWorker SelectionChanged = new BackgroundWorker();
            SelectionChanged.DoWork += DoWorkSelectionChanged;
            SelectionChanged.RunWorkerAsync();
        }

        private void MainWindowViewModelOnProductDeletedEvent(object sender, ProductDeleteEventArgs productDeleteEventArgs)
        {
            DoWorkSelectionChanged(sender, new DoWorkEventArgs(productDeleteEventArgs));
        }

        private void DoWorkSelectionChanged(object sender, DoWorkEventArgs e)
        {
            try
            {
                string path = "";

                if (e.Argument != null && e.Argument.GetType() == typeof(ProductDeleteEventArgs))
                    path = ((ProductDeleteEventArgs)e.Argument).ProjectPath;

                if (SelectedProjects.Count == 1)
                {
                    AutoProcessProject app = SelectedProjects[0];

                    if (path != "" && app.ProjectPath != path)
                        return;

                    PriceParserDB db = new PriceParserDB(app.ProjectPath);
                    PDProductCount = db.GetProducts().Count;
                    PDProductDetailsCount = db.GetProductsDetails().Count;
                    PDProjectName = app.ProjectName;
                    PDProjectPath = app.ProjectPath;
                    PDMartketplace = app.Marketplace;

                    OnPropertyChanged(x => x.PDProductCount);
                    OnPropertyChanged(x => x.PDProductDetailsCount);
                    OnPropertyChanged(x => x.PDProjectName);
                    OnPropertyChanged(x => x.PDProjectPath);
                    OnPropertyChanged(x => x.PDMartketplace);
                }
            }

            catch (Exception)
            {
                throw;
            }
        }

        private void AddProjectToProcess()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = rmloc.GetString("AutoProcessView_DlgSelectProject", LocalizeDictionary.Instance.Culture),
                RestoreDirectory = true,
                Multiselect = false,
                DefaultExt = ".pp5db",
                Filter = "PRICEPARSER 5 Projekt (.pp5db)|*.pp5db|PRICEPARSER 4 Projekt (.pp4db)|*.pp4db"
            };


            if (openFileDialog.ShowDialog() == true)
            {
                int num = 0;
                foreach (var app in AutoProcessProjects)
                {
                    if (app.OrderNumber > num)
                        num = app.OrderNumber;
                }

                AutoProcessProject AutoProject = new AutoProcessProject
                {
                    ProjectPath = openFileDialog.FileName,
                    OrderNumber = num + 1
                };

                PriceParserDB db = new PriceParserDB(openFileDialog.FileName);
                ProjectSettings settings = db.GetProjectSettings();
                AutoProject.Marketplace = UseFullMethods.GetMarketplaceName(settings.Marketplace) + " (" +
                                          UseFullMethods.GetMarketplaceID(settings.Marketplace) + ")";
                AutoProject.ProjectName = settings.ProjectName;

                AutoProcessProjects.Add(AutoProject);
                OnPropertyChanged(x => x.AutoProcessProjects);
            }
        }

        private void RemoveProject()
        {
            for (int index = 0; index < SelectedProjects.Count; index++)
            {
                if (SelectedProjects[index] != null)
                    AutoProcessProjects.Remove(SelectedProjects[index]);
            }

            OnPropertyChanged(x => x.AutoProcessProjects);
        }

        public void OpenProcessSettings(string path)
        {
            int num = 0;
            foreach (var app in AutoProcessProjects)
            {
                if (app.OrderNumber > num)
                    num = app.OrderNumber;
            }

            PriceParserAutoProcess db = new PriceParserAutoProcess(path);
            AutoProcessSettings = db.GetAutoProcessSettings();
            AutoProcessProjects = db.GetAutoProcessProjects();

            OnPropertyChanged(x => x.AutoProcessProjects);
            OnPropertyChanged(x => x.AutoProcessSettings);
        }

        private void OpenProcessSettings()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = rmloc.GetString("AutoProcessView_DlgOpenSettings", LocalizeDictionary.Instance.Culture),
                RestoreDirectory = true,
                Multiselect = false,
                DefaultExt = ".pp5ap",
                Filter = "PRICEPARSER 5 Projekt (.pp5ap)|*.pp5ap|PRICEPARSER 4 Projekt (.pp4ap)|*.pp4ap"
            };


            if (openFileDialog.ShowDialog() == true)
            {
                OpenProcessSettings(openFileDialog.FileName);
            }
        }

        private void SaveProcessSettings()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Title = rmloc.GetString("AutoProcessView_DlgSaveSettings", LocalizeDictionary.Instance.Culture),
                RestoreDirectory = true,
                DefaultExt = ".pp5ap",
                OverwritePrompt = false,
                Filter = "PRICEPARSER 5 Projekt (.pp5ap)|*.pp5ap|PRICEPARSER 4 Projekt (.pp4ap)|*.pp4ap"
            };


            if (saveFileDialog.ShowDialog() == true)
            {
                PriceParserAutoProcess db = new PriceParserAutoProcess(saveFileDialog.FileName);
                db.InsertAllAutoProcessProjects(AutoProcessProjects);
                db.InsertAutoProcessSettings(AutoProcessSettings);
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged<T>(Expression<Func<AutoProcessViewModel, T>> projection)
        {
            OnPropertyChanged(PropertyName(projection));
        }

        private static string PropertyName<T>(Expression<Func<AutoProcessViewModel, T>> projection)
        {
            return ((MemberExpression)projection.Body).Member.Name;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
