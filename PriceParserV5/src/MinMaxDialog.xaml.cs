/*
 * Modal dialog for entering a minimum and a maximum price, each with a type picked in a combo box,
 * backed by a view model created here as data context. Save closes with a true result only when
 * both type boxes have a selection and both price texts parse as decimals; otherwise a localized
 * error box appears and the dialog stays open.
 */
using System.ComponentModel;
using System.Resources;
using System.Windows;
using WPFLocalizeExtension.Engine;

namespace PriceParser
{
    public partial class MinMaxDialog : Window
    {
        public MinMaxDialogViewModel viewModel { get; set; }

        public MinMaxDialog()
        {
            InitializeComponent();
            viewModel = new MinMaxDialogViewModel();
            DataContext = viewModel;
        }

        private void Window_Closing(object? sender, CancelEventArgs e)
        {
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // Prüfung vorhandener Werte
            bool minPriceIsSet = decimal.TryParse(TEMinPrice.Text, out _);
            // TryParse follows the current culture, so the decimal separator matters; the parsed
            // numbers are thrown away because only their presence is checked here.
            bool maxPriceIsSet = decimal.TryParse(TEMaxPrice.Text, out _);

            if (CBMinTyp.SelectedItem != null && CBMaxTyp.SelectedItem != null && minPriceIsSet && maxPriceIsSet)
            {
                DialogResult = true;
            }
            else
            {
                var rm = new ResourceManager("PriceParserV5.Resources.Strings", typeof(MinMaxDialog).Assembly);
                System.Globalization.CultureInfo culture = LocalizeDictionary.Instance.Culture;
                MessageBox.Show(rm.GetString("MinMaxDialog_MsgIncomplete", culture), rm.GetString("MinMaxDialog_MsgIncompleteTitle", culture), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ButtonCancle_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
