/*
 * Wizard dialog for importing a CSV into a project; its view model receives the settings, the
 * project path and the grid and progress-bar controls directly. Three checkboxes for import, only
 * new and update act as a single choice: checking one unchecks the other two, and each copies its
 * state into a view-model flag. The starting choice is import when a first import is possible,
 * otherwise update. Moving from Page2 to Page3 is blocked unless the view model accepts the input,
 * and finishing closes the dialog with true.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Controls;
using DevExpress.Xpf.Editors;
using PriceParser.Helpers;
using PriceParser.Model;
using PriceParser.ViewModels;

namespace PriceParser.Views
{
    public partial class ImportCSVWizard : DevExpress.Xpf.Core.ThemedWindow
    {       
        public ImportCSVWizard(ProjectSettings settings, string projectPath, bool firstImportPossible, bool only250)
        {
            try
            {
                DevExpress.Xpf.Core.ThemeManager.SetThemeName(this, PriceParserV5.Settings.Default.Theme);
            }
            catch { }

            InitializeComponent();
            
            // Must be assigned before the checkboxes are set below, because setting IsChecked runs
            // the Checked handlers, which write to ViewModel.
            ViewModel = new ImportCSVWizardViewModel(settings, this.GridImport, this.GridImportAssignment, this.ProgressBarImport, projectPath, firstImportPossible, only250);
            this.DataContext = ViewModel;

            if (firstImportPossible)
            {
                CEImport.IsChecked = true;
            }
            else
            {
                CEUpdate.IsChecked = true;
            }
        }

        public PriceParser.ViewModels.ImportCSVWizardViewModel ViewModel { get; set; }


        #region Checkbox
        private void CEImport_Checked(object sender, RoutedEventArgs e)
        {
            // Unchecking the others runs their Unchecked handlers, which clear their flags, so at
            // most one flag stays true.
            CEUpdate.IsChecked = false;
            CEOnlyNew.IsChecked = false;
            ViewModel.ImportChecked = true;
        }

        private void CEImport_Unchecked(object sender, RoutedEventArgs e)
        {
            ViewModel.ImportChecked = false;
        }

        private void CEOnlyNew_Checked(object sender, RoutedEventArgs e)
        {
            CEImport.IsChecked = false;
            CEUpdate.IsChecked = false;
            ViewModel.OnlyNewChecked = true;
        }

        private void CEOnlyNew_Unchecked(object sender, RoutedEventArgs e)
        {
            ViewModel.OnlyNewChecked = false;
        }

        private void CEUpdate_Checked(object sender, RoutedEventArgs e)
        {
            CEImport.IsChecked = false;
            CEOnlyNew.IsChecked = false;
            ViewModel.UpdateChecked = true;
        }

        private void CEUpdate_Unchecked(object sender, RoutedEventArgs e)
        {
            ViewModel.UpdateChecked = false;
        }

        #endregion

        #region Wizard
        private void CSVImportWiz_Cancelled(object sender, CancelEventArgs e)
        {

        }

        private void CSVImportWiz_Finished(object sender, CancelEventArgs e)
        {
            DialogResult = true;
        }

       
        private void CSVImportWiz_Next(object sender, CancelEventArgs e)
        {
            Wizard wizard = sender as Wizard;

            if (wizard == null)
                return;

            WizardPage item = wizard.SelectedItem as WizardPage;

            int index = wizard.Items.IndexOf(item);

            // Rules out an unknown page (index −1) and the last page, which has no next page.
            if (index >= 0 && index < wizard.Items.Count - 1)
            {
                WizardPage itemNext = wizard.Items[index + 1] as WizardPage;
                // Pages are matched by name, so renaming them in XAML turns this check off.
                if ((item.Name == "Page2" && itemNext.Name == "Page3"))
                {
                    // Cancelling the event keeps the wizard on Page2.
                    if (!ViewModel.CheckInput())
                      e.Cancel = true;
                }
            }

        }
        #endregion
    }
}
