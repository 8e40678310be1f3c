/*
 * Maps the spreadsheet-style column assignment onto the selected import profile. The first row of
 * the assignment grid holds, per CSV column, the field label the user picked; each recognised
 * label stores that column's 1-based position in the matching property of SelectedProfile.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;
using DynamicObject = PriceParser.Model.DynamicObject;

namespace PriceParser.ViewModels
{
    public partial class ImportCSVWizardViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Profile properties whose label appears in no column are left unchanged, so they keep any
        /// position set earlier.
        /// </summary>
        private void UpdateProfile()
        {
            // Only row 0 is read: it is the row that carries the assignments. An empty collection
            // throws here, and so does an ItemsSource that is not an
            // ObservableCollection<ExpandoObject>.
            DynamicObject dataRow = new DynamicObject(((ObservableCollection<ExpandoObject>)assignmentGrid.ItemsSource)[0]);

            // Columns and the row's properties share keys, so position i in Columns is the CSV
            // column being matched.
            for (int i = 0; i < Columns.Length; i++)
            {
                // A column with no assignment gives null, and every check below then skips it.
                dynamic columnName = dataRow.GetProperty(Columns[i]);
                // The checks are independent rather than else-if. If two columns carry the same
                // label, the later column overwrites the earlier one's position.
                if (columnName != null && columnName == "SKU")
                {
                    // Positions are 1-based, so the first column (i = 0) is stored as 1.
                    SelectedProfile.ProductSKU = i + 1;
                }
                if (columnName != null && columnName == "ASIN")
                {
                    SelectedProfile.ProductASIN = i + 1;
                }
                if (columnName != null && columnName == "Name")
                {
                    SelectedProfile.ProductName = i + 1;
                }
                if (columnName != null && columnName == "Mein Preis")
                {
                    SelectedProfile.ProductMyPrice = i + 1;
                }
                if (columnName != null && columnName == "Meine Versandkosten")
                {
                    SelectedProfile.ProductMyShipping = i + 1;
                }
                if (columnName != null && columnName == "Anzahl")
                {
                    SelectedProfile.ProductQuantity = i + 1;
                }
                if (columnName != null && columnName == "Günstigster Anbieter Preis")
                {
                    SelectedProfile.ProductLowestPrice = i + 1;
                }
                if (columnName != null && columnName == "Günstigster Anbieter Versandkosten")
                {
                    SelectedProfile.ProductLowestPriceShipping = i + 1;
                }
                if (columnName != null && columnName == "Günstigster Anbieter FBA")
                {
                    SelectedProfile.ProductLowestPriceFBA = i + 1;
                }
                if (columnName != null && columnName == "Neuer Preis")
                {
                    SelectedProfile.ProductNewPrice = i + 1;
                }
                if (columnName != null && columnName == "Kategorie")
                {
                    SelectedProfile.ProductCategory = i + 1;
                }
                if (columnName != null && columnName == "Zustand")
                {
                    SelectedProfile.ProductCondition = i + 1;
                }
                if (columnName != null && columnName == "Subzustand")
                {
                    SelectedProfile.ProductSubCondition = i + 1;
                }
                if (columnName != null && columnName == "Einkaufspreis")
                {
                    SelectedProfile.ProductDetailsPurchasePrice = i + 1;
                }
                if (columnName != null && columnName == "Minimal Preis")
                {
                    SelectedProfile.ProductDetailsMinPrice = i + 1;
                }
                if (columnName != null && columnName == "Maximal Preis")
                {
                    SelectedProfile.ProductDetailsMaxPrice = i + 1;
                }
                if (columnName != null && columnName == "Mittel Preis")
                {
                    // Labels outside this fixed list are ignored without notice.
                    SelectedProfile.ProductDetailsMiddlePrice = i + 1;
                }
            }
        }
    }
}
