/*
 * Holds the main window's logic for a project's products: it copies grid column visibility and
 * order between the view model and OpenedProjectSettings, runs the price sync and takes in the
 * sync's events. Parse first checks the product prices for plausibility, clears earlier results,
 * then starts an AmazonSpApiCompareProducts instance on a background task, which reports back
 * through ChangeProcent and FinishProcent. UpdateProduct and AddSellerName write result data into
 * Products and SellerNames. UI-bound state is changed inside CurrentDispatcher.Invoke and
 * announced by hand through OnPropertyChanged.
 */
using System;
using PriceParser.Helpers;
using PriceParser.Model;
using PriceParser.Parser;
using BelnoTo.Model.Administration;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;
using WPFLocalizeExtension.Engine;

namespace PriceParser.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        #region EventHandler
        /// <summary>
        /// Signature for handlers told that a product was removed; the details travel in
        /// ProductDeleteEventArgs.
        /// </summary>
        public delegate void ProductDeletedHandler(object sender, PriceParser.Model.EventArugments.ProductDeleteEventArgs e);

        #endregion
        #region PropertyChanged
        /// <summary>
        /// Raised only through the OnPropertyChanged overloads, so each method below announces the
        /// properties it changed itself.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Lets callers write x =&gt; x.CurrentValueProgressBar instead of a string, so a renamed
        /// property is caught by the compiler instead of silently breaking a binding.
        /// </summary>
        private void OnPropertyChanged<T>(Expression<Func<MainWindowViewModel, T>> projection)
        {
            OnPropertyChanged(PropertyName(projection));
        }

        /// <summary>
        /// The lambda body must be a plain member access such as x =&gt; x.Products; a method call
        /// or conversion makes the cast throw InvalidCastException.
        /// </summary>
        private static string PropertyName<T>(Expression<Func<MainWindowViewModel, T>> projection)
        {
            return ((MemberExpression)projection.Body).Member.Name;
        }

        private void OnPropertyChanged(string? propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Copies the visible flag of every grid column into OpenedProjectSettings;
        /// LoadColumnVisibility is its reverse, and column order is handled by LoadColumnIndex. The
        /// Sync column has a stored index but no visibility entry, so a new column needs a line in
        /// all three methods.
        /// </summary>
        public void SaveColumnVisibility()
        {
            OpenedProjectSettings.ColumnNoVisible = ColumnNoVisible;
            OpenedProjectSettings.ColumnSKUVisible = ColumnSKUVisible;
            OpenedProjectSettings.ColumnNameVisible = ColumnNameVisible;
            OpenedProjectSettings.ColumnASINVisible = ColumnASINVisible;
            OpenedProjectSettings.ColumnCategoryVisible = ColumnCategoryVisible;
            OpenedProjectSettings.ColumnConditionVisible = ColumnConditionVisible;
            OpenedProjectSettings.ColumnSubConditionVisible = ColumnSubConditionVisible;
            OpenedProjectSettings.ColumnQuantityVisible = ColumnQuantityVisible;
            OpenedProjectSettings.ColumnHasProductDetailsVisible = ColumnHasProductDetailsVisible;
            OpenedProjectSettings.ColumnFBAVisible = ColumnFBAVisible;
            OpenedProjectSettings.ColumnMyPriceVisible = ColumnMyPriceVisible;
            OpenedProjectSettings.ColumnMyShippingVisible = ColumnMyShippingVisible;
            OpenedProjectSettings.ColumnLowestPriceVisible = ColumnLowestPriceVisible;
            OpenedProjectSettings.ColumnLowestPriceShippingVisible = ColumnLowestPriceShippingVisible;
            OpenedProjectSettings.ColumnSellerVisible = ColumnSellerVisible;
            OpenedProjectSettings.ColumnSoleSellerVisible = ColumnSoleSellerVisible;
            OpenedProjectSettings.ColumnPriceAdjustmentVisible = ColumnPriceAdjustmentVisible;
            OpenedProjectSettings.ColumnNewPriceVisible = ColumnNewPriceVisible;
            OpenedProjectSettings.ColumnBuyBoxVisible = ColumnBuyBoxVisible;
            OpenedProjectSettings.ColumnActiveVisible = ColumnActiveVisible;
            OpenedProjectSettings.ColumnDifferenzpreisVisible = ColumnDifferenzpreisVisible;
            OpenedProjectSettings.ColumnDifferenzpreisInProzentVisible = ColumnDifferenzpreisInProzentVisible;
            OpenedProjectSettings.ColumnDifferenzpreisNewPriceVisible = ColumnDifferenzpreisNewPriceVisible;
            OpenedProjectSettings.ColumnDifferenzpreisInProzentNewPriceVisible = ColumnDifferenzpreisInProzentNewPriceVisible;
            OpenedProjectSettings.ColumnSalesRankVisible = ColumnSalesRankVisible;
            OpenedProjectSettings.ColumnCommissionVisible = ColumnCommissionVisible;

        }
        /// <summary>
        /// Restores each column's position in the grid from the project settings, including the
        /// Sync column.
        /// </summary>
        private void LoadColumnIndex()
        {
            ColumnNoIndex = OpenedProjectSettings.ColumnNoVisibleIndex;
            ColumnSyncIndex = OpenedProjectSettings.ColumnSyncVisibleIndex;
            ColumnSKUIndex = OpenedProjectSettings.ColumnSKUVisibleIndex;
            ColumnNameIndex = OpenedProjectSettings.ColumnNameVisibleIndex;
            ColumnASINIndex = OpenedProjectSettings.ColumnASINVisibleIndex;
            ColumnCategoryIndex = OpenedProjectSettings.ColumnCategoryVisibleIndex;
            ColumnConditionIndex = OpenedProjectSettings.ColumnConditionVisibleIndex;
            ColumnSubConditionIndex = OpenedProjectSettings.ColumnSubConditionVisibleIndex;
            ColumnQuantityIndex = OpenedProjectSettings.ColumnQuantityVisibleIndex;
            ColumnHasProductDetailsIndex = OpenedProjectSettings.ColumnHasProductDetailsVisibleIndex;
            ColumnFBAIndex = OpenedProjectSettings.ColumnFBAVisibleIndex;
            ColumnMyPriceIndex = OpenedProjectSettings.ColumnMyPriceVisibleIndex;
            ColumnMyShippingIndex = OpenedProjectSettings.ColumnMyShippingVisibleIndex;
            ColumnLowestPriceIndex = OpenedProjectSettings.ColumnLowestPriceVisibleIndex;
            ColumnLowestPriceShippingIndex = OpenedProjectSettings.ColumnLowestPriceShippingVisibleIndex;
            ColumnSellerIndex = OpenedProjectSettings.ColumnSellerVisibleIndex;
            ColumnSoleSellerIndex = OpenedProjectSettings.ColumnSoleSellerVisibleIndex;
            ColumnPriceAdjustmentIndex = OpenedProjectSettings.ColumnPriceAdjustmentVisibleIndex;
            ColumnNewPriceIndex = OpenedProjectSettings.ColumnNewPriceVisibleIndex;
            ColumnBuyBoxIndex = OpenedProjectSettings.ColumnBuyBoxVisibleIndex;
            ColumnActiveIndex = OpenedProjectSettings.ColumnActiveVisibleIndex;
            ColumnDifferenzpreisIndex = OpenedProjectSettings.ColumnDifferenzpreisIndex;
            ColumnDifferenzpreisInProzentIndex = OpenedProjectSettings.ColumnDifferenzpreisInProzentIndex;
            ColumnDifferenzpreisNewPriceIndex = OpenedProjectSettings.ColumnDifferenzpreisNewPriceIndex;
            ColumnDifferenzpreisInProzentNewPriceIndex = OpenedProjectSettings.ColumnDifferenzpreisInProzentNewPriceIndex;
            ColumnSalesRankIndex = OpenedProjectSettings.ColumnSalesRankIndex;
            ColumnCommissionIndex = OpenedProjectSettings.ColumnCommissionIndex;
        }
        /// <summary>
        /// Sets every ColumnXVisible property from OpenedProjectSettings so the grid shows the
        /// columns as stored for the project.
        /// </summary>
        private void LoadColumnVisibility()
        {
            ColumnNoVisible = OpenedProjectSettings.ColumnNoVisible;
            ColumnSKUVisible = OpenedProjectSettings.ColumnSKUVisible;
            ColumnNameVisible = OpenedProjectSettings.ColumnNameVisible;
            ColumnASINVisible = OpenedProjectSettings.ColumnASINVisible;
            ColumnCategoryVisible = OpenedProjectSettings.ColumnCategoryVisible;
            ColumnConditionVisible = OpenedProjectSettings.ColumnConditionVisible;
            ColumnSubConditionVisible = OpenedProjectSettings.ColumnSubConditionVisible;
            ColumnQuantityVisible = OpenedProjectSettings.ColumnQuantityVisible;
            ColumnHasProductDetailsVisible = OpenedProjectSettings.ColumnHasProductDetailsVisible;
            ColumnFBAVisible = OpenedProjectSettings.ColumnFBAVisible;
            ColumnMyPriceVisible = OpenedProjectSettings.ColumnMyPriceVisible;
            ColumnMyShippingVisible = OpenedProjectSettings.ColumnMyShippingVisible;
            ColumnLowestPriceVisible = OpenedProjectSettings.ColumnLowestPriceVisible;
            ColumnLowestPriceShippingVisible = OpenedProjectSettings.ColumnLowestPriceShippingVisible;
            ColumnSellerVisible = OpenedProjectSettings.ColumnSellerVisible;
            ColumnSoleSellerVisible = OpenedProjectSettings.ColumnSoleSellerVisible;
            ColumnPriceAdjustmentVisible = OpenedProjectSettings.ColumnPriceAdjustmentVisible;
            ColumnNewPriceVisible = OpenedProjectSettings.ColumnNewPriceVisible;
            ColumnBuyBoxVisible = OpenedProjectSettings.ColumnBuyBoxVisible;
            ColumnActiveVisible = OpenedProjectSettings.ColumnActiveVisible;
            ColumnDifferenzpreisVisible = OpenedProjectSettings.ColumnDifferenzpreisVisible;
            ColumnDifferenzpreisInProzentVisible = OpenedProjectSettings.ColumnDifferenzpreisInProzentVisible;
            ColumnDifferenzpreisNewPriceVisible = OpenedProjectSettings.ColumnDifferenzpreisNewPriceVisible;
            ColumnDifferenzpreisInProzentNewPriceVisible = OpenedProjectSettings.ColumnDifferenzpreisInProzentNewPriceVisible;
            ColumnSalesRankVisible= OpenedProjectSettings.ColumnSalesRankVisible;
            ColumnCommissionVisible= OpenedProjectSettings.ColumnCommissionVisible;
        }

        /// <summary>
        /// Compares the running assembly version with each entry of ListReleases, asks whether to
        /// update, shows UpdateView and, if that dialog returns true, starts msiexec on its file.
        /// Exceptions are logged and swallowed, and the result is true in every case, so callers
        /// cannot tell whether an update happened.
        /// </summary>
        private async Task<bool> CheckUpgradePriceParserOnline()
        {
            try
            {
                // Version ermitteln
                var version = Assembly.GetExecutingAssembly().GetName().Version;
                string priceParserReleaseNummerMajor = version.Major.ToString();
                String priceParserReleaseNummerMinor = version.Minor.ToString();
                String priceParserReleaseNummerBuild = version.Build.ToString();
                String priceParserReleaseNummerRevision = version.Revision.ToString();
                if (priceParserReleaseNummerRevision.Length == 1)
                {
                    priceParserReleaseNummerRevision = "0" + priceParserReleaseNummerRevision;
                }
                if (priceParserReleaseNummerBuild.Length == 1)
                {
                    priceParserReleaseNummerBuild = "0" + priceParserReleaseNummerBuild;
                }

                String currentVersion = priceParserReleaseNummerMajor + "." + priceParserReleaseNummerMinor + "." + priceParserReleaseNummerBuild + "." + priceParserReleaseNummerRevision;
                //  Informieren ob überhaupt eine neuere Version vorhanden ist.
                bool isVersionMustUpdate = false;
                bool isNewVersionAvailable = false;

                //  Wenn eine neuere Version Verfügbar ist, dann Hinweis geben, dass eine neue Version vorhanden ist
                foreach (Release release in ListReleases)
                {
                    if (VersionHelper.IsNewerVersion(release.releaseNumber, currentVersion))
                    {
                        isNewVersionAvailable = true;
                        //  Prüfen ob es ein Update ist, welches notwendig ist.
                        if (release.upgradeNecessary)
                        {
                            // One newer release needing an upgrade makes the whole prompt
                            // mandatory, even if the other newer releases are optional.
                            isVersionMustUpdate = true;
                        }
                    }
                }
                if (isNewVersionAvailable)
                {
                    MessageBoxResult result;
                    if (isVersionMustUpdate)
                    {
                        result = System.Windows.MessageBox.Show(rmloc.GetString("Update_Mandatory_Text", LocalizeDictionary.Instance.Culture), rmloc.GetString("Update_Mandatory_Title", LocalizeDictionary.Instance.Culture), MessageBoxButton.YesNo);
                    }
                    else
                    {
                        result = System.Windows.MessageBox.Show(rmloc.GetString("Update_Optional_Text", LocalizeDictionary.Instance.Culture), rmloc.GetString("Update_Optional_Title", LocalizeDictionary.Instance.Culture), MessageBoxButton.YesNo);
                    }
                    if (result == MessageBoxResult.Yes)
                    {
                        // Starte Update Anwendung  
                        UpdateView updateView;
                        if (isVersionMustUpdate)
                        {
                            // The target is always the last entry of ListReleases, not the release
                            // that triggered the prompt; the first argument marks the update as
                            // mandatory.
                            updateView = new UpdateView(true, ListReleases[ListReleases.Count - 1].releaseNumber);
                        }
                        else
                        {
                            updateView = new UpdateView(false, ListReleases[ListReleases.Count - 1].releaseNumber);
                        }
                        updateView.ShowInTaskbar = true;
                        updateView.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                        bool? dialogResult = updateView.ShowDialog();
                        if (dialogResult == true)
                        {
                            // The installer path is quoted so paths with spaces work; the process
                            // is started and not awaited.
                            var proc = new System.Diagnostics.Process 
                            { 
                                StartInfo = 
                                    { 
                                        FileName = "msiexec.exe", 
                                        Arguments = "/i \"" + updateView.FileName + "\"" 
                                    } 
                            };
                            proc.Start();
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                Helpers.Logging.WriteLog(ex, 1);
            }
            return true;
        }

        /// <summary>
        /// Leaves early when the license check fails or the user declines after plausibility
        /// warnings; otherwise resets earlier results and starts the comparison on a background
        /// task whose progress arrives through ChangeProcent and FinishProcent.
        /// </summary>
        private void Parse()
        {
            try
            {
                if (!CheckTrialAndLicense())
                {
                    return;
                }

                // Results are published before the prompt, so the warnings stay visible even when
                // the user declines the sync.
                List<ResultPlausibilityCheck> results = PausibilityCheck.CheckMinMaxMiddlePrice(Products.ToList());
                PausibilityResults = new ObservableCollection<ResultPlausibilityCheck>(results);
                int countWarnings = results.FindAll(r => r.Typ == ResultTypsPlausibilityCheck.Warning).Count();
                //Wenn Warnungen existieren
                if (countWarnings > 0)
                {
                    // Answering No stops before any product data is cleared.
                    if (System.Windows.MessageBox.Show(string.Format(rmloc.GetString("PlausibilityCheck_ConfirmAbgleich", LocalizeDictionary.Instance.Culture), countWarnings), rmloc.GetString("PlausibilityCheck_Title", LocalizeDictionary.Instance.Culture), MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        return;
                    }
                    else
                    {
                        //Warnungen Loggen
                        string logWarnings = "";
                        // Each warning becomes one line "Asin;Sku;Comment" so the log records
                        // which products were synced despite it.
                        foreach (ResultPlausibilityCheck result in results)
                        {
                            if (result.Typ == ResultTypsPlausibilityCheck.Warning)
                            {
                                logWarnings += result.Asin + ";" + result.Sku + ";" + result.Comment + "\n";
                            }
                        }
                        Helpers.Logging.WriteLog(null, 1, OpenedProjectPath, "Trotz Fehler im Plausibilitätscheck wurden Daten mit Amazon abgeglichen und neue Preise berechnet", logWarnings);
                    }
                }


                ctsParse = new System.Threading.CancellationTokenSource();
                // Must run before the new comparison starts, otherwise old prices and progress
                // would mix with the new run's results.
                ClearParsedData();
                amazonAPI = new AmazonSpApiCompareProducts(OpenedProject.Settings, OpenedProject.Shipping, "0,1", Products, OpenedProjectPath, AmazonConnection);
                // Each run subscribes to a fresh instance; handlers on the previous instance stay
                // attached to it.
                amazonAPI.ChangeProcentEvent += ChangeProcent;
                amazonAPI.FinishProcentEvent += FinishProcent;
                // Runs on a thread-pool task so the window stays responsive; exceptions thrown
                // inside the task are not caught by the catch below.
                Task.Factory.StartNew((p) =>
                {
                    amazonAPI.StartParsing(false);
                }, ctsParse);
            }
            catch (Exception ex)
            {
                Helpers.Logging.WriteLog(ex, 1, OpenedProjectPath);
            }
        }

        /// <summary>
        /// Cancels the token source of the last Parse call, if any; in auto-process mode the
        /// running comparison is not told to stop.
        /// </summary>
        private void Stop()
        {
            if (ctsParse != null)
            {
                ctsParse.Cancel();
            }

            if (!AutoProcessOn)
            {
                if (amazonAPI != null)
                {
                    amazonAPI.StopParsing();
                }
            }


        }

        /// <summary>
        /// Invoke with DispatcherPriority.Send runs the update synchronously on the UI thread ahead
        /// of other queued work.
        /// </summary>
        public void FinishProcent(object? sender, ChangeProcentEventArgs e)
        {
            CurrentDispatcher.Invoke(() =>
            {
                CurrentValueProgressBar = 100;
                ProcentProgressBar = Math.Round(CurrentValueProgressBar).ToString() + "%";
                OnPropertyChanged(x => x.CurrentValueProgressBar);
                OnPropertyChanged(x => x.ProcentProgressBar);
            }, DispatcherPriority.Send);
            // Skipped in auto-process mode so unattended runs are not held by a modal box.
            if (!AutoProcessOn)
            {
                System.Windows.MessageBox.Show(rmloc.GetString("Sync_AllProductsDone", LocalizeDictionary.Instance.Culture));
            }


        }

        /// <summary>
        /// Positive Steps advance the synced-product counter and the bar; -1, -2 and -3 mark
        /// completion, an abort, and an abort without a token, and additionally set the texts
        /// handled below.
        /// </summary>
        public void ChangeProcent(object sender, ChangeProcentEventArgs e)
        {
            CurrentDispatcher.Invoke(() =>
            {
                // Capped so the text never exceeds the product count, e.g. 102 of 100 becomes 100
                // of 100. The negative markers are no steps and are not counted.
                if (e.Steps > 0)
                    progressProductsCount += (int)e.Steps;
                int allProds = this.Products.Count;
                if (allProds < progressProductsCount)
                {
                    progressProductsCount = allProds;
                }
                BarProgressText = string.Format(rmloc.GetString("BarProgress_ProductsSynced", LocalizeDictionary.Instance.Culture), progressProductsCount, allProds);


                // The bar moves only while the rounded result stays in 0..99. With StepProgressBar
                // 0.5 and current 97, four steps give 99 and are applied; from 99.5, two steps
                // give 100.5, which rounds to 100 and is skipped, so reaching 100 is left to -1 or
                // FinishProcent.
                double calcVal = CurrentValueProgressBar + (StepProgressBar * e.Steps);
                if (e.Steps > 0 && Math.Round(calcVal) >= 0 && Math.Round(calcVal) < 100)
                {
                    CurrentValueProgressBar += (StepProgressBar * e.Steps);
                }
                ProcentProgressBar = Math.Round(CurrentValueProgressBar).ToString() + "%";
                // The bar and count text are forced to full however many steps arrived.
                if (e.Steps == -1)
                {
                    CurrentValueProgressBar = 100;
                    ProcentProgressBar = 100.ToString() + "%";
                    BarProgressText = string.Format(rmloc.GetString("BarProgress_ProductsSynced", LocalizeDictionary.Instance.Culture), allProds, allProds);
                }
                if (e.Steps == -2)
                {
                    BarProgressText = string.Format(rmloc.GetString("BarProgress_AbortedAt", LocalizeDictionary.Instance.Culture), progressProductsCount, allProds);
                }
                if (e.Steps == -3)
                {
                    BarProgressText = rmloc.GetString("BarProgress_AbortedNoToken", LocalizeDictionary.Instance.Culture);
                }
                OnPropertyChanged(x => x.BarProgressText);
                OnPropertyChanged(x => x.CurrentValueProgressBar);
                OnPropertyChanged(x => x.ProcentProgressBar);
            }, DispatcherPriority.Send);
        }

        public void AddSellerName(object sender, AddSellerNameEventArgs e)
        {
            SellerNames.Add(e.Name);
        }
        /// <summary>
        /// Updates only the first row whose cSellerSKU matches, because of the break; banned
        /// products are left unchanged unless they have exactly one seller.
        /// </summary>
        public void UpdateProduct(object sender, UpdateProductEventArgs e)
        {
            // Cheapest-product results also carry competitor data: lowest price and its shipping,
            // seller, adjustment and differences.
            if (e.CheapestProduct)
            {
                foreach (Product product in Products)
                {
                    if (product.cSellerSKU == e.ProductToUpdate.cSellerSKU)
                    {
                        if (!e.ProductToUpdate.Banned || e.ProductToUpdate.TotalSellers == 1)
                        {
                            product.Name = e.ProductToUpdate.Name;
                            product.MyShipping = e.ProductToUpdate.MyShipping;
                            product.LowestPrice = e.ProductToUpdate.LowestPrice;
                            product.LowestPriceShipping = e.ProductToUpdate.LowestPriceShipping;
                            product.Quantity = e.ProductToUpdate.Quantity;
                            product.NewPrice = e.ProductToUpdate.NewPrice;
                            product.Verkaeufer = e.ProductToUpdate.Verkaeufer;
                            product.PriceAdjustment = e.ProductToUpdate.PriceAdjustment;
                            // Differenzpreis keeps two decimals and DifferenzpreisInProzent none,
                            // e.g. 3.456 becomes 3.46 and 12.6 becomes 13.
                            product.Differenzpreis = Math.Round(e.ProductToUpdate.Differenzpreis, 2);
                            product.DifferenzpreisInProzent = Math.Round(e.ProductToUpdate.DifferenzpreisInProzent);
                            // Reset first, so a row that had one seller before but now has more is
                            // cleared.
                            product.SoleSeller = false;
                            product.Synchronize = e.ProductToUpdate.Synchronize;
                            if (e.ProductToUpdate.TotalSellers == 1)
                            {
                                product.SoleSeller = true;
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                // Competitor columns keep the values ClearParsedData set to zero at the start of
                // the run.
                foreach (Product product in Products)
                {
                    if (product.cSellerSKU == e.ProductToUpdate.cSellerSKU)
                    {
                        if (!e.ProductToUpdate.Banned || e.ProductToUpdate.TotalSellers == 1)
                        {
                            product.Quantity = e.ProductToUpdate.Quantity;
                            product.Name = e.ProductToUpdate.Name;
                            // A zero or negative new price is stored as 0.
                            if (e.ProductToUpdate.NewPrice > 0)
                            {
                                product.NewPrice = e.ProductToUpdate.NewPrice;
                            }
                            else
                            {
                                product.NewPrice = 0;
                            }
                            // With one seller the row keeps its previous MyPrice and MyShipping;
                            // SoleSeller is only set here, never cleared.
                            if (e.ProductToUpdate.TotalSellers == 1)
                            {
                                product.SoleSeller = true;
                            }
                            else
                            {
                                product.MyPrice = Math.Round(e.ProductToUpdate.MyPrice, 2);
                                product.MyShipping = e.ProductToUpdate.MyShipping;

                            }
                            product.PriceAdjustment = 0;
                            // A row is marked for synchronizing exactly when a positive new price
                            // was computed.
                            if (e.ProductToUpdate.NewPrice > 0)
                            {
                                product.Synchronize = true;
                            }
                            else
                            {
                                product.Synchronize = false;
                            }
                            break;
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Resets every sync-filled column while keeping name, SKU, quantity and MyPrice, then
        /// zeroes the counter and bar. Exceptions are logged, not rethrown, so Parse goes on.
        /// </summary>
        private void ClearParsedData()
        {
            try
            {
                //Felder im Raster leeren (ab Spalte ShippingCosts)  
                for (int i = 0; i <= Products.Count - 1; i++)
                {
                    Product product = Products[i];
                    product.MyShipping = 0;
                    product.LowestPrice = 0;
                    product.LowestPriceShipping = 0;
                    product.SoleSeller = false;
                    product.Synchronize = false;
                    product.PriceAdjustment = 0;
                    product.NewPrice = 0;
                    product.Differenzpreis = 0;
                    product.DifferenzpreisInProzent = 0;
                    product.DifferenzpreisInProzentNewPrice = 0;
                    product.DifferenzpreisNewPrice = 0;
                    product.Verkaeufer = "";
                    product.BuyBox = false;
                }


                progressProductsCount = 0;
                ProcentProgressBar = "0 %";
                CurrentValueProgressBar = 0;
                OnPropertyChanged(x => x.Products);
                OnPropertyChanged(x => x.CurrentValueProgressBar);
                OnPropertyChanged(x => x.ProcentProgressBar);
            }
            catch (Exception ex)
            {
                Helpers.Logging.WriteLog(ex, 2, OpenedProjectPath);
            }
        }


        /// <summary>
        /// Empties the detail pane; the three lists are replaced, not cleared, so each property is
        /// announced for bindings to pick up the new instances.
        /// </summary>
        private void ClearProductDetails()
        {
            ProductName = "";
            ImgUrl = "";
            ProductdetailsHeader = "";

            ProductDetailsListNew = new ObservableCollection<Product>();
            ProductDetailsListUsed = new ObservableCollection<Product>();
            ProductDetailsListCollectible = new ObservableCollection<Product>();


            SelectedProductdetails = new ProductDetail();
            SelectedProductdetails.SKU = "";
            SelectedProductdetails.ASIN = "";
            // Defaults for a new detail: optimized, both price differences in euros, global
            // settings used, all listed seller groups considered, PriceRule 1.
            SelectedProductdetails.OptimizeProduct = true;
            SelectedProductdetails.PriceDifferenceStandardType = "€";
            SelectedProductdetails.PriceDifferenceFBAType = "€";
            SelectedProductdetails.UseGlobalSettings = true;
            SelectedProductdetails.ConsiderSeller98Percent = true;
            SelectedProductdetails.ConsiderSeller95Percent = true;
            SelectedProductdetails.ConsiderSellerJustLaunched = true;
            SelectedProductdetails.ConsiderSeller0Days = true;
            SelectedProductdetails.ConsiderSeller3Days = true;
            SelectedProductdetails.PriceRule = 1;

            OnPropertyChanged(x => x.ProductName);
            OnPropertyChanged(x => x.ImgUrl);
            OnPropertyChanged(x => x.ProductdetailsHeader);
            OnPropertyChanged(x => x.ProductDetailsListNew);
            OnPropertyChanged(x => x.ProductDetailsListUsed);
            OnPropertyChanged(x => x.ProductDetailsListCollectible);
            OnPropertyChanged(x => x.SelectedProductdetails);
        }


        /// <summary>
        /// The text is set in German directly, not from the localized resources.
        /// </summary>
        public void FilterChanged(int anzahl)
        {
            OpenedProjectFilterProductCountText = "Anzahl sichtbare Produkte: " + anzahl;
            OnPropertyChanged(x => x.OpenedProjectFilterProductCountText);
        }

        /// <summary>
        /// The continuation handles success and failure alike, so awaiting it does not rethrow an
        /// import error and true is returned even then; false comes only when starting the task
        /// throws.
        /// </summary>
        private async Task<bool> ImportAmazonDataAsync(PriceParser.Model.Enums.ImportMode importAmazonMode)
        {
            try
            {
                var backgroundWork = Task.Run(() => ImportDataFromAmazon(importAmazonMode));
                await backgroundWork.ContinueWith((tsk) =>
                {
                    // Faulted and cancelled runs are both logged with the task's exception.
                    if (tsk.Status == TaskStatus.RanToCompletion)
                    {
                        Helpers.Logging.WriteLog("Daten aus Amazon importiert",  OpenedProjectPath, "Anzahl Produkte: " + Products.Count + Environment.NewLine + "Importmode:" + importAmazonMode);
                    }
                    else
                    {
                        Helpers.Logging.WriteLog(tsk.Exception, 1, OpenedProjectPath);
                    }
                });
                return true;

            }
            catch (Exception ex)
            {
                Helpers.Logging.WriteLog(ex, 1, OpenedProjectPath);
                return false;
            }
        }
    }
}
