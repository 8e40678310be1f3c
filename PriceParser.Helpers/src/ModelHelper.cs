/*
 * Merges imported product and product-detail rows into existing ones by matching SKU, then stores
 * the result. AssignDetailsToProduct attaches each detail to the product with the same seller SKU.
 * SynchronizeProductDetails merges details in memory only and hands back the new and the changed
 * rows. The two Sync methods do the same merge and then write inserts and updates through
 * PriceParserDB for the project path. Matching takes the first entry with an equal SKU. The two
 * database methods log their counts or errors through Application.Current.Dispatcher, so they need
 * a running WPF application, and they rethrow after logging an error.
 */
using PriceParser.DBSQLite;
using PriceParser.Model;
using PriceParser.Model.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace PriceParser.Helpers
{
    public static class ModelHelper
    {
        /// <summary>
        /// Diese Methode weist den Produkten die Produktdetails zu.
        /// </summary>
        /// <param name="products"></param>
        /// <param name="details"></param>
        public static IList<Product> AssignDetailsToProduct(IList<Product> products, IList<ProductDetail> details)
        {
            // Products are changed in place. A product with no matching detail keeps whatever
            // HasProductDetails and ProductDetails it already had, because nothing is reset here.
            foreach (Product p in products)
            {
                try
                {
                    // This is a linear search for each product, so the work grows with the number
                    // of products times the number of details. If several details share a SKU, the
                    // first one wins.
                    var v = details.FirstOrDefault(f => f.SKU == p.cSellerSKU);
                    if (v != null)
                    {
                        p.HasProductDetails = true;
                        p.ProductDetails = v;
                    }
                }
                catch (Exception ex)
                {
                    // A failure for one product is logged and the loop goes on with the next one,
                    // so the returned list may be only partly assigned.
                    Logging.WriteLog(ex, LogTyp.Error, "", "AssignDetailsToProduct", "Fehler beim Zuordnen der Produktdetails");
                }
            }

            // Returns the same list instance that was passed in, not a copy.
            return products;
        }
        /// <summary>
        /// Diese Methode synchronisiert die zu importierenden Produktdetails mit den vorhandenen Produktdetails.
        /// </summary>
        /// <param name="import"></param>
        /// <param name="details"></param>
        /// <param name="toUpdate"></param>
        public static ObservableCollection<ProductDetail> SynchronizeProductDetails(ObservableCollection<ProductDetail> import, ObservableCollection<ProductDetail> details, out ObservableCollection<ProductDetail> toUpdate)
        {
            // Collects import rows whose SKU has no existing detail; these are returned, while
            // rows that match go to toUpdate. Nothing is written to the database here.
            var toInsert = new ObservableCollection<ProductDetail>();
            toUpdate = new ObservableCollection<ProductDetail>();
            foreach (ProductDetail pd in import)
            {
                try
                {

                    // The import row's values are copied onto the existing object v itself. The
                    // caller's details collection therefore changes too, and toUpdate holds those
                    // same objects.
                    var v = details.FirstOrDefault(f => f.SKU == pd.SKU);
                    if (v != null)
                    {
                        // altes Produkt
                        v.ConsiderSeller0Days = pd.ConsiderSeller0Days;
                        // Every listed setting is copied as it stands, including zero prices and
                        // false flags. This differs from the database merge below, which skips
                        // zero or empty values. ASIN and ProductName are not copied here.
                        v.ConsiderSeller3Days = pd.ConsiderSeller3Days;
                        v.ConsiderSeller8Days = pd.ConsiderSeller8Days;
                        v.ConsiderSeller14Days = pd.ConsiderSeller14Days;
                        v.ConsiderSeller69Percent = pd.ConsiderSeller69Percent;
                        v.ConsiderSeller70Percent = pd.ConsiderSeller70Percent;
                        v.ConsiderSeller80Percent = pd.ConsiderSeller80Percent;
                        v.ConsiderSeller90Percent = pd.ConsiderSeller90Percent;
                        v.ConsiderSeller95Percent = pd.ConsiderSeller95Percent;
                        v.ConsiderSeller98Percent = pd.ConsiderSeller98Percent;
                        v.ConsiderSellerJustLaunched = pd.ConsiderSellerJustLaunched;
                        v.FixedPrice = pd.FixedPrice;
                        v.MaxPrice = pd.MaxPrice;
                        v.MaxPriceOnSoleSeller = pd.MaxPriceOnSoleSeller;
                        v.MinPrice = pd.MinPrice;
                        v.MiddlePrice = pd.MiddlePrice;
                        v.OptimizeProduct = pd.OptimizeProduct;
                        v.PriceDifferenceFBA = pd.PriceDifferenceFBA;
                        v.PriceDifferenceFBAType = pd.PriceDifferenceFBAType;
                        v.PriceDifferenceStandard = pd.PriceDifferenceStandard;
                        v.PriceDifferenceStandardType = pd.PriceDifferenceStandardType;
                        v.PriceRule = pd.PriceRule;
                        v.PurchasePrice = pd.PurchasePrice;
                        v.ShippingFBA = pd.ShippingFBA;
                        v.ShippingStandard = pd.ShippingStandard;
                        v.UseFixedPrice = pd.UseFixedPrice;
                        v.UseGlobalSettings = pd.UseGlobalSettings;
                        v.UseProductSpecificSettings = pd.UseProductSpecificSettings;
                        // If the import repeats a SKU, the later row overwrites the same object
                        // and that object is added to toUpdate once more.
                        toUpdate.Add(v);
                    }
                    else
                    {
                        // neues Produkt
                        toInsert.Add(pd);
                    }
                }
                catch (Exception ex)
                {
                    // A failing row is logged and skipped, so it ends up in neither list.
                    Logging.WriteLog(ex, LogTyp.Error, "", "SynchronizeProductDetails", "Fehler bei der Synchronisierung der Produktdetails");
                }
            }

            return toInsert;
        }

        /// <summary>
        /// Diese Methode synchronisiert die neuen Produktdetails mit den vorhanden Produktdetails in der Projektdatenbank.
        /// </summary>
        /// <param name="newProductdetails">Neue Proukdetails</param>
        /// <param name="existingProductdetails">Vorhandene Produktdetails</param>
        /// <param name="importMode">Import-Modus 6=updaten,7=updaten,löschen</param>
        public static void SynchNewProductdetailsWithExistingProductdetails(ObservableCollection<ProductDetail> newProductdetails, ObservableCollection<ProductDetail> existingProductdetails, ImportMode importMode, string ProjectPath, ImportTyp typ)
        {
            // The whole merge and both database calls run inside one try, so the first exception
            // ends the import.
            try
            {
                ObservableCollection<ProductDetail> productdetailsToInsert = new ObservableCollection<ProductDetail>();
                ObservableCollection<ProductDetail> productdetailsToUpdate = new ObservableCollection<ProductDetail>();
                
                foreach (ProductDetail pd in newProductdetails)
                {
                    // die neuen Produktdetails werden mit den vorhandenen verglichen
                    // wenn ein Produkt vorhanden ist wird es aktualisiert
                    // wenn es nicht vorhanden ist wird ein neues Datenbankobjekt erstellt

                    var v = existingProductdetails.Where(x => x.SKU == pd.SKU);
                    // Where never returns null, so the Count test alone decides. A SKU not yet
                    // stored is inserted in every import mode, with all its values as imported. A
                    // new SKU repeated in the import is inserted once per repeat.
                    if (v == null || v.Count() == 0)
                    {
                        productdetailsToInsert.Add(pd);
                    }
                    else
                    {
                        // 6 = updaten
                        // 7 = updaten,löschen

                        // updaten
                        if (importMode == ImportMode.ProductdetailsUpdateOnly || importMode == ImportMode.ProductdetailsUpdateAndDelete || importMode == ImportMode.ProductsInsetUpdateAndDelete)
                        {
                            // Existing SKUs are updated only in the three modes checked above; in
                            // any other mode the row is dropped. Only the first stored detail with
                            // this SKU is changed.
                            var dbp = v.ToList()[0];
                            // Text fields such as ASIN are overwritten only when the import
                            // supplies a non-empty value, so a blank import value keeps the stored
                            // text.
                            if (pd.ASIN != null && pd.ASIN != "" ) { dbp.ASIN = pd.ASIN; }
                            dbp.ConsiderSeller0Days = pd.ConsiderSeller0Days;
                            dbp.ConsiderSeller3Days = pd.ConsiderSeller3Days;
                            dbp.ConsiderSeller8Days = pd.ConsiderSeller8Days;
                            dbp.ConsiderSeller14Days = pd.ConsiderSeller14Days;
                            dbp.ConsiderSeller69Percent = pd.ConsiderSeller69Percent;
                            dbp.ConsiderSeller70Percent = pd.ConsiderSeller70Percent;
                            dbp.ConsiderSeller80Percent = pd.ConsiderSeller80Percent;
                            dbp.ConsiderSeller90Percent = pd.ConsiderSeller90Percent;
                            dbp.ConsiderSeller95Percent = pd.ConsiderSeller95Percent;
                            dbp.ConsiderSeller98Percent = pd.ConsiderSeller98Percent;
                            dbp.ConsiderSellerJustLaunched = pd.ConsiderSellerJustLaunched;
                            // MaxPriceOnSoleSeller can be switched on by an import but never off:
                            // a false value leaves the stored flag as it is.
                            if(pd.MaxPriceOnSoleSeller == true) {dbp.MaxPriceOnSoleSeller = pd.MaxPriceOnSoleSeller; }
                            // Min, middle, max and fixed price are copied even when they are zero,
                            // so an imported 0 replaces the stored price.
                            dbp.MinPrice = pd.MinPrice;
                            dbp.MiddlePrice = pd.MiddlePrice;
                            dbp.MaxPrice = pd.MaxPrice;
                            dbp.FixedPrice = pd.FixedPrice;
                            dbp.OptimizeProduct = pd.OptimizeProduct;
                            dbp.UseGlobalSettings = pd.UseGlobalSettings;
                            dbp.UseProductSpecificSettings = pd.UseProductSpecificSettings;
                            // For these numbers, 0 means "not given". For example, an imported
                            // PurchasePrice of 0 with a stored 12.50 leaves 12.50, while an
                            // imported 9.90 replaces it.
                            if (pd.PriceDifferenceFBA != 0) { dbp.PriceDifferenceFBA = pd.PriceDifferenceFBA; }
                            if (pd.PriceDifferenceFBAType != null && pd.PriceDifferenceFBAType != "" ) { dbp.PriceDifferenceFBAType = pd.PriceDifferenceFBAType; }
                            if (pd.PriceDifferenceStandard != 0) { dbp.PriceDifferenceStandard = pd.PriceDifferenceStandard; }
                            if (pd.PriceDifferenceStandardType != null && pd.PriceDifferenceStandardType != "") { dbp.PriceDifferenceStandardType = pd.PriceDifferenceStandardType; }
                            if (pd.ProductName!=null && pd.ProductName != "") { dbp.ProductName = pd.ProductName; }
                            if (pd.PurchasePrice != 0) { dbp.PurchasePrice = pd.PurchasePrice; }
                            if (pd.ShippingFBA != 0) { dbp.ShippingFBA = pd.ShippingFBA; }
                            if (pd.ShippingStandard != 0) { dbp.ShippingStandard = pd.ShippingStandard; }
                            productdetailsToUpdate.Add(dbp);
                        }
                    }
                }

                // The database is opened only after all comparisons, so nothing is written if the
                // loop throws.
                var db = new PriceParserDB(ProjectPath);

                // in der Datenbank einfügen oder aktualisieren
                if (productdetailsToInsert != null && productdetailsToInsert.Count > 0)
                {
                    // New details are written in one call, before the updates.
                    db.InsertAllProductDetails(productdetailsToInsert);
                }

                if (productdetailsToUpdate != null && productdetailsToUpdate.Count > 0)
                {
                    db.UpdateProductDetails(productdetailsToUpdate);
                }

                // Dispatcher.Invoke runs the log call on the UI thread and waits for it, so this
                // method can be called from a worker thread. The logged counts are the rows handed
                // to the two database calls.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Logging.WriteLog("Daten importiert", ProjectPath, typ.ToString() + Environment.NewLine + importMode.ToString() + Environment.NewLine + "Anzahl Produktdetails importiert: " + productdetailsToInsert.Count.ToString() + Environment.NewLine + "Anzahl Produktdetails upgedatet:" + productdetailsToUpdate.Count.ToString());
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the database calls, is logged and passed on,
                // so callers learn that the import failed.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Logging.WriteLog(ex, LogTyp.Error, ProjectPath, "Fehler beim Synchronisieren der importierten Produktdetails");
                }), System.Windows.Threading.DispatcherPriority.Background);
                throw;
            }
        }
        /// <summary>
        /// Diese Methode synchronisiert die neuen Produkte mit den vorhandenen Produkten in der Projektdatenbank.
        /// </summary>
        /// <param name="newProducts">Neue Produkte</param>
        /// <param name="existingProducts">Vorhandene Produkte</param>
        /// <param name="importMode">Import-Modus 6=updaten,7=updaten,löschen</param>
        public static void SyncNewProductsWithExistingProducts(ObservableCollection<Product> newProducts, ObservableCollection<Product> existingProducts, ImportMode importMode, string ProjectPath, ImportTyp typ)
        {
            // Unlike the details merge, inserts here also depend on the import mode, and products
            // missing from the import are deleted first.
            try
            {
                ObservableCollection<Product> productsToInsert = new ObservableCollection<Product>();
                ObservableCollection<Product> productsToUpdate = new ObservableCollection<Product>();
                // The database is opened up front because deletion happens before the comparison
                // loop.
                var db = new PriceParserDB(ProjectPath);

                // Existing products whose SKU is missing from the import are deleted in every mode
                // that includes delete.
                if (importMode == ImportMode.ProductsUpdateAndDelete || importMode == ImportMode.ProductsInsetUpdateAndDelete || importMode == ImportMode.ProductsInsertAndDelte)
                {
                    // erst ander Produkte löschen welche nicht mehr benötigt werden
                    foreach (Product p in existingProducts)
                    {
                        // A stored product survives only if some imported product has the same
                        // seller SKU. An empty import in a delete mode therefore deletes every
                        // stored product with an ID above 0.
                        var v = newProducts.Where(x => x.cSellerSKU == p.cSellerSKU);
                        if (v == null || v.Count() == 0)
                        {
                            // Entries with an ID of 0 or less are not deleted.
                            if (p.ID > 0)
                            {
                                db.DeleteProduct(p);
                            }
                        }
                    }
                    // Reloading from the database makes the merge below work on what remains
                    // stored. It reassigns only the local parameter, so the caller's collection
                    // still holds the deleted entries.
                    existingProducts = db.GetProducts();
                }

                foreach (Product p in newProducts)
                {
                    // die neuen Produkte werden mit den vorhandenen verglichen
                    // wenn ein Produkt vorhanden ist wird es aktualisiert
                    // wenn es nicht aktualisiert wird ein neues Datenbankobjekt erstellt

                    var v = existingProducts.Where(x => x.cSellerSKU == p.cSellerSKU);
                    // A new SKU is inserted only in the three insert modes and is ignored in
                    // update-only modes. A SKU repeated in the import is inserted once per repeat,
                    // because the stored list is not refreshed during the loop.
                    if (v == null || v.Count() == 0)
                    {
                        if (importMode == ImportMode.ProductsInsertOnly ||
                            importMode == ImportMode.ProductsInsetUpdateAndDelete ||
                            importMode == ImportMode.ProductsInsertAndDelte)
                        {
                            productsToInsert.Add(p);
                        }
                    }
                    else
                    {
                        // 6 = updaten
                        // 7 = updaten,löschen

                        // updaten
                        if (importMode == ImportMode.ProductsUpdateOnly || importMode == ImportMode.ProductsUpdateAndDelete || importMode == ImportMode.ProductsInsetUpdateAndDelete)
                        {                         
                            // Only the first stored product with this SKU is updated, and only in
                            // the three update modes.
                            var dbp = v.ToList()[0];
                            
                            // Text fields, MyPrice and MyShipping keep their stored value when the
                            // import gives an empty string or 0.
                            if(p.Asin != null && p.Asin != "") { dbp.Asin = p.Asin; }
                            if (p.Assessment != null && p.Assessment != "") { dbp.Assessment = p.Assessment; }
                            // FBA and Quantity are always taken from the import. An imported
                            // Quantity of 0 sets the stored Quantity to 0, whereas an imported
                            // MyPrice of 0 keeps the stored price.
                            dbp.FBA = p.FBA;
                            if(p.MyPrice != 0) { dbp.MyPrice = p.MyPrice; }
                            if(p.MyShipping != 0) { dbp.MyShipping = p.MyShipping; }
                            if(p.Name != null && p.Name != "") { dbp.Name = p.Name; }
                            dbp.Quantity = p.Quantity;
                            if (p.Category != null && p.Category != "") { dbp.Category = p.Category; }
                            productsToUpdate.Add(dbp);
                        }
                    }
                }

                // in der Datenbank einfügen oder aktualisieren
                if (productsToInsert != null && productsToInsert.Count > 0)
                {
                    // New products are written in one call, before the updates.
                    db.InsertAllProducts(productsToInsert);
                }

                if (productsToUpdate != null && productsToUpdate.Count > 0)
                {
                    db.UpdateProducts(productsToUpdate);
                }

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The log entry holds the import type, the mode and the numbers inserted and
                    // updated; deletions are not counted.
                    Logging.WriteLog("Daten importiert", ProjectPath, typ.ToString() + Environment.NewLine + importMode.ToString() + Environment.NewLine + "Anzahl Produkte importiert: " + productsToInsert.Count.ToString() + Environment.NewLine + "Anzahl Produkte upgedatet:" + productsToUpdate.Count.ToString());
                }), System.Windows.Threading.DispatcherPriority.Background);               
            }
            catch (Exception ex) 
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The error is logged on the UI thread and then rethrown, so the caller sees
                    // that the import failed.
                    Logging.WriteLog(ex, LogTyp.Error, ProjectPath, "Fehler beim Synchronisieren der importierten Produkte");
                }), System.Windows.Threading.DispatcherPriority.Background);
                throw;
            }
        }
    }
}
