/*
 * Modal dialog for editing a Shipping object through a view model that also receives the currency
 * symbol. Two pairs of check boxes act like radio buttons: API versus manual costs, and standard
 * versus staggered shipping. Save and Cancel only set the dialog result, and the Shipping passed
 * in stays reachable through the Shipping property for the caller.
 */
using DevExpress.Xpf.Core;
using PriceParser.Model;
using PriceParser.ViewModels;
using System.ComponentModel;
using System.Resources;
using System.Windows;
using WPFLocalizeExtension.Engine;

namespace PriceParser
{
    public partial class ShippingDialog : ThemedWindow
    {
        public Shipping Shipping { get; set; }

        public ShippingDialog(Shipping shipping, string currencySymbol, string ThemeName)
        {
            try
            {
                ThemeManager.SetThemeName(this, PriceParserV5.Settings.Default.Theme);
            }
            catch
            {
                //Einstellungen nicht vorhanden?
            }

            InitializeComponent();
            Shipping = shipping;
            var viewModel = new ShippingDialogViewModel(Shipping, currencySymbol);
            DataContext = viewModel;

            var rm = new ResourceManager("PriceParserV5.Resources.Strings", typeof(ShippingDialog).Assembly);
            // Falls back to the fixed German title when the resource lookup returns null.
            Title = rm.GetString("ShippingDialog_Title", LocalizeDictionary.Instance.Culture) ?? "Versandkosten Einstellung";

            // This overrides the theme applied from the saved settings above, so the ThemeName
            // argument wins whenever both are available.
            ThemeManager.SetThemeName(this, ThemeName);
        }

        private void Window_Closing(object? sender, CancelEventArgs e)
        {
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void ButtonCancle_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Each Checked handler clears its partner and each Unchecked handler sets it, keeping the
        /// pair opposite. Checking ShippingAPI sets ShippingManuel to false, whose Unchecked
        /// handler sets ShippingAPI to true; that value is already set, so no further event fires
        /// and the chain stops.
        /// </summary>
        private void ShippingAPI_Checked(object sender, RoutedEventArgs e)
        {
            ShippingManuel.IsChecked = false;
        }

        private void ShippingManuel_Checked(object sender, RoutedEventArgs e)
        {
            ShippingAPI.IsChecked = false;
        }

        private void ShippingManuel_Unchecked(object sender, RoutedEventArgs e)
        {
            ShippingAPI.IsChecked = true;
        }

        private void ShippingAPI_Unchecked(object sender, RoutedEventArgs e)
        {
            ShippingManuel.IsChecked = true;
        }

        private void StandardShipping_Unchecked(object sender, RoutedEventArgs e)
        {
            StaggeredShipping.IsChecked = true;
        }

        private void StaggeredShipping_Unchecked(object sender, RoutedEventArgs e)
        {
            StandardShipping.IsChecked = true;
        }

        private void StaggeredShipping_Checked(object sender, RoutedEventArgs e)
        {
            StandardShipping.IsChecked = false;
        }

        private void StandardShipping_Checked(object sender, RoutedEventArgs e)
        {
            StaggeredShipping.IsChecked = false;
        }
    }
}
