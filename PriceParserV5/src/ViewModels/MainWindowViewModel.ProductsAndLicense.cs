/*
 * Manages the open project's product grid and its licence state. Bulk deletes and bulk min/max
 * price updates show a please-wait window owned by the main window, then run on a
 * BackgroundWorker. When the worker finishes, it reloads or updates the shared Products collection
 * and closes that window through CurrentDispatcher. Licence loading combines the stored licence
 * record with the Stripe subscription check, sets the Trial and TrialExpired flags, and
 * CheckTrialAndLicense later reads those flags as a gate. Closing the window saves the grid
 * layout, column positions and project settings to the project database.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using PriceParser.Model;
using PriceParser.DBSQLite;
using PriceParser.Helpers;
using System.Windows;
using System.ComponentModel;
using System.Threading.Tasks;
using PriceParser.Model.EventArugments;
using System.Windows.Threading;
using BelnoTo.Licensing;
using BelnoTo.Administration.App;
using BelnoTo.Model.Administration;
using PriceParser.Views;
using WPFLocalizeExtension.Engine;


namespace PriceParser.ViewModels
{
    //ViewModel
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Asks the user to confirm, filling the number of products into the localized question,
        /// and does nothing unless the answer is Yes. The actual deletion runs in
        /// DoWorkDeleteProducts on a worker thread, and that worker closes the please-wait window
        /// when it is done.
        /// </summary>
        public void DeleteRowsFromProductsGrid(ObservableCollection<Product> ProductsToDelete)
        {
            PriceParserDB db;
            //confirm row delete
            if (MessageBox.Show(string.Format(rmloc.GetString("DeleteEntries_Confirm", LocalizeDictionary.Instance.Culture), ProductsToDelete.Count), rmloc.GetString("DeleteEntries_Title", LocalizeDictionary.Instance.Culture), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                db = new PriceParserDB(OpenedProject.ProjectPath);
                #region Delete rows
                //show please wait screen
                pleaseWaitScreen = new PleaseWaitScreen();
                // Owning the wait window by the main window keeps it on top of the main window
                // while the background delete runs.
                pleaseWaitScreen.Owner = Application.Current.MainWindow;
                pleaseWaitScreen.Show();
                //start background worker to delete
                var BwDeleteProducts = new BackgroundWorker();
                BwDeleteProducts.DoWork += new DoWorkEventHandler(DoWorkDeleteProducts);
                // The collection is passed as the worker argument, and DoWorkDeleteProducts casts
                // e.Argument back to ObservableCollection<Product>.
                BwDeleteProducts.RunWorkerAsync(ProductsToDelete);
                #endregion
            }
        }
        /// <summary>
        /// Static, so subscribers do not need a reference to this view model. It is raised from
        /// DoWorkDeleteProducts on the worker thread, after the product list has been reloaded, and
        /// it carries the opened project's path.
        /// </summary>
        public static event ProductDeletedHandler ProductDeletedEvent;

        /// <summary>
        /// Runs the three online lookups one after another. If one throws, the remaining ones are
        /// skipped and the exception is logged here instead of escaping the async void method.
        /// </summary>
        private async void CheckForUpdatesOnline()
        {
            try
            {
                await LoadReleases();
                await LoadChanges();
                await CheckUpgradePriceParserOnline();
            }
            catch (Exception ex)
            {
                Logging.WriteLog(ex, 1,OpenedProjectPath,"Fehler bei der Updateüberprüfung");
            }
           

           
        }

        /// <summary>
        /// Replaces ListReleases with a new collection built from the monitoring API result, so
        /// bindings see a fresh object rather than edits to the old one.
        /// </summary>
        private async Task<bool> LoadReleases()
        {
            var result = await MonitoringApi.GetPpReleases();
            ListReleases = new ObservableCollection<Release>(result);
            return true;
        }

        /// <summary>
        /// Same pattern as LoadReleases, for the change list.
        /// </summary>
        private async Task<bool> LoadChanges()
        {
            var result = await MonitoringApi.GetPpChanges();
            ListChanges = new ObservableCollection<Change>(result);
            return true;
        }

     
        /// <summary>
        /// Reads the stored licence record and asks Stripe for that customer's subscription. It
        /// then sets Trial, TrialExpired and TimeLeftTrial, which CheckTrialAndLicense relies on
        /// later, and it always returns true.
        /// </summary>
        private async Task<bool> LoadLicenseData()
        {
            PriceParserDBGeneral PriceParserDBGeneral = new PriceParserDBGeneral(false);
            Pp5LicenseData = PriceParserDBGeneral.GetLicenseData();
            var subscription = StripeManager.GetSubscriptionForCustomer(Pp5LicenseData.StripeCode);
            var subscriptionValid = StripeManager.CorrectAndActiveSubscription(subscription);
            // The subscription object does not carry the customer's mail and code, so they are
            // copied from the stored record. The test below can then treat an empty stored mail or
            // code the same as a missing subscription.
            if(subscriptionValid != null)
            {
                subscriptionValid.StripeMail = Pp5LicenseData.StripeMail;
                subscriptionValid.StripeCode = Pp5LicenseData.StripeCode;
                
            }

            // Falls back to the trial path when there is no active subscription or the stored mail
            // or code is empty.
            if (subscriptionValid == null || string.IsNullOrEmpty(subscriptionValid.StripeMail) || string.IsNullOrEmpty(subscriptionValid.StripeCode))
            {
                TrialManager.CheckTrialStartDate();

                DateTime trialStart = TrialManager.TrialStart;
                // The trial is still running while its start plus TrialPeriod lies in the future.
                // For example, with a 14-day period started 10 days ago, TimeLeftTrial is about 4
                // days and the message shows 4 through TimeLeftTrial.Days.
                if (trialStart + TrialManager.TrialPeriod > DateTime.Now)
                {
                    Trial = true;
                    TrialExpired = false;
                    TimeLeftTrial = trialStart + TrialManager.TrialPeriod - DateTime.Now;
                    MessageBox.Show(string.Format(rmloc.GetString("License_Trial_Text", LocalizeDictionary.Instance.Culture), TimeLeftTrial.Days), rmloc.GetString("License_Invalid_Title", LocalizeDictionary.Instance.Culture), MessageBoxButton.OK, MessageBoxImage.Warning);

                }
                else
                {
                    // Trial stays true together with TrialExpired, because CheckTrialAndLicense
                    // blocks only when both flags are set.
                    Trial = true;
                    TrialExpired = true;
                    TimeLeftTrial = TimeSpan.Zero;
                    MessageBox.Show(rmloc.GetString("License_Expired_Text", LocalizeDictionary.Instance.Culture), rmloc.GetString("License_Invalid_Title", LocalizeDictionary.Instance.Culture), MessageBoxButton.OK, MessageBoxImage.Error);
                    
                }
            }
            else
            {
                // Paid licence: the limits from the subscription overwrite the stored record, so
                // MaxProducts is what CheckTrialAndLicense compares against.
                Trial = false;
                TrialExpired = false;

                Pp5LicenseData.PricePerMonth = subscriptionValid.PricePerMonth;
                Pp5LicenseData.MaxProducts = subscriptionValid.MaxProducts;
                Pp5LicenseData.LicenseType = subscriptionValid.LicenseType;
                Pp5LicenseData.MaxProductsText = subscriptionValid.MaxProductsText;
                // Raised explicitly because individual properties of Pp5LicenseData were changed,
                // not the property itself.
                this.OnPropertyChanged(x => x.Pp5LicenseData);
            }

            return true;

            
        }

        /// <summary>
        /// Writes the current licence record and then re-runs LoadLicenseData. That means a save
        /// goes through the Stripe check and its message boxes again.
        /// </summary>
        public void SaveLicenseData() 
        {
            PriceParserDBGeneral PriceParserDBGeneral = new PriceParserDBGeneral(false);

            // Missing mail or code resets the record to an empty trial licence with ID 1 and
            // MaxProducts 0 before it is stored.
            if(Pp5LicenseData.StripeMail == null || Pp5LicenseData.StripeMail == "" || Pp5LicenseData.StripeCode == "" || Pp5LicenseData.StripeCode == null)
            {
                Pp5LicenseData = new LicenseData
                {
                    ID = 1, 
                    StripeMail = "", 
                    StripeCode = "", 
                    PricePerMonth = "", 
                    MaxProducts = 0,
                    MaxProductsText = "",
                    LicenseType = "Trial"
                };
            }

            PriceParserDBGeneral.InsertUpdateLicenseData(Pp5LicenseData);
            LoadLicenseData();
        }

        /// <summary>
        /// Gate that returns false, after showing a message, when work must not proceed. A running
        /// trial passes regardless of product count.
        /// </summary>
        public bool CheckTrialAndLicense()
        {
    
            if (Trial && TrialExpired)
            {
                MessageBox.Show(rmloc.GetString("License_TrialExpired_Text", LocalizeDictionary.Instance.Culture), rmloc.GetString("License_TrialExpired_Title", LocalizeDictionary.Instance.Culture), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            int productCount = OpenedProject.Products.Count;  

            // Only a paid licence is limited by product count. With MaxProducts 500, 500 products
            // pass and 501 are refused.
            if(!Trial && productCount > Pp5LicenseData.MaxProducts)
            {
                MessageBox.Show(rmloc.GetString("License_Exceeded_Text", LocalizeDictionary.Instance.Culture), rmloc.GetString("License_Exceeded_Title", LocalizeDictionary.Instance.Culture), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false; 
            }

            return true;
        }

        /// <summary>
        /// With allProjects set, the list is rebuilt from the exports of every auto-process
        /// project. Otherwise the list is replaced with the opened project's exports.
        /// </summary>
        public void LoadExportsToAmazonDataList(bool allProjects)
        {
            PriceParserDB db;
            if (allProjects)
            {
                ExportsToAmazonDataList = new ObservableCollection<ExportToAmazonData>();
                foreach (var project in AutoProcessProjects)
                {
                    try
                    {
                        // Each project gets its own database handle. A project whose database
                        // fails is logged and skipped, so the remaining projects still load.
                        db = new PriceParserDB(project.ProjectPath);
                        ObservableCollection<ExportToAmazonData> exportToAmazonDataListTemp = db.GetExportsToAmazonData();      
                        // Concat builds a new collection for each project instead of adding to the
                        // existing one, so the bound grid is notified on the next line.
                        ExportsToAmazonDataList = new ObservableCollection<ExportToAmazonData>(ExportsToAmazonDataList.Concat(exportToAmazonDataListTemp));
                        this.OnPropertyChanged(x => x.ExportsToAmazonDataList);
                    }
                    catch (Exception ex)
                    {
                        Logging.WriteLog(ex, 3,"LoadExportsToAmazonDataList");
                    }
                }
            }
            else
            {
                db = new PriceParserDB(OpenedProjectPath);
                ExportsToAmazonDataList = db.GetExportsToAmazonData();
                this.OnPropertyChanged(x => x.ExportsToAmazonDataList);
            }
        }

        /// <summary>
        /// Saves the project settings when the window closes. A failure is logged through the
        /// dispatcher at Send priority, so the save error is still logged and does not leave
        /// CloseWindow.
        /// </summary>
        public void CloseWindow()
        {
            try
            {
                SaveProjectSettings();
            }
            catch (Exception ex)
            {
                CurrentDispatcher.Invoke(new Action(() =>
                {
                    Logging.WriteLog(ex, 1, OpenedProjectPath, "PRICEPARSER beenden");
                }), DispatcherPriority.Send);

            }
               
        }

        /// <summary>
        /// Does nothing when no project settings are loaded. Otherwise it gathers the grid layout
        /// and column positions into OpenedProjectSettings and then writes them to the project
        /// database.
        /// </summary>
        public void SaveProjectSettings()
        {

            if (OpenedProjectSettings != null)
            {
                try
                {
                  
                    // Rebuilds the marketplace connection from the project's auth token and the
                    // marketplace ID mapped from the project's marketplace setting.
                    AmazonConnection = new FikaAmazonAPI.AmazonConnection(new FikaAmazonAPI.AmazonCredential 
                    {

                        AccessKey = "YOUR_AWS_ACCESS_KEY",
                        SecretKey = "YOUR_AWS_SECRET_KEY",
                        RoleArn = "YOUR_AWS_ROLE_ARN",
                        ClientId = "YOUR_LWA_CLIENT_ID",
                        ClientSecret = "YOUR_LWA_CLIENT_SECRET",
                        RefreshToken = OpenedProjectSettings.AuthToken,
                        MarketPlace = FikaAmazonAPI.Utils.MarketPlace.GetMarketPlaceByID(UseFullMethods.GetMarketplaceID(OpenedProject.Settings.Marketplace))
                    }, null, null, null);


                    // The grid is a UI control, so its layout is read on the dispatcher thread.
                    // Invoke waits, so LayoutString is set before the settings are written below.
                    CurrentDispatcher.Invoke(new Action(() =>
                    {
                        using var memoryStream = new MemoryStream();
                        // The DevExpress grid serializes its layout into the stream, and the
                        // resulting bytes are stored in the settings as LayoutString.
                        GridProducts.SaveLayoutToStream(memoryStream);
                        OpenedProjectSettings.LayoutString = memoryStream.ToArray();
                    }), DispatcherPriority.Send);

                    SaveColumnIndex();

                    SaveColumnVisibility();
                }   
                catch (Exception ex)
                {
                    Logging.WriteLog(ex, 2, OpenedProjectPath, "SaveProjectSettings");
                }
                // Outside the try block, so the settings are written even when the connection,
                // layout or column steps above failed and were logged.
                PriceParserDB db = new PriceParserDB(OpenedProjectPath);
                db.InsertProjectSettings(OpenedProjectSettings);
            }
        }
        /// <summary>
        /// Copies the current position of each grid column into the matching settings field, so the
        /// column order can be stored with the project.
        /// </summary>
        public void SaveColumnIndex()
        {
            OpenedProjectSettings.ColumnNoVisibleIndex = ColumnNoIndex;
            OpenedProjectSettings.ColumnSyncVisibleIndex = ColumnSyncIndex;
            OpenedProjectSettings.ColumnSKUVisibleIndex = ColumnSKUIndex;
            OpenedProjectSettings.ColumnNameVisibleIndex = ColumnNameIndex;
            OpenedProjectSettings.ColumnASINVisibleIndex = ColumnASINIndex;
            OpenedProjectSettings.ColumnCategoryVisibleIndex = ColumnCategoryIndex;
            OpenedProjectSettings.ColumnConditionVisibleIndex = ColumnConditionIndex;
            OpenedProjectSettings.ColumnSubConditionVisibleIndex = ColumnSubConditionIndex;
            OpenedProjectSettings.ColumnQuantityVisibleIndex = ColumnQuantityIndex;
            OpenedProjectSettings.ColumnHasProductDetailsVisibleIndex = ColumnHasProductDetailsIndex;
            OpenedProjectSettings.ColumnFBAVisibleIndex = ColumnFBAIndex;
            OpenedProjectSettings.ColumnMyPriceVisibleIndex = ColumnMyPriceIndex;
            OpenedProjectSettings.ColumnMyShippingVisibleIndex = ColumnMyShippingIndex;
            OpenedProjectSettings.ColumnLowestPriceVisibleIndex = ColumnLowestPriceIndex;
            OpenedProjectSettings.ColumnLowestPriceShippingVisibleIndex = ColumnLowestPriceShippingIndex;
            OpenedProjectSettings.ColumnSellerVisibleIndex = ColumnSellerIndex;
            OpenedProjectSettings.ColumnSoleSellerVisibleIndex = ColumnSoleSellerIndex;
            OpenedProjectSettings.ColumnPriceAdjustmentVisibleIndex = ColumnPriceAdjustmentIndex;
            OpenedProjectSettings.ColumnNewPriceVisibleIndex = ColumnNewPriceIndex;
            OpenedProjectSettings.ColumnBuyBoxVisibleIndex = ColumnBuyBoxIndex;
            OpenedProjectSettings.ColumnActiveVisibleIndex = ColumnActiveIndex;
            OpenedProjectSettings.ColumnDifferenzpreisIndex = ColumnDifferenzpreisIndex;
            OpenedProjectSettings.ColumnDifferenzpreisInProzentIndex = ColumnDifferenzpreisInProzentIndex;
            OpenedProjectSettings.ColumnDifferenzpreisNewPriceIndex = ColumnDifferenzpreisNewPriceIndex;
            OpenedProjectSettings.ColumnDifferenzpreisInProzentNewPriceIndex = ColumnDifferenzpreisInProzentNewPriceIndex;
            OpenedProjectSettings.ColumnSalesRankIndex = ColumnSalesRankIndex;
            OpenedProjectSettings.ColumnCommissionIndex = ColumnCommissionIndex;
            
        }

        /// <summary>
        /// Checks the min, middle and max prices of all products, then publishes the results to
        /// PausibilityResults for display. Only when at least one error is found does it show a
        /// summary of error, warning and info counts and write the errors to the log.
        /// </summary>
        private void StartPlausibilityCheck()
        {
            DateTime start = DateTime.Now;
            List<ResultPlausibilityCheck> result = PausibilityCheck.CheckMinMaxMiddlePrice(Products.ToList());
            PausibilityResults = new ObservableCollection<ResultPlausibilityCheck>(result);
            TimeSpan span = DateTime.Now - start;
            // Each FindAll count goes over the full result list once per result type.
            int errors = result.FindAll(r => r.Typ == ResultTypsPlausibilityCheck.Error).Count;
            int warnings = result.FindAll(r => r.Typ == ResultTypsPlausibilityCheck.Warning).Count;
            int info = result.FindAll(r => r.Typ == ResultTypsPlausibilityCheck.Info).Count;
           
            if (errors > 0)
            {
                MessageBox.Show(string.Format(rmloc.GetString("PlausibilityCheck_Errors", LocalizeDictionary.Instance.Culture), errors)+"\n" + string.Format(rmloc.GetString("PlausibilityCheck_Warnings", LocalizeDictionary.Instance.Culture), warnings) + "\n" + string.Format(rmloc.GetString("PlausibilityCheck_Info", LocalizeDictionary.Instance.Culture), info), rmloc.GetString("PlausibilityCheck_Title", LocalizeDictionary.Instance.Culture), MessageBoxButton.OK);
            
                // Builds one line per error in the form ASIN;SKU;comment, so the log entry can be
                // split by semicolon.
                string resultPlausibilityCheckString = "";

                foreach (ResultPlausibilityCheck PausibilityResult in result)
                {
                    if (PausibilityResult.Typ == ResultTypsPlausibilityCheck.Error)
                    {
                        resultPlausibilityCheckString += PausibilityResult.Asin + ";" + PausibilityResult.Sku + ";" + PausibilityResult.Comment + "\n";
                    }
                }
                Logging.WriteLog(null, 1, OpenedProjectPath, "Ergebnisse vom Plausibilitätscheck ohne Abgleich", resultPlausibilityCheckString);

            }
        }

        /// <summary>
        /// Saves the details edited for exactly one selected product. No selection shows a message,
        /// and more than one selection does nothing.
        /// </summary>
        private void SaveProductDetails()
        {
            try
            {
                if (SelectedProducts.Count == 0)
                {
                    MessageBox.Show(rmloc.GetString("SaveProductDetails_NoRowSelected", LocalizeDictionary.Instance.Culture));
                }
                else if (SelectedProducts.Count == 1)
                {
                    // Null price-difference types are stored as empty strings, which is the value
                    // CheckInputOfProductDetails treats as not chosen.
                    if (PriceDifferenceFBAType != null)
                        SelectedProductdetails.PriceDifferenceFBAType = PriceDifferenceFBAType;
                    else
                        SelectedProductdetails.PriceDifferenceFBAType = "";
                    if (PriceDifferenceStandardType != null)
                        SelectedProductdetails.PriceDifferenceStandardType = PriceDifferenceStandardType;
                    else
                        SelectedProductdetails.PriceDifferenceStandardType = "";

                    // An empty string from the validation means the input is valid. Any other text
                    // is the list of problems shown to the user.
                    string inputErrors = CheckInputOfProductDetails();
                    if(inputErrors == "")
                    {
                        PriceParserDB db = new PriceParserDB(OpenedProjectPath);
                        // The details are keyed by the selected product's seller SKU before they
                        // are inserted. Details with ID 0 are new: they get the inserted ID and are
                        // linked to the product; stored ones are only updated.
                        SelectedProductdetails.SKU = SelectedProducts[0].cSellerSKU;
                        bool newDetails = SelectedProductdetails.ID == 0;
                        int lastId = db.InsertProductDetails(SelectedProductdetails);
                        if (newDetails)
                        {
                            SelectedProductdetails.ID = lastId;
                            SelectedProducts[0].ProductDetails = SelectedProductdetails;
                            SelectedProducts[0].HasProductDetails = true;
                            ProductDetails.Add(SelectedProductdetails);
                        }
                    }
                    else
                    {
                        MessageBox.Show(inputErrors, "Achtung", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.WriteLog(ex, 2, "", "SaveProductDetails", "Fehler beim Speichern der Produktdetails!");
                MessageBox.Show(rmloc.GetString("SaveProductDetails_Error", LocalizeDictionary.Instance.Culture), rmloc.GetString("Attention", LocalizeDictionary.Instance.Culture), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Collects every validation problem into one string instead of stopping at the first, so
        /// the user sees all of them at once. For example, an optimized product with Min 10 and Max
        /// 8 gets the max-below-min message.
        /// </summary>
        private string CheckInputOfProductDetails()
        {
            string ErrorString = "";

            // At least one pricing mode, optimizing or a fixed price, must be chosen.
            if (SelectedProductdetails.UseFixedPrice == false && SelectedProductdetails.OptimizeProduct == false)
            {
                ErrorString += rmloc.GetString("Validation_OptimizeOrFixedPrice", LocalizeDictionary.Instance.Culture);
            }

            if (SelectedProductdetails.OptimizeProduct == true)
            {
                if (SelectedProductdetails.MinPrice == 0)
                    ErrorString += "Bitte geben Sie ein Min. Preis an!\n";
                if (SelectedProductdetails.MaxPrice == 0)
                    ErrorString += "Bitte geben Sie ein Max. Preis an!\n";
                if (SelectedProductdetails.MaxPrice < SelectedProductdetails.MinPrice)
                    ErrorString += "Der Max. Preis darf nicht kleiner als der Min. Preis sein!\n";
                // A MiddlePrice of 0 is treated as not set, so both middle-price range checks are
                // skipped for it.
                if (SelectedProductdetails.MinPrice > SelectedProductdetails.MiddlePrice && SelectedProductdetails.MiddlePrice != 0)
                    ErrorString += "Der Mittel Preis darf nicht kleiner als der Min. Preis sein!\n";
                if (SelectedProductdetails.MaxPrice < SelectedProductdetails.MiddlePrice && SelectedProductdetails.MiddlePrice != 0)
                    ErrorString += rmloc.GetString("Validation_MidPriceGreaterMax", LocalizeDictionary.Instance.Culture);
            }


            if (SelectedProductdetails.UseFixedPrice == true)
            {
                if (SelectedProductdetails.FixedPrice == 0)
                    ErrorString += "Bitte geben Sie ein Festpreis an!\n";
            }

            // Either product-specific or global settings must be chosen, and product-specific
            // settings then need the further choices below.
            if (SelectedProductdetails.UseProductSpecificSettings == false && SelectedProductdetails.UseGlobalSettings == false)
            {
                ErrorString += rmloc.GetString("Validation_SpecificOrGlobalSettings", LocalizeDictionary.Instance.Culture);
            }
                                                
            if(SelectedProductdetails.UseProductSpecificSettings == true) 
            {
                if (SelectedProductdetails.PriceDifferenceStandardType == "")
                    ErrorString += rmloc.GetString("Validation_PriceDistanceStd", LocalizeDictionary.Instance.Culture);
                if (SelectedProductdetails.PriceDifferenceFBAType == "")
                    ErrorString += rmloc.GetString("Validation_PriceDistanceFBA", LocalizeDictionary.Instance.Culture);
                // At least one delivery-time option must be ticked. The next check requires at
                // least one seller-rating option.
                if (SelectedProductdetails.ConsiderSeller0Days == false && SelectedProductdetails.ConsiderSeller3Days == false && SelectedProductdetails.ConsiderSeller8Days == false && SelectedProductdetails.ConsiderSeller14Days == false)
                    ErrorString += rmloc.GetString("Validation_DeliveryTime", LocalizeDictionary.Instance.Culture);
                if (SelectedProductdetails.ConsiderSeller69Percent == false && SelectedProductdetails.ConsiderSeller70Percent == false && SelectedProductdetails.ConsiderSeller80Percent == false && SelectedProductdetails.ConsiderSeller90Percent == false && SelectedProductdetails.ConsiderSeller95Percent == false && SelectedProductdetails.ConsiderSeller98Percent == false)
                    ErrorString += rmloc.GetString("Validation_SellerRating", LocalizeDictionary.Instance.Culture);

            }

            return ErrorString;
        }

        /// <summary>
        /// Open a dialog where the user can specify a min and max percentage
        /// if ok -> call the backgroundworker to update the productdetails (min max) for each selected product in database
        /// </summary>
        /// <param name="DetailsForProduct"></param>
        public void SetMinMaxPricesForAllSelectedProducts(ObservableCollection<Product> DetailsForProduct)
        {
            // MinMaxDialog is modal. Only OK, when ShowDialog returns true, starts the background
            // update, and the entered values travel to the worker inside MinMaxEventArgs.
            MinMaxDialog minMaxDialog = new MinMaxDialog();
            minMaxDialog.Owner = Application.Current.MainWindow;
            if (minMaxDialog.ShowDialog() == true)
            {
                MinMaxEventArgs minMaxEventArgs = new MinMaxEventArgs(minMaxDialog.viewModel.Min, minMaxDialog.viewModel.Max, minMaxDialog.viewModel.SelectedMinType, minMaxDialog.viewModel.SelectedMaxType, DetailsForProduct);
                //show please wait screen
                pleaseWaitScreen = new PleaseWaitScreen();
                pleaseWaitScreen.Owner = Application.Current.MainWindow;
                // Topmost is cleared, so the wait window stays above the main window only through
                // its owner.
                pleaseWaitScreen.Topmost = false;
                pleaseWaitScreen.Show();
                //start background worker to assign details
                backgroundWorkerOther = new BackgroundWorker();
                backgroundWorkerOther.DoWork += new DoWorkEventHandler(DoWorkSetMinMaxPricesForAllSelectedProducts);
                
                backgroundWorkerOther.RunWorkerAsync(minMaxEventArgs);
            }
        }

        /// <summary>
        /// Update Db with min max values to each selected product
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DoWorkSetMinMaxPricesForAllSelectedProducts(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. Products are first copied into a local collection, so the
            // loop below works on that copy rather than on the caller's collection.
            PriceParserDB db = new PriceParserDB(OpenedProjectPath);
            MinMaxEventArgs minMaxEventArgs = (MinMaxEventArgs)e.Argument;
            ObservableCollection<Product> DetailsForProducts = new ObservableCollection<Product>();

            try
            {
                foreach (var detailsForProduct in minMaxEventArgs.DetailsForProducts)
                {
                    DetailsForProducts.Add(detailsForProduct);
                }
            }
            catch (Exception)
            {
                
                
            }

            // Each product has its own try block, so a failing product does not stop the rest;
            // each failure is logged and the user is told once at the end.
            bool saveFailed = false;
            foreach (var product in DetailsForProducts)
            {
                try
                {
                    decimal Min = 0;
                    decimal Max = 0;

                    //calculate min price
                    if (minMaxEventArgs.MinType == "%")
                        Min = (System.Math.Round(product.MyPrice + ((minMaxEventArgs.Min * product.MyPrice) / 100), 2));
                    else if (minMaxEventArgs.MinType == "€")
                        Min = System.Math.Round(product.MyPrice + minMaxEventArgs.Min, 2);
                    else
                        Min = minMaxEventArgs.Min;

                    //calculate max price
                    if (minMaxEventArgs.MaxType == "%")
                        Max = System.Math.Round(product.MyPrice + ((minMaxEventArgs.Max * product.MyPrice) / 100), 2);
                    else if (minMaxEventArgs.MaxType == "€")
                        Max = System.Math.Round((product.MyPrice + minMaxEventArgs.Max), 2);
                    else
                        Max = minMaxEventArgs.Max;

                    // Negative results are clamped to 0. For example, -150 % on MyPrice 20.00
                    // gives -10.00, which becomes 0.
                    if (Min < 0)
                        Min = 0;
                    if (Max < 0)
                        Max = 0;

                    //product details exit --> update db
                    if (product.ProductDetails != null)
                    {
                        product.ProductDetails.MinPrice = Min;
                        product.ProductDetails.MaxPrice = Max;
                        db.UpdateProductDetails(product.ProductDetails);
                    }
                    else
                    {
                        //product details not existend -> insert in db
                        ProductDetail productDetail = new ProductDetail(product.Asin, product.cSellerSKU, Min, Max, 0, 0);
                        product.ProductDetails = productDetail;
                        product.HasProductDetails = true;
                        int lastInsertedId = db.InsertProductDetails(productDetail);
                        if (productDetail.ID == 0)
                        {
                            productDetail.ID = lastInsertedId;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logging.WriteLog(ex, 2, OpenedProjectPath, "Fehler beim Setzen der Min/Max Preise", product.cSellerSKU);
                    saveFailed = true;
                }
            }

            //write back to products list
            this.OnPropertyChanged(x => x.Products);
            //finish background worker
            CurrentDispatcher.Invoke(new Action(() =>
            {
                pleaseWaitScreen.Close();
                if (saveFailed)
                    MessageBox.Show(rmloc.GetString("SaveProductDetails_Error", LocalizeDictionary.Instance.Culture), rmloc.GetString("Attention", LocalizeDictionary.Instance.Culture), MessageBoxButton.OK, MessageBoxImage.Error);
            }), DispatcherPriority.Send);
        }


        /// <summary>
        /// Statt Product deleteprocess in backgroundworker
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DoWorkDeleteProducts(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and deletes the products one by one from the project
            // database. It then reloads the product list, updates the derived counters and raises
            // ProductDeletedEvent.
            try
            {
                PriceParserDB db = new PriceParserDB(OpenedProject.ProjectPath);
                ObservableCollection<Product> ProductsToDelete = (ObservableCollection<Product>)e.Argument;
                for (int x = 0; x < ProductsToDelete.Count; x++)
                {
                    try
                    {
                        // Null entries are skipped, and a failed delete is logged without stopping
                        // the loop.
                        if (ProductsToDelete[x] != null)
                        {
                            db.DeleteProduct(ProductsToDelete[x]);
                            // Updates the wait text only every 100th index, to limit cross-thread
                            // calls. For 250 products it shows 0, 100 and 200 of 250.
                            if (x % 100 == 0)
                            {
                                pleaseWaitScreen.SetInfoText(string.Format(rmloc.GetString("PleaseWait_RecordsDeleted", LocalizeDictionary.Instance.Culture), x, ProductsToDelete.Count));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.WriteLog(ex, 3,"DoWorkDeleteProducts");
                    }
                }

                // The list is reloaded from the database instead of removing items in memory, and
                // details are then reattached to the fresh product objects.
                Products = db.GetProducts();
                ModelHelper.AssignDetailsToProduct(Products, ProductDetails);
                
                this.OnPropertyChanged(x => x.Products);
                // The step is the progress-bar share of one product. With 400 products it is 0.25,
                // and an empty list uses 100 so there is no division by zero.
                if (Products != null && Products.Count != 0)
                    StepProgressBar = 100.0 / Products.Count;
                else
                    StepProgressBar = 100.0;
                OpenedProjectProductCountText = "Anzahl Produkte: " + Products.Count;
                this.OnPropertyChanged(x => x.OpenedProjectProductCountText);
                
                if (ProductDeletedEvent != null)
                {
                    ProductDeletedEvent(this, new Model.EventArugments.ProductDeleteEventArgs(OpenedProjectPath));
                }
            }
            catch (Exception ex)
            {
                Logging.WriteLog(ex, 3,"DoWorkDeleteProductsGeneral");
            }
            // The wait window is closed even when the general try block failed, so the user is not
            // left with it open.
            if (pleaseWaitScreen != null)
            {
                CurrentDispatcher.Invoke(new Action(() =>
                {
                    pleaseWaitScreen.Close();
                }), DispatcherPriority.Send);
            }
        }
    }



    
}
