/*
 * Backs a wizard that maps columns of a delimited text file onto product and price-rule fields,
 * using profiles that store a 1-based column position per field and a separator choice. Profiles
 * come from the database (positive IDs), followed by three read-only built-in profiles (negative
 * IDs) and one unsaved custom entry (ID 0), all added by LoadStandardProfiles. Choosing a profile
 * sets the separator, the wizard's step flags and whether the separator and assignment controls
 * are editable. Save, Save As and Delete write to the database, then replace Profiles with a fresh
 * load plus the built-ins and raise the change so the view rebinds.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using PriceParser.DBSQLite;
using PriceParser.Model;
using System.Collections.ObjectModel;
using System.Resources;
using WPFLocalizeExtension.Engine;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;


namespace PriceParser.ViewModels
{
    public partial class ImportCSVWizardViewModel : INotifyPropertyChanged
    {
        private ImportCSVProfile _selectedProfile;
        private string _selectedSeparatorChar;
        private string _importPath;
        private PriceParserDBGeneral db;
        private GridControl importGrid;
        private GridControl assignmentGrid;
        private ProgressBarEdit progressBarEdit;
        /// <summary>
        /// Column names of the previewed file; LoadSelectedProfileAssignment indexes it with a
        /// profile's 1-based positions, and Save and SaveAs only copy a mapping into the profile
        /// while it is non-null.
        /// </summary>
        private string[] Columns;
        private ObservableCollection<Product> ImportTestProducts;
        private ObservableCollection<ProductDetail> ImportTestProductDetails;
        bool ContainsProducts;
        bool ContainsPriceRules;
        private string _importResult;
        public ImportCSVProfile SelectedProfile
        {
            get => _selectedProfile;
            // Null clears the selection and only re-enables the separator selector; the change
            // events at the end are raised in both branches.
            set
            {
                _selectedProfile = value;
                if (value != null)
                {
                    this.AllowNextAfterSecond = true;
                    OnPropertyChanged(x => x.AllowNextAfterSecond);
                    // An empty or null separator in the profile keeps the current choice.
                    // Assigning a non-empty one goes through the SelectedSeparatorChar setter,
                    // which already calls SelectedProfileChanged, so for such profiles that method
                    // runs twice per selection.
                    if (value.SeparatorChar != null && value.SeparatorChar != "")
                    {
                        SelectedSeparatorChar = value.SeparatorChar;
                    }
                    OnPropertyChanged(x => x.SelectedSeparatorChar);
                    // Built-in profiles (negative IDs) keep their own separator, so the selector
                    // is locked for them; user profiles and the custom entry (ID 0) may change it.
                    if (value.ID < 0)
                    {
                        this.SeparatorCharSelectorIsEnabled = false;
                    }
                    else
                    {
                        this.SeparatorCharSelectorIsEnabled = true;
                    }
                    SelectedProfileChanged();
                }
                else
                {
                    this.SeparatorCharSelectorIsEnabled = true;
                }
                OnPropertyChanged(x => x.SeparatorCharSelectorIsEnabled);
                OnPropertyChanged(x => x.SelectedProfile);
            }
        }
        public string SelectedSeparatorChar
        {
            get => _selectedSeparatorChar;
            // Raises no change event of its own; the SelectedProfile setter raises it after it
            // assigns a value here.
            set
            {
                _selectedSeparatorChar = value;

                this.SelectedProfileChanged();
            }
        }
        public bool SeparatorCharSelectorIsEnabled { get; set; }
        public bool ImportCheckedIsEnabled { get; set; }
        public string ImportPath
        {
            get => _importPath;
            set
            {
                _importPath = value;
                // Only the exact empty string turns AllowNextAfterFirst off; any other value,
                // including null, allows the first step to advance.
                if (value != "")
                {
                    this.AllowNextAfterFirst = true;
                }
                else
                {
                    this.AllowNextAfterFirst = false;
                }
                OnPropertyChanged(x => x.AllowNextAfterFirst);
            }
        }
        public ProjectSettings Settings { get; set; }
        public string ProjectPath { get; set; }
        public ObservableCollection<ImportCSVProfile> Profiles { get; set; }
        public ObservableCollection<string> SeparatorChars { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand SaveAsCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand ChosePathCommand { get; set; }
        public ICommand TestImportCommand { get; set; }
        public ICommand ImportCommand { get; set; }
        public bool ImportEnabled { get; set; }
        /// <summary>
        /// Plain auto-properties like these raise no change event; any code that sets them must
        /// call OnPropertyChanged itself, as the setters above do.
        /// </summary>
        public bool AllowNextAfterFirst { get; set; }
        public bool AllowNextAfterSecond { get; set; }
        public bool AllowBack { get; set; }
        public bool AllowFinish { get; set; }
        public bool ImportChecked { get; set; }
        public bool OnlyNewChecked { get; set; }
        public bool UpdateChecked { get; set; }
        public bool FirstImportPossible { get; set; }
        /// <summary>
        /// Stored from the constructor argument and read nowhere else in this class body.
        /// </summary>
        private bool Only250 { get; set; }
        public string ImportResult
        {
            get => _importResult;
            set
            {
                _importResult = value;
                this.OnPropertyChanged(x => x.ImportResult);
            }
        }
        /// <summary>
        /// Builds the commands, keeps references to the view's grids and progress bar, loads the
        /// stored profiles and appends the built-ins, so the built-ins always appear after the user
        /// profiles in the list.
        /// </summary>
        public ImportCSVWizardViewModel(ProjectSettings settings, GridControl importgrid, GridControl assignmentgrid, ProgressBarEdit progressbaredit, string projectPath, bool firstImportPossible, bool only250)
        {
            this.SaveCommand = new DelegateCommand(Save);
            this.SaveAsCommand = new DelegateCommand(SaveAs);
            this.ChosePathCommand = new DelegateCommand(ChosePath);
            this.DeleteCommand = new DelegateCommand(Delete);
            this.ImportCommand = new DelegateCommand(Import);
            this.TestImportCommand = new DelegateCommand(TestImport);
            this.importGrid = importgrid;
            this.assignmentGrid = assignmentgrid;
            this.Settings = settings;
            this.ProjectPath = projectPath;
            this.progressBarEdit = progressbaredit;
            this.FirstImportPossible = firstImportPossible;
            // The first-import option can only be turned on when the caller says a first import is
            // possible.
            this.ImportCheckedIsEnabled = firstImportPossible;

            db = new PriceParserDBGeneral(false);
            this.Profiles = db.GetImportCSVProfiles();
            this.LoadStandardProfiles();
            SeparatorChars = new ObservableCollection<string>();
            SeparatorChars.Add(";");
            // The tab separator is listed by the word "Tabulator" rather than a tab character, the
            // same value the built-in profiles store as SeparatorChar.
            SeparatorChars.Add("Tabulator");
            SeparatorChars.Add(",");
            SeparatorChars.Add(":");
            Only250 = only250;

        }
        /// <summary>
        /// Appends to whatever Profiles currently holds, so every caller first replaces Profiles
        /// with a fresh database load; calling it twice on the same list would add the built-ins
        /// twice. Names are read in the culture currently set on LocalizeDictionary.
        /// </summary>
        private void LoadStandardProfiles()
        {
            var rm = new ResourceManager("PriceParserV5.Resources.Strings", typeof(ImportCSVWizardViewModel).Assembly);
            var culture = LocalizeDictionary.Instance.Culture;

            // Column positions are 1-based and 0 means unmapped: in this profile SKU is column 1,
            // ASIN 2, MyPrice 3 and Quantity 4, and every other field stays unmapped.
            ImportCSVProfile profile1 = new ImportCSVProfile();
            profile1.ID = -1;
            profile1.CanBeSaved = false;
            profile1.ProfileName = rm.GetString("ImportCSVWizard_ProfileLagerbestand",culture);
            profile1.SeparatorChar = "Tabulator";
            profile1.ProductASIN = 2;
            profile1.ProductSKU = 1;
            profile1.ProductQuantity = 4;
            profile1.ProductMyPrice = 3;
            Profiles.Add(profile1);
            ImportCSVProfile profile2 = new ImportCSVProfile();
            profile2.ID = -2;
            profile2.CanBeSaved = false;
            profile2.ProfileName = rm.GetString("ImportCSVWizard_ProfileMinimal", culture);
            profile2.SeparatorChar = "Tabulator";
            profile2.ProductSKU = 1;
            profile2.ProductASIN = 2;
            profile2.ProductMyPrice = 3;
            Profiles.Add(profile2);
            // Fills purchase, min, max and middle price columns, used for price rules rather than
            // product data, and uses ";" instead of a tab.
            ImportCSVProfile profile3 = new ImportCSVProfile();
            profile3.ID = -3;
            profile3.CanBeSaved = false;
            profile3.ProfileName = rm.GetString("ImportCSVWizard_ProfilePreisRegeln", culture);
            profile3.SeparatorChar = ";";
            profile3.ProductSKU = 1;
            profile3.ProductDetailsMaxPrice = 4;
            profile3.ProductDetailsMiddlePrice = 5;
            profile3.ProductDetailsMinPrice = 3;
            profile3.ProductDetailsPurchasePrice = 2;
            Profiles.Add(profile3);
            // ID 0 marks the custom entry; Save refuses it and Delete rejects it, so it can only
            // be stored through Save As.
            ImportCSVProfile profile = new ImportCSVProfile();
            profile.ID = 0;
            profile.CanBeSaved = false;
            profile.ProfileName = rm.GetString("ImportCSVWizard_ProfileBenutzerdefiniert", culture);
            profile.SeparatorChar = ";";
            Profiles.Add(profile);
        }
        /// <summary>
        /// Requires SelectedProfile and Columns to be non-null. For each field with position p, it
        /// passes the column name Columns[p-1] and the field's label to SetProperty when p is at
        /// least 1 and p-1 is a valid index. With Columns = ["a","b","c"], ProductSKU = 1 maps "a"
        /// to "SKU", while ProductQuantity = 4 is skipped because index 3 does not exist.
        /// </summary>
        void LoadSelectedProfileAssignment(DynamicObject dynamicObject)
        {
            if (SelectedProfile.ProductSKU > 0 && Columns.Length > SelectedProfile.ProductSKU - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductSKU - 1], "SKU");
            if (SelectedProfile.ProductASIN > 0 && Columns.Length > SelectedProfile.ProductASIN - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductASIN - 1], "ASIN");
            if (SelectedProfile.ProductName > 0 && Columns.Length > SelectedProfile.ProductName - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductName - 1], "Name");
            if (SelectedProfile.ProductMyPrice > 0 && Columns.Length > SelectedProfile.ProductMyPrice - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductMyPrice - 1], "Mein Preis");
            if (SelectedProfile.ProductMyShipping > 0 && Columns.Length > SelectedProfile.ProductMyShipping - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductMyShipping - 1], "Meine Versandkosten");
            if (SelectedProfile.ProductQuantity > 0 && Columns.Length > SelectedProfile.ProductQuantity - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductQuantity - 1], "Anzahl");
            if (SelectedProfile.ProductLowestPrice > 0 && Columns.Length > SelectedProfile.ProductLowestPrice - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductLowestPrice - 1], "Günstigster Anbieter Preis");
            if (SelectedProfile.ProductLowestPriceShipping > 0 && Columns.Length > SelectedProfile.ProductLowestPriceShipping - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductLowestPriceShipping - 1], "Günstigster Anbieter Versandkosten");
            if (SelectedProfile.ProductLowestPriceFBA > 0 && Columns.Length > SelectedProfile.ProductLowestPriceFBA - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductLowestPriceFBA - 1], "Günstigster Anbieter FBA");
            if (SelectedProfile.ProductNewPrice > 0 && Columns.Length > SelectedProfile.ProductNewPrice - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductNewPrice - 1], "Neuer Preis");
            if (SelectedProfile.ProductCategory > 0 && Columns.Length > SelectedProfile.ProductCategory - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductCategory - 1], "Kategorie");
            if (SelectedProfile.ProductCondition > 0 && Columns.Length > SelectedProfile.ProductCondition - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductCondition - 1], "Zustand");
            if (SelectedProfile.ProductSubCondition > 0 && Columns.Length > SelectedProfile.ProductSubCondition - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductSubCondition - 1], "Subzustand");
            if (SelectedProfile.ProductDetailsPurchasePrice > 0 && Columns.Length > SelectedProfile.ProductDetailsPurchasePrice - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductDetailsPurchasePrice - 1], "Einkaufspreis");
            if (SelectedProfile.ProductDetailsMinPrice > 0 && Columns.Length > SelectedProfile.ProductDetailsMinPrice - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductDetailsMinPrice - 1], "Minimal Preis");
            if (SelectedProfile.ProductDetailsMaxPrice > 0 && Columns.Length > SelectedProfile.ProductDetailsMaxPrice - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductDetailsMaxPrice - 1], "Maximal Preis");
            if (SelectedProfile.ProductDetailsMiddlePrice > 0 && Columns.Length > SelectedProfile.ProductDetailsMiddlePrice - 1)
                dynamicObject.SetProperty(Columns[SelectedProfile.ProductDetailsMiddlePrice - 1], "Mittel Preis");
            // Built-in mappings are fixed, so the assignment grid is read-only for negative IDs
            // and editable for the custom entry and user profiles.
            if (SelectedProfile.ID < 0)
            {
                this.assignmentGrid.IsEnabled = false;
            }
            else
            {
                this.assignmentGrid.IsEnabled = true;
            }
        }


        void Delete()
        {
            var rm = new ResourceManager("PriceParserV5.Resources.Strings", typeof(ImportCSVWizardViewModel).Assembly);
            var culture = LocalizeDictionary.Instance.Culture;
            if (SelectedProfile == null)
            {
                MessageBox.Show(rm.GetString("ImportCSVWizard_MsgSelectProfileFirst", culture), rm.GetString("ImportCSVWizard_Warning", culture), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Zero and negative IDs are rejected together, which covers both the built-ins and the
            // unsaved custom entry; only stored user profiles can be deleted.
            if (SelectedProfile.ID <= 0)
            {
                MessageBox.Show(rm.GetString("ImportCSVWizard_MsgOnlyUserProfilesDeletable", culture), rm.GetString("ImportCSVWizard_Warning", culture), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            this.db.DeleteImportCSVProfile(this.SelectedProfile);
            // Replacing the collection instead of removing one item reloads every profile and
            // re-adds the built-ins; SelectedProfile still points at the deleted object
            // afterwards.
            this.Profiles = db.GetImportCSVProfiles();
            this.LoadStandardProfiles();
            OnPropertyChanged(x => x.Profiles);
        }
        void Save()
        {
            var rm = new ResourceManager("PriceParserV5.Resources.Strings", typeof(ImportCSVWizardViewModel).Assembly);
            var culture = LocalizeDictionary.Instance.Culture;
            if (this.SelectedProfile != null)
            {
                // A user profile is updated in place: the current separator and, when a preview
                // exists, the grid mapping are copied into the object before it is written to the
                // database.
                if (this.SelectedProfile.ID > 0)
                {
                    int savedID = this.SelectedProfile.ID;
                    this.SelectedProfile.SeparatorChar = this.SelectedSeparatorChar;
                    // Without a successful preview there is no grid mapping to copy.
                    if (Columns != null) this.UpdateProfile();
                    this.db.UpdateImportCSVProfile(this.SelectedProfile);
                    this.Profiles = db.GetImportCSVProfiles();
                    this.LoadStandardProfiles();
                    OnPropertyChanged(x => x.Profiles);
                    // The new list does not hold the old object, so the view clears its selection:
                    // the stored profile is selected again from the new list.
                    this.SelectedProfile = this.Profiles.First(x => x.ID == savedID);
                }
                // These checks run after the update branch above, where the profile now has a
                // positive ID, so they only fire for a profile that was 0 or negative from the
                // start.
                if (this.SelectedProfile.ID == 0)
                {
                    MessageBox.Show(rm.GetString("ImportCSVWizard_MsgSaveCustomProfileAs", culture), rm.GetString("ImportCSVWizard_Warning", culture), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                if (this.SelectedProfile.ID < 0)
                {
                    MessageBox.Show(rm.GetString("ImportCSVWizard_MsgNoSaveStandardProfile", culture), rm.GetString("ImportCSVWizard_Warning", culture), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
            else
            {
                MessageBox.Show(rm.GetString("ImportCSVWizard_MsgSelectProfileFirst", culture), rm.GetString("ImportCSVWizard_Warning", culture), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        /// <summary>
        /// Save As turns the current profile, including a built-in one, into a new user profile. It
        /// does this by changing the selected object itself. With no profile selected it only
        /// shows a warning, before any name is asked for.
        /// </summary>
        void SaveAs()
        {
            if (this.SelectedProfile == null)
            {
                var rm = new ResourceManager("PriceParserV5.Resources.Strings", typeof(ImportCSVWizardViewModel).Assembly);
                MessageBox.Show(rm.GetString("ImportCSVWizard_MsgSelectProfileFirst", LocalizeDictionary.Instance.Culture), rm.GetString("ImportCSVWizard_Warning", LocalizeDictionary.Instance.Culture), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            AskNameDialog dialog = new AskNameDialog();
            dialog.ShowDialog();
            // DialogResult is a nullable bool, so a dialog closed without a result counts the same
            // as a cancel and nothing is changed.
            if (dialog.DialogResult == true)
            {
                // Setting ID to 0 before the insert means the object no longer counts as a
                // built-in; the reload that follows creates new built-in objects, so the altered
                // one is no longer in Profiles.
                this.SelectedProfile.ID = 0;
                this.SelectedProfile.ProfileName = dialog.ProfileName;
                this.SelectedProfile.CanBeSaved = true;
                this.SelectedProfile.SeparatorChar = this.SelectedSeparatorChar;
                if (Columns != null) this.UpdateProfile();
                this.db.InsertImportCSVProfile(this.SelectedProfile);
                // Unlike Save, the selection is not set again after the reload, so SelectedProfile
                // keeps pointing at the object that was inserted.
                this.Profiles = db.GetImportCSVProfiles();
                this.LoadStandardProfiles();
                OnPropertyChanged(x => x.Profiles);
            }
        }
    }
}
