/*
 * Modal dialog that lets the user choose, for four seller combinations, whether a price difference
 * is given in the project currency or in percent. The caller's ProjectSettings feeds a new view
 * model and, on Save, gets the four chosen types copied back onto it; Cancel closes with a false
 * result.
 */
using DevExpress.Xpf.Core;
using PriceParser.Model;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace PriceParser
{
    public partial class PriceDifferenceDialog : ThemedWindow
    {
        public ObservableCollection<string> DifferenceType { get; set; }

        public ProjectSettings Settings { get; set; }

        public PriceDifferenceDialog(ProjectSettings settings)
        {
            // A missing or unreadable theme setting is ignored and the window keeps its default
            // theme.
            try
            {
                ThemeManager.SetThemeName(this, PriceParserV5.Settings.Default.Theme);
            }
            catch
            {
                //Einstellungen nicht vorhanden?
            }

            InitializeComponent();
            Settings = settings;

            // One list serves all four combo boxes: the first entry is the currency symbol from
            // the settings, the second the percent sign.
            DifferenceType = new ObservableCollection<string>();
            DifferenceType.Add(settings.CurrencySymbol);
            DifferenceType.Add("%");

            CBEFBAFBA.ItemsSource = DifferenceType;
            CBEFBAStd.ItemsSource = DifferenceType;
            CBEStdFBA.ItemsSource = DifferenceType;
            CBEStdStd.ItemsSource = DifferenceType;

            var vm = new PriceDifferenceDialogViewModel(settings);
            DataContext = vm;
        }

        private void Window_Closing(object? sender, CancelEventArgs e)
        {
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            // Values are read through the data context, so it must still be the view model set in
            // the constructor or the cast throws.
            Settings.PriceDifferenceTypeFBAFBA = ((PriceDifferenceDialogViewModel)DataContext).PriceDifferenceTypeFBAFBA;
            Settings.PriceDifferenceTypeFBAStd = ((PriceDifferenceDialogViewModel)DataContext).PriceDifferenceTypeFBAStd;
            Settings.PriceDifferenceTypeStdFBA = ((PriceDifferenceDialogViewModel)DataContext).PriceDifferenceTypeStdFBA;
            Settings.PriceDifferenceTypeStdStd = ((PriceDifferenceDialogViewModel)DataContext).PriceDifferenceTypeStdStd;

            DialogResult = true;
        }

        private void ButtonCancle_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
