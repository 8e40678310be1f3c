/*
 * Runs a test import of the assignment grid's first row on a background worker, showing a marquee
 * progress bar while the work runs and clearing that style once the worker reports completion.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Dynamic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using DevExpress.Xpf.Ribbon;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using IOPath = System.IO.Path;
using static System.Net.Mime.MediaTypeNames;
using System.Windows.Media.Media3D;
using PriceParser.Helpers;
using PriceParser.Model;
using DevExpress.Xpf.NavBar;

namespace PriceParser.ViewModels
{
    public partial class ImportCSVWizardViewModel : INotifyPropertyChanged
    {
        private void TestImport()
        {
            // Only row 0 is used, so the grid's items must be an ObservableCollection of
            // ExpandoObject holding at least one row, or the cast or the index throws.
            PriceParser.Model.DynamicObject dynamicObject = new PriceParser.Model.DynamicObject
                        (((ObservableCollection<ExpandoObject>)assignmentGrid.ItemsSource)[0]);

            progressBarEdit.StyleSettings = new ProgressBarMarqueeStyleSettings();
            var importWorker = new BackgroundWorker();

            importWorker.DoWork += DoWorkTestImport;
            // The wrapped row is handed to DoWorkTestImport as its DoWork argument.
            importWorker.RunWorkerAsync(dynamicObject);
            importWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Removes the marquee style set when the test import started.
            progressBarEdit.StyleSettings = null;   
        }
    }
}
