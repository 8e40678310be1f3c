/*
 * Moves product data out of the open project into files and to the Amazon marketplace service, and
 * pulls product reports from that service into the project database. The file exports filter the
 * Products collection, pass the list to CsvExport or CSVExport and write the text as UTF-8.
 * Another export decompresses a saved export record and rewrites its prices as a semicolon file.
 * Each Amazon import starter puts a new cancellation source, wait screen and BackgroundWorker into
 * shared fields, then runs DoWorkImportAmazon, which calls ImportDataFromAmazon with the chosen
 * ImportMode. The Amazon export runs ExportDataToAmazon on its own worker, which calls
 * AmazonService.ExportToAmazon, stores a compressed copy of the price list and then updates
 * MyPrice.
 */
using Microsoft.Win32;
using PriceParser;
using PriceParser.DBSQLite;
using PriceParser.Helpers;
using PriceParser.ImportExport;
using PriceParser.Model;
using PriceParser.Model.Enums;
using PriceParser.Parser;
using PriceParser.Resources;
using PriceParser.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using WPFLocalizeExtension.Engine;
using MessageBox = System.Windows.MessageBox;
using File = System.IO.File;
using MessageBoxImage = System.Windows.MessageBoxImage;
using Application = System.Windows.Application;
using Project = PriceParser.Model.Project;
using Logging = PriceParser.Helpers.Logging;

namespace PriceParser.ViewModels
{
    /// <summary>
    /// ViewModel for the main window.
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        #region --- Export ---

        /// <summary>
        /// Exports the products with the profile selected in the CSV export dialog.
        /// </summary>
        private void ExportCSVWizard()
        {
            // The dialog receives the theme and the project settings. The chosen profile and
            // target path are read from its ViewModel only after it closes with a true result, so
            // cancelling or closing it writes no file and no log entry.
            ExportCSVDialog exportDialog = new ExportCSVDialog(ThemeName, OpenedProject.Settings);
            exportDialog.ShowInTaskbar = true;
            exportDialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            bool? dialogResult = exportDialog.ShowDialog();

            if (dialogResult == true)
            {
                ExportCSVProfile profile = exportDialog.ViewModel.SelectedProfile;
                // A profile with ExportAll takes every product. Otherwise ExportOnlyMarked takes
                // only products whose Synchronize flag is set. If neither flag is set, the list
                // stays empty and the exporter receives an empty list.
                ObservableCollection<Product> productsToExport = new ObservableCollection<Product>();

                foreach (var product in Products)
                {
                    if (profile.ExportAll || (profile.ExportOnlyMarked && product.Synchronize))
                    {
                        productsToExport.Add(product);
                    }
                }

                // Both exporters wrap the same filtered list. CsvExport builds the marketplace
                // price and stock formats, and CSVExport builds the standard and user-defined
                // ones. Each export call passes the marketplace ID derived from the project's
                // Marketplace setting.
                CsvExport<Product> csvExport = new CsvExport<Product>(productsToExport);
                CSVExport productExport = new CSVExport(productsToExport);
                string exportPath = exportDialog.ViewModel.ExportPath;

                // The negative profile IDs pick the built-in formats. -2 is the marketplace price
                // file with quantities and -3 is the same file without them. -1 is the stock text file and -4
                // is the standard export. An ID of 0 or more is a user-defined profile, and any
                // other negative ID writes no file, although the log entry below is still written.
                if (profile.ID == -2)
                {
                    // Passing Encoding.UTF8 makes File.WriteAllText put a byte order mark at the
                    // start of the file, as in every branch of this method.
                    File.WriteAllText(exportPath, csvExport.ExportAmazon(true, PriceParser.Helpers.UseFullMethods.GetMarketplaceID(OpenedProject.Settings.Marketplace), true, profile.ExportWithQuotationMarks), Encoding.UTF8);
                }

                if (profile.ID == -3)
                {
                    File.WriteAllText(exportPath, csvExport.ExportAmazon(true, PriceParser.Helpers.UseFullMethods.GetMarketplaceID(OpenedProject.Settings.Marketplace), false, profile.ExportWithQuotationMarks), Encoding.UTF8);
                }

                if (profile.ID == -1)
                {
                    File.WriteAllText(exportPath, csvExport.ExportLagerbestand(true, PriceParser.Helpers.UseFullMethods.GetMarketplaceID(OpenedProject.Settings.Marketplace), profile.ExportWithQuotationMarks), Encoding.UTF8);
                }

                if (profile.ID == -4)
                {
                    File.WriteAllText(exportPath, productExport.Export(PriceParser.Helpers.UseFullMethods.GetMarketplaceID(OpenedProject.Settings.Marketplace), profile.ExportWithQuotationMarks), Encoding.UTF8);
                }

                if (profile.ID >= 0)
                {
                    // The separator chosen in the dialog is written into the selected profile
                    // object itself before the export reads it, so the profile keeps that
                    // separator after this call.
                    profile.SeparatorChar = exportDialog.ViewModel.SelectedSeparatorChar;
                    File.WriteAllText(exportPath, productExport.ExportUserDefined(PriceParser.Helpers.UseFullMethods.GetMarketplaceID(OpenedProject.Settings.Marketplace), profile), Encoding.UTF8);
                }

                // The count in the log entry is the size of the filtered list, not of Products.
                Logging.WriteLog("Daten exportiert", OpenedProjectPath, "Exportiert nach: " + exportPath + Environment.NewLine + "Anzahl exportierter Datensätze: " + productsToExport.Count.ToString());
            }
        }

        /// <summary>
        /// Exports the products into a CSV file.
        /// </summary>
        /// <param name="mode">The export mode.</param>
        private void ExportCSV(ExportModeCSV mode)
        {
            // Both checks run before anything returns, so an empty project with no zero-price
            // option gets one warning that lists both problems.
            StringBuilder validationMessages = new StringBuilder();

            if (Products.Count == 0)
            {
                validationMessages.AppendLine("- Keine Daten zum Exportieren vorhanden!");
            }

            // Without one of these options, productsToExport below would stay null and the
            // exporters would be built over null.
            if (!ExportNo0NewPrice && !ExportAll0NewPriceAsWithOldPrice && !ExportAll0NewPriceAsWithMyPrice)
            {
                validationMessages.AppendLine("- Keine Exportoption für einen neuen Preis von 0 gewählt!");
            }

            if (validationMessages.Length > 0)
            {
                MessageBox.Show(validationMessages.ToString(), "Achtung", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The default filter offers .csv, the stock export switches it to .txt, and the
            // dialog's title is left empty.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "CSV-Datei (*.csv)|*.csv";

            if (mode == ExportModeCSV.ExportCSVLagerbestand)
            {
                saveFileDialog.Filter = "TXT-Datei (*.txt)|*.txt";
            }

            saveFileDialog.Title = "";

            // Cancelling the save dialog ends the method with nothing exported and no prices
            // changed.
            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    ObservableCollection<Product> productsToExport = null;

                    // These three filters are checked in order and each one replaces the list set
                    // by the one before, so the last enabled option wins. The check above makes
                    // sure that one of them is enabled.
                    if (ExportNo0NewPrice)
                    {
                        productsToExport = CSVExport.GetListProductsForExportNo0NewPrice(Products, OpenedProjectSettings);
                    }

                    if (ExportAll0NewPriceAsWithOldPrice)
                    {
                        // Zero new prices are exported with the old price, MyPrice.
                        productsToExport = CSVExport.GetListProductsForExportAll0NewPriceAsMyPrice(Products, OpenedProjectSettings, ExportAll0NewPriceAsWithOldPrice);
                    }

                    if (ExportAll0NewPriceAsWithMyPrice)
                    {
                        productsToExport = CSVExport.GetListProductsForExportAll0NewPriceAsMyPrice(Products, OpenedProjectSettings, ExportAll0NewPriceAsWithMyPrice);
                    }

                    // Each mode check below compares against a different enum value, so at most
                    // one file is written per call.
                    CsvExport<Product> csvExport = new CsvExport<Product>(productsToExport);
                    CSVExport productExport = new CSVExport(productsToExport);
                    string fileName = saveFileDialog.FileName;

                    if (mode == ExportModeCSV.ExportCSVAmazonWOQuantity)
                    {
                        File.WriteAllText(fileName, csvExport.ExportAmazon(true, PriceParser.Helpers.UseFullMethods.GetMarketplaceID(OpenedProject.Settings.Marketplace), false, false), Encoding.UTF8);
                    }

                    if (mode == ExportModeCSV.ExportCSVAmazon)
                    {
                        File.WriteAllText(fileName, csvExport.ExportAmazon(true, PriceParser.Helpers.UseFullMethods.GetMarketplaceID(OpenedProject.Settings.Marketplace), true, false), Encoding.UTF8);
                    }

                    if (mode == ExportModeCSV.ExportCSVLagerbestand)
                    {
                        File.WriteAllText(fileName, csvExport.ExportLagerbestand(true, PriceParser.Helpers.UseFullMethods.GetMarketplaceID(OpenedProject.Settings.Marketplace), false), Encoding.UTF8);
                    }

                    if (mode == ExportModeCSV.ExportCSVAllData)
                    {
                        File.WriteAllText(fileName, productExport.Export(PriceParser.Helpers.UseFullMethods.GetMarketplaceID(OpenedProject.Settings.Marketplace), false), Encoding.UTF8);
                    }

                    if (mode == ExportModeCSV.ExportCSVTestformat)
                    {
                        // This call passes no encoding, so File.WriteAllText writes UTF-8 without
                        // a byte order mark. The other modes pass Encoding.UTF8 and get one.
                        File.WriteAllText(fileName, productExport.ExportTestformat());
                    }

                    // After the file is written, each exported product's NewPrice becomes its
                    // MyPrice, and products that were filtered out keep their old MyPrice. Because
                    // this runs inside the try, a write that throws leaves all prices unchanged.
                    foreach (var product in productsToExport)
                    {
                        product.MyPrice = product.NewPrice;
                    }
                }
                catch (Exception exc)
                {
                    // Failures are only logged at level 2 and no message box is shown, unlike
                    // ExportErrorLog.
                    Logging.WriteLog(exc, 2, OpenedProjectPath);
                }
            }
        }

        /// <summary>
        /// Exports the amazon exports.
        /// </summary>
        public void ExportAmazonExports()
        {
            try
            {
                // When selectedExport is null, the user gets a localized hint and no save dialog
                // opens.
                if (selectedExport != null)
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "csv files (*.csv)|*.csv";
                    saveFileDialog.RestoreDirectory = true;
                    saveFileDialog.AddExtension = true;
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        var fileName = saveFileDialog.FileName;
                        // ExportData is decompressed and turned back into text. ExportDataToAmazon
                        // writes its records with StringToByteArray and Compress and begins them
                        // with a tab-separated sku and price header.
                        string message = PriceParser.Helpers.UseFullMethods.ByteArrayToString(PriceParser.Helpers.UseFullMethods.Decompress(selectedExport.ExportData));

                        StringBuilder sb = new StringBuilder();
                        // The output is a semicolon-separated file with its own header, so the
                        // loop starts at index 1 to skip the stored header line.
                        sb.Append("sku" + ";" + "price").AppendLine();
                        // On Windows the newline characters are \r and \n. Splitting on each of
                        // them and dropping empty entries gives one entry per line for both \r\n
                        // and bare \n line ends, and blank lines are skipped.
                        string[] lines = message.Split(System.Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                        var sepchar = "\t";

                        for (int i = 1; i < lines.Length; i++)
                        {
                            // items[0] is the SKU and items[1] the price. A line without a tab has
                            // no items[1], so the access throws, the outer catch logs it, and no
                            // file is written.
                            var items = lines[i].Split(sepchar);
                            decimal newPrice = 0;

                            // The price culture follows the stored marketplace, as the upload was
                            // written: the UK and USA marketplaces are parsed with en-GB, where
                            // "12.50" means 12.5. Every other marketplace is parsed with de-DE,
                            // where "12,50" means 12.5. If parsing fails, the price is written as 0.
                            if (selectedExport.MarketplaceID.Trim() == Marketplaces.MarketplaceEngland || selectedExport.MarketplaceID.Trim() == Marketplaces.MarketplaceUSA)
                            {
                                // NumberStyles.Number also accepts thousands separators and a
                                // leading sign. For example, "1,234.50" gives 1234.50 under en-GB,
                                // and "1.234,50" gives 1234.50 under de-DE.
                                decimal.TryParse(items[1],
                                NumberStyles.Number, CultureInfo.GetCultureInfo("en-GB"), out newPrice);
                            }
                            else
                            {
                                decimal.TryParse(items[1],
                                NumberStyles.Number, CultureInfo.GetCultureInfo("de-DE"), out newPrice);
                            }

                            sb.Append(items[0]).Append(";");
                            // Append(decimal) formats with the current thread culture, so 12.5 is
                            // written as 12,5 under a German culture and as 12.5 under an English
                            // one. The culture used for parsing above does not carry over to the
                            // output.
                            sb.Append(newPrice).AppendLine();
                        }

                        File.WriteAllText(fileName, sb.ToString(), Encoding.UTF8);
                    }
                }
                else
                {
                    MessageBox.Show(rmloc.GetString("Export_SelectOneRow", LocalizeDictionary.Instance.Culture));
                }
            }
            catch (Exception exc)
            {
                // Any failure, including a file that cannot be written, is only logged here.
                Logging.WriteLog(exc, 2, OpenedProjectPath, "Fehler beim Export der ExportDetails in eine CSV-Datei");
            }
        }

        /// <summary>
        /// Exports the error log.
        /// </summary>
        public void ExportErrorLog()
        {
            // The log file is produced only after the user confirms a path, and cancelling does
            // nothing.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "CSV-Datei (*.csv)|*.csv";
            saveFileDialog.Title = "Fehler Log Exportieren nach...";

            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    // Every entry in the in-memory log is exported. A failure to write the file
                    // is logged and shown to the user.
                    CsvExport<LogEntry> csvExport = new CsvExport<LogEntry>(Logging.LogEntries);
                    string content = csvExport.Export();
                    File.WriteAllText(saveFileDialog.FileName, content, Encoding.UTF8);
                }
                catch (Exception exc)
                {
                    Logging.WriteLog(exc, 2, OpenedProjectPath, "Fehler beim Export des Fehler Logs");
                    MessageBox.Show(rmloc.GetString("AutoProcess_ExportFileError", LocalizeDictionary.Instance.Culture), rmloc.GetString("Attention", LocalizeDictionary.Instance.Culture), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        #endregion --- Export ---

        #region --- ImportDataFromAmazon ---

        /// <summary>
        /// Imports the amazon new.
        /// </summary>
        private void ImportAmazonNew()
        {
            // Each starter replaces the shared ctsImportAmazon, waitScreen and
            // backgroundWorkerImportAmazon fields, which ImportDataFromAmazon later reads by name
            // for progress and cancellation. The wait screen receives the token source by
            // reference and is shown modeless over the main window.
            ctsImportAmazon = new CancellationTokenSource();
            waitScreen = new WaitScreen(ref ctsImportAmazon);
            waitScreen.Owner = Application.Current.MainWindow;
            waitScreen.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            waitScreen.Topmost = false;
            waitScreen.Show();
            backgroundWorkerImportAmazon = new BackgroundWorker();
            backgroundWorkerImportAmazon.DoWork += new DoWorkEventHandler(DoWorkImportAmazon);
            // Every ReportProgress call made during the import raises ProgressChanged with a
            // SetWaitScreen as user state, so bw_ProgressChanged is where those messages arrive.
            backgroundWorkerImportAmazon.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            // Without this flag, ReportProgress throws InvalidOperationException, so it must be
            // set before the worker starts.
            backgroundWorkerImportAmazon.WorkerReportsProgress = true;
            // The mode travels through RunWorkerAsync into DoWorkEventArgs.Argument, where
            // DoWorkImportAmazon unboxes it.
            backgroundWorkerImportAmazon.RunWorkerAsync(ImportMode.AmazonImportNew);
        }

        /// <summary>
        /// Imports the amazon new active.
        /// </summary>
        private void ImportAmazonNewActive()
        {
            ctsImportAmazon = new CancellationTokenSource();
            waitScreen = new WaitScreen(ref ctsImportAmazon);
            waitScreen.Owner = Application.Current.MainWindow;
            waitScreen.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            waitScreen.Topmost = false;
            waitScreen.Show();
            backgroundWorkerImportAmazon = new BackgroundWorker();
            backgroundWorkerImportAmazon.DoWork += new DoWorkEventHandler(DoWorkImportAmazon);
            backgroundWorkerImportAmazon.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            backgroundWorkerImportAmazon.WorkerReportsProgress = true;
            // Only this ImportMode value differs from ImportAmazonNew.
            backgroundWorkerImportAmazon.RunWorkerAsync(ImportMode.AmazonImportNewActive);
        }

        /// <summary>
        /// Imports the amazon activ stock.
        /// </summary>
        private void ImportAmazonActivStock()
        {
            ctsImportAmazon = new CancellationTokenSource();
            waitScreen = new WaitScreen(ref ctsImportAmazon);
            waitScreen.Owner = Application.Current.MainWindow;
            waitScreen.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            waitScreen.Topmost = false;
            waitScreen.Show();
            backgroundWorkerImportAmazon = new BackgroundWorker();
            backgroundWorkerImportAmazon.DoWork += new DoWorkEventHandler(DoWorkImportAmazon);
            backgroundWorkerImportAmazon.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            backgroundWorkerImportAmazon.WorkerReportsProgress = true;
            // Only this ImportMode value differs from the other starters.
            backgroundWorkerImportAmazon.RunWorkerAsync(ImportMode.AmazonUpdateActive);
        }

        /// <summary>
        /// Imports the amazon update.
        /// </summary>
        private void ImportAmazonUpdate()
        {
            ctsImportAmazon = new CancellationTokenSource();
            waitScreen = new WaitScreen(ref ctsImportAmazon);
            waitScreen.Owner = Application.Current.MainWindow;
            waitScreen.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            waitScreen.Topmost = false;
            waitScreen.Show();
            backgroundWorkerImportAmazon = new BackgroundWorker();
            backgroundWorkerImportAmazon.DoWork += new DoWorkEventHandler(DoWorkImportAmazon);
            backgroundWorkerImportAmazon.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            backgroundWorkerImportAmazon.WorkerReportsProgress = true;
            // Only this ImportMode value differs from the other starters.
            backgroundWorkerImportAmazon.RunWorkerAsync(ImportMode.AmazonUpdate);
        }

        /// <summary>
        /// Imports the amazon update delete.
        /// </summary>
        private void ImportAmazonUpdateDelete()
        {
            ctsImportAmazon = new CancellationTokenSource();
            waitScreen = new WaitScreen(ref ctsImportAmazon);
            waitScreen.Owner = Application.Current.MainWindow;
            waitScreen.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            waitScreen.Topmost = false;
            waitScreen.Show();
            backgroundWorkerImportAmazon = new BackgroundWorker();
            backgroundWorkerImportAmazon.DoWork += new DoWorkEventHandler(DoWorkImportAmazon);
            backgroundWorkerImportAmazon.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            backgroundWorkerImportAmazon.WorkerReportsProgress = true;
            // Only this ImportMode value differs from the other starters.
            backgroundWorkerImportAmazon.RunWorkerAsync(ImportMode.AmazonUpdateDelete);
        }

        /// <summary>
        /// Imports the amazon.
        /// </summary>
        private void ImportAmazon()
        {
            ctsImportAmazon = new CancellationTokenSource();
            waitScreen = new WaitScreen(ref ctsImportAmazon);
            waitScreen.Owner = Application.Current.MainWindow;
            waitScreen.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            waitScreen.Topmost = false;
            waitScreen.Show();
            backgroundWorkerImportAmazon = new BackgroundWorker();
            backgroundWorkerImportAmazon.DoWork += new DoWorkEventHandler(DoWorkImportAmazon);
            backgroundWorkerImportAmazon.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            backgroundWorkerImportAmazon.WorkerReportsProgress = true;
            // Only this ImportMode value differs from the other starters.
            backgroundWorkerImportAmazon.RunWorkerAsync(ImportMode.Amazon);
        }

        /// <summary>
        /// Imports the amazon all active.
        /// </summary>
        private void ImportAmazonAllActive()
        {
            ctsImportAmazon = new CancellationTokenSource();
            waitScreen = new WaitScreen(ref ctsImportAmazon);
            waitScreen.Owner = Application.Current.MainWindow;
            waitScreen.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            waitScreen.Topmost = false;
            waitScreen.Show();
            backgroundWorkerImportAmazon = new BackgroundWorker();
            backgroundWorkerImportAmazon.DoWork += new DoWorkEventHandler(DoWorkImportAmazon);
            backgroundWorkerImportAmazon.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            backgroundWorkerImportAmazon.WorkerReportsProgress = true;
            // Only this ImportMode value differs from the other starters.
            backgroundWorkerImportAmazon.RunWorkerAsync(ImportMode.AmazonAllActive);
        }

        /// <summary>
        /// Does the work import amazon.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs" /> instance containing the event data.</param>
        private void DoWorkImportAmazon(object sender, DoWorkEventArgs e)
        {
            // This runs on the worker thread. A failed license check returns at once and reports
            // no progress.
            if (!CheckTrialAndLicense())
            {
                return;
            }

            // When AmazonConnection is null, no import is attempted and the message box is raised
            // from this worker thread.
            if (AmazonConnection == null)
            {
                MessageBox.Show(rmloc.GetString("Amazon_NoApiCredentials", LocalizeDictionary.Instance.Culture), rmloc.GetString("Attention", LocalizeDictionary.Instance.Culture), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                try
                {
                    // e.Argument is the ImportMode the starter passed to RunWorkerAsync. A cast of
                    // any other type fails, and the catch below logs it.
                    ImportDataFromAmazon((ImportMode)e.Argument);
                }
                catch (Exception exc)
                {
                    // The log write is sent to the dispatcher with a synchronous Invoke at Send
                    // priority, so the worker waits until the entry is written.
                    CurrentDispatcher.Invoke(new Action(() =>
                    {
                        Logging.WriteLog(exc, 1, OpenedProjectPath);
                    }), DispatcherPriority.Send);
                }
            }
        }

        /// <summary>
        /// Imports the data from amazon.
        /// </summary>
        /// <param name="importAmazonMode">To manage the Amazon Report which will be imported</param>
        private void ImportDataFromAmazon(ImportMode importAmazonMode)
        {
            try
            {
                // products stays null when the service returns no list, and that selects the error
                // branches at the end.
                ObservableCollection<Product> products = null;

                // With auto-processing on, the service reports through the auto-process worker and
                // uses its token source. Otherwise it uses the pair created by the import
                // starters. Each token source is passed by reference, so the service works with
                // the field itself.
                if (AutoProcessOn)
                {
                    products = AmazonService.ImportDataFromAmazon(AmazonConnection, OpenedProjectSettings, OpenedProject.Settings.Marketplace, backgroundWorkerAutoProcess, ref ctsAutoProcess, OpenedProjectPath, importAmazonMode);
                }
                else
                {
                    products = AmazonService.ImportDataFromAmazon(AmazonConnection, OpenedProjectSettings, OpenedProject.Settings.Marketplace, backgroundWorkerImportAmazon, ref ctsImportAmazon, OpenedProjectPath, importAmazonMode);
                }
                // The wait-screen messages below go to the same worker as the progress above.
                BackgroundWorker progressWorker = AutoProcessOn ? backgroundWorkerAutoProcess : backgroundWorkerImportAmazon;

                // With IsOnly250 set, a result of more than 250 products is discarded before any
                // database write. For example, 251 products stop here, while exactly 250 go on to
                // be stored.
                if (products != null && products.Count > 250 && IsOnly250)
                {
                    progressWorker.ReportProgress(100, new SetWaitScreen(rmloc.GetString("ImportAmazon_Title", LocalizeDictionary.Instance.Culture), rmloc.GetString("ImportAmazon_Over250", LocalizeDictionary.Instance.Culture), "", 100, true, true));
                    return;
                }

                if (products != null)
                {
                    // The marketplace row for SelectedMarketPlace is inserted on every import that
                    // gets this far, before the products are stored.
                    PriceParserDB db = new PriceParserDB(OpenedProject.ProjectPath);
                    db.InsertMarketplace(new Marketplace() { ID = SelectedMarketPlace });

                    // An empty project takes the direct path: every imported product is inserted
                    // as new, then Products is reloaded from the database so it holds the stored
                    // rows rather than the service's list.
                    if (Products == null || Products.Count() == 0)
                    {
                        db.InsertAllProducts(products);
                        Products = db.GetProducts();
                        OnPropertyChanged(nameof(Products));

                        CurrentDispatcher.Invoke(new Action(() =>
                        {
                            Logging.WriteLog("Daten aus Amazon importiert", OpenedProjectPath, "Anzahl Produkte: " + Products.Count.ToString() + Environment.NewLine + "Importmode:" + importAmazonMode.ToString());
                        }), DispatcherPriority.Send);
                    }
                    else
                    {
                        if (progressWorker != null)
                        {
                            progressWorker.ReportProgress(100, new SetWaitScreen(rmloc.GetString("ImportAmazon_Title", LocalizeDictionary.Instance.Culture), rmloc.GetString("ImportAmazon_Syncing", LocalizeDictionary.Instance.Culture), "", 90, false, true));
                        }

                        // An existing project is merged instead. The sync helper gets both lists,
                        // the mode and the project path. Afterwards the products and their details
                        // are reloaded and joined again, so Products and ProductDetails match the
                        // database after the merge.
                        ModelHelper.SyncNewProductsWithExistingProducts(products, Products, importAmazonMode, OpenedProject.ProjectPath, ImportTyp.AmazonImport);
                        Products = db.GetProducts();
                        ProductDetails = db.GetProductsDetails();
                        ModelHelper.AssignDetailsToProduct(Products, ProductDetails);

                        OnPropertyChanged(nameof(Products));
                    }

                    if (Products != null && Products.Count != 0)
                    {
                        // StepProgressBar is the share of the bar for each product; for example,
                        // 400 products give 0.25. Once products exist, marketplace selection is
                        // disabled and ImportAmazonAllEnabled is cleared.
                        StepProgressBar = (100.0 / Products.Count);
                        SelectMarketplaceItemsEnabled = false;
                        ImportAmazonAllEnabled = false;
                    }
                    else
                    {
                        // An import that leaves the project empty sets a single full step and
                        // turns both flags back on.
                        StepProgressBar = 100.0;
                        SelectMarketplaceItemsEnabled = true;
                        ImportAmazonAllEnabled = true;
                    }

                    OpenedProjectProductCountText = "Anzahl Produkte: " + Products.Count.ToString();
                    // The count text is raised through the expression overload of
                    // OnPropertyChanged, while Products above is raised by name.
                    this.OnPropertyChanged(x => x.OpenedProjectProductCountText);

                    if (progressWorker != null)
                    {
                        progressWorker.ReportProgress(100, new SetWaitScreen(rmloc.GetString("ImportAmazon_Title", LocalizeDictionary.Instance.Culture), rmloc.GetString("ImportAmazon_Done", LocalizeDictionary.Instance.Culture), "", 100, true, true));
                    }
                }
                else if (OpenedProject.Settings.AccessKey == "" || OpenedProject.Settings.AccessKey == null || OpenedProject.Settings.SecretKey == "" || OpenedProject.Settings.SecretKey == null || OpenedProject.Settings.TraderID == "" || OpenedProject.Settings.TraderID == null)
                {
                    // A null result with any of AccessKey, SecretKey or TraderID null or empty is
                    // reported as missing credentials. A null result with all three present gets
                    // the generic message that points to the error log.
                    progressWorker.ReportProgress(100, new SetWaitScreen("Import ASINs von Amazon", "Fehler beim Laden der Daten. Es sind keine Amazon API Zugangsdaten vorhanden...", "", 100, true, true));
                }
                else
                {
                    progressWorker.ReportProgress(100, new SetWaitScreen("Import ASINs von Amazon", "Fehler beim Laden der Daten (siehe Fehler Log)", "", 100, true, true));
                }
            }
            catch (Exception exc)
            {
                // Exceptions from the sync or database steps are logged through the dispatcher and
                // then shown in full, stack trace included, in a message box.
                CurrentDispatcher.Invoke(new Action(() =>
                {
                    Logging.WriteLog(exc, 1, OpenedProjectPath);
                }), DispatcherPriority.Send);

                MessageBox.Show(exc.ToString());
            }
        }

        #endregion --- ImportDataFromAmazon ---

        #region --- Export ---

        /// <summary>
        /// Exports the amazon.
        /// </summary>
        private void ExportAmazon()
        {
            // The license check runs before the confirmation, so a failed check shows no dialog.
            if (!CheckTrialAndLicense())
            {
                return;
            }

            // Only Yes starts the export. No, Cancel and closing the box all leave everything
            // unchanged.
            if (MessageBox.Show(rmloc.GetString("ExportAmazon_ConfirmText", LocalizeDictionary.Instance.Culture), rmloc.GetString("ExportAmazon_ConfirmTitle", LocalizeDictionary.Instance.Culture), MessageBoxButton.YesNoCancel) == MessageBoxResult.Yes)
            {
                ctsExportAmazon = new CancellationTokenSource();
                waitScreen = new WaitScreen(ref ctsExportAmazon);
                waitScreen.Owner = Application.Current.MainWindow;
                waitScreen.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                waitScreen.Topmost = false;
                // The wait screen texts are set before Show so the window opens with them, and the
                // worker is then started with no argument.
                waitScreen.SetInfoTop(rmloc.GetString("ExportAmazon_WaitTop", LocalizeDictionary.Instance.Culture));
                waitScreen.SetInfoBottom(rmloc.GetString("ExportAmazon_WaitBottom", LocalizeDictionary.Instance.Culture));
                waitScreen.Show();
                backgroundWorkerExportAmazon = new BackgroundWorker();
                backgroundWorkerExportAmazon.DoWork += new DoWorkEventHandler(DoWorkExportAmazon);
                backgroundWorkerExportAmazon.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
                backgroundWorkerExportAmazon.WorkerReportsProgress = true;
                backgroundWorkerExportAmazon.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Does the work export amazon.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs" /> instance containing the event data.</param>
        private void DoWorkExportAmazon(object sender, DoWorkEventArgs e)
        {
            try
            {
                // An empty marketplace string makes ExportDataToAmazon use the project's
                // marketplace, and the count it returns becomes the worker's Result.
                e.Result = ExportDataToAmazon("");
            }
            catch (Exception exc)
            {
                Logging.WriteLog(exc, 2, OpenedProjectPath, "Fehler beim Export nach Amazon");
            }
        }

        /// <summary>
        /// Exports the data to amazon.
        /// </summary>
        /// <param name="marketplace">The marketplace.</param>
        /// <returns>The result</returns>
        private int ExportDataToAmazon(string marketplace)
        {
            try
            {
                // A non-empty marketplace argument is used as the ID as given. Only an empty
                // string falls back to the ID derived from the project settings.
                string marketplaceID = marketplace;

                if (marketplace == "")
                {
                    marketplaceID = PriceParser.Helpers.UseFullMethods.GetMarketplaceID(OpenedProjectSettings.Marketplace);
                }

                StringBuilder sb = new StringBuilder();
                // The stored copy starts with a tab-separated header, which ExportAmazonExports
                // skips before splitting the remaining lines on tabs.
                sb.Append("sku\tprice\n");

                //Auto Price 
                if (OpenedProjectSettings.ExportAll0NewPriceAsWithMyPrice)
                {
                    foreach (var product in Products)
                    {
                        product.Synchronize = true;
                    }
                }

                List<Product> toExport = new List<Product>();
                // CreateExportStringForAmazon appends its rows to sb and fills toExport through
                // the out parameter. Its return value gates everything below and is what this
                // method returns. A count of 0 skips the upload, the stored copy and the price
                // update.
                int count = CreateExportStringForAmazon(marketplaceID, sb, out toExport);

                if (count > 0)
                {
                    // Progress is reported only when the export worker exists and auto-processing
                    // is off.
                    if (backgroundWorkerExportAmazon != null && !AutoProcessOn)
                    {
                        backgroundWorkerExportAmazon.ReportProgress(20, new SetWaitScreen { ProgressBar = 50, MessageBottom = "Daten werden vorbereitet um sie an Amazon zu senden." });
                    }

                    // The service call receives the connection, the settings, the project's
                    // TraderID and Products. It runs before anything is stored locally, so a throw
                    // here leaves no export record and no MyPrice change.
                    AmazonService.ExportToAmazon(AmazonConnection, OpenedProjectSettings, OpenedProjectSettings.TraderID, "", Products);
                    if (backgroundWorkerExportAmazon != null && !AutoProcessOn)
                    {
                        backgroundWorkerExportAmazon.ReportProgress(0, new SetWaitScreen { ProgressBar = 90, MessageBottom = rmloc.GetString("ExportAmazon_Processing", LocalizeDictionary.Instance.Culture) });
                    }

                    PriceParserDB db = new PriceParserDB(OpenedProject.ProjectPath);
                    // The exact text in sb is compressed and stored with the current time, the
                    // TraderID and the marketplace ID. ExportAmazonExports applies the reverse
                    // helpers to ExportData.
                    byte[] data = PriceParser.Helpers.UseFullMethods.Compress(PriceParser.Helpers.UseFullMethods.StringToByteArray(sb.ToString()));
                    db.InsertExportToAmazonData(data, DateTime.Now, OpenedProjectSettings.TraderID, marketplaceID, "", 1);

                    // The worker thread pauses five seconds between storing the record and
                    // updating MyPrice.
                    System.Threading.Thread.Sleep(5000);

                    // MyPrice is updated only after both the service call and the database insert
                    // have returned without throwing.
                    UpdateMyPriceAfterExportToAmazon(marketplaceID);

                    if (backgroundWorkerExportAmazon != null && !AutoProcessOn)
                    {
                        backgroundWorkerExportAmazon.ReportProgress(0, new SetWaitScreen { ProgressBar = 100, MessageBottom = string.Format(rmloc.GetString("ExportAmazon_Transferred", LocalizeDictionary.Instance.Culture), count), OKButton = true });
                    }
                }

                // The count is returned whether or not anything was sent, and DoWorkExportAmazon
                // puts it into e.Result.
                return count;
            }
            catch (Exception exc)
            {
                // After logging, the wait screen gets the credentials message when any of
                // AccessKey, SecretKey or TraderID is null or empty, and the localized failure
                // message otherwise. Either way, 0 is returned.
                Logging.WriteLog(exc, 2, OpenedProjectPath, "Export nach Amazon");

                if (OpenedProjectSettings.AccessKey == "" || OpenedProjectSettings.AccessKey == null || OpenedProjectSettings.SecretKey == "" || OpenedProjectSettings.SecretKey == null || OpenedProjectSettings.TraderID == "" || OpenedProjectSettings.TraderID == null)
                {
                    backgroundWorkerExportAmazon.ReportProgress(0, new SetWaitScreen { ProgressBar = 100, MessageBottom = "Bitte tragen Sie erst Amazon Zugangsdaten im Projekt ein!", MessageTop = "Keine Amazon Daten im Projekt vorhanden", OKButton = true });
                }
                else
                {
                    backgroundWorkerExportAmazon.ReportProgress(0, new SetWaitScreen { ProgressBar = 100, MessageBottom = rmloc.GetString("ExportAmazon_NoneTransferred", LocalizeDictionary.Instance.Culture), MessageTop = rmloc.GetString("ExportAmazon_ErrorTitle", LocalizeDictionary.Instance.Culture), OKButton = true });
                }
                return 0;
            }
        }
        #endregion --- Export ---

    }
}
