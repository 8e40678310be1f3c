/*
 * Backs the CSV export dialog. It merges fixed built-in profiles with profiles read from the
 * SQLite store and tracks the chosen profile, separator and target path. After every insert or
 * delete it reads the whole profile list again, so the bound list matches storage. Selecting a
 * profile copies its separator into the separator property and locks the separator selector for
 * built-in profiles, which have negative IDs. Save, SaveAs and Delete all act on the current
 * selection, and CheckInput gathers localized messages for an empty path, profile or separator.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;
using System.Runtime.ConstrainedExecution;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Converters;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using WPFLocalizeExtension.Engine;
using System.Runtime.CompilerServices;

namespace PriceParser.ViewModels
{
    /// <summary>
    /// INotifyPropertyChanged is implemented by hand, and the auto-properties raise nothing when
    /// set, so each method that changes a bound value raises the notification itself.
    /// </summary>
    public class ExportCSVDialogViewModel : INotifyPropertyChanged
    {
        private Model.ExportCSVProfile _selectedProfile;
        public Model.ExportCSVProfile SelectedProfile
        {
            get => _selectedProfile;
            set
            {
                // The field is stored before the notifications below, so handlers that read
                // SelectedProfile already see the new value.
                _selectedProfile = value;
                if (value != null)
                {
                    // The separator is copied only when the profile has a non-empty one. A profile
                    // with an empty separator keeps whatever was chosen before; for example,
                    // switching from "Alle Daten" (";") to such a profile leaves ";" selected.
                    if (value.SeparatorChar != null && value.SeparatorChar != "") {
                        this.SelectedSeparatorChar = value!.SeparatorChar;
                    }

                    // This is raised even when the separator was not replaced, so the view always
                    // reads the value again after a profile change.
                    this.OnPropertyChanged(x => x.SelectedSeparatorChar);

                    // Negative IDs mark built-in profiles, whose separator is fixed, so the
                    // selector is disabled. ID 0 (the custom starting profile) and positive IDs
                    // (stored profiles) leave it enabled.
                    if (value.ID < 0)
                    {
                        SeparatorCharSelectorIsEnabled = false;
                    }
                    else
                    {
                        SeparatorCharSelectorIsEnabled = true;
                    }
                }
                else
                {
                    // Clearing the selection re-enables the selector so a separator can still be
                    // chosen with no profile selected.
                    SeparatorCharSelectorIsEnabled = true;
                }
                this.OnPropertyChanged(x => x.SeparatorCharSelectorIsEnabled);
                this.OnPropertyChanged(x => x.SelectedProfile);
            }
        }
        /// <summary>
        /// This is set directly by the view binding or by the SelectedProfile setter; neither path
        /// goes through a notifying setter, so only SelectedProfile announces changes to it.
        /// </summary>
        public string SelectedSeparatorChar { get; set; }

        /// <summary>
        /// Starts as false, so the selector stays disabled until a profile is first selected.
        /// </summary>
        public bool SeparatorCharSelectorIsEnabled { get; set; }
        public string ExportPath { get; set; }
        public Model.ProjectSettings Settings { get; set; }
        public ObservableCollection<Model.ExportCSVProfile> Profiles { get; set; }
        /// <summary>
        /// "Tabulator" is a display word, not a tab character, and it is stored as-is in profiles,
        /// exactly as the built-in profiles hold it.
        /// </summary>
        public ObservableCollection<string> SeparatorChars { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand SaveAsCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand ChosePathCommand { get; set; }

        /// <summary>
        /// Profiles are loaded once here. SelectedProfile, SelectedSeparatorChar and ExportPath all
        /// start null until the user picks them.
        /// </summary>
        public ExportCSVDialogViewModel(Model.ProjectSettings settings)
        {
            this.SaveCommand = new DelegateCommand(this.Save);
            this.SaveAsCommand = new DelegateCommand(this.SaveAs);
            this.ChosePathCommand = new DelegateCommand(this.ChosePath);
            this.DeleteCommand = new DelegateCommand(this.Delete);
            this.Settings = settings;
            this.Profiles = LoadProfiles();

            this.SeparatorChars = new ObservableCollection<string>();
            SeparatorChars.Add(";");
            SeparatorChars.Add("Tabulator");
            SeparatorChars.Add(",");
            SeparatorChars.Add(":");
        }

        /// <summary>
        /// Built-in profiles come first in the fixed order -1, -2, -3, -4, 0, followed by the
        /// stored profiles in the order the store returns them. If includeStandard is false, only
        /// stored profiles are returned. Each call returns a new collection, so callers replace
        /// Profiles instead of changing it.
        /// </summary>
        internal static ObservableCollection<Model.ExportCSVProfile> LoadProfiles(bool includeStandard = true)
        {
            var database = new DBSQLite.PriceParserDBGeneral(false);
            var databaseProfiles = database.GetExportCSVProfiles();

            return new ObservableCollection<Model.ExportCSVProfile>(
                (includeStandard ? GetStandardProfiles() : Enumerable.Empty<Model.ExportCSVProfile>())
                .Concat(databaseProfiles));
        }
        
        /// <summary>
        /// Built-in profiles are created as fresh objects on every call. Changes made to a selected
        /// built-in object therefore disappear at the next reload. None of them has CanBeSaved set.
        /// </summary>
        private static IEnumerable<Model.ExportCSVProfile> GetStandardProfiles()
        {
            return new List<Model.ExportCSVProfile>{
                    new Model.ExportCSVProfile{ ID = -1, CanBeSaved = false, ProfileName = "Lagerbestand", SeparatorChar = "Tabulator",
                        ProductASIN = true,
                        ProductSKU = true,
                        ProductQuantity = true,
                        ProductNewPrice = true,
                        ExportAll = true
                    },
                    new Model.ExportCSVProfile{ ID = -2, CanBeSaved = false, ProfileName = "Amazon", SeparatorChar = "Tabulator",
                        ExportAll = true,
                        ProductSKU = true,
                        ProductQuantity = true,
                        ProductNewPrice = true,
                    },
                    new Model.ExportCSVProfile{ ID = -3, CanBeSaved = false, ProfileName = "Amazon ohne Anzahl", SeparatorChar = "Tabulator",
                        ExportAll = true,
                        ProductSKU = true,
                        ProductNewPrice = true,
                    },
                    new Model.ExportCSVProfile{ ID = -4, CanBeSaved = false, ProfileName = "Alle Daten", SeparatorChar = ";",
                        ExportAll = true,
                        ProductASIN = true,
                        ProductCategory = true,
                        ProductCondition = true,
                        ProductDetailsConsiderSeller0Days = true,
                        ProductDetailsConsiderSeller14Days = true,
                        ProductDetailsConsiderSeller3Days = true,
                        ProductDetailsConsiderSeller69Percent = true,
                        ProductDetailsConsiderSeller70Percent = true,
                        ProductDetailsConsiderSeller80Percent = true,
                        ProductDetailsConsiderSeller8Days = true,
                        ProductDetailsConsiderSeller90Percent = true,
                        ProductDetailsConsiderSeller95Percent = true,
                        ProductDetailsConsiderSeller98Percent = true,
                        ProductDetailsConsiderSellerJustLaunched = true,
                        ProductDetailsMaxPrice = true,
                        ProductDetailsMaxPriceOnSoleSeller = true,
                        ProductDetailsMinPrice = true,
                        ProductDetailsOptimizeProduct = true,
                        ProductDetailsPriceDifferenceFBA = true,
                        ProductDetailsPriceDifferenceFBAType = true,
                        ProductDetailsPriceDifferenceStandard = true,
                        ProductDetailsPriceDifferenceStandardType = true,
                        ProductDetailsPriceRule = true,
                        ProductDetailsPurchasePrice = true,
                        ProductDetailsShippingFBA = true,
                        ProductDetailsShippingStandard = true,
                        ProductDetailsUseGlobalSettings = true,
                        ProductDetailsUseProductSpecificSettings = true,
                        ProductLowestPrice = true,
                        ProductLowestPriceFBA = true,
                        ProductLowestPriceShipping = true,
                        ProductMyPrice = true,
                        ProductMyShipping = true,
                        ProductName = true,
                        ProductNewPrice = true,
                        ProductPriceAdjustment = true,
                        ProductQuantity = true,
                        ProductSeller = true,
                        ProductSKU = true,
                        ProductSoleSeller = true,
                        ProductSubCondition = true,
                        ProductSalesRank = true,
                        ProductCommission =  true,
                        ProductDetailsMiddlePrice = true,
                        ProductDetailsMiddlePriceOnSoleSeller = true,
                        ProductDetailsMinPriceOnSoleSeller = true,
                    },
                    new Model.ExportCSVProfile{ ID = 0, CanBeSaved = false, ProfileName = "Benutzerdefiniertes Profil", SeparatorChar = ";",
                        ExportAll = true,
                        ProductASIN = true,
                        ProductSKU = true,
                        ProductNewPrice = true,
                    }
                };
        }

        /// <summary>
        /// Deletes the selected profile whatever its ID, then reloads and raises Profiles so the
        /// bound list is rebuilt from storage. With no profile selected it only shows a warning.
        /// </summary>
        private void Delete()
        {
            if (this.SelectedProfile == null)
            {
                var manager = new ResourceManager("PriceParserV5.Resources.Strings", typeof(ExportCSVDialogViewModel).Assembly);
                System.Windows.MessageBox.Show(manager.GetString("ExportCSVDialog_MsgSelectProfileFirst", LocalizeDictionary.Instance.Culture),
                    manager.GetString("ExportCSVDialog_Warning", LocalizeDictionary.Instance.Culture), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            var database = new DBSQLite.PriceParserDBGeneral(false);
            database.DeleteExportCSVProfile(this.SelectedProfile);
            this.Profiles = LoadProfiles();
            this.OnPropertyChanged(x => x.Profiles);
        }

        /// <summary>
        /// Only profiles with a positive ID are written back through an update. ID 0 gets a hint to
        /// use save-as, and negative IDs get a warning that built-ins can't be saved. Nothing
        /// follows the ID 0 branch, so it ends the method just as the explicit return does for
        /// negative IDs.
        /// </summary>
        private void Save()
        {
            // A new resource manager is created on each call. Lookups use LocalizeDictionary's
            // current culture, so the messages follow the language chosen in the interface.
            var manager = new ResourceManager("PriceParserV5.Resources.Strings", typeof(ExportCSVDialogViewModel).Assembly);
            var culture = LocalizeDictionary.Instance.Culture;

            if (this.SelectedProfile != null)
            {
                if(this.SelectedProfile!.ID > 0)
                {
                    // The separator shown in the selector is stored, as the user may have changed
                    // it after selecting the profile.
                    this.SelectedProfile.SeparatorChar = this.SelectedSeparatorChar;
                    var database = new DBSQLite.PriceParserDBGeneral(false);
                    database.UpdateExportCSVProfile(this.SelectedProfile);
                }

                if (this.SelectedProfile.ID == 0)
                {
                    System.Windows.MessageBox.Show(manager.GetString("ExportCSVDialog_MsgSaveCustomProfileAs", culture),
                        manager.GetString("ExportCSVDialog_Warning", culture), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                if (this.SelectedProfile.ID < 0)
                {
                    System.Windows.MessageBox.Show(manager.GetString("ExportCSVDialog_MsgNoSaveStandardProfile", culture),
                        manager.GetString("ExportCSVDialog_Warning", culture), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            } else
            {
                System.Windows.MessageBox.
                    Show(manager.GetString("ExportCSVDialog_MsgSelectProfileFirst", culture),
                    manager.GetString("ExportCSVDialog_Warning", culture), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Saves the current settings under a new name by changing the selected object itself and
        /// inserting it. For example, saving "Amazon" (ID -2) as "Mine" renames that built-in
        /// object in memory. The reload then creates fresh built-ins, so the list shows the
        /// original "Amazon" plus the stored "Mine". With no profile selected it only shows a
        /// warning, before any name is asked for.
        /// </summary>
        private void SaveAs()
        {
            if (this.SelectedProfile == null)
            {
                var manager = new ResourceManager("PriceParserV5.Resources.Strings", typeof(ExportCSVDialogViewModel).Assembly);
                System.Windows.MessageBox.Show(manager.GetString("ExportCSVDialog_MsgSelectProfileFirst", LocalizeDictionary.Instance.Culture),
                    manager.GetString("ExportCSVDialog_Warning", LocalizeDictionary.Instance.Culture), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            var dialog = new AskNameDialog();
            dialog.ShowDialog();

            // A null DialogResult counts as cancelled, just like false, so nothing is written.
            if (dialog.DialogResult ?? false)
            {
                // The ID is reset to 0 before the insert; the ID the stored row receives is
                // decided by InsertExportCSVProfile.
                this.SelectedProfile!.ID = 0; 
                this.SelectedProfile.ProfileName = dialog.ProfileName;
                this.SelectedProfile.CanBeSaved = true;
                // The separator currently shown in the selector is used, not the one the profile
                // had, because the user may have changed it after selecting the profile.
                this.SelectedProfile.SeparatorChar = this.SelectedSeparatorChar;
                var database = new DBSQLite.PriceParserDBGeneral(false);
                database.InsertExportCSVProfile(this.SelectedProfile);

                this.Profiles = LoadProfiles();
                this.OnPropertyChanged(x => x.Profiles);
            }
        
        }

        /// <summary>
        /// Uses the Windows Forms save dialog. The result of ShowDialog is ignored, and success is
        /// judged only by a non-empty FileName.
        /// </summary>
        private void ChosePath()
        {
            var manager = new ResourceManager("PriceParserV5.Resources.Strings", typeof(ExportCSVDialogViewModel).Assembly);
            var culture = LocalizeDictionary.Instance.Culture;

            var dialog = new System.Windows.Forms.SaveFileDialog();
            // The filter limits the listed files to .csv. RestoreDirectory puts the process's
            // current directory back after the dialog closes.
            dialog.Filter = "CSV-Datei|*.csv";
            dialog.Title = manager.GetString("ExportCSVDialog_SaveFileDialogTitle", culture);
            dialog.RestoreDirectory = true;
            dialog.ShowDialog();

            // When the dialog is cancelled, FileName stays empty, so the previous ExportPath is
            // kept.
            if (dialog.FileName != "")
            {
                this.ExportPath = dialog.FileName;
                this.OnPropertyChanged(x => x.ExportPath);
            }
        }

        /// <summary>
        /// Runs all three checks and joins their messages without a separator. An empty result
        /// means a path, a profile and a separator are all set. For example, a selected profile
        /// with no path and no separator gives the path message followed directly by the separator
        /// message.
        /// </summary>
        public string CheckInput()
        {
            var manager = new ResourceManager("PriceParserV5.Resources.Strings", typeof(ExportCSVDialogViewModel).Assembly);
            var culture = LocalizeDictionary.Instance.Culture;

            var returnValue = "";
            if (this.ExportPath == null || this.ExportPath == "")
            {
                returnValue += manager.GetString("ExportCSVDialog_ValidationNoPath", culture);
            }

            if (this.SelectedProfile == null)
            {
                returnValue += manager.GetString("ExportCSVDialog_ValidationNoProfile", culture);
            }

            if (this.SelectedSeparatorChar == null || this.SelectedSeparatorChar == "")
            {
                returnValue += manager.GetString("ExportCSVDialog_ValidationNoSeparator", culture);
            }

            return returnValue;

        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Lets callers write x =&gt; x.Profiles instead of the string "Profiles", so renaming a
        /// property updates its notification too.
        /// </summary>
        private void OnPropertyChanged<T>(Expression<Func<ExportCSVDialogViewModel, T>> projection)
            => this.OnPropertyChanged(PropertyName(projection));

        private static string PropertyName<T>(Expression<Func<ExportCSVDialogViewModel, T>> projection)
        {
            // The cast works only when the lambda body is a plain member access. Any other
            // expression throws InvalidCastException.
            return ((MemberExpression)projection.Body).Member.Name;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The null check skips raising the event while nothing is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
