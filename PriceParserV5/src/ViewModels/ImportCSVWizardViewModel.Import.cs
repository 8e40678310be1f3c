/*
 * Imports the parsed products and product details into the project database on a background worker
 * while a marquee progress bar runs, then lets the user finish the wizard. Import starts the
 * worker. DoWorkImport opens the database at ProjectPath, loads the existing rows and passes each
 * imported list to the ModelHelper sync routine once for every checked mode, appending a localized
 * success or error message to ImportResult. The completion handler stops the animation and raises
 * a change notification for AllowFinish through the expression-based OnPropertyChanged helpers.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using PriceParser.DBSQLite;
using PriceParser.Helpers;
using PriceParser.Model;
using PriceParser.Model.Enums;
using BelnoTo.Model;
using WPFLocalizeExtension.Engine;
using System.Text;
using System.Globalization;
using Label = System.Windows.Controls.Label;
using System.Xml.Serialization;
using System.Collections.Concurrent;

namespace PriceParser.ViewModels
{
    public partial class ImportCSVWizardViewModel :INotifyPropertyChanged
    {
        /// <summary>
        /// Sets progressBarEdit, so it must be called on the UI thread; it returns at once and the
        /// database work continues on a pool thread.
        /// </summary>
        private void Import()
        {
            // Start an animation progress bar:
            progressBarEdit.StyleSettings = new ProgressBarMarqueeStyleSettings();

            // This backgroundWorker imports the products and product details into the DB
            BackgroundWorker backgroundWorkerImport = new BackgroundWorker();

            // Specify what the method is which should do the BackgroundWork
            backgroundWorkerImport.DoWork += DoWorkImport;

            // Start the background work
            backgroundWorkerImport.RunWorkerAsync();

            // This event is raised when the BackgroundWork has completed.
            backgroundWorkerImport.RunWorkerCompleted += backgroundWorkerImport_RunWorkerCompleted;
        }
        /// <summary>
        /// Runs after DoWorkImport has returned, whether or not the import failed, so the wizard
        /// can always be finished.
        /// </summary>
        private void backgroundWorkerImport_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Stop animation
            progressBarEdit.StyleSettings = null;

            // User can finish wizard now
            AllowFinish = true;
            // The lambda is reduced to the name "AllowFinish", which bound views receive as the
            // changed property.
            OnPropertyChanged(x => x.AllowFinish);
        }
        private void DoWorkImport(object sender, DoWorkEventArgs e)
        {
            // Messages are looked up in the culture currently chosen in LocalizeDictionary, so
            // ImportResult follows the selected UI language.
            ResourceManager resManager = new ResourceManager("PriceParserV5.Resources.Strings", typeof(ImportCSVWizardViewModel).Assembly);
            System.Globalization.CultureInfo culture = LocalizeDictionary.Instance.Culture;

            try
            {
                // Cleared first, because every message below is appended with +=.
                ImportResult = "";

                PriceParserDB db = new PriceParserDB(ProjectPath);
                // An empty list is skipped entirely, so no message is produced for that kind of
                // data.
                if (ImportTestProducts.Count > 0)
                {
                    try
                    {
                        // The existing products are loaded once and shared by every mode below.
                        ObservableCollection<PriceParser.Model.Product> products = db.GetProducts();
                        // The three flags are tested separately, so if more than one is set, the
                        // sync runs once per mode in the order Standard, UpdateExternProducts,
                        // OnlyMatchingTitle.
                        if (ImportChecked == true)
                        {
                            ModelHelper.SyncNewProductsWithExistingProducts(ImportTestProducts, products, ImportMode.Standard, ProjectPath, ImportTyp.StandardWithoutDialog);
                        }

                        if (UpdateChecked == true)
                        {
                            ModelHelper.SyncNewProductsWithExistingProducts(ImportTestProducts, products, ImportMode.UpdateExternProducts, ProjectPath, ImportTyp.StandardWithoutDialog);
                        }

                        if (OnlyNewChecked == true)
                        {
                            ModelHelper.SyncNewProductsWithExistingProducts(ImportTestProducts, products, ImportMode.OnlyMatchingTitle, ProjectPath, ImportTyp.StandardWithoutDialog);
                        }


                        // The count is the size of the imported list, not a figure returned by the
                        // sync; for example, 40 parsed rows report 40 in any mode.
                        ImportResult += String.Format(resManager.GetString("ImportCSVWizard_MsgProductsImported", culture), ImportTestProducts.Count);
                    }
                    catch (Exception ex)
                    {
                        // Catching here lets the product-details block still run after a product
                        // failure; the full exception text follows the localized message.
                        ImportResult += resManager.GetString("ImportCSVWizard_MsgImportDataError", culture) + Environment.NewLine + ex.ToString();
                    }
                }

                if (ImportTestProductDetails.Count > 0)
                {
                    try
                    {
                        // Product details follow the same sequence as products, with their own
                        // database read and their own try block.
                        ObservableCollection<PriceParser.Model.ProductDetail> productDetails = db.GetProductsDetails();
                        if (ImportChecked == true)
                        {
                            ModelHelper.SynchNewProductdetailsWithExistingProductdetails(ImportTestProductDetails, productDetails, ImportMode.Standard, ProjectPath, ImportTyp.StandardWithoutDialog);
                        }

                        if (UpdateChecked == true)
                        {
                            ModelHelper.SynchNewProductdetailsWithExistingProductdetails(ImportTestProductDetails, productDetails, ImportMode.UpdateExternProducts, ProjectPath, ImportTyp.StandardWithoutDialog);
                        }

                        if (OnlyNewChecked == true)
                        {
                            ModelHelper.SynchNewProductdetailsWithExistingProductdetails(ImportTestProductDetails, productDetails, ImportMode.OnlyMatchingTitle, ProjectPath, ImportTyp.StandardWithoutDialog);
                        }

                        ImportResult += String.Format(resManager.GetString("ImportCSVWizard_MsgProductDetailsImported", culture), ImportTestProductDetails.Count);
                    }
                    catch (Exception ex)
                    {
                        ImportResult += resManager.GetString("ImportCSVWizard_MsgImportDataError", culture) + Environment.NewLine + ex.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the two inner blocks, such as constructing
                // PriceParserDB, so no exception leaves the worker.
                ImportResult += resManager.GetString("ImportCSVWizard_MsgImportDataError", culture) + Environment.NewLine + ex.ToString();
            }
        }

        #region events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region private methods
        /// <summary>
        /// Called with a lambda such as x =&gt; x.AllowFinish, which keeps the property name
        /// checked by the compiler.
        /// </summary>
        private void OnPropertyChanged<T>(System.Linq.Expressions.Expression<Func<ImportCSVWizardViewModel, T>> projection)
        {
            this.OnPropertyChanged(PropertyName(projection));
        }
        private static string PropertyName<T>(System.Linq.Expressions.Expression<Func<ImportCSVWizardViewModel, T>> projection)
        {
            // The cast only succeeds when the lambda body is a plain property or field access; any
            // other expression throws InvalidCastException.
            return ((System.Linq.Expressions.MemberExpression)projection.Body).Member.Name;
        }
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
