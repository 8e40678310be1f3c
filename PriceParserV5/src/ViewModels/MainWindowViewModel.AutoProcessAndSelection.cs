/*
 * Builds Amazon price uploads from the opened project's products, runs a repeating automatic
 * process over a list of project files, opens the project settings dialogs and fills the detail
 * panes when grid rows are selected. In each automatic round, DoWorkAutoProcess runs on a
 * BackgroundWorker thread. It opens each project in OrderNumber order by setting OpenedProjectPath
 * and calling DoWorkOpenProject, then runs Parse, exports to Amazon, optionally writes a CSV file,
 * and waits out the configured period. Many methods share the view-model state OpenedProjectPath,
 * OpenedProjectSettings and Products, so each project step depends on the one opened just before
 * it. Row selection starts background tasks that read from the Amazon connection and update
 * bindable properties.
 */
using Microsoft.Win32;
using PriceParser.DBSQLite;
using PriceParser.Helpers;
using PriceParser.ImportExport;
using PriceParser.Model;
using PriceParser.Resources;
using PriceParser.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Threading;
using Path = System.IO.Path;
using Task = System.Threading.Tasks.Task;
using FikaAmazonAPI;
using WPFLocalizeExtension.Engine;

/// <summary>
/// View-Model für den MainWindow
/// </summary>
namespace PriceParser.ViewModels
{
    #region MainViewModel
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        #region Export Auto
        /// <summary>
        /// Appends one "SKU&lt;tab&gt;price" line to sb for each exported product and returns the
        /// number of lines counted. The rules come from the ExportNo0NewPrice,
        /// ExportAll0NewPriceAsWithOldPrice and ExportAll0NewPriceAsWithMyPrice flags. Prices use
        /// two decimals: en-GB for the England and USA marketplaces and de-DE for all others, so a
        /// NewPrice of 12.5 becomes "12.50" or "12,50".
        /// </summary>
        private int CreateExportStringForAmazon(string marketplaceID, StringBuilder sb, out List<Product> exportProducts)
        {
            // Counts appended lines, not products. If more than one export flag is set, a product
            // can be appended and counted once per flag.
            int count = 0;
            // Gets a Product carrying only the SKU and the exported price for each product that
            // passes both filters below, whether or not a line was appended for it.
            exportProducts = new List<Product>();
            foreach (var item in Products)
            {
                // Only rows marked for synchronisation take part in the export.
                if (item.Synchronize == true)
                {
                    // This filter applies only when website parsing and ExportNoSellerNameNoExport
                    // are both on. In that case the seller must be non-empty, non-null, and, after
                    // trimming, differ from StringResources.NoSellerName. In every other case the
                    // product passes.
                    if ((OpenedProjectSettings.ParseMethodeWebside == true ? (
                        OpenedProjectSettings.ExportNoSellerNameNoExport == true ?
                        (item.Verkaeufer != "" && item.Verkaeufer != null && item.Verkaeufer.Trim() != StringResources.NoSellerName) == true : true) : true) == true)
                    {
                        // Holds the SKU and price that this method reports back through
                        // exportProducts.
                        Product product = new Product();
                        product.cSellerSKU = item.cSellerSKU;
                        string newPrice = "";
                        // Chooses the decimal separator Amazon expects for the marketplace.
                        // England and USA use a point; all other marketplaces use a comma.
                        if ((marketplaceID == Marketplaces.MarketplaceEngland || marketplaceID == Marketplaces.MarketplaceUSA))
                        {
                            newPrice = item.NewPrice.ToString("F", CultureInfo.CreateSpecificCulture("en-GB"));
                        }
                        else
                        {
                            newPrice = item.NewPrice.ToString("F", CultureInfo.CreateSpecificCulture("de-DE"));
                        }
                        // Under this mode, products with a NewPrice of 0 are skipped completely:
                        // no line is appended and nothing is counted.
                        if (ExportNo0NewPrice == true)
                        {
                            if (item.NewPrice != 0)
                            {
                                product.NewPrice = item.NewPrice;
                                sb.Append(item.cSellerSKU + "\t" + newPrice + Environment.NewLine);
                                count++;
                            }
                        }
                        // For a NewPrice of 0, MyPrice is appended in the marketplace format used
                        // for NewPrice.
                        if (ExportAll0NewPriceAsWithOldPrice == true)
                        {
                            // A non-zero NewPrice is exported as it is. A NewPrice of 0 falls back
                            // to the current MyPrice, so the line is still sent and still counted.
                            if (item.NewPrice != 0)
                            {
                                product.NewPrice = item.NewPrice;
                                sb.Append(item.cSellerSKU + "\t" + newPrice + Environment.NewLine);
                            }
                            else
                            {
                                product.NewPrice = item.MyPrice;
                                sb.Append(item.cSellerSKU + "\t" + item.MyPrice.ToString("F", CultureInfo.CreateSpecificCulture(marketplaceID == Marketplaces.MarketplaceEngland || marketplaceID == Marketplaces.MarketplaceUSA ? "en-GB" : "de-DE")) + Environment.NewLine);
                            }
                            // Counted for both branches, because a line is appended either way.
                            count++;
                        }
                        // Same outcome as the branch above, but the MyPrice string is built
                        // separately with the same culture choice.
                        if (ExportAll0NewPriceAsWithMyPrice == true)
                        {
                            if (item.NewPrice != 0)
                            {
                                product.NewPrice = item.NewPrice;
                                sb.Append(item.cSellerSKU + "\t" + newPrice + Environment.NewLine);
                            }
                            else
                            {
                                // Example: MyPrice 9.9 on a German marketplace gives "9,90", so
                                // the line reads "SKU<tab>9,90".
                                string myPrice = "";
                                // As the NewPrice formatting above, England and the USA get en-GB.
                                if (marketplaceID == Marketplaces.MarketplaceEngland || marketplaceID == Marketplaces.MarketplaceUSA)
                                {
                                    myPrice = item.MyPrice.ToString("F", CultureInfo.CreateSpecificCulture("en-GB"));
                                }
                                else
                                {
                                    myPrice = item.MyPrice.ToString("F", CultureInfo.CreateSpecificCulture("de-DE"));
                                }
                                product.NewPrice = item.MyPrice;
                                sb.Append(item.cSellerSKU + "\t" + myPrice + Environment.NewLine);
                            }
                            count++;
                        }

                        // Added even under ExportNo0NewPrice when NewPrice is 0. In that case
                        // product.NewPrice keeps the default value of a new Product.
                        exportProducts.Add(product);
                    }
                }
            }
            // The caller can use a count of 0 to tell that nothing needs uploading.
            return count;
        }

        /// <summary>
        /// After an upload, copies each non-zero NewPrice into MyPrice for synchronised products
        /// that pass the same seller filter as CreateExportStringForAmazon. It then writes the
        /// synchronised products to the opened project database. A NewPrice of 0 leaves MyPrice as
        /// it was under every export mode.
        /// </summary>
        private void UpdateMyPriceAfterExportToAmazon(string marketplaceID)
        {
            ObservableCollection<Product> exportedProducts = new ObservableCollection<Product>();
            foreach (var item in Products)
            {
                // Only synchronised rows are collected for the database update.
                if (item.Synchronize == true)
                {
                    // Same seller filter as the export, so MyPrice changes only where a line could
                    // have been built.
                    if ((OpenedProjectSettings.ParseMethodeWebside == true ? (
                        OpenedProjectSettings.ExportNoSellerNameNoExport == true ?
                        (item.Verkaeufer != "" && item.Verkaeufer != null && item.Verkaeufer.Trim() != StringResources.NoSellerName) == true : true) : true) == true)
                    {
                        string newPrice = "";
                        if (marketplaceID == Marketplaces.MarketplaceEngland)
                        {
                            newPrice = item.NewPrice.ToString("F", CultureInfo.CreateSpecificCulture("en-GB"));
                        }
                        else
                        {
                            newPrice = item.NewPrice.ToString("F", CultureInfo.CreateSpecificCulture("de-DE"));
                        }
                        if (ExportNo0NewPrice == true)
                        {
                            if (item.NewPrice != 0)
                            {
                                // Each of the three mode blocks below makes the same change.
                                // Because of this, enabling several modes at once has the same
                                // effect as enabling one.
                                item.MyPrice = item.NewPrice;
                            }
                        }
                        if (ExportAll0NewPriceAsWithOldPrice == true)
                        {
                            if (item.NewPrice != 0)
                            {
                                item.MyPrice = item.NewPrice;
                            }
                        }
                        if (ExportAll0NewPriceAsWithMyPrice == true)
                        {
                            if (item.NewPrice != 0)
                            {
                                item.MyPrice = item.NewPrice;
                            }
                        }
                    }
                    // Sits outside the seller filter, so every synchronised row is written back,
                    // whether or not its MyPrice changed.
                    exportedProducts.Add(item);
                }
            }
            // A fresh database object for OpenedProjectPath. The write goes to whichever project
            // is currently open.
            PriceParserDB db = new PriceParserDB(OpenedProjectPath);
            db.UpdateProducts(exportedProducts);
        }
        #endregion

        #region Auto-Prozess
        /// <summary>
        /// Shows only one auto-process window at a time. If the existing one is still open it is
        /// brought to the front; otherwise a new one is built with the current AmazonConnection.
        /// Any failure is shown in a message box and logged.
        /// </summary>
        public void ShowAutoProcess()
        {
            try
            {
                // IsClosed lets a window that was closed but never cleared be replaced rather than
                // activated.
                if (AutoProcessWindow != null && !AutoProcessWindow.IsClosed)
                {
                    AutoProcessWindow.Activate();
                }
                else
                {
                    AutoProcessWindow = new AutoProcessView(AmazonConnection);
                    AutoProcessWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    AutoProcessWindow.Show();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                Logging.WriteLog(ex, 1, "");
            }
        }

        /// <summary>
        /// Lets the user pick a project file and appends it to AutoProcessProjects, reading the
        /// project's name and marketplace from its own database. Cancelling the dialog changes
        /// nothing.
        /// </summary>
        public void AddProjectToProcess()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = rmloc.GetString("OpenProject_DialogTitle", LocalizeDictionary.Instance.Culture);
            dlg.RestoreDirectory = true;
            dlg.Multiselect = false;
            dlg.DefaultExt = ".pp3db";
            dlg.Filter = "Price Parser 3 Projekt (.pp3db)|*.pp3db";
            if (dlg.ShowDialog() == true)
            {
                // Finds the highest existing OrderNumber. It stays 0 for an empty list, so the
                // first project gets 1.
                int order = 0;
                foreach (var project in AutoProcessProjects)
                {
                    if (project.OrderNumber > order)
                    {
                        order = project.OrderNumber;
                    }
                }

                AutoProcessProject apProject = new AutoProcessProject();
                apProject.ProjectPath = dlg.FileName;
                // Example: with OrderNumbers 1 and 3 already present, the new project gets 4. Gaps
                // left by removed projects are not refilled.
                apProject.OrderNumber = order + 1;
                PriceParserDB pdb = new PriceParserDB(dlg.FileName);
                var settings = pdb.GetProjectSettings();
                // Stored as "ID (Name)". DoWorkAutoProcess later splits on the first space to
                // recover the ID, so the ID part must contain no spaces.
                apProject.Marketplace = UseFullMethods.GetMarketplaceID(settings.Marketplace) + " (" + UseFullMethods.GetMarketplaceName(settings.Marketplace) + ")";
                apProject.ProjectName = settings.ProjectName;
                AutoProcessProjects.Add(apProject);
                this.OnPropertyChanged(x => x.AutoProcessProjects);
            }
        }

        /// <summary>
        /// Removes each non-null entry of removeProjects from AutoProcessProjects, matched by the
        /// collection's own Remove. Entries not in the list are ignored.
        /// </summary>
        public void RemoveProject(ObservableCollection<AutoProcessProject> removeProjects)
        {
            for (int i = 0; i < removeProjects.Count; i++)
            {
                // Null entries can appear in the selection list; they are skipped rather than
                // passed to Remove.
                if (removeProjects[i] != null)
                {
                    AutoProcessProjects.Remove(removeProjects[i]);
                }
            }
        }

        /// <summary>
        /// Loads saved auto-process settings and the project list from the chosen settings file,
        /// replacing both current values. A bound view sees the change through the two
        /// notifications.
        /// </summary>
        public void OpenProcessSettings()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = rmloc.GetString("OpenProcessSettings_DialogTitle", LocalizeDictionary.Instance.Culture);
            dlg.RestoreDirectory = true;
            dlg.Multiselect = false;
            dlg.DefaultExt = ".pp3ap";
            dlg.Filter = "Price Parser 3 Projekt (.pp3ap)|*.pp3ap";
            if (dlg.ShowDialog() == true)
            {
                int order = 0;
                foreach (var project in AutoProcessProjects)
                {
                    if (project.OrderNumber > order)
                    {
                        order = project.OrderNumber;
                    }
                }
                PriceParserAutoProcess pdb = new PriceParserAutoProcess(dlg.FileName);
                // Both values are replaced outright. Projects added by hand before loading are not
                // merged in.
                AutoProcessSettings = pdb.GetAutoProcessSettings();
                AutoProcessProjects = pdb.GetAutoProcessProjects();
                this.OnPropertyChanged(x => x.AutoProcessProjects);
                this.OnPropertyChanged(x => x.AutoProcessSettings);
            }
        }

        /// <summary>
        /// Writes the current project list and auto-process settings into the chosen settings file
        /// through PriceParserAutoProcess. Cancelling the dialog writes nothing.
        /// </summary>
        public void SaveProcessSettings()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = "Price Parser 3 Auto-Prozess Einstellungen speichern";
            sfd.RestoreDirectory = true;
            sfd.DefaultExt = ".pp3ap";
            // The dialog does not ask before an existing file is chosen. What happens to that
            // file's contents is decided by PriceParserAutoProcess.
            sfd.OverwritePrompt = false;
            sfd.Filter = "Price Parser 3 Projekt (.pp3ap)|*.pp3ap";
            if (sfd.ShowDialog() == true)
            {
                PriceParserAutoProcess pdb = new PriceParserAutoProcess(sfd.FileName);
                // Projects are written first, then the settings, to the same file.
                pdb.InsertAllAutoProcessProjects(this.AutoProcessProjects);
                pdb.InsertAutoProcessSettings(this.AutoProcessSettings);
            }
        }

        /// <summary>
        /// Starts the repeating automatic process on a BackgroundWorker and shows a non-modal wait
        /// screen over the main window. With no projects, only an information message is shown.
        /// </summary>
        public void StartAutoProcess()
        {
            if (AutoProcessProjects.Count > 0)
            {
                // A new token source on every start, so a token cancelled by StopAutoProcess does
                // not end the next run at once.
                ctsAutoProcess = new CancellationTokenSource();
                // The wait screen gets the token source by reference. Progress messages from the
                // worker reach it through bw_ProgressChanged.
                waitScreen = new WaitScreen(ref ctsAutoProcess);
                waitScreen.Owner = System.Windows.Application.Current.MainWindow;
                waitScreen.Topmost = false;
                waitScreen.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                waitScreen.Show();
                // A new worker per start. DoWorkAutoProcess runs on a pool thread, while
                // ReportProgress calls are raised through bw_ProgressChanged.
                backgroundWorkerAutoProcess = new BackgroundWorker();
                backgroundWorkerAutoProcess.DoWork += new DoWorkEventHandler(DoWorkAutoProcess);
                backgroundWorkerAutoProcess.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
                backgroundWorkerAutoProcess.WorkerReportsProgress = true;
                // Returns at once; the loop keeps running until ctsAutoProcess is cancelled.
                backgroundWorkerAutoProcess.RunWorkerAsync();
            }
            else
            {
                MessageBox.Show(rmloc.GetString("StartAutoProcessNoProjectText", LocalizeDictionary.Instance.Culture), rmloc.GetString("StartAutoProcessNoProjectTitle", LocalizeDictionary.Instance.Culture), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Runs the automatic process until cancellation. Each round opens every project in order,
        /// compares it with Amazon, uploads prices, optionally writes a CSV, and then waits for the
        /// configured period counted from the start of the round. A failure in one project is
        /// logged, shown for three minutes and then the next project is processed. An exception
        /// outside the project loop ends the whole process.
        /// </summary>
        private void DoWorkAutoProcess(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A deferred LINQ query, so each round sorts AutoProcessProjects again as it is at
                // that moment.
                var sortedProjects = AutoProcessProjects.OrderBy(x => x.OrderNumber);
                // Flags a running process for the rest of the view model. Every way out of this
                // method sets it back to false.
                AutoProcessOn = true;
                int count = 0;
                // Cancellation is checked here and between steps. A step that has already started,
                // such as an upload, runs to its end first.
                while (!ctsAutoProcess.IsCancellationRequested)
                {
                    // Taken at the start of the round, so time spent processing counts towards the
                    // wait period.
                    DateTime lastRunDateTime = DateTime.Now;
                    count++;
                    TimeSpan secondsSinceLastRun;
                    TimeSpan timeToWait;
                    foreach (var apProject in sortedProjects)
                    {
                        try
                        {
                            // Must be set before DoWorkOpenProject, which is passed the project
                            // and loads it into the shared view-model state. That state is then
                            // used by Parse and the export.
                            OpenedProjectPath = apProject.ProjectPath;
                            // Called directly rather than through a worker, so the project is
                            // fully open before parsing starts.
                            DoWorkOpenProject(this, new DoWorkEventArgs(apProject));
                            ActualMarketplaceOnAutoProcess = apProject.Marketplace;

                            if (!ctsAutoProcess.IsCancellationRequested)
                            {
                                // The first argument is a fixed percentage; the SetWaitScreen
                                // object carries the lines, and its 40 is the progress value shown
                                // for this step.
                                backgroundWorkerAutoProcess.ReportProgress(5, new SetWaitScreen("Projekt: " + apProject.ProjectName + "    Marktplatz: " + apProject.Marketplace, "Daten werden mit Amazon verglichen!", "", 40, false, true));

                                // Compares the opened project's products with Amazon. With the
                                // Amazon parse method, completion is detected through
                                // amazonAPI.ParsingFinished below.
                                Parse();

                                // Only the Amazon parse method is waited on. For other methods the
                                // export follows as soon as Parse returns.
                                if (OpenedProject.Settings.ParseMethodeAmazon == true)
                                {
                                    if (amazonAPI != null)
                                    {
                                        if (!ctsAutoProcess.IsCancellationRequested)
                                        {
                                            // Polls every five seconds until the parser reports
                                            // that it has finished.
                                            while (amazonAPI.ParsingFinished == false)
                                            {
                                                Thread.Sleep(5000);
                                            }
                                        }
                                    }
                                }
                                if (!ctsAutoProcess.IsCancellationRequested)
                                {
                                    backgroundWorkerAutoProcess.ReportProgress(5, new SetWaitScreen("Projekt: " + apProject.ProjectName + "    Marktplatz: " + apProject.Marketplace, rmloc.GetString("AutoProcess_UploadingToAmazon", LocalizeDictionary.Instance.Culture), "", 80, false, true));

                                    int exportCount = 0;
                                    // Example: a Marketplace label "ID (Name)" gives "ID" here,
                                    // the part before the first space.
                                    string marktID = apProject.Marketplace.Split(' ')[0];
                                    exportCount = ExportDataToAmazon(marktID);

                                    // The CSV copy is optional per project and is written only if
                                    // the export folder already exists. A missing folder is passed
                                    // over without a message.
                                    if (apProject.ExportsToFile == true)
                                    {
                                        if (Directory.Exists(apProject.PathExport))
                                        {
                                            try
                                            {
                                                ObservableCollection<Product> export = new ObservableCollection<Product>();
                                                foreach (Product item in Products)
                                                {
                                                    // ExportsWithAllData writes every product; otherwise
                                                    // only synchronised products are written.
                                                    if (apProject.ExportsWithAllData == true)
                                                    {
                                                        export.Add(item);
                                                    }
                                                    else
                                                    {
                                                        if (item.Synchronize == true)
                                                        {
                                                            export.Add(item);
                                                        }
                                                    }
                                                }
                                                CSVExport csv = new CSVExport(export);
                                                // The file name carries a timestamp to the second in
                                                // yyyy-MM-dd-HH-mm-ss form, so each round writes a
                                                // new file. The CSV content is built by CSVExport
                                                // for the project's marketplace label.
                                                File.WriteAllText(Path.Combine(apProject.PathExport, "ExportDatenAnAmazon" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".csv"), csv.Export(apProject.Marketplace, false), Encoding.UTF8);
                                            }
                                            catch (Exception ex)
                                            {
                                                Logging.WriteLog(ex, 2, OpenedProjectPath, "Fehler im automatischen Prozess", "Fehler beim Export in eine Datei!");
                                                backgroundWorkerAutoProcess.ReportProgress(5, new SetWaitScreen("Projekt: " + apProject.ProjectName + "    Marktplatz: " + apProject.Marketplace, rmloc.GetString("AutoProcess_ExportFileError", LocalizeDictionary.Instance.Culture), "", 90, false, true));
                                                // Keeps the file error visible for 30 seconds before
                                                // the round goes on.
                                                Thread.Sleep(30000);
                                            }
                                        }
                                    }

                                    // A short pause so the upload status is visible before the
                                    // result message replaces it.
                                    Thread.Sleep(1000);
                                    // A count of 0 means no price line was built, so no upload was
                                    // needed in this round.
                                    if (exportCount == 0)
                                    {
                                        backgroundWorkerAutoProcess.ReportProgress(5, new SetWaitScreen("Projekt: " + apProject.ProjectName + "    Marktplatz: " + apProject.Marketplace, "Bei diesem Durchgang war kein Export nach Amazon notwendig!", "", 100, false, true));
                                    }
                                    else
                                    {
                                        backgroundWorkerAutoProcess.ReportProgress(5, new SetWaitScreen("Projekt: " + apProject.ProjectName + "    Marktplatz: " + apProject.Marketplace, "Daten wurden nach Amazon exportiert!", "", 100, false, true));
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logging.WriteLog(ex, 1, OpenedProjectPath);
                            backgroundWorkerAutoProcess.ReportProgress(5, new SetWaitScreen("Projekt: " + apProject.ProjectName + "    Marktplatz: " + apProject.Marketplace, rmloc.GetString("AutoProcess_AmazonError", LocalizeDictionary.Instance.Culture), "", 100, false, true));
                            // Holds the error message for three minutes, then moves on to the next
                            // project.
                            Thread.Sleep(new TimeSpan(0, 0, 3, 0));
                        }
                    }
                    // Example: with a period of 30 minutes and a round that took 10, the loop
                    // below waits about 20 more minutes. A round longer than the period starts the
                    // next one at once.
                    secondsSinceLastRun = DateTime.Now - lastRunDateTime;
                    timeToWait = PriceParser.Helpers.UseFullMethods.GetTimeSpanForPeriod(AutoProcessSettings);
                    // Ticks once a second so the remaining time on the wait screen counts down and
                    // a stop request is noticed within about a second.
                    while (secondsSinceLastRun < timeToWait)
                    {
                        Thread.Sleep(1000);
                        secondsSinceLastRun = DateTime.Now - lastRunDateTime;
                        TimeSpan waitTime = timeToWait - secondsSinceLastRun;
                        // Shows the round number and the remaining time as hours:minutes:seconds
                        // through the localised AutoProcess_WaitNextRound format.
                        backgroundWorkerAutoProcess.ReportProgress(5, new SetWaitScreen(string.Format(rmloc.GetString("AutoProcess_WaitNextRound", LocalizeDictionary.Instance.Culture), count, waitTime.ToString("hh\\:mm\\:ss")), "", "", 100, false, true));
                        if(ctsAutoProcess.IsCancellationRequested == true)
                        {
                            break; 
                        }
                    }
                }
                // Reached after a cancellation, either while waiting or between projects.
                AutoProcessOn = false;
            }
            catch (Exception ex)
            {
                // Logs only when a project has been opened, since the log entry is tied to
                // OpenedProjectPath.
                if (OpenedProject != null)
                {
                    Logging.WriteLog(ex, 1, OpenedProjectPath, "Autoprozess");
                }
                AutoProcessOn = false;
            }
        }

        /// <summary>
        /// Clears the flag and cancels ctsAutoProcess, which the worker loop checks.
        /// </summary>
        public void StopAutoProcess()
        {
            AutoProcessOn = false;
            ctsAutoProcess?.Cancel();
        }
        #endregion

        #region Einstellungen
        /// <summary>
        /// Edits the opened project's shipping in a modal dialog. On OK it updates both the
        /// view-model copy and the project object, then saves the result to the project database.
        /// Errors are logged, not shown.
        /// </summary>
        private void ShowShipping()
        {
            try
            {
                ShippingDialog di = new ShippingDialog(OpenedProjectShipping, OpenedProjectSettings.CurrencySymbol, ThemeName);
                di.Owner = System.Windows.Application.Current.MainWindow;
                di.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (di.ShowDialog() == true)
                {
                    // Both references are updated so the view model and OpenedProject hold the
                    // same shipping object.
                    OpenedProjectShipping = di.Shipping;
                    OpenedProject.Shipping = di.Shipping;
                    PriceParserDB db = new PriceParserDB(OpenedProjectPath);
                    db.InsertShipping(di.Shipping);
                }
            }
            catch (Exception ex)
            {
                Logging.WriteLog(ex, 2, OpenedProjectPath);
            }
        }

        /// <summary>
        /// Edits the price difference settings in a modal dialog. On OK it replaces
        /// OpenedProjectSettings with the dialog's settings and saves them to the project database.
        /// </summary>
        private void ShowPriceDifference()
        {
            try
            {
                PriceDifferenceDialog di = new PriceDifferenceDialog(OpenedProjectSettings);
                di.Owner = System.Windows.Application.Current.MainWindow;
                di.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (di.ShowDialog() == true)
                {
                    // Replaces the settings reference with the object returned by the dialog.
                    OpenedProjectSettings = di.Settings;
                    PriceParserDB db = new PriceParserDB(OpenedProjectPath);
                    db.InsertProjectSettings(di.Settings);
                }
            }
            catch (Exception ex)
            {
                Logging.WriteLog(ex, 2, OpenedProjectPath);
            }
        }

        /// <summary>
        /// Opens the Amazon comparison settings dialog on OpenedProjectSettings. On OK it saves
        /// that same settings object, not a copy taken from the dialog, and assigns it to
        /// OpenedProject.Settings.
        /// </summary>
        private void ShowSettingsComparison()
        {
            try
            {
                AmazonComparisonSettingsDialog di = new AmazonComparisonSettingsDialog(OpenedProjectSettings);
                di.Owner = System.Windows.Application.Current.MainWindow;
                di.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (di.ShowDialog() == true)
                {
                    PriceParserDB db = new PriceParserDB(OpenedProjectPath);
                    // Keeps the project object and the view model pointing at the saved settings.
                    OpenedProject.Settings = OpenedProjectSettings;
                    db.UpdateProjectSettings(OpenedProjectSettings);
                }
            }
            catch (Exception ex)
            {
                Logging.WriteLog(ex, 2, OpenedProjectPath);
            }
        }
        #endregion

        #region DevExpress-Events
        /// <summary>
        /// On a single-row selection, sets SelectedProduct and its detail record, then starts a
        /// background task that loads the Amazon offers and image. Selections of zero or several
        /// rows leave the current selection and details unchanged.
        /// </summary>
        public void SelectedRowChange(IList SelectedItems)
        {
            try
            {
                // Details and Amazon lookups only make sense for one product.
                if (SelectedItems.Count == 1)
                {

                    SelectedProduct = (Product)SelectedItems[0];
                    // A product with no stored details gets a new detail record with default
                    // values below. That record is only held in SelectedProductdetails and is not
                    // attached to the product here.
                    if (SelectedProduct.ProductDetails != null)
                    {
                        SelectedProductdetails = SelectedProduct.ProductDetails;
                    }
                    else
                    {
                        // Defaults: the global settings are used, the product is optimised, "€" is
                        // the difference type, and every listed seller group is considered.
                        SelectedProductdetails = new ProductDetail();
                        if (!string.IsNullOrWhiteSpace(SelectedProduct?.cSellerSKU))
                        {
                            SelectedProductdetails.SKU = SelectedProduct.cSellerSKU.Trim();
                        }
                        if (!string.IsNullOrWhiteSpace(SelectedProduct?.Asin))
                        {
                            SelectedProductdetails.ASIN = SelectedProduct.Asin.Trim();
                        }
                        // Example: MyPrice 19.99 gives a price range of 19.99 to 19.99 until the
                        // user changes it.
                        SelectedProductdetails.MinPrice = SelectedProduct.MyPrice;
                        SelectedProductdetails.MaxPrice = SelectedProduct.MyPrice;
                        SelectedProductdetails.OptimizeProduct = true;
                        SelectedProductdetails.PriceDifferenceStandardType = "€";
                        SelectedProductdetails.PriceDifferenceFBAType = "€";
                        SelectedProductdetails.UseGlobalSettings = true;

                        SelectedProductdetails.ConsiderSeller98Percent = true;
                        SelectedProductdetails.ConsiderSeller95Percent = true;
                        SelectedProductdetails.ConsiderSellerJustLaunched = true;
                        SelectedProductdetails.ConsiderSeller0Days = true;
                        SelectedProductdetails.ConsiderSeller3Days = true;

                        // The default price rule number for a new detail record.
                        SelectedProductdetails.PriceRule = 1;
                    }
                    // All three counters grow on every single-row selection, so each selection
                    // gets higher numbers than the one before.
                    SelectionChangedTaskDetailsCounter++;
                    SelectionChangedTaskCompetitorsCounter++;
                    SelectionChangedTaskNameCounter++;
                    // The counter value is passed as the task state, so the task receives the
                    // number that was current when it started, not a later one.
                    SelectionChangedTaskDetails = System.Threading.Tasks.Task.Factory.StartNew((state) => { DisplayProductDetails(SelectedProduct, (int)state); }, SelectionChangedTaskDetailsCounter);
                }
            }
            catch (Exception ex)
            {
                if (SelectedProductdetails != null)
                {
                    Logging.WriteLog(ex, 2, OpenedProjectPath, SelectedProductdetails.ToString());
                }
                else
                {
                    Logging.WriteLog(ex, 2, OpenedProjectPath);
                }
            }
        }

        public void SelectedRowExportsToAmazonChange(IList SelectedItems)
        {
            try
            {
                if (SelectedItems.Count == 1)
                {

                    // The grid row is expected to be an ExportToAmazonData; any other type throws
                    // and is logged below.
                    selectedExport = (ExportToAmazonData)SelectedItems[0];
                    // The export is passed in as state, so a later selection change that clears
                    // selectedExport does not reach the task.
                    SelectionChangedTaskDetails = System.Threading.Tasks.Task.Factory.StartNew((state) => { DisplayExportsToAmazonDetails((ExportToAmazonData)state); }, selectedExport);
                }
                else
                {
                    // Clearing the field on a multi-row or empty selection keeps the error log
                    // from naming an export that is no longer selected.
                    selectedExport = null;
                }

            }
            catch (Exception ex)
            {
                if (selectedExport != null)
                {
                    Logging.WriteLog(ex, 2, OpenedProjectPath, "ExportID: " + selectedExport.ID.ToString());
                }
                else
                {
                    Logging.WriteLog(ex, 2, OpenedProjectPath);
                }
            }
        }

        /// <summary>
        /// Rebuilds ExportsToAmazonDataDetailsList from a stored upload. It decompresses the saved
        /// text, skips its first line, and reads each remaining line as "SKU&lt;tab&gt;price" in
        /// the export's marketplace format.
        /// </summary>
        private void DisplayExportsToAmazonDetails(ExportToAmazonData selectedExport)
        {
            ExportsToAmazonDataDetailsList = new ObservableCollection<ExportToAmazonDataDetails>();
            // ExportData is held compressed; after decompressing, the bytes are turned into the
            // text that was uploaded.
            string data = PriceParser.Helpers.UseFullMethods.ByteArrayToString(PriceParser.Helpers.UseFullMethods.Decompress(selectedExport.ExportData));
            // Splits on the carriage-return and line-feed characters separately.
            // RemoveEmptyEntries stops a "\r\n" pair from leaving blank lines.
            var lines = data.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            // Starts at 1 because the first line is not a product line.
            for (int i = 1; i < lines.Length; i++)
            {
                var splitLine = lines[i].Split('\t');
                // Stays 0 if TryParse fails, so a malformed price is shown as 0 rather than
                // stopping the method.
                decimal newPrice = new decimal();
                if (selectedExport.MarketplaceID.Trim() == Marketplaces.MarketplaceEngland || selectedExport.MarketplaceID.Trim() == Marketplaces.MarketplaceUSA)
                {
                    // Example: "12.50" is read as 12.50 under en-GB, while "12,50" is read as
                    // 12.50 under de-DE, matching how CreateExportStringForAmazon wrote the
                    // prices.
                    decimal.TryParse(splitLine[1], NumberStyles.Number, CultureInfo.GetCultureInfo("en-GB"), out newPrice);
                }
                else
                {
                    decimal.TryParse(splitLine[1], NumberStyles.Number, CultureInfo.GetCultureInfo("de-DE"), out newPrice);
                }
                ExportToAmazonDataDetails details = new ExportToAmazonDataDetails();
                details.NewPrice = newPrice;
                details.SKU = splitLine[0];
                // Dispatcher.CurrentDispatcher is the dispatcher of the calling thread. Invoke
                // waits for the add to finish, so lines[i] in the error log still refers to the
                // current line.
                Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        ExportsToAmazonDataDetailsList.Add(details);
                    }
                    catch (Exception ex)
                    {
                        Logging.WriteLog(ex, 3, OpenedProjectPath, "Fehler bei der Detailanzeige des Exports. Das Hinzufügen einer Zeile hat einen Fehler verursacht.", lines[i]);
                    }
                }));
            }
            this.OnPropertyChanged(x => x.ExportsToAmazonDataDetailsList);
        }

        /// <summary>
        /// Loads Amazon data for the selected product in two independent steps: the current offers
        /// with the Buy Box winner, then the first catalog image. A failure in one step resets only
        /// that step's properties. Nothing is done without an AmazonConnection. The counter
        /// argument is received but not read here.
        /// </summary>
        private void DisplayProductDetails(Product selectedProduct, int selectionChangedTaskDetailsCounter)
        {
            // Without a connection the offer list, image and header keep whatever values they had
            // before.
            if (AmazonConnection != null)
            {
                //Wer gewinnt Buybox und was kostet der Versand
                try
                {
                    FikaAmazonAPI.Parameter.ProductPricing.ParameterGetItemOffers getItemOffers = new FikaAmazonAPI.Parameter.ProductPricing.ParameterGetItemOffers();
                    getItemOffers.Asin = selectedProduct.Asin;

                    getItemOffers.CustomerType = FikaAmazonAPI.Utils.Constants.CustomerType.Consumer;
                    // Only the exact text "Used" asks for used offers; any other condition,
                    // including null, asks for new ones.
                    if (selectedProduct.Condition == "Used")
                    {
                        getItemOffers.ItemCondition = FikaAmazonAPI.Utils.Constants.ItemCondition.Used;
                    }
                    else
                    {
                        getItemOffers.ItemCondition = FikaAmazonAPI.Utils.Constants.ItemCondition.New;
                    }
                    // Offers and catalog data are requested for the opened project's marketplace,
                    // not the marketplace of the selected row.
                    getItemOffers.MarketplaceId = UseFullMethods.GetMarketplaceID(OpenedProjectSettings.Marketplace);
                    var itemOffers = AmazonConnection.ProductPricing.GetItemOffers(getItemOffers);
                    ObservableCollection<Product> productsOffersList = new ObservableCollection<Product>();
                    foreach (var item in itemOffers.Offers)
                    {
                        // A null IsBuyBoxWinner makes this cast throw, which lands in the catch
                        // and leaves an empty offer list.
                        if ((bool)item.IsBuyBoxWinner == true)
                        {
                            BuyBoxPrice = item.ListingPrice.Amount.ToString() + " " + item.ListingPrice.CurrencyCode;
                            BuyBoxVersandInfos = item.Shipping.Amount.ToString() + " " + item.Shipping.CurrencyCode;
                            BuyBoxVerkaeufer = item.SellerId.ToString();
                        }
                        // Each offer becomes one display row, reusing Product's Buy Box fields to
                        // hold the offer's price, shipping and seller.
                        Product product = new Product()
                        {
                            BuyBoxPrice = item.ListingPrice.Amount.ToString(),
                            BuyBoxShipping = item.Shipping.Amount.ToString(),
                            BuyBoxSeller = item.SellerId.ToString(),
                        };
                        productsOffersList.Add(product);
                    }
                    ProductDetailsListNew = productsOffersList;
                    this.OnPropertyChanged(x => x.ProductDetailsListNew);
                }
                catch (Exception)
                {
                    // Any error in the offer request clears the list, so offers from a previous
                    // product are not shown.
                    ProductDetailsListNew = new ObservableCollection<Product>();
                    this.OnPropertyChanged(x => x.ProductDetailsListNew);
                }

                //Produkt Bilder
                try
                {
                    FikaAmazonAPI.Parameter.CatalogItems.ParameterGetCatalogItem parameterGetCatalogItem = new FikaAmazonAPI.Parameter.CatalogItems.ParameterGetCatalogItem();
                    parameterGetCatalogItem.ASIN = selectedProduct.Asin;
                    parameterGetCatalogItem.marketplaceIds = new List<string> { UseFullMethods.GetMarketplaceID(OpenedProjectSettings.Marketplace) };
                    parameterGetCatalogItem.includedData = new List<FikaAmazonAPI.Utils.Constants.IncludedData> { FikaAmazonAPI.Utils.Constants.IncludedData.Images };
                    var productCatalogItem = AmazonConnection.CatalogItem.GetCatalogItem202204(parameterGetCatalogItem);
                    // Takes the first link of the first image set. An empty image list throws and
                    // is handled by the catch, which blanks the image and header.
                    ImgUrl = productCatalogItem.Images[0].Images[0].Link;
                    ProductdetailsHeader = selectedProduct.Name;
                    this.OnPropertyChanged(x => x.ImgUrl);
                    this.OnPropertyChanged(x => x.ProductdetailsHeader);
                }
                catch (Exception)
                {
                    // Clearing both keeps the header and image of the previous product from
                    // staying on screen.
                    ImgUrl = "";
                    ProductdetailsHeader = "";
                    this.OnPropertyChanged(x => x.ImgUrl);
                    this.OnPropertyChanged(x => x.ProductdetailsHeader);
                }
            }
        }

        /// <summary>
        /// Runs the same comparison that the automatic process uses, for the currently opened
        /// project.
        /// </summary>
        private void CompareWithAmazon()
        {
            Parse();
        }
        #endregion
    }
    #endregion
}
