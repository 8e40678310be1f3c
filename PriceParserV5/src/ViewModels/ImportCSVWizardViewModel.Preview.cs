/*
 * Backs the preview step of the CSV import wizard: the user picks a file, its header and first
 * data rows fill a preview grid, and an assignment grid gets one combo box column per source
 * column. SelectedProfileChanged sets Columns, fills importGrid and assignmentGrid, then hands the
 * new assignment row to LoadSelectedProfileAssignment. CheckInput later reads that same single row
 * back from assignmentGrid and checks it along with the import options and selected profile.
 * Columns is the shared state that tells CheckInput whether a preview exists. User-facing texts
 * come from string resources in the culture of the localization engine.
 */
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq.Expressions;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using WPFLocalizeExtension.Engine;
using Binding = System.Windows.Data.Binding;
using DynamicObject = PriceParser.Model.DynamicObject;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace PriceParser.ViewModels
{
    public partial class ImportCSVWizardViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Opens a file dialog for csv or txt files. ImportPath is replaced and announced only when
        /// a file was chosen, because a cancelled dialog leaves FileName empty.
        /// </summary>
        private void ChosePath()
        {
            // The dialog title follows the culture set in the localization engine, so it matches
            // the chosen UI language.
            ResourceManager rm = new ResourceManager("PriceParserV5.Resources.Strings", typeof(ImportCSVWizardViewModel).Assembly);
            System.Globalization.CultureInfo culture = LocalizeDictionary.Instance.Culture;

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "csv-Datei|*.csv|txt-Datei|*.txt";
            openFileDialog.Title = rm.GetString("ImportCSVWizard_OpenFileDialogTitle", culture);
            openFileDialog.RestoreDirectory = true;
            openFileDialog.ShowDialog();

            if (openFileDialog.FileName != "")
            {
                ImportPath = openFileDialog.FileName;
                OnPropertyChanged(x => x.ImportPath);
            }
        }

        public void SelectedProfileChanged()
        {
            // Kept so the catch can restore Columns when building the preview fails.
            string[] previousColumns = Columns;
            try
            {
                // Reads the header line plus up to three data rows for the preview. Any failure in
                // this method, such as a missing file, an empty file or a row with fewer fields
                // than the header, lands in the catch, so the grids keep whatever they showed
                // before, and Columns is put back to match them. The reader is disposed on any
                // failure too, so the file is not left locked.
                using StreamReader sr = new StreamReader(ImportPath, System.Text.Encoding.Default);

                string FirstLine = sr.ReadLine();
                string Separator = SelectedSeparatorChar;
                // The "Tabulator" choice means a tab character; any other selection is used as the
                // literal separator string.
                if (Separator == "Tabulator") Separator = "\t";

                // Header fields become both the grid column names and the row property names.
                // Empty entries are kept, so "SKU;;Preis" split on ";" gives three columns with an
                // empty middle name.
                Columns = FirstLine.Split(new string[] { Separator }, StringSplitOptions.None);

                ObservableCollection<ExpandoObject> Rows = new ObservableCollection<ExpandoObject>();

                // Reads at most three data rows. A file with only a header line gives an empty
                // preview.
                for (int cnt = 0; cnt < 3; cnt++)
                {
                    if (!sr.EndOfStream)
                    {
                        string oneLine = sr.ReadLine();
                        string[] Fields = oneLine.Split(new string[] { Separator }, StringSplitOptions.None);

                        DynamicObject Row = new DynamicObject();

                        // Iterates over the header count rather than the field count, so fields
                        // past the last header are dropped.
                        for (int cnt2 = 0; cnt2 < Columns.Length; cnt2++)
                        {
                            Row.AddProperty(Columns[cnt2], Fields[cnt2]);
                        }

                        Rows.Add(Row.Instance);
                    }
                }

                sr.Close();

                importGrid.ItemsSource = Rows;

                // One list serves as the items source for every combo box column.
                ObservableCollection<AssignMent> AssignmentColumns = CreateSourceForAssignmentComboBox();

                // Old columns are cleared so that choosing another file or profile does not add a
                // second set.
                assignmentGrid.Columns.Clear();

                for (int cnt = 0; cnt < Columns.Length; cnt++)
                {
                    GridColumn GridCol = new GridColumn();
                    GridCol.Header = Columns[cnt];
                    GridCol.FieldName = Columns[cnt];

                    // Value and display both use ColumnName, so an assigned cell holds the target
                    // name as a plain string.
                    ComboBoxEditSettings CBes = new ComboBoxEditSettings();
                    CBes.ItemsSource = AssignmentColumns;
                    CBes.ValueMember = "ColumnName";
                    CBes.DisplayMember = "ColumnName";
                    GridCol.EditSettings = CBes;

                    assignmentGrid.Columns.Add(GridCol);
                }

                // A single row with an empty string per source column. CheckInput reads it back
                // later as index 0 of this collection.
                ObservableCollection<ExpandoObject> AssignmentRow = new ObservableCollection<ExpandoObject>();

                DynamicObject AssignmentRowObject = new DynamicObject();

                for (int cnt2 = 0; cnt2 < Columns.Length; cnt2++)
                {
                    AssignmentRowObject.AddProperty(Columns[cnt2], "");
                }

                AssignmentRow.Add(AssignmentRowObject.Instance);

                assignmentGrid.ItemsSource = AssignmentRow;

                // Runs only after both grids are rebuilt, and receives the row object that was
                // just bound to assignmentGrid.
                LoadSelectedProfileAssignment(AssignmentRowObject);

            }
            catch (Exception)
            {
                Columns = previousColumns;
            }
        }

        /// <summary>
        /// Builds a new list on every call. These names are the targets a source column can be
        /// mapped to, and they are also the values stored in the assignment row.
        /// </summary>
        private ObservableCollection<AssignMent> CreateSourceForAssignmentComboBox()
        {
            return new ObservableCollection<AssignMent>()
            {
                new AssignMent() {ColumnName = "SKU" },
                new AssignMent() {ColumnName = "ASIN" },
                new AssignMent() {ColumnName = "Name" },
                new AssignMent() {ColumnName = "Mein Preis" },
                new AssignMent() {ColumnName = "Meine Versandkosten" },
                new AssignMent() {ColumnName = "Anzahl" },
                new AssignMent() {ColumnName = "Günstigster Anbieter Preis" },
                new AssignMent() {ColumnName = "Günstigster Anbieter Versandkosten" },
                new AssignMent() {ColumnName = "Günstigster Anbieter FBA" },
                new AssignMent() {ColumnName = "Neuer Preis" },
                new AssignMent() {ColumnName = "Kategorie" },
                new AssignMent() {ColumnName = "Zustand" },
                new AssignMent() {ColumnName = "Subzustand" },
                new AssignMent() {ColumnName = "Einkaufspreis" },
                new AssignMent() {ColumnName = "Minimal Preis" },
                new AssignMent() {ColumnName = "Maximal Preis" },
                new AssignMent() {ColumnName = "Mittel Preis" },
            };
        }

        /// <summary>
        /// Returns true only when every check passes. Texts from all failed checks are joined and
        /// shown in one error box, so the user sees every problem at once.
        /// </summary>
        public Boolean CheckInput()
        {
            ResourceManager rm = new ResourceManager("PriceParserV5.Resources.Strings", typeof(ImportCSVWizardViewModel).Assembly);
            System.Globalization.CultureInfo culture = LocalizeDictionary.Instance.Culture;

            Boolean Return = true;
            String message = "";

            var assignmentPropertyObject = assignmentGrid.ItemsSource;

            // Columns is only set once a preview has succeeded. Until then nothing can be
            // assigned, so the assignment check fails as well.
            Boolean CheckAssignmentResult = false;
            if (Columns != null)
            {
                // Assumes ItemsSource is the single-row collection that SelectedProfileChanged
                // set. Row 0 is wrapped in a DynamicObject so CheckAssignment can work on it.
                var firstLine = (ObservableCollection<ExpandoObject>)assignmentPropertyObject;

                ExpandoObject AssignmentRow = firstLine[0];
                DynamicObject AssignmentRowObject = new DynamicObject()
                {
                    Instance = AssignmentRow
                };

                CheckAssignmentResult = CheckAssignment(AssignmentRowObject);
            }

            // A failed assignment adds one text per chosen import type. Import and only-new share
            // one text and update has its own, so choosing update together with either of the
            // others adds both.
            if (!CheckAssignmentResult)
            {
                if (ImportChecked || OnlyNewChecked)
                {
                    message += rm.GetString("ImportCSVWizard_ValidationNeedsSKUAndPrice", culture);
                    Return = false;
                }

                if (UpdateChecked)
                {
                    message += rm.GetString("ImportCSVWizard_ValidationNeedsSKUForUpdate", culture);
                    Return = false;
                }
            }

            if (SelectedProfile == null)
            {
                message += rm.GetString("ImportCSVWizard_ValidationSelectProfile", culture);
                Return = false;
            }

            // With no import type chosen, a failed assignment adds no text of its own, and only
            // this message appears for the import type.
            if (!ImportChecked && !OnlyNewChecked && !UpdateChecked)
            {
                message += rm.GetString("ImportCSVWizard_ValidationSelectImportType", culture);
                Return = false;
            }

            // The box appears only when at least one check added text.
            if (message != "")
            {
                System.Windows.MessageBox.Show(message, rm.GetString("ImportCSVWizard_Warning", culture), MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return Return;
        }

    }
}
