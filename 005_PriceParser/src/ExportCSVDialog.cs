namespace PriceParser;

using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using WPFLocalizeExtension.Engine;
using PriceParser.Model;
using System.Resources;
using System.Globalization;

/// <summary>
/// Interaktionslogik für ExportCSVDialog.xaml
/// </summary>
public partial class ExportCSVDialog : global::DevExpress.Xpf.Core.ThemedWindow
{
    public global::PriceParser.ViewModels.ExportCSVDialogViewModel ViewModel
    {
        get;
        set;
    }

    public ExportCSVDialog(global::System.String ThemeName, global::PriceParser.Model.ProjectSettings settings)
    {
        try
        {
            ThemeManager.SetThemeName(this, global::PriceParserV5.Settings.Default.Theme);
        }
        catch (global::System.Exception)
        {
        }
        this.@InitializeComponent();
        this.ViewModel = new global::PriceParser.ViewModels.ExportCSVDialogViewModel(settings);
        this.DataContext = this.ViewModel;
        ThemeManager.SetThemeName(this, ThemeName);
    }

    private void Window_Closing(global::System.Object sender, global::System.ComponentModel.CancelEventArgs e)
    {
    }

    private void ButtonSave_Click(global::System.Object sender, global::System.Windows.RoutedEventArgs e)
    {
        global::System.Resources.ResourceManager @str = new global::System.Resources.ResourceManager("PriceParserV5.Resources.Strings", typeof(global::PriceParser.ExportCSVDialog).Assembly);
        global::System.Globalization.CultureInfo @currentCuture = LocalizeDictionary.Instance.Culture;
        global::System.String @msg = this.ViewModel.CheckInput();
        if (@msg == "")
        {
            this.DialogResult = true;
            return;
        }

        global::System.String @caption = @str.GetString("ExportCSVDialog_Warning", @currentCuture);
        global::System.Windows.MessageBox.Show(@msg, @caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
    }

    private void ButtonCancle_Click(global::System.Object sender, global::System.Windows.RoutedEventArgs e)
    {
        this.DialogResult = false;
    }

    private void ExportAll_Checked(global::System.Object sender, global::System.Windows.RoutedEventArgs e)
    {
        this.ExportOnlyMarked.IsChecked = false;
    }

    private void ExportAll_Unchecked(global::System.Object sender, global::System.Windows.RoutedEventArgs e)
    {
        this.ExportOnlyMarked.IsChecked = true;
    }

    private void ExportOnlyMarked_Checked(global::System.Object sender, global::System.Windows.RoutedEventArgs e)
    {
        this.ExportAll.IsChecked = false;
    }

    private void ExportOnlyMarked_Unchecked(global::System.Object sender, global::System.Windows.RoutedEventArgs e)
    {
        this.ExportAll.IsChecked = true;
    }
}
