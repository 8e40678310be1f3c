/*
 * A themed dialog for picking CSV export options, with a view model built from the project
 * settings as its data context. Save asks the view model to check the input: an empty message
 * closes the dialog with a true result, any other message is shown in a warning box with a
 * localized caption and the dialog stays open. Cancel closes with false. The two export checkboxes
 * are kept opposite to each other.
 */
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
public partial class ExportCSVDialog : ThemedWindow
{
    public ViewModels.ExportCSVDialogViewModel ViewModel
    {
        get;
        set;
    }

    public ExportCSVDialog(string ThemeName, ProjectSettings settings)
    {
        // Any exception from applying the stored theme setting is swallowed, and the ThemeName
        // argument applied afterwards overrides it.
        try
        {
            ThemeManager.SetThemeName(this, PriceParserV5.Settings.Default.Theme);
        }
        catch (Exception)
        {
        }
        this.InitializeComponent();
        this.ViewModel = new ViewModels.ExportCSVDialogViewModel(settings);
        this.DataContext = this.ViewModel;
        ThemeManager.SetThemeName(this, ThemeName);
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
    }

    private void ButtonSave_Click(object sender, RoutedEventArgs e)
    {
        ResourceManager rm = new ResourceManager("PriceParserV5.Resources.Strings", typeof(ExportCSVDialog).Assembly);
        CultureInfo currentCulture = LocalizeDictionary.Instance.Culture;
        string msg = this.ViewModel.CheckInput();
        // An empty string from CheckInput means the input is valid.
        if (msg == "")
        {
            this.DialogResult = true;
            return;
        }

        string caption = rm.GetString("ExportCSVDialog_Warning", currentCulture);
        MessageBox.Show(msg, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
    }

    private void ButtonCancle_Click(object sender, RoutedEventArgs e)
    {
        this.DialogResult = false;
    }

    private void ExportAll_Checked(object sender, RoutedEventArgs e)
    {
        // Setting the other box fires its own handler, which sets this box to the value it already
        // has, so the toggling stops after one round.
        this.ExportOnlyMarked.IsChecked = false;
    }

    private void ExportAll_Unchecked(object sender, RoutedEventArgs e)
    {
        this.ExportOnlyMarked.IsChecked = true;
    }

    private void ExportOnlyMarked_Checked(object sender, RoutedEventArgs e)
    {
        this.ExportAll.IsChecked = false;
    }

    private void ExportOnlyMarked_Unchecked(object sender, RoutedEventArgs e)
    {
        this.ExportAll.IsChecked = true;
    }
}
