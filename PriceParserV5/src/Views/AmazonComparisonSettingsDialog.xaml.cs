/*
 * Dialog that edits Amazon comparison settings of a project through a view model created from
 * those settings; Save runs the view model's save command and closes with true, Cancel closes with
 * false.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using PriceParser.Model;
using PriceParser.ViewModels;

namespace PriceParser.Views
{
    public partial class AmazonComparisonSettingsDialog : DevExpress.Xpf.Core.ThemedWindow
    {
        public AmazonComparisonSettingsDialog(ProjectSettings Settings)
        {
            try
            {
                // A theme that cannot be applied is ignored, so the dialog still opens with the
                // default look.
                DevExpress.Xpf.Core.ThemeManager.SetThemeName(this, PriceParserV5.Settings.Default.Theme);
            }
            catch { }
            
            InitializeComponent(); 
            var viewModel = new AmazonComparisonSettingsDialogViewModel(Settings);
            this.DataContext = viewModel;            
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            ((AmazonComparisonSettingsDialogViewModel)DataContext).SaveCommand.Execute(null);
            // The save command has already run here, so a true result means the settings were
            // saved.
            DialogResult = true;
        }

        private void ButtonCancle_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
