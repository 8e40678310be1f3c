/*
 * Window for automatic processing: it creates a view model from an Amazon connection, gives it
 * this window's dispatcher and binds it. The path buttons write a chosen file, folder or typed
 * online path into fixed columns of the focused project row, then commit the edit and refresh that
 * row. When the program is started with an argument naming an existing file, the window loads
 * those settings, runs processing on its own and closes when it finishes. Closing the window
 * cancels the view model's token, and product hyperlinks open the offer listing on the Amazon site
 * of the project's marketplace.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using DevExpress.Xpf.Ribbon;
using FikaAmazonAPI;
using PriceParser.Helpers;
using PriceParser.ViewModels;
using WPFLocalizeExtension.Engine;

namespace PriceParser.Views
{
    public partial class AutoProcessView : DXRibbonWindow
    {
        public AutoProcessViewModel ViewModel { get; set; }

        public AutoProcessView(AmazonConnection amazonConnection)
        {
            try
            {
                DevExpress.Xpf.Core.ThemeManager.SetThemeName(this, PriceParserV5.Settings.Default.Theme);
            }
            catch { }

            InitializeComponent();
            this.ViewModel = new AutoProcessViewModel(amazonConnection);
            // Set before binding so the view model has the UI thread's dispatcher from the start.
            this.ViewModel.CurrentDispatcher = this.Dispatcher;
            this.DataContext = this.ViewModel;
        }

        private void ButtonImportPath_Click(object sender, RoutedEventArgs e)
        {
            //Ort der Import CSV
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Multiselect = false;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Columns are addressed by index, so reordering grid columns changes which setting
                // receives the path.
                GridProjects.SetFocusedRowCellValue(GridProjects.Columns[6], dlg.FileName);
                // Posting and closing the editor commits the new cell value, and the refresh
                // redraws the row.
                GridProjects.View.PostEditor();
                GridProjects.View.CloseEditor();
                GridProjects.RefreshRow(GridProjects.View.FocusedRowHandle);
            }
        }

        private void ButtonExportPath_Click(object sender, RoutedEventArgs e)
        {
            //Ort der Export XML
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                GridProjects.SetFocusedRowCellValue(GridProjects.Columns[7], dlg.SelectedPath);
                GridProjects.View.PostEditor();
                GridProjects.View.CloseEditor();
                GridProjects.RefreshRow(GridProjects.View.FocusedRowHandle);
            }
        }

        private void ButtonInfo2_Click(object sender, RoutedEventArgs e)
        {
            //Ort der Info2 CSV
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Multiselect = false;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Column 10 receives either a local file here or an online path from
                // OpenCSVFromInternetPath_Click.
                GridProjects.SetFocusedRowCellValue(GridProjects.Columns[10], dlg.FileName);

                GridProjects.View.PostEditor();
                GridProjects.View.CloseEditor();
                GridProjects.RefreshRow(GridProjects.View.FocusedRowHandle);
            }
        }

        private void OpenCSVFromInternetPath_Click(object sender, RoutedEventArgs e)
        {
            //dlg messagebox: Internet Pfad eingeben
            ResourceManager LocalizedMessage = new ResourceManager("PriceParserV5.Resources.Strings", Assembly.GetExecutingAssembly());

            var idialog = new AskDialog(
                LocalizedMessage.GetString("AutoProcessView_DlgOnlinePath", LocalizeDictionary.Instance.Culture),
                LocalizedMessage.GetString("AutoProcessView_DlgOnlinePathMsg", LocalizeDictionary.Instance.Culture));

            idialog.ShowInTaskbar = true;
            // The cell changes only when the dialog is confirmed; Answer holds the text the user
            // typed.
            if (idialog.ShowDialog() == true)
            {
                GridProjects.SetFocusedRowCellValue(GridProjects.Columns[10], idialog.Answer);
                GridProjects.View.PostEditor();
                GridProjects.View.CloseEditor();
                GridProjects.RefreshRow(GridProjects.View.FocusedRowHandle);
            }
        }

        private void GridProducts_CustomUnboundColumnData(object sender, DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
        {
            // Numbers rows from 1: the row at index 0 shows 1.
            if (e.IsGetData)
                e.Value = e.ListSourceRowIndex + 1;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var MarketplaceId = PriceParser.Helpers.UseFullMethods.GetMarketplaceID(ViewModel.OpenedProject.Settings.Marketplace);
            // The hyperlink's TargetName carries the ASIN.
            var AsinNo = ((Hyperlink)sender).TargetName;

            string link = null;
            // If no marketplace matches, link stays null and nothing is opened.
            if (MarketplaceId == PriceParser.Resources.Marketplaces.MarketplaceGermany)
            {
                link = "http://www.amazon.de/gp/offer-listing/" + AsinNo;
            }
            else if (MarketplaceId == PriceParser.Resources.Marketplaces.MarketplaceFrance)
            {
                link = "http://www.amazon.fr/gp/offer-listing/" + AsinNo;
            }
            else if (MarketplaceId == PriceParser.Resources.Marketplaces.MarketplaceEngland)
            {
                link = "http://www.amazon.co.uk/gp/offer-listing/" + AsinNo;
            }
            else if (MarketplaceId == PriceParser.Resources.Marketplaces.MarketplaceSpain)
            {
                link = "http://www.amazon.es/gp/offer-listing/" + AsinNo;
            }
            else if (MarketplaceId == PriceParser.Resources.Marketplaces.MarketplaceItaly)
            {
                link = "http://www.amazon.it/gp/offer-listing/" + AsinNo;
            }
            else if (MarketplaceId == PriceParser.Resources.Marketplaces.MarketplaceUSA)
            {
                link = "http://www.amazon.com/gp/offer-listing/" + AsinNo;
            }
            else if (MarketplaceId == PriceParser.Resources.Marketplaces.MarketplaceIreland)
            {
                // Ireland uses the co.uk site.
                link = "http://www.amazon.co.uk/gp/offer-listing/" + AsinNo;
            }

            if ( link != null )
            {
                // UseShellExecute lets the shell open the URL in the default browser.
                Process.Start(new ProcessStartInfo(link) { UseShellExecute = true });
            }

            // Marks the click handled so it is not routed further.
            e.Handled = true;
        }

        private void DocumentPanel_GotFocus(object sender, RoutedEventArgs e)
        {
            // Each time the panel gains focus, the shared static log list is assigned to the view
            // model again.
            ViewModel.ActionLog = Logging.AutoProcessActionLogEntries;
        }

        public bool IsClosed { get; set; } = false;
        private void DXRibbonWindow_Closing(object sender, CancelEventArgs e)
        {
            // Both Closing and Closed set the flag and cancel; cancelling an already-cancelled
            // token source does nothing.
            IsClosed = true;
            if (ViewModel.CancellationTokenSource != null)
                ViewModel.CancellationTokenSource.Cancel();
        }

        private void DXRibbonWindow_Closed(object sender, EventArgs e)
        {
            IsClosed = true;
            if (ViewModel.CancellationTokenSource != null)
                ViewModel.CancellationTokenSource.Cancel();
        }

        private void DXRibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Element 0 is the program itself, so the first real argument is taken; the value
            // "Log" does not start a run.
            string args = Environment.GetCommandLineArgs().Skip(1).FirstOrDefault();
            if (!string.IsNullOrEmpty(args) && args != "Log")
            {
                if (File.Exists(args))
                {
                    // ApplicationIdle delays the run until the window has finished loading and
                    // rendering.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                    {
                        try
                        {
                            ViewModel.OpenProcessSettings(args);
                            // Subscribed before starting, so the finish event cannot be missed;
                            // the close is posted to this window's dispatcher from whichever
                            // thread raises it.
                            ViewModel.AutoProcessFinished += (vm, args) =>
                            {
                                this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                                {
                                    this.Close();
                                }));
                            };
                            ViewModel.StartAutoProcess(true);
                        }
                        catch (Exception ex)
                        {
                            ResourceManager LocalizedMessage = new ResourceManager("PriceParserV5.Resources.Strings", Assembly.GetExecutingAssembly());
                            MessageBox.Show(LocalizedMessage.GetString("XXX", LocalizeDictionary.Instance.Culture), LocalizedMessage.GetString("PriceParser", LocalizeDictionary.Instance.Culture), MessageBoxButton.OK, MessageBoxImage.Error);
                            this.Close();
                        }

                    }));
                }
                else
                {
                    // An argument that is not an existing file gives the same error and close.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                    {
                        ResourceManager LocalizedMessage = new ResourceManager("PriceParserV5.Resources.Strings", Assembly.GetExecutingAssembly());
                        MessageBox.Show(LocalizedMessage.GetString("XXX", LocalizeDictionary.Instance.Culture), LocalizedMessage.GetString("PriceParser", LocalizeDictionary.Instance.Culture), MessageBoxButton.OK, MessageBoxImage.Error);
                        this.Close();
                    }));
                }
            }
        }
    }
}
