/*
 * Code-behind for the main ribbon window. At construction it sets up logging, the view model, the
 * language, the theme and the settings upgrade. After that it forwards grid selections, filters
 * and context-menu actions to the view model. Several ribbon buttons toggle a dock panel with one
 * shared pattern: show a hidden or collapsed panel and select its tab, select it if it is visible
 * but not selected, or collapse it if it is already the selected tab. Hyperlink handlers build a
 * marketplace web page from the active marketplace ID and the link's TargetName and open it in the
 * default browser. Language and theme choices are saved to the application settings, and the
 * constructor restores them on the next start.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using DevExpress.Xpf.PropertyGrid;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Bars;
using PriceParser.Model;
using WPFLocalizeExtension.Engine;
using DevExpress.Xpf.Grid;
using WinForms = System.Windows.Forms;
using Resources = PriceParser.Resources;
using PriceParser.ViewModels;
using PriceParser.Views;
using PriceParser.Helpers;
using System.Reflection;
using static System.Windows.Application;

namespace PriceParser;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow
{
    /// <summary>
    /// Created once in the constructor and also set as DataContext, so handlers that cast
    /// DataContext reach the same instance.
    /// </summary>
    private readonly MainWindowViewModel ViewModel;
    /// <summary>
    /// Static, so the value is shared by every MainWindow instance and can be read without one.
    /// </summary>
    public static int CustomerId;
    /// <summary>
    /// Static like CustomerId, so it is shared across instances rather than kept per window.
    /// </summary>
    public static bool License250;
    /// <summary>
    /// Looks up panel titles by key for the culture currently set in LocalizeDictionary, so titles
    /// follow a language switch made at runtime.
    /// </summary>
    private System.Resources.ResourceManager rmloc;

    public MainWindow()
    {
        // Any exception during setup is shown in message boxes and not rethrown, so the window is
        // still created and the Loaded handler below is still attached.
        try
        {
            // Must run first: the named elements used below (ErrorLogPanel, GridProducts,
            // LanguageSelector and others) exist only after the XAML has loaded.
            InitializeComponent();

            ErrorLogPanel.Visibility = System.Windows.Visibility.Visible;

            // The log is initialised before the view model is created, so anything the view model
            // logs while it is being built has somewhere to go.
            Logging.InitializeLog();
            Activate();

            // The view model receives the products grid directly and then the UI dispatcher, which
            // lets it reach the grid and the UI thread.
            ViewModel = new MainWindowViewModel(GridProducts);
            ViewModel.CurrentDispatcher = Dispatcher;
            DataContext = ViewModel;
            rmloc = new System.Resources.ResourceManager("PriceParserV5.Resources.Strings", System.Reflection.Assembly.GetExecutingAssembly());

            ConnectionSettingsPanel.Visibility = System.Windows.Visibility.Collapsed;

            // Setting value 0 selects German and 1 selects English. Any other value leaves the
            // culture as it is and the selector unchanged.
            if (PriceParserV5.Settings.Default.Language == 0)
            {
                LocalizeDictionary.Instance.SetCurrentThreadCulture = true;
                LocalizeDictionary.Instance.Culture = new System.Globalization.CultureInfo("de");

                // If this assignment raises LanguageSelector_EditValueChanged, ViewModel is
                // already assigned at this point, so that handler also saves the setting.
                LanguageSelector.EditValue = "Deutsch";
            }

            if (PriceParserV5.Settings.Default.Language == 1)
            {
                LocalizeDictionary.Instance.SetCurrentThreadCulture = true;
                LocalizeDictionary.Instance.Culture = new System.Globalization.CultureInfo("en");

                LanguageSelector.EditValue = "English";
            }

            // The stored theme name is applied in three places: the window itself, the view model
            // and the ribbon theme selector, so all three start out in agreement.
            ThemeManager.SetThemeName(this, PriceParserV5.Settings.Default.Theme);
            ViewModel.ThemeName = PriceParserV5.Settings.Default.Theme;
            eRibbonStyle.EditValue = PriceParserV5.Settings.Default.Theme;

            // Registered only after the setup above, so exceptions thrown earlier in the
            // constructor are handled by the outer catch instead.
            System.AppDomain.CurrentDomain.UnhandledException +=
                new UnhandledExceptionEventHandler(UnhandledExceptionHandler);

            // Upgrade Settings
            try
            {
                // UpgradeRequired is cleared and saved straight after Upgrade, so the copy of the
                // previous version's settings happens once. Reload then re-reads the values that
                // were just saved.
                if (PriceParserV5.Settings.Default.UpgradeRequired)
                {
                    PriceParserV5.Settings.Default.Upgrade();
                    PriceParserV5.Settings.Default.UpgradeRequired = false;
                    PriceParserV5.Settings.Default.Save();
                    PriceParserV5.Settings.Default.Reload();
                }
            }
            catch (Exception ex)
            {
                // A failed settings upgrade is only logged. The window keeps whatever setting
                // values were already loaded.
                PriceParser.Helpers.Logging.WriteLog(ex, 1, "", "Fehler beim Update der Settings-Datei");
            }
        }
        catch (Exception ex)
        {
            // The full exception text is shown, followed by the inner exception when there is one.
            // The user sees this because logging may not be set up yet.
            System.Windows.MessageBox.Show(ex.ToString());
            if (ex.InnerException != null)
            {
                System.Windows.MessageBox.Show(ex.InnerException.ToString());
            }
        }

        Loaded += MainWindow_Loaded;
    }

    private void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
    {
        // Logs exceptions that were not caught on any thread of the application domain, using the
        // same Logging helper as the rest of the window.
        PriceParser.Helpers.Logging.WriteLog((Exception)args.ExceptionObject, 1);
    }

    private void MainWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
    }

    /// <summary>
    /// The view model closes first and the log is saved second, so any entries written while the
    /// view model closes end up in the saved log.
    /// </summary>
    private void DXRibbonWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        ViewModel.CloseWindow();
        Logging.SaveLog();
    }

    /// <summary>
    /// The new theme is applied to the window and the view model, then saved at once so the
    /// constructor restores it on the next start.
    /// </summary>
    private void eRibbonStyle_EditValueChanged(object sender, System.Windows.RoutedEventArgs e)
    {
        try
        {
            // An exact type check: only a BarEditItem sender is handled, and any other sender does
            // nothing.
            if (sender.GetType() == typeof(DevExpress.Xpf.Bars.BarEditItem))
            {
                string value = (((BarEditItem)sender).EditValue).ToString();
                ThemeManager.SetThemeName(this, value);
                ViewModel.ThemeName = value;

                PriceParserV5.Settings.Default.Theme = value;
                PriceParserV5.Settings.Default.Save();
            }
        }
        catch (Exception ex)
        {
            // Errors from a null EditValue or from applying the theme are logged, not shown, and
            // the previous theme stays in place.
            Logging.WriteLog(ex, 1, "", "Fehler beim Ändern des Themes");
        }
    }

    /// <summary>
    /// Keeps the product details content in a layout that fits the panel's shape. It goes two
    /// levels up the visual tree, from the details element to its StackPanel and then to the
    /// hosting LayoutPanel.
    /// </summary>
    private void LayoutPanel_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (((System.Windows.FrameworkElement)LayoutPanelProductDetails.Parent).GetType() == typeof(System.Windows.Controls.StackPanel))
        {
            var stack = (System.Windows.Controls.StackPanel)LayoutPanelProductDetails.Parent;
            if (((System.Windows.FrameworkElement)stack.Parent).GetType() == typeof(DevExpress.Xpf.Docking.LayoutPanel))
            {
                System.Windows.Size layoutsize = ((DevExpress.Xpf.Docking.LayoutPanel)stack.Parent).RenderSize;
                // Compares the hosting panel's rendered size: for example, 800x600 is wider than
                // tall, so it gives Horizontal. A square or taller panel gives Vertical.
                if (layoutsize.Width > layoutsize.Height)
                {
                    LayoutPanelProductDetails.Orientation = System.Windows.Controls.Orientation.Horizontal;
                }
                else
                {
                    LayoutPanelProductDetails.Orientation = System.Windows.Controls.Orientation.Vertical;
                }
            }
        }
    }

    /// <summary>
    /// Opens the seller page on the marketplace that is active, adding the seller ID carried in the
    /// clicked Hyperlink's TargetName to that country's store address.
    /// </summary>
    private void HyperlinkSeller_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        string marketplace = "";
        // While the automatic process runs, the marketplace ID is the first space-separated token
        // of ActualMarketplaceOnAutoProcess. Otherwise it comes from the opened project's
        // settings.
        if (ViewModel.AutoProcessOn)
        {
            marketplace = ViewModel.ActualMarketplaceOnAutoProcess.Split(' ')[0];
        }
        else
        {
            marketplace = PriceParser.Helpers.UseFullMethods.GetMarketplaceID(ViewModel.OpenedProject.Settings.Marketplace);
        }

        // Each country is checked with its own if. If no constant matches, nothing opens. If two
        // resource constants had the same value, both pages would open.
        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceGermany)
        {
            // UseShellExecute = true hands the address to the shell, which opens it in the default
            // browser. Without it, Process.Start on .NET Core treats the string as an executable
            // name.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.de/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceFrance)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.fr/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceEngland)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.co.uk/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceSpain)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.es/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceItaly)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.it/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceUSA)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.com/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceNetherlands)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.nl/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceSweden)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.se/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceAustralia)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.com.au/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceBrazil)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.com.br/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceCanada)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.ca/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceChina)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.cn/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceIndia)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.in/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceJapan)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.co.jp/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceMexico)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.com.mx/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceTurkey)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.com.tr/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceUnitedArabEmirates)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.ae/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplacePoland)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.pl/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceBelgium)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.com.be/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceIreland)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.ie/sp?seller=" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        // Marks the routed click as handled so it does not bubble further up the element tree.
        e.Handled = true;
    }

    /// <summary>
    /// Same marketplace lookup as HyperlinkSeller_Click, but it opens the offer-listing page. The
    /// TargetName here is the product identifier that goes at the end of that path.
    /// </summary>
    private void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        string marketplace = "";
        if (ViewModel.AutoProcessOn)
        {
            marketplace = ViewModel.ActualMarketplaceOnAutoProcess.Split(' ')[0];
        }
        else
        {
            marketplace = PriceParser.Helpers.UseFullMethods.GetMarketplaceID(ViewModel.OpenedProject.Settings.Marketplace);
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceGermany)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.de/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceFrance)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.fr/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceEngland)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.co.uk/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceSpain)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.es/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceItaly)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.it/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceUSA)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.com/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceNetherlands)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.nl/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceSweden)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.se/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceAustralia)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.com.au/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceBrazil)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.com.br/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceCanada)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.ca/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceChina)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.cn/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceIndia)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.in/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceJapan)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.co.jp/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceMexico)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.com.mx/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceTurkey)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.com.tr/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceUnitedArabEmirates)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.ae/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplacePoland)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.pl/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceBelgium)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.com.be/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        if (marketplace == PriceParser.Resources.Marketplaces.MarketplaceIreland)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.amazon.ie/gp/offer-listing/" + ((System.Windows.Documents.Hyperlink)sender).TargetName) { UseShellExecute = true });
        }

        // Stops the click from bubbling further, as in the seller link handler.
        e.Handled = true;
    }

    /// <summary>
    /// Fills the unbound column with a one-based row number. It is taken from the row's index in
    /// the data source, not its position in the sorted view: source index 0 shows 1, index 41 shows
    /// 42.
    /// </summary>
    private void GridProducts_CustomUnboundColumnData(object sender,
        DevExpress.Xpf.Grid.GridColumnDataEventArgs e)
    {
        if (e.IsGetData)
        {
            e.Value = e.ListSourceRowIndex + 1;
        }
    }

    /// <summary>
    /// Sends the whole current selection to the view model, not just the focused item, so multi-row
    /// selections are handled there.
    /// </summary>
    private void GridProducts_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
    {
        ((MainWindowViewModel)DataContext).SelectedRowChange(GridProducts.SelectedItems);
    }

    /// <summary>
    /// Recalculates the minimum-price box on every keystroke in the purchase price box.
    /// </summary>
    private void PurchasePriceTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        decimal amount;
        // Always parsed with German number rules, whatever the UI language. If parsing fails,
        // amount stays 0 and the result shows 0.
        decimal.TryParse(PurchasePriceTextBox.Text, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.GetCultureInfo("de-DE").NumberFormat, out amount);
        // Worked example: an input of "10,00" parses to 10, and 10 / 0.6903361 = 14.4857..., which
        // rounds to 14.49.
        decimal value = decimal.Round(amount / 0.6903361M, 2);
        // Formatted with the current thread culture, so the decimal separator follows the selected
        // UI language.
        MinPriceWithoutLoosesTextBox.Text = value.ToString();
    }

    /// <summary>
    /// Toggles the connection settings panel. The tab index is read from the parent group's item
    /// with the panel's name, so the panel must stay registered under its Name in that group.
    /// </summary>
    private void AmazonAPI_ItemClick(object sender, ItemClickEventArgs e)
    {
        LayoutGroup parent = ConnectionSettingsPanel.Parent;
        int index = parent.Items[ConnectionSettingsPanel.Name].TabIndex;

        // Hidden and Collapsed both lead to showing the panel, selecting its tab and activating
        // it. A visible panel is collapsed only if its tab is already the selected one.
        if (ConnectionSettingsPanel.Visibility == System.Windows.Visibility.Hidden)
        {
            ConnectionSettingsPanel.Visibility = System.Windows.Visibility.Visible;
            parent.SelectedTabIndex = index;
            ConnectionSettingsPanel.IsActive = true;
        }
        else
        {
            if (ConnectionSettingsPanel.Visibility == System.Windows.Visibility.Visible)
            {
                if (parent.SelectedTabIndex == index)
                {
                    ConnectionSettingsPanel.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    parent.SelectedTabIndex = index;
                    ConnectionSettingsPanel.IsActive = true;
                }
            }
            else
            {
                if (ConnectionSettingsPanel.Visibility == System.Windows.Visibility.Collapsed)
                {
                    ConnectionSettingsPanel.Visibility = System.Windows.Visibility.Visible;
                    parent.SelectedTabIndex = index;
                    ConnectionSettingsPanel.IsActive = true;
                }
            }
        }
    }

    /// <summary>
    /// Same toggle pattern as AmazonAPI_ItemClick, applied to the license panel.
    /// </summary>
    private void LicensePanel_ItemClick(object sender, ItemClickEventArgs e)
    {
        LayoutGroup parent = LicensePanel.Parent;
        int index = parent.Items[LicensePanel.Name].TabIndex;

        if (LicensePanel.Visibility == System.Windows.Visibility.Hidden)
        {
            LicensePanel.Visibility = System.Windows.Visibility.Visible;
            parent.SelectedTabIndex = index;
            LicensePanel.IsActive = true;
        }
        else
        {
            if (LicensePanel.Visibility == System.Windows.Visibility.Visible)
            {
                if (parent.SelectedTabIndex == index)
                {
                    LicensePanel.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    parent.SelectedTabIndex = index;
                    LicensePanel.IsActive = true;
                }
            }
            else
            {
                if (LicensePanel.Visibility == System.Windows.Visibility.Collapsed)
                {
                    LicensePanel.Visibility = System.Windows.Visibility.Visible;
                    parent.SelectedTabIndex = index;
                    LicensePanel.IsActive = true;
                }
            }
        }
    }

    /// <summary>
    /// Same toggle pattern without activating inside the branches. Activation happens once at the
    /// end, after the log entries are refreshed.
    /// </summary>
    private void ShowLogFile_ItemClick(object sender, ItemClickEventArgs e)
    {
        LayoutGroup parent = ErrorLogPanel.Parent;
        int index = parent.Items[ErrorLogPanel.Name].TabIndex;

        if (ErrorLogPanel.Visibility == System.Windows.Visibility.Hidden)
        {
            ErrorLogPanel.Visibility = System.Windows.Visibility.Visible;
            parent.SelectedTabIndex = index;
        }
        else
        {
            if (ErrorLogPanel.Visibility == System.Windows.Visibility.Visible)
            {
                if (parent.SelectedTabIndex == index)
                {
                    ErrorLogPanel.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    parent.SelectedTabIndex = index;
                }
            }
            else
            {
                if (ErrorLogPanel.Visibility == System.Windows.Visibility.Collapsed)
                {
                    ErrorLogPanel.Visibility = System.Windows.Visibility.Visible;
                    parent.SelectedTabIndex = index;
                }
            }
        }

        // Refreshed on every click, whichever branch ran, so the panel shows the current log
        // entries when it next appears.
        ViewModel.ErrorLog = Logging.LogEntries;

        // Runs even when the branch above has just collapsed the panel.
        ErrorLogPanel.IsActive = true;
    }

    /// <summary>
    /// Same toggle pattern as the other panels, except that a SelectedTabIndex of -1 (no tab
    /// selected) also counts as "already selected" and collapses the panel.
    /// </summary>
    private void ShowProductDetails_ItemClick(object sender, ItemClickEventArgs e)
    {
        LayoutGroup parent = ProductDetailsPanel.Parent;
        int index = parent.Items[ProductDetailsPanel.Name].TabIndex;

        if (ProductDetailsPanel.Visibility == System.Windows.Visibility.Hidden)
        {
            ProductDetailsPanel.Visibility = System.Windows.Visibility.Visible;
            parent.SelectedTabIndex = index;
        }
        else
        {
            if (ProductDetailsPanel.Visibility == System.Windows.Visibility.Visible)
            {
                if (parent.SelectedTabIndex == index || parent.SelectedTabIndex == -1)
                {
                    ProductDetailsPanel.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    parent.SelectedTabIndex = index;
                }
            }
            else
            {
                if (ProductDetailsPanel.Visibility == System.Windows.Visibility.Collapsed)
                {
                    ProductDetailsPanel.Visibility = System.Windows.Visibility.Visible;
                    parent.SelectedTabIndex = index;
                }
            }
        }
        ProductDetailsPanel.IsActive = true;
    }

    /// <summary>
    /// Hands the full selection of the exports grid to the view model, just as
    /// GridProducts_SelectedItemChanged does for products.
    /// </summary>
    private void GridExportsToAmazon_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
    {
        ((MainWindowViewModel)DataContext).SelectedRowExportsToAmazonChange(GridExportsToAmazon.SelectedItems);
    }

    /// <summary>
    /// Shows the exports panel with its normal title and loads the list with false.
    /// ShowExportsToAmazonAll_ItemClick shares this panel and differs only in its title key and in
    /// passing true.
    /// </summary>
    private void ShowExportsToAmazon_ItemClick(object sender, ItemClickEventArgs e)
    {
        LayoutGroup parent = ExportsToAmazonPanel.Parent;
        int index = parent.Items[ExportsToAmazonPanel.Name].TabIndex;

        if (ExportsToAmazonPanel.Visibility == System.Windows.Visibility.Hidden)
        {
            ExportsToAmazonPanel.Visibility = System.Windows.Visibility.Visible;
            parent.SelectedTabIndex = index;
        }
        else
        {
            if (ExportsToAmazonPanel.Visibility == System.Windows.Visibility.Visible)
            {
                if (parent.SelectedTabIndex == index)
                {
                    ExportsToAmazonPanel.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    parent.SelectedTabIndex = index;
                }
            }
            else
            {
                if (ExportsToAmazonPanel.Visibility == System.Windows.Visibility.Collapsed)
                {
                    ExportsToAmazonPanel.Visibility = System.Windows.Visibility.Visible;
                    parent.SelectedTabIndex = index;
                }
            }
        }

        // The title is looked up again on each click with the current culture, so it matches the
        // language chosen since the window started.
        ExportsToAmazonPanelTitle.Content = rmloc.GetString("ExportsToAmazonPanelTitle_Content", LocalizeDictionary.Instance.Culture);
        ViewModel.LoadExportsToAmazonDataList(false);

        ExportsToAmazonPanel.IsActive = true;
    }

    /// <summary>
    /// Uses the same panel as ShowExportsToAmazon_ItemClick, so whichever of the two was clicked
    /// last sets the title and the loaded list.
    /// </summary>
    private void ShowExportsToAmazonAll_ItemClick(object sender, ItemClickEventArgs e)
    {
        LayoutGroup parent = ExportsToAmazonPanel.Parent;
        int index = parent.Items[ExportsToAmazonPanel.Name].TabIndex;

        if (ExportsToAmazonPanel.Visibility == System.Windows.Visibility.Hidden)
        {
            ExportsToAmazonPanel.Visibility = System.Windows.Visibility.Visible;
            parent.SelectedTabIndex = index;
        }
        else
        {
            if (ExportsToAmazonPanel.Visibility == System.Windows.Visibility.Visible)
            {
                if (parent.SelectedTabIndex == index)
                {
                    ExportsToAmazonPanel.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    parent.SelectedTabIndex = index;
                }
            }
            else
            {
                if (ExportsToAmazonPanel.Visibility == System.Windows.Visibility.Collapsed)
                {
                    ExportsToAmazonPanel.Visibility = System.Windows.Visibility.Visible;
                    parent.SelectedTabIndex = index;
                }
            }
        }

        ExportsToAmazonPanelTitle.Content = rmloc.GetString("ExportsToAmazonPanelTitleAll_Content", LocalizeDictionary.Instance.Culture);
        ViewModel.LoadExportsToAmazonDataList(true);

        ExportsToAmazonPanel.IsActive = true;
    }

    /// <summary>
    /// Shows the about dialog modally. Any failure is logged rather than shown.
    /// </summary>
    private void ProductInfos_ItemClick(object sender, ItemClickEventArgs e)
    {
        try
        {
            AboutDialog dial = new AboutDialog()
            {
                ShowInTaskbar = true
            };
            dial.ShowDialog();
        }
        catch (Exception ex)
        {
            Logging.WriteLog(ex, 3);
        }
    }

    /// <summary>
    /// Shows the release and change lists held by the view model in a modal dialog.
    /// </summary>
    private void ReleaseInfos_ItemClick(object sender, ItemClickEventArgs e)
    {
        UpdateReleaseView dial = new UpdateReleaseView(ViewModel.ListReleases, ViewModel.ListChanges)
        {
            ShowInTaskbar = true
        };
        // Subscribed before ShowDialog because ShowDialog blocks until the dialog closes, and the
        // event can be raised while the dialog is open.
        dial.DownloadFinishedEvent += DownloadFinished;
        dial.ShowDialog();
    }

    /// <summary>
    /// Closing the main window here also runs DXRibbonWindow_Closing, so the view model is closed
    /// and the log is saved before the window goes away.
    /// </summary>
    void DownloadFinished(object sender, System.EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Lets the user pick a folder and writes its path into the focused row of the projects grid.
    /// </summary>
    private void ButtonInfo_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
        if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            // The target column is picked by position (index 6), so reordering the grid's columns
            // changes which field receives the path.
            GridProjects.SetFocusedRowCellValue(GridProjects.Columns[6], folderBrowserDialog.SelectedPath);
            // Commits the editor value and then closes the editor, so the new path is stored in
            // the row before the row is redrawn.
            GridProjects.View.PostEditor();
            GridProjects.View.CloseEditor();
            GridProjects.RefreshRow(GridProjects.View.FocusedRowHandle);
        }
    }

    private void ShowSettingsProcess_ItemClick(object sender, ItemClickEventArgs e)
    {
        ShowSettingsProcessPane();
    }

    /// <summary>
    /// Kept separate from its click handler so that the process settings panel can be toggled
    /// without a ribbon event. It uses the same show, select or collapse pattern as the other
    /// panels.
    /// </summary>
    private void ShowSettingsProcessPane()
    {
        LayoutGroup parent = AutoProzessPanel.Parent;
        int index = parent.Items[AutoProzessPanel.Name].TabIndex;

        if (AutoProzessPanel.Visibility == System.Windows.Visibility.Hidden)
        {
            AutoProzessPanel.Visibility = System.Windows.Visibility.Visible;
            parent.SelectedTabIndex = index;
        }
        else
        {
            if (AutoProzessPanel.Visibility == System.Windows.Visibility.Visible)
            {
                if (parent.SelectedTabIndex == index)
                {
                    AutoProzessPanel.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    parent.SelectedTabIndex = index;
                }
            }
            else
            {
                if (AutoProzessPanel.Visibility == System.Windows.Visibility.Collapsed)
                {
                    AutoProzessPanel.Visibility = System.Windows.Visibility.Visible;
                    parent.SelectedTabIndex = index;
                }
            }
        }

        AutoProzessPanel.IsActive = true;
    }

    private void ribbonControl1_SelectedPageChanged(object sender, RibbonPropertyChangedEventArgs e)
    {
    }

    /// <summary>
    /// Refreshes the data of a document tab when it becomes selected. The tab is identified by its
    /// TabIndex, so changing those indices in XAML changes which list is refreshed.
    /// </summary>
    private void DocumentGroupMiddle_SelectedItemChanged(object sender,
        DevExpress.Xpf.Docking.Base.SelectedItemChangedEventArgs e)
    {
        if (((DocumentPanel)e.Item).TabIndex == 2)
        {
            ViewModel.ErrorLog = Logging.LogEntries;
        }

        if (((DocumentPanel)e.Item).TabIndex == 1)
        {
            ViewModel.ActionLog = Logging.ActionLogEntries;
        }

        // Tab 4 always reloads the list with false, whichever exports button last filled it.
        if (((DocumentPanel)e.Item).TabIndex == 4)
        {
            ViewModel.LoadExportsToAmazonDataList(false);
        }
    }

    /// <summary>
    /// Marks only the selected rows for synchronisation. Any selected item that cannot be cast to
    /// Product throws, and that exception is swallowed, so such items are skipped and the loop goes
    /// on.
    /// </summary>
    private void MarkAllSelectedItems_ItemClick(object sender, ItemClickEventArgs e)
    {
        foreach (System.Object obj in GridProducts.SelectedItems)
        {
            try
            {
                ((Product)obj).Synchronize = true;
            }
            catch (Exception ex) { }
        }
    }

    /// <summary>
    /// Unlike the selection-based handler, this marks every product in the view model's list,
    /// including rows hidden by a grid filter.
    /// </summary>
    private void MarkAllItems_ItemClick(object sender, ItemClickEventArgs e)
    {
        foreach (Product product in ViewModel.Products)
        {
            product.Synchronize = true;
        }
    }

    private void DeMarkAllItems_ItemClick(object sender, ItemClickEventArgs e)
    {
        foreach (Product product in ViewModel.Products)
        {
            product.Synchronize = false;
        }
    }

    /// <summary>
    /// Sets Synchronize from NewPrice for every product: nonzero marks it and zero clears it. For
    /// example, NewPrice 0 clears a mark that was set before.
    /// </summary>
    private void MarkAllItemsNewPrice_ItemClick(object sender, ItemClickEventArgs e)
    {
        foreach (Product product in ViewModel.Products)
        {
            if (product.NewPrice != 0)
            {
                product.Synchronize = true;
            }
            else
            {
                product.Synchronize = false;
            }
        }
    }

    /// <summary>
    /// Same rule as MarkAllItemsNewPrice_ItemClick, but keyed on PriceAdjustment. A product with a
    /// negative adjustment is also marked.
    /// </summary>
    private void MarkAllItemsPriceAdjust_ItemClick(object sender, ItemClickEventArgs e)
    {
        foreach (Product product in ViewModel.Products)
        {
            if (product.PriceAdjustment != 0)
            {
                product.Synchronize = true;
            }
            else
            {
                product.Synchronize = false;
            }
        }
    }

    private void SelectAllItems_ItemClick(object sender, ItemClickEventArgs e)
    {
        GridProducts.SelectAll();
    }

    /// <summary>
    /// Switches the UI culture and the message box button captions. Each language is matched by
    /// both its German and its English name, so it works whichever language the selector is
    /// currently shown in.
    /// </summary>
    private void LanguageSelector_EditValueChanged(object sender, System.Windows.RoutedEventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(DevExpress.Xpf.Bars.BarEditItem))
            {
                string value = (((BarEditItem)sender).EditValue).ToString();

                if (value == "Deutsch" || value == "German")
                {
                    LocalizeDictionary.Instance.SetCurrentThreadCulture = true;
                    LocalizeDictionary.Instance.Culture = new System.Globalization.CultureInfo("de");

                    // The language index is stored and saved only once ViewModel exists, so a
                    // value change arriving before the constructor has assigned it does not touch
                    // the settings.
                    if (ViewModel != null)
                    {
                        PriceParserV5.Settings.Default.Language = 0;
                    }

                    // The captions are set between Unregister and Register, so the new button
                    // texts only take effect once registration happens again.
                    MessageBoxManager.Unregister();

                    MessageBoxManager.Yes = "Ja";
                    MessageBoxManager.No = "Nein";
                    MessageBoxManager.Cancel = "Abbrechen";
                    MessageBoxManager.Register();
                }

                if (value == "Englisch" || value == "English")
                {
                    LocalizeDictionary.Instance.SetCurrentThreadCulture = true;
                    LocalizeDictionary.Instance.Culture = new System.Globalization.CultureInfo("en");

                    if (ViewModel != null)
                    {
                        PriceParserV5.Settings.Default.Language = 1;
                    }

                    MessageBoxManager.Unregister();

                    MessageBoxManager.Yes = "Yes";
                    MessageBoxManager.No = "No";
                    MessageBoxManager.Cancel = "Cancel";
                    MessageBoxManager.Register();
                }

                if (ViewModel != null)
                {
                    PriceParserV5.Settings.Default.Save();
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged rather than shown, and the culture may already be switched when a
            // later step fails.
            Logging.WriteLog(ex, 1, "", "Fehler beim Ändern der Sprache");
        }
    }

    /// <summary>
    /// Passes the grid's selection to the view model cast to ObservableCollection&lt;Product&gt;.
    /// The cast fails if SelectedItems holds a different collection type.
    /// </summary>
    private void ContextMenuDelete_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        ViewModel.DeleteRowsFromProductsGrid((System.Collections.ObjectModel.ObservableCollection<PriceParser.Model.Product>)GridProducts.SelectedItems);
    }

    /// <summary>
    /// Applies the view model's min/max price setting to every selected product, using the same
    /// cast as the delete action.
    /// </summary>
    private void ContextMenuMixMax_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        ViewModel.SetMinMaxPricesForAllSelectedProducts((System.Collections.ObjectModel.ObservableCollection<PriceParser.Model.Product>)GridProducts.SelectedItems);
    }

    /// <summary>
    /// Removes the projects selected in the projects grid. The selection is cast to
    /// ObservableCollection&lt;AutoProcessProject&gt; in the same way as the product actions.
    /// </summary>
    private void RemoveProject_ItemClick(object sender, ItemClickEventArgs e)
    {
        ViewModel.RemoveProject((System.Collections.ObjectModel.ObservableCollection<AutoProcessProject>)GridProjects.SelectedItems);
    }

    private void GridProjects_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
    {
    }

    private void SaveConnectionSettings_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        ViewModel.SaveProjectSettings();
    }

    private void SaveLicenseData_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        ViewModel.SaveLicenseData();
    }

    /// <summary>
    /// Sends the number of rows that remain visible after filtering to the view model.
    /// </summary>
    private void GridProducts_FilterChanged(object sender, RoutedEventArgs e)
    {
        ViewModel.FilterChanged(GridProducts.VisibleRowCount);
    }

    /// <summary>
    /// When global settings are used, the product-specific fields are disabled so they cannot be
    /// edited. Unchecking enables them again.
    /// </summary>
    private void UseGlobalSettingsCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        ProductSpecificGrid.IsEnabled = false;
    }

    private void UseGlobalSettingsCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        ProductSpecificGrid.IsEnabled = true;
    }

    /// <summary>
    /// Opens a separate, non-modal process window that shares the view model's marketplace
    /// connection object. Errors are both shown and logged.
    /// </summary>
    private void OpenSecondWindow_ItemClick(object sender, ItemClickEventArgs e)
    {
        try
        {
            AutoProcessView autoProcessView = new AutoProcessView(ViewModel.AmazonConnection);
            autoProcessView.Show();
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(ex.ToString());
            Logging.WriteLog(ex, 1, "");
        }
    }

    /// <summary>
    /// Stops an editor from opening on any column marked ReadOnly.
    /// </summary>
    private void ProductTableView_ShowingEditor(object sender, ShowingEditorEventArgs e)
    {
        if (e.Column.ReadOnly)
            e.Cancel = true;
    }

    /// <summary>
    /// For a single row, copies only the display text of the current cell instead of the grid's
    /// default row copy. With several rows, the default copy is used.
    /// </summary>
    private void GridProducts_CopyingToClipboard(object sender, CopyingToClipboardEventArgs e)
    {
        if (e.RowHandles.Count() == 1)
        {
            try
            {
                // Uses the cell's display text, so formatted values such as prices are copied as
                // they are shown. A clipboard failure is ignored.
                System.Windows.Clipboard.SetText(GridProducts.GetCellDisplayText(e.RowHandles.First(), (GridColumn)GridProducts.CurrentColumn));
            }
            catch (Exception ex)
            {
            }

            // Set even if the clipboard call failed, so the default copy never runs for a single
            // row.
            e.Handled = true;
        }
    }

    private void CheckBoxMaxPriceOnSoleSeller_Unchecked(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// The four sole-seller options act as one exclusive choice: checking one clears the other
    /// three on the selected product details. Unchecking changes nothing else, so all four can end
    /// up unchecked.
    /// </summary>
    private void CheckBoxMaxPriceOnSoleSeller_Checked(object sender, RoutedEventArgs e)
    {
        ViewModel.SelectedProductdetails.MinPriceOnSoleSeller = false;
        ViewModel.SelectedProductdetails.MiddlePriceOnSoleSeller = false;
        ViewModel.SelectedProductdetails.NoChangeOnSoleSeller = false;
    }

    /// <summary>
    /// Checking the middle-price option clears the min, max and no-change options.
    /// </summary>
    private void CheckBoxMiddlePriceOnSoleSeller_Checked(object sender, RoutedEventArgs e)
    {
        ViewModel.SelectedProductdetails.MinPriceOnSoleSeller = false;
        ViewModel.SelectedProductdetails.MaxPriceOnSoleSeller = false;
        ViewModel.SelectedProductdetails.NoChangeOnSoleSeller = false;
    }

    private void CheckBoxMiddlePriceOnSoleSeller_Unchecked(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Checking the min-price option clears the max, middle and no-change options.
    /// </summary>
    private void CheckBoxMinPriceOnSoleSeller_Checked(object sender, RoutedEventArgs e)
    {
        ViewModel.SelectedProductdetails.MaxPriceOnSoleSeller = false;
        ViewModel.SelectedProductdetails.MiddlePriceOnSoleSeller = false;
        ViewModel.SelectedProductdetails.NoChangeOnSoleSeller = false;
    }

    private void CheckBoxMinPriceOnSoleSeller_Unchecked(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Checking the no-change option clears all three price options on the selected product
    /// details.
    /// </summary>
    private void CheckBoxNoChangeOnSoleSeller_Checked(object sender, RoutedEventArgs e)
    {
        ViewModel.SelectedProductdetails.MaxPriceOnSoleSeller = false;
        ViewModel.SelectedProductdetails.MiddlePriceOnSoleSeller = false;
        ViewModel.SelectedProductdetails.MinPriceOnSoleSeller = false;
    }

    private void CheckBoxNoChangeOnSoleSeller_Unchecked(object sender, RoutedEventArgs e)
    {
    }
}
