/*
 * Keeps the main window's product project in step with its local database: it loads products and
 * their details, copies settings from another project file, and runs CSV imports while a wait
 * screen shows progress. ImportCSV opens a wizard and then reloads the project on a
 * BackgroundWorker. The mode-based ImportCSV overload reads a chosen file on a second worker,
 * which matches rows against Products and writes the results to the database. Both workers send
 * SetWaitScreen payloads through ReportProgress, and bw_ProgressChanged turns them into
 * wait-screen updates. Products, ProductDetails and OpenedProject are shared state that each
 * import reloads from the database before the view is refreshed.
 */
using FikaAmazonAPI;
using Microsoft.Win32;
using PriceParser.DBSQLite;
using PriceParser.Helpers;
using PriceParser.ImportExport;
using PriceParser.Model;
using PriceParser.Model.EventArugments;
using PriceParser.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using PriceParser.Model.Enums;
using System.Windows.Automation;
using WPFLocalizeExtension.Engine;
using BelnoTo.Model;

namespace PriceParser.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Holds the details as last loaded by LoadProductDetails, which can be null when the
        /// database returns none; ModelHelper.AssignDetailsToProduct pairs them with Products after
        /// each reload.
        /// </summary>
        public ObservableCollection<ProductDetail> ProductDetails { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Handles progress for both import workers; ProgressChanged is raised on the thread that
        /// started the worker, here the UI thread, so the wait screen can be changed directly.
        /// </summary>
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Acts only when the payload's exact runtime type is SetWaitScreen; other payloads and
            // the numeric percentage are ignored, and the bar is driven only by the payload's
            // ProgressBar value.
            if (e.UserState != null && e.UserState.GetType() == typeof(SetWaitScreen))
            {
                SetWaitScreen wsm = (SetWaitScreen)e.UserState;
                waitScreen.SetInfoTop(wsm.MessageTop);
                waitScreen.SetInfoBottom(wsm.MessageBottom);
                waitScreen.EnableOkButton(wsm.OKButton);
                waitScreen.EnableCancleButton(wsm.CancleButton);
                waitScreen.Progress(wsm.ProgressBar);
                waitScreen.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        #endregion

        #region Data
        /// <summary>
        /// Replaces Products with the database's copy and marks each one SavedInDB, so every loaded
        /// item counts as already stored.
        /// </summary>
        private void LoadProducts(PriceParserDB db)
        {
            Products = db.GetProducts();

            foreach (var p in Products)
            {
                p.SavedInDB = true;
            }

            // Hands the list to the open project only when the project has none yet; a project
            // that already holds products keeps its own collection.
            if (OpenedProject.Products == null || OpenedProject.Products.Count == 0)
            {
                OpenedProject.Products = Products;
            }
            OpenedProjectProductCount = Products.Count;
            OpenedProjectProductCountText = "Anzahl Produkte: " + Products.Count.ToString();
            OnPropertyChanged(x => x.OpenedProjectProductCountText);

            // StepProgressBar is the share of the bar for one product: 400 products give 100.0 /
            // 400 = 0.25, and an empty list gets the whole 100.
            if (Products != null && Products.Count > 0)
            {
                StepProgressBar = 100.0 / Products.Count;
            }
            else
            {
                StepProgressBar = 100;
            }

            OnPropertyChanged("OpenedProjectProductCount");
            OnPropertyChanged("Products");
        }
        /// <summary>
        /// When the database returns null, the project gets an empty collection, but the
        /// ProductDetails property itself stays null.
        /// </summary>
        private void LoadProductDetails(PriceParserDB db)
        {
            ProductDetails = db.GetProductsDetails();

            if (ProductDetails != null)
            {
                OpenedProject.ProductDetails = ProductDetails;
            }
            else
            {
                OpenedProject.ProductDetails = new ObservableCollection<ProductDetail>();
            }
        }
                
        #endregion

        /// <summary>
        /// Copies project settings and shipping from another project database into the open
        /// project, after a file dialog and a yes/no confirmation.
        /// </summary>
        private void ImportSettings()
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Title = "PRICEPARSER Projekt Einstellungen importieren";
                ofd.RestoreDirectory = true;
                ofd.Multiselect = false;
                ofd.DefaultExt = ".pp4db";
                ofd.Filter = "PRICEPARSER 5 Projekt (.pp5db)|*.pp5db|PRICEPARSER 4 Projekt (.pp4db)|*.pp4db|PRICEPARSER 3 Projekt (.pp3db)|*.pp3db";
                bool? result = ofd.ShowDialog();
                if (result == true)
                {
                    string f = ofd.FileName;
                    if (MessageBox.Show(rmloc.GetString("SureImportProjektSettingsQuestion", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), rmloc.GetString("SureImportProjektSettingsTitle", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        // The chosen file is opened only for reading here; its settings and
                        // shipping are written into the current project's database further down.
                        PriceParserDB db = new PriceParserDB(f);
                        ProjectSettings ps = db.GetProjectSettings();
                        Shipping ship = db.GetShipping();

                        // Takes the last path segment as the project name, for example
                        // "C:\Shop\Test.pp3db" gives "Test", so the imported settings keep the
                        // current project's name and not the source's.
                        string[] s = this.OpenedProjectPath.Split('\\');
                        OpenedProjectName = Path.GetFileNameWithoutExtension(s[s.Length - 1]);
                        OpenedProjectSettings.ProjectName = OpenedProjectName;
                        ps.ProjectName = OpenedProjectName;

                        // A marketplace already set on the open project (a value above zero) wins
                        // over the imported one; with zero the imported marketplace is kept.
                        if (OpenedProject.Settings.Marketplace > 0)
                        {
                            ps.Marketplace = OpenedProject.Settings.Marketplace;
                        }

                        // Writes into the open project's own database and then reads both records
                        // back, so the view binds to what was actually stored.
                        PriceParserDB dbOld = new PriceParserDB(OpenedProject.ProjectPath);
                        dbOld.UpdateProjectSettings(ps);
                        dbOld.UpdateShipping(ship);

                        OpenedProject.Settings = dbOld.GetProjectSettings();
                        OpenedProjectSettings = OpenedProject.Settings;
                        OpenedProject.Shipping = dbOld.GetShipping();
                        OpenedProjectShipping = OpenedProject.Shipping;
                        OnPropertyChanged(x => x.OpenedProjectSettings);

                        // Rebuilds the seller API connection because the refresh token and the
                        // marketplace may both have changed with the imported settings.
                        AmazonConnection = new AmazonConnection(
                            new AmazonCredential
                            {
                                AccessKey = "YOUR_AWS_ACCESS_KEY",
                                SecretKey = "YOUR_AWS_SECRET_KEY",
                                RoleArn = "YOUR_AWS_ROLE_ARN",
                                ClientId = "YOUR_LWA_CLIENT_ID",
                                ClientSecret = "YOUR_LWA_CLIENT_SECRET",
                                RefreshToken = this.OpenedProject.Settings.AuthToken,
                                MarketPlace = FikaAmazonAPI.Utils.MarketPlace.GetMarketPlaceByID(UseFullMethods.GetMarketplaceID(this.OpenedProject.Settings.Marketplace))
                            });
                    }

                    // The log entry is written whenever a file was picked, even when the
                    // confirmation was answered with No.
                    Logging.WriteLog("Projekteinstellungen importiert", this.OpenedProjectPath, "Importiert vom Projekt: " + f);
                }
            }
            catch (Exception Ex)
            {
                // Any failure in the dialog, the reads or the writes is logged at level 2 and
                // shown to the user.
                Logging.WriteLog(Ex, 2, OpenedProjectPath, "Import Settings");
                MessageBox.Show(rmloc.GetString("ImportCSVWizard_MsgImportDataError", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture) + Environment.NewLine + Ex.Message, rmloc.GetString("SureImportProjektSettingsTitle", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Clears the detail panel, counters and texts, and puts in fresh empty New, Used and
        /// Collectible lists so old bindings show nothing.
        /// </summary>
        private void ResetProjektdetailsOnView()
        {
            // Resets the products-processed counter so a later progress run starts from zero.
            progressProductsCount = 0;
            ImgUrl = "";
            ProductdetailsHeader = "";
            OpenedProjectProductCountText = "";
            OpenedProjectFilterProductCountText = "";
            BarProgressText = "";
            ProductDetailsListNew = new ObservableCollection<Product>();
            ProductDetailsListUsed = new ObservableCollection<Product>();
            ProductDetailsListCollectible = new ObservableCollection<Product>();

            OnPropertyChanged(x => x.ProductDetailsListNew);
            OnPropertyChanged(x => x.ProductDetailsListUsed);
            OnPropertyChanged(x => x.ProductDetailsListCollectible);

            OnPropertyChanged(x => x.OpenedProjectProductCountText);
            OnPropertyChanged(x => x.OpenedProjectFilterProductCountText);
            OnPropertyChanged(x => x.BarProgressText);
        }


        /// <summary>
        /// Opens the import wizard and, if it is confirmed, reloads the project on a background
        /// worker under a new wait screen.
        /// </summary>
        public void ImportCSV()
        {
            // Merging is offered to the wizard only while the project has no products.
            bool canMerge = true;
            if (Products.Count > 0)
            {
                canMerge = false;
            }

            ImportCSVWizard w = new ImportCSVWizard(this.OpenedProjectSettings, this.OpenedProject.ProjectPath, canMerge, MainWindow.License250) { ShowInTaskbar = true };
            if (w.ShowDialog() == true)
            {
                // A new token source is made for each run and handed to the wait screen, so its
                // Cancel button can stop the steps in DoWorkImportCSVNew.
                ctsOther = new CancellationTokenSource();
                waitScreen = new WaitScreen(ref ctsOther);
                waitScreen.Owner = Application.Current.MainWindow;
                waitScreen.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                waitScreen.Show();

                backgroundWorkerImportAmazon = new BackgroundWorker();
                backgroundWorkerImportAmazon.DoWork += DoWorkImportCSVNew;
                backgroundWorkerImportAmazon.ProgressChanged += bw_ProgressChanged;
                backgroundWorkerImportAmazon.WorkerReportsProgress = true;
                backgroundWorkerImportAmazon.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Runs on the worker thread: reload products, then details, then pair them, with a
        /// progress report of 10, 40 and 70 before each step.
        /// </summary>
        private void DoWorkImportCSVNew(object sender, DoWorkEventArgs e)
        {
            try
            {
                PriceParserDB db = new PriceParserDB(this.OpenedProject.ProjectPath);
                    // Cancellation is checked only between steps; a step that has started runs to
                    // its end.
                    if (!ctsOther.IsCancellationRequested)
                    {
                        backgroundWorkerImportAmazon.ReportProgress(0, new SetWaitScreen("Laden der...", "Produkte", "", 10, false, true));
                        // Each pause keeps the step's message on screen for 300 ms before the work
                        // starts.
                        System.Threading.Thread.Sleep(300);
                        LoadProducts(db);
                    }
                    if (!ctsOther.IsCancellationRequested)
                    {
                        backgroundWorkerImportAmazon.ReportProgress(0, new SetWaitScreen("Laden der...", "Produktdetails", "", 40, false, true));
                        System.Threading.Thread.Sleep(300);
                        LoadProductDetails(db);
                    }
                    if (!ctsOther.IsCancellationRequested)
                    {
                        backgroundWorkerImportAmazon.ReportProgress(0, new SetWaitScreen("Zuordnung...", "Produktdetails zu Produkten", "", 70, false, true));
                        System.Threading.Thread.Sleep(300);

                        ModelHelper.AssignDetailsToProduct(Products, ProductDetails);
                        OnPropertyChanged(x => x.Products);
                    }

                    // The closing report at 100 is sent even after a cancel, so the wait screen
                    // always reaches its end state.
                    backgroundWorkerImportAmazon.ReportProgress(0, new SetWaitScreen("Fertig", "CSV Import beendet", "", 100, true, true));
            }
            catch (Exception ex)
            {
                // Logging is sent through the dispatcher because this catch runs on the worker
                // thread.
                CurrentDispatcher.Invoke(() =>
                {
                    Logging.WriteLog(ex, 1, OpenedProjectPath);
                });
            }
        }

        /// <summary>
        /// Each public entry point selects one import mode; all four share the file dialog and the
        /// worker below.
        /// </summary>
        public void ImportCSVNormal()
        {
            ImportCSV(ImportModeCSV.ImportAsNew);
        }
        public void ImportCSVLagerbestand()
        {
            ImportCSV(ImportModeCSV.OnlyQuantity);
        }
        public void ImportCSVPriceRule()
        {
            ImportCSV(ImportModeCSV.PriceRule);
        }
        public void ImportCSVPP2()
        {
            ImportCSV(ImportModeCSV.productdetails);
        }
        /// <summary>
        /// Asks for a file suited to the mode and starts DoWorkImportCSV with the mode and path
        /// packed in ImportCSVEventArgs.
        /// </summary>
        private void ImportCSV(ImportModeCSV mode)
        {
            if (this.OpenedProject != null)
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.RestoreDirectory = true;
                ofd.Multiselect = false;

                // Stock levels are read from a .txt file; every other mode expects .csv.
                if (mode == ImportModeCSV.OnlyQuantity)
                {
                    ofd.Title = "Lagerbestandsdatei importieren...";
                    ofd.DefaultExt = ".txt";
                    ofd.Filter = "TXT-Datei (*.txt)|*.txt";
                }
                else
                {
                    ofd.Title = "CSV-Datei importieren...";
                    ofd.DefaultExt = ".csv";
                    ofd.Filter = "csv-Datei (.csv)|*.csv";
                }

                bool? response = ofd.ShowDialog();
                if (response == true)
                {
                    // This run uses ctsProject for the wait screen, not the ctsOther of the wizard
                    // import.
                    ctsProject = new CancellationTokenSource();
                    waitScreen = new WaitScreen(ref ctsProject);
                    waitScreen.Owner = Application.Current.MainWindow;
                    waitScreen.Show();
                    backgroundWorkerImportCSV = new BackgroundWorker();
                    backgroundWorkerImportCSV.DoWork += DoWorkImportCSV;
                    backgroundWorkerImportCSV.ProgressChanged += bw_ProgressChanged;
                    backgroundWorkerImportCSV.WorkerReportsProgress = true;
                    backgroundWorkerImportCSV.RunWorkerAsync(new ImportCSVEventArgs
                    {
                        Mode = mode,
                        FilePath = ofd.FileName
                    });
                }


            }
            else
            {
                MessageBox.Show(rmloc.GetString("CSVImportNoOpenedProject"), rmloc.GetString("Attention"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs on the worker thread and branches on the mode: older product details, price rules,
        /// or products merged by SKU and ASIN.
        /// </summary>
        private void DoWorkImportCSV(object sender, DoWorkEventArgs e)
        {
            backgroundWorkerImportCSV.ReportProgress(10, new SetWaitScreen("CSV-Datei wird eingelesen", "Daten aus der Festplatte werden in den Hauptspeicher geladen", "", 10, false, true));
            // The argument is always set by the mode-based ImportCSV, so the cast is expected to
            // yield a value.
            ImportCSVEventArgs importArgs = e.Argument as ImportCSVEventArgs;

            int RecordsImported = 0;
            bool priceRulesInImport = false;
            string FilePath = importArgs.FilePath;
            try
            {
                if (importArgs.Mode == ImportModeCSV.productdetails)
                {
                    ObservableCollection<ProductDetail> newProductDetails = new CSVImport().ImportProductDetailsFromPP2(FilePath, importArgs.Mode);
                    // Cancel on the wait screen stops the import before anything is written.
                    if (ctsProject.IsCancellationRequested)
                        return;

                    backgroundWorkerImportCSV.ReportProgress(10, new SetWaitScreen(rmloc.GetString("CSV_ReadingFile", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), rmloc.GetString("CSV_AddingData", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), "", 30, false, true));
                    PriceParserDB db = new PriceParserDB(OpenedProject.ProjectPath);
                    // When details already exist, SynchronizeProductDetails splits the file into
                    // records that are new and records already stored; only the new ones count as
                    // imported.
                    if (OpenedProject.ProductDetails.Count > 0)
                    {
                        ObservableCollection<ProductDetail> inDb;
                        var listForNew = ModelHelper.SynchronizeProductDetails(newProductDetails, this.ProductDetails, out inDb);

                        db.InsertAllProductDetails(listForNew);
                        db.UpdateProductDetails(inDb);

                        RecordsImported = listForNew.Count;
                    }
                    else
                    {
                        db.InsertAllProductDetails(newProductDetails);
                        RecordsImported = newProductDetails.Count;
                    }

                    backgroundWorkerImportCSV.ReportProgress(10, new SetWaitScreen(rmloc.GetString("CSV_ReadingFile", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), rmloc.GetString("CSV_SyncingData", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), "", 60, false, true));

                    // Products and details are read back and paired again, so the view shows the
                    // state of the database after the insert.
                    LoadProducts(db);
                    LoadProductDetails(db);
                    ModelHelper.AssignDetailsToProduct(Products, ProductDetails);
                }
                else
                {
                    // priceRulesInImport is an output of the CSV reader; when it is true, price rules from the same
                    // rows are merged once the products are saved.
                    ObservableCollection<Product> csvImport = new CSVImport().Import(FilePath, importArgs.Mode, out priceRulesInImport);
                    if (ctsProject.IsCancellationRequested)
                        return;
                    backgroundWorkerImportCSV.ReportProgress(10, new SetWaitScreen(rmloc.GetString("CSV_ReadingFile", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), rmloc.GetString("CSV_AddingData", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), "", 30, false, true));
                    // Price-rule files only update details of products already in the project;
                    // they add no products.
                    if (importArgs.Mode == ImportModeCSV.PriceRule)
                    {
                        ImportPriceRules(csvImport, PriceRuleImportMode.add_only);
                        RecordsImported = csvImport.Count;
                    }
                    else
                    {
                        ObservableCollection<Product> listForAdd = new ObservableCollection<Product>();
                        ObservableCollection<Product> listForUpdate = new ObservableCollection<Product>();

                        if (Products == null)
                        {
                            Products = new ObservableCollection<Product>();
                        }
                        // The message changes to the syncing text when the project already has
                        // products, since rows may then update existing items.
                        string csv_adding = rmloc.GetString("CSV_AddingData", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture);
                        if (Products.Count() > 0)
                        {
                            csv_adding = rmloc.GetString("CSV_SyncingData", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture);
                        }

                        foreach (Product p in csvImport)
                        {
                            RecordsImported++;
                            // A row matches an existing product only when both the seller SKU and
                            // the ASIN are equal; the same SKU with another ASIN is added as a new
                            // product.
                            IEnumerable<Product> itemsFound = Products.Where(cp =>
                            cp.cSellerSKU == p.cSellerSKU && cp.Asin == p.Asin);

                            if (itemsFound.Count() == 0)
                            {
                                listForAdd.Add(p);
                            }
                            else
                            {
                                // Only the first match is updated, in place, with ASIN,
                                // assessment, FBA, price, name and quantity; other fields of the
                                // stored product stay as they are.
                                Product x = itemsFound.ToList()[0];
                                x.Asin = p.Asin;
                                x.Assessment = p.Assessment;
                                x.FBA = p.FBA;
                                x.MyPrice = p.MyPrice;
                                x.Name = p.Name;
                                x.Quantity = p.Quantity;
                                listForUpdate.Add(x);
                            }

                            // Progress reports fire on every row past each threshold, not once.
                            // Counts use integer division: with 100 rows, reports start after row
                            // 50 (100 / 2) and after row 75 (100 / 4 * 3); with 10 rows the second
                            // threshold is 10 / 4 * 3 = 6.
                            if (priceRulesInImport)
                            {
                                // When price rules follow, the bar stops at 60 here, leaving room
                                // for the merge step to go on to 75 and 87.
                                if (RecordsImported > csvImport.Count / 2)
                                {
                                    backgroundWorkerImportCSV.ReportProgress(10, new SetWaitScreen("CSV-Datei wird eingelesen", csv_adding, "", 45, false, true));
                                }
                                if (RecordsImported > (csvImport.Count / 4 * 3))
                                {
                                    backgroundWorkerImportCSV.ReportProgress(10, new SetWaitScreen("CSV-Datei wird eingelesen", csv_adding, "", 60, false, true));
                                }
                            }
                            else
                            {
                                if (RecordsImported > csvImport.Count / 2)
                                {
                                    backgroundWorkerImportCSV.ReportProgress(10, new SetWaitScreen("CSV-Datei wird eingelesen", csv_adding, "", 60, false, true));
                                }
                                if (RecordsImported > (csvImport.Count / 4 * 3))
                                {
                                    backgroundWorkerImportCSV.ReportProgress(10, new SetWaitScreen(rmloc.GetString("CSV_ReadingFile", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), csv_adding, "", 80, false, true));
                                }
                            }
                        }

                        // New rows are inserted and matched rows updated in one pass each, after
                        // the loop, so the database is written only once the whole file is read.
                        PriceParserDB db = new PriceParserDB(OpenedProject.ProjectPath);
                        db.InsertAllProducts(listForAdd);
                        db.UpdateProducts(listForUpdate);

                        // Products is reloaded from the database before the price-rule merge,
                        // because ImportPriceRules finds products by SKU in this list and needs
                        // the newly inserted ones.
                        Products = db.GetProducts();
                        OnPropertyChanged("Products");
                        OpenedProject.Products = Products;
                        ModelHelper.AssignDetailsToProduct(Products, ProductDetails);


                        if (priceRulesInImport)
                        {
                            ImportPriceRules(csvImport, PriceRuleImportMode.merge_prices);
                        }
                    }
                }
                backgroundWorkerImportCSV.ReportProgress(100, new SetWaitScreen(rmloc.GetString("CSV_ImportDone", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), string.Format(rmloc.GetString("CSV_RecordsImported", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), RecordsImported), "", 100, true, true));

                // Marketplace selection stays enabled only while the project has no products.
                if (Products != null && Products.Count > 0)
                {
                    StepProgressBar = 100.0 / Products.Count;
                    SelectMarketplaceItemsEnabled = false;
                }
                else
                {
                    StepProgressBar = 100;
                    SelectMarketplaceItemsEnabled = true;
                }

                OpenedProjectProductCountText = "Anzahl Produkte: " + Products.Count.ToString();
                OnPropertyChanged(x => x.OpenedProjectProductCountText);


            }
            catch (Exception ex)
            {
                backgroundWorkerImportCSV.ReportProgress(100, new SetWaitScreen(rmloc.GetString("CSV_ImportDone", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), ex.Message, "", 100, true, true));
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(ex.Message, rmloc.GetString("Attention"), MessageBoxButton.OK, MessageBoxImage.Warning);
                });
            }

        }

        #region ImportCSV
        /// <summary>
        /// Turns purchase, minimum, maximum and middle prices from each row into product details
        /// for the product with the same seller SKU, and stores them. It reports through
        /// backgroundWorkerImportCSV, so it is called from DoWorkImportCSV.
        /// </summary>
        private void ImportPriceRules(ObservableCollection<Product> csvImport, PriceRuleImportMode mode)
        {
            int imported = 0;
            PriceParserDB db = new PriceParserDB(OpenedProjectPath);
            foreach (Product p in csvImport)
            {
                try
                {
                    decimal PP;
                    // Prices are read with the German currency format, so "12,50 €" becomes 12.50;
                    // text that cannot be parsed leaves the value at 0.
                    decimal.TryParse(p.PurchasePrice, NumberStyles.Currency, CultureInfo.GetCultureInfo("de-DE"), out PP);
                    decimal Max;
                    decimal.TryParse(p.MaxPrice, NumberStyles.Currency, CultureInfo.GetCultureInfo("de-DE"), out Max);
                    decimal Min;
                    decimal.TryParse(p.MinPrice, NumberStyles.Currency, CultureInfo.GetCultureInfo("de-DE"), out Min);
                    decimal Mid;
                    decimal.TryParse(p.MiddlePrice, NumberStyles.Currency, CultureInfo.GetCultureInfo("de-DE"), out Mid);

                    // A row is used only when purchase, maximum and minimum price are all
                    // non-zero; the middle price may be 0. Rows that are skipped still count in
                    // imported.
                    if (PP != 0 && Max != 0 && Min != 0)
                    {
                        // Matching is by seller SKU alone, and the first product found is used.
                        IEnumerable<Product> items = Products.Where(pro => pro.cSellerSKU == p.cSellerSKU);
                        if (items.Count() > 0)
                        {
                            Product item = items.First();
                            ProductDetail pd = null;
                            // Existing details are changed in place; otherwise a new detail is
                            // built from the row's ASIN and SKU with the last argument 0. Both
                            // cases go through InsertProductDetails.
                            if (item.ProductDetails != null)
                            {
                                pd = item.ProductDetails;
                                pd.MinPrice = Min;
                                pd.MaxPrice = Max;
                                pd.MiddlePrice = Mid;
                                pd.PurchasePrice = PP;
                            }
                            else
                            {
                                pd = new ProductDetail(p.Asin, p.cSellerSKU, Min, Max, Mid, PP, 0);
                            }
                            db.InsertProductDetails(pd);
                            // Links the details to the product in memory so the view shows them
                            // without a reload.
                            item.ProductDetails = pd;
                            item.HasProductDetails = true;
                        }
                    }
                    imported++;
                }
                catch (Exception ex)
                {
                    // A failing row is logged with its SKU and skipped; the loop goes on with the
                    // next row.
                    Logging.WriteLog(ex, 2, OpenedProjectPath, "Fehler beim Import der Price Rule Daten", "ImportPriceRuleData in PriceParserViewModel", "SKU: " + p.cSellerSKU);
                }
                // merge_mixed sends no progress; add_only moves the bar to 60 and 80, merge_prices
                // to 75 and 87, using the same half and three-quarter thresholds as the product
                // loop.
                if (mode != PriceRuleImportMode.merge_mixed)
                {
                    if (mode == PriceRuleImportMode.add_only)
                    {
                        if (imported > csvImport.Count / 2)
                        {
                            backgroundWorkerImportCSV.ReportProgress(10, new SetWaitScreen(rmloc.GetString("CSV_ReadingFile", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), rmloc.GetString("CSV_AddingData", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), "", 60, false, true));
                        }
                        if (imported > (csvImport.Count / 4 * 3))
                        {
                            backgroundWorkerImportCSV.ReportProgress(10, new SetWaitScreen(rmloc.GetString("CSV_ReadingFile", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), rmloc.GetString("CSV_AddingData", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), "", 80, false, true));
                        }
                    }
                    if (mode == PriceRuleImportMode.merge_prices)
                    {
                        if (imported > csvImport.Count / 2)
                        {
                            backgroundWorkerImportCSV.ReportProgress(10, new SetWaitScreen(rmloc.GetString("CSV_ReadingFile", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), rmloc.GetString("CSV_AddingData", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), "", 75, false, true));
                        }
                        if (imported > (csvImport.Count / 4 * 3))
                        {
                            backgroundWorkerImportCSV.ReportProgress(10, new SetWaitScreen(rmloc.GetString("CSV_ReadingFile", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), rmloc.GetString("CSV_AddingData", WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture), "", 87, false, true));
                        }
                    }
                }
            }
        }
        #endregion

        #region Export
        /// <summary>
        /// Each export entry point passes one ExportModeCSV value to ExportCSV: all Amazon data,
        /// Amazon data without quantity, inventory, all data, or the test format.
        /// </summary>
        private void ExportCSVAmazon()
        {
            ExportCSV(ExportModeCSV.ExportCSVAmazon);
        }
        private void ExportCSVAmazonWOQuantity()
        {
            ExportCSV(ExportModeCSV.ExportCSVAmazonWOQuantity);
        }
        private void ExportCSVLagerbestand()
        {
            ExportCSV(ExportModeCSV.ExportCSVLagerbestand);
        }
        private void ExportCSVAllData()
        {
            ExportCSV(ExportModeCSV.ExportCSVAllData);
        }
        private void ExportCSVTestformat()
        {
            ExportCSV(ExportModeCSV.ExportCSVTestformat);
        }
        #endregion
    }
}
