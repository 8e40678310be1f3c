/*
 * Reads product lists from delimited text, either a local file or an http/https address, into
 * Product or ProductDetail collections. Import opens the file or web stream and passes the reader
 * to ImportFromStream. ImportFromStream maps the first line's column names to positions with
 * CheckHeaderOfFile, checks the columns the chosen mode requires, and then builds one Product per
 * later line by looking up each field through that map. ImportProductDetailsFromPP2 follows the
 * same header-then-rows pattern with its own map from CheckHeaderOfFileProductDetailsPP2 and fills
 * per-product pricing settings. A line that fails to parse is logged and skipped, and the import
 * goes on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using PriceParser.Model;
using PriceParser.Model.Enums;

namespace PriceParser.ImportExport
{
    public enum ExportModeCSV
    {
        ExportCSVAmazon,
        ExportCSVAmazonWOQuantity,
        ExportCSVLagerbestand,
        ExportCSVAllData,
        ExportCSVTestformat
    }

    public class CSVImport
    {
        public CSVImport()
        {
        }

        /// <summary>
        /// Reads a comma as the decimal mark: "12,50" becomes "12.50" and parses as 12.50 under the
        /// invariant culture. Null, empty or blank text gives 0 instead of throwing, so an empty
        /// price cell reads as zero. Text with both marks, such as 1.234,56, becomes 1.234.56 and
        /// throws FormatException, which the row loop in ImportProductDetailsFromPP2 catches.
        /// </summary>
        private static decimal ParseDecimal(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return 0;

            return decimal.Parse(value.Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        public ObservableCollection<Product> Import(string filename, ImportModeCSV mode, out bool PriceRulesInImportFle)
        {
            ObservableCollection<Product> importProducts = new ObservableCollection<Product>();

            if (filename.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                filename.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                // GetResult blocks the calling thread until the response stream is open. A network
                // error or a non-success status throws HttpRequestException out of Import before
                // any line is read.
                using (var client = new HttpClient())
                using (var DateiLeser = new StreamReader(client.GetStreamAsync(filename).GetAwaiter().GetResult()))
                {
                    return ImportFromStream(mode, importProducts, DateiLeser, out PriceRulesInImportFle);
                }
            }

            using (var DateiLeser = new StreamReader(filename))
            {
                return ImportFromStream(mode, importProducts, DateiLeser, out PriceRulesInImportFle);
            }
        }

        private ObservableCollection<Product> ImportFromStream(ImportModeCSV mode, ObservableCollection<Product> importProducts, StreamReader DateiLeser, out bool PriceRulesInImportFle)
        {
            // The first line must be the header. An empty stream gives null here, and the Split in
            // CheckHeaderOfFile then throws NullReferenceException.
            string DateiZeile = DateiLeser.ReadLine();
            // Amazon files are tab-separated and every other mode splits on semicolons. Split
            // gives quote marks no special meaning, so a separator inside a quoted field shifts
            // every later column by one.
            char Trennzeichen = ';';
            if (mode == ImportModeCSV.ImportCSVAmazon)
                Trennzeichen = '\t';

            // Every field lookup in the row loop goes through this map of lower-case column names
            // to zero-based positions.
            Dictionary<string, int> dictHeader = CheckHeaderOfFile(DateiZeile, Trennzeichen);

            //wenn Datei nicht gültig ist, bekommt man eine Textbox angezeigt
            string FehlermeldungFormat = "";

            // Each mode has its own set of required columns. A mode that none of these four blocks
            // names leaves FehlermeldungFormat empty and imports whatever known columns are
            // present.
            if (mode == ImportModeCSV.ImportCSV)
            {
                if (
                     !(dictHeader.ContainsKey("artikelnummer")) ||
                     !(dictHeader.ContainsKey("asin")) ||
                     !(dictHeader.ContainsKey("vkbruttopreis"))
                   )
                {
                    FehlermeldungFormat = "Kein gültiges Dateiformat! Die CSV Datei muss mindestens die Spalten Artikelnummer, ASIN und VKBruttopreis enthalten.";
                }
            }

            if (mode == ImportModeCSV.ImportCSVAmazon)
            {
                if (
                     !(dictHeader.ContainsKey("sku")) ||
                     !(dictHeader.ContainsKey("asin")) ||
                     !(dictHeader.ContainsKey("price")) ||
                     !(dictHeader.ContainsKey("quantity"))
                   )
                {
                    FehlermeldungFormat = "Kein gültiges Dateiformat! Die CSV Datei muss mindestens die Spalten SKU, ASIN, Price und Quantity enthalten.";
                }
            }

            if (mode == ImportModeCSV.ImportCSVEinfach)
            {
                // Either Artikelnummer or SKU meets the article-number requirement, here and in
                // the all-data check below.
                if (
                      (!(dictHeader.ContainsKey("artikelnummer")) && !(dictHeader.ContainsKey("sku"))) ||
                      !(dictHeader.ContainsKey("ekpreis")) ||
                      !(dictHeader.ContainsKey("minpreis")) ||
                      !(dictHeader.ContainsKey("maxpreis"))
                    )
                {
                    FehlermeldungFormat = "Kein gültiges Dateiformat! Die CSV Datei muss mindestens die Spalten Artikelnummer, EKPreis, MinPreis und MaxPreis enthalten.";
                }
            }

            if (mode == ImportModeCSV.ImportCSVAllData)
            {
                // The price column may be called Price, Preis or MeinPreis; any one of them is
                // enough.
                if (
                      ((!(dictHeader.ContainsKey("artikelnummer")) && !(dictHeader.ContainsKey("sku"))) ||
                      !(dictHeader.ContainsKey("name")) ||
                      !(dictHeader.ContainsKey("asin")) ||
                      !(dictHeader.ContainsKey("price") || dictHeader.ContainsKey("preis") || dictHeader.ContainsKey("meinpreis")) || 
                      !(dictHeader.ContainsKey("ekpreis")) ||
                      !(dictHeader.ContainsKey("minpreis")) ||
                      !(dictHeader.ContainsKey("maxpreis")))
                    )
                {
                    FehlermeldungFormat = "Kein gültiges Dateiformat! Die CSV Datei muss mindestens die Spalten Artikelnummer/SKU, ASIN, Name, Price, EKPreis, MinPreis und MaxPreis enthalten.";
                }
            }

            // Rows are read only when no header check failed. Otherwise the method throws with
            // that message and leaves the out value unassigned, which C# allows on a path that
            // throws.
            if (FehlermeldungFormat == "")
            {

                while (!DateiLeser.EndOfStream)
                {

                    DateiZeile = DateiLeser.ReadLine();
                    string[] DateiZeilenSpalten = DateiZeile.Split(Trennzeichen);


                    // Any row that fails to parse, such as a short row, a bad number or a bad
                    // quantity, is left out and written to the error log with its text.
                    try
                    {
                        Product row = new Product();

                        // When the header has both Artikelnummer and SKU, the SKU value is
                        // assigned second and wins.
                        if (dictHeader.ContainsKey("artikelnummer"))
                            row.cSellerSKU = DateiZeilenSpalten[dictHeader["artikelnummer"]];
                        if (dictHeader.ContainsKey("sku"))
                            row.cSellerSKU = DateiZeilenSpalten[dictHeader["sku"]];

                        if (dictHeader.ContainsKey("asin"))
                            row.Asin = DateiZeilenSpalten[dictHeader["asin"]];

                        // VKBruttopreis is applied first and is overwritten by Price, Preis or
                        // MeinPreis if one of them exists, checked in that order, so Price beats
                        // Preis and Preis beats MeinPreis. Unlike ParseDecimal, an empty cell here
                        // throws and the row is dropped.
                        if (dictHeader.ContainsKey("vkbruttopreis"))
                            row.MyPrice = decimal.Parse(DateiZeilenSpalten[dictHeader["vkbruttopreis"]].Replace(',', '.'), CultureInfo.InvariantCulture);

                        if (dictHeader.ContainsKey("price"))
                            row.MyPrice = decimal.Parse(DateiZeilenSpalten[dictHeader["price"]].Replace(',', '.'), CultureInfo.InvariantCulture);
                        else if (dictHeader.ContainsKey("preis"))
                            row.MyPrice = decimal.Parse(DateiZeilenSpalten[dictHeader["preis"]].Replace(',', '.'), CultureInfo.InvariantCulture);
                        else if (dictHeader.ContainsKey("meinpreis"))
                            row.MyPrice = decimal.Parse(DateiZeilenSpalten[dictHeader["meinpreis"]].Replace(',', '.'), CultureInfo.InvariantCulture);

                        // Quantity is parsed with the current culture and must be a whole number;
                        // a decimal value or an empty cell drops the row.
                        if (dictHeader.ContainsKey("quantity"))
                            row.Quantity = int.Parse(DateiZeilenSpalten[dictHeader["quantity"]]);

                        if (dictHeader.ContainsKey("kategorie"))
                            row.Category = DateiZeilenSpalten[dictHeader["kategorie"]];

                        if (dictHeader.ContainsKey("name"))
                            row.Name = DateiZeilenSpalten[dictHeader["name"]];

                        // The purchase, minimum, maximum and middle price fields receive the raw
                        // column text, without the comma-to-point step that MyPrice gets.
                        if (dictHeader.ContainsKey("ekpreis"))
                            row.PurchasePrice = DateiZeilenSpalten[dictHeader["ekpreis"]];

                        if (dictHeader.ContainsKey("minpreis"))
                            row.MinPrice = DateiZeilenSpalten[dictHeader["minpreis"]];

                        if (dictHeader.ContainsKey("maxpreis"))
                            row.MaxPrice = DateiZeilenSpalten[dictHeader["maxpreis"]];

                        if (dictHeader.ContainsKey("mittelpreis"))
                            row.MiddlePrice = DateiZeilenSpalten[dictHeader["mittelpreis"]];

                        //Hinzufügen des eingelesenen Datensatzes
                        importProducts.Add(row);
                    }
                    catch (Exception ex)
                    {
                        Helpers.Logging.WriteLog(ex, 3, "", "Fehler beim CSV Import bei Zeile: " + DateiZeile);
                    }
                }
            }
            else
            {
                throw new InvalidOperationException(FehlermeldungFormat);
            }

            // Close frees the reader at this point. The using block in Import disposes it again on
            // return, which StreamReader permits.
            DateiLeser.Close();

            // The flag depends only on which header columns were found, not on the mode or on any
            // row. A header with all three columns sets it true even if every data row failed.
            if (dictHeader.ContainsKey("ekpreis") && dictHeader.ContainsKey("minpreis") && dictHeader.ContainsKey("maxpreis"))
                PriceRulesInImportFle = true;
            else
                PriceRulesInImportFle = false;

            return importProducts;
        }

        /// <summary>
        /// Maps each recognised column name to its zero-based position, comparing the whole cell
        /// after ToLowerInvariant and without trimming, so " ASIN" or "Name " is not recognised.
        /// For example, "Artikelnummer;ASIN;VKBruttopreis" gives artikelnummer=0, asin=1 and
        /// vkbruttopreis=2. Unknown columns are skipped. A recognised name that appears twice makes
        /// Dictionary.Add throw ArgumentException. That exception escapes Import because the header
        /// is parsed outside the per-row try.
        /// </summary>
        private Dictionary<string, int> CheckHeaderOfFile(string headerRow, char trennzeichen)
        {
            Dictionary<string, int> dictHeader = new Dictionary<string, int>();

            string[] spalten = headerRow.Split(trennzeichen);

            for (int i = 0; i < spalten.Length; i++)
            {
                string currentColumn = spalten[i].ToLowerInvariant();

                if (currentColumn == "artikelnummer")
                    dictHeader.Add("artikelnummer", i);
                else if (currentColumn == "sku")
                    dictHeader.Add("sku", i);
                else if (currentColumn == "asin")
                    dictHeader.Add("asin", i);
                else if (currentColumn == "vkbruttopreis")
                    dictHeader.Add("vkbruttopreis", i);
                else if (currentColumn == "price")
                    dictHeader.Add("price", i);
                else if (currentColumn == "preis")
                    dictHeader.Add("preis", i);
                else if (currentColumn == "meinpreis")
                    dictHeader.Add("meinpreis", i);
                else if (currentColumn == "quantity")
                    dictHeader.Add("quantity", i);
                else if (currentColumn == "kategorie")
                    dictHeader.Add("kategorie", i);
                else if (currentColumn == "name")
                    dictHeader.Add("name", i);
                else if (currentColumn == "ekpreis")
                    dictHeader.Add("ekpreis", i);
                else if (currentColumn == "minpreis")
                    dictHeader.Add("minpreis", i);
                else if (currentColumn == "maxpreis")
                    dictHeader.Add("maxpreis", i);
                else if (currentColumn == "mittelpreis")
                    dictHeader.Add("mittelpreis", i);
            }

            return dictHeader;
        }

        /// <summary>
        /// Reads per-product pricing settings from a semicolon-separated file decoded with
        /// Encoding.Default. Only ImportCSVTestformat reads data rows. With any other mode the
        /// header is still parsed, but the returned collection is empty. No columns are required: a
        /// missing column leaves that ProductDetail property at whatever value it had when the row
        /// was created.
        /// </summary>
        public ObservableCollection<ProductDetail> ImportProductDetailsFromPP2(string filename, ImportModeCSV mode)
        {
            ObservableCollection<ProductDetail> importProducts = new ObservableCollection<ProductDetail>();
            using (var DateiLeser = new StreamReader(filename, Encoding.Default))
            {
                string DateiZeile = DateiLeser.ReadLine();

                // A first line that starts with Anzahl, matched case-sensitively, is skipped so
                // that the second line is read as the header. An empty file gives null here, and
                // StartsWith throws NullReferenceException.
                if (DateiZeile.StartsWith("Anzahl"))
                    DateiZeile = DateiLeser.ReadLine();

                char Trennzeichen = ';';

                Dictionary<string, int> dictHeader = CheckHeaderOfFileProductDetailsPP2(DateiZeile, Trennzeichen);


                if (mode == ImportModeCSV.ImportCSVTestformat)
                {
                    while (!DateiLeser.EndOfStream)
                    {
                        DateiZeile = DateiLeser.ReadLine();
                        string[] DateiZeilenSpalten = DateiZeile.Split(Trennzeichen);


                        try
                        {
                            ProductDetail row = new ProductDetail();

                            // SKU and ASIN are copied as raw text. A row shorter than a mapped
                            // column's position throws IndexOutOfRangeException and is logged and
                            // skipped by the catch below.
                            if (dictHeader.ContainsKey("sku"))
                                row.SKU = DateiZeilenSpalten[dictHeader["sku"]];

                            if (dictHeader.ContainsKey("asin"))
                                row.ASIN = DateiZeilenSpalten[dictHeader["asin"]];

                            // Muss die Produkteinstellung überhaupt beachtet werden?
                            if (dictHeader.ContainsKey("optimizeproduct"))
                                row.OptimizeProduct = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["optimizeproduct"]]);
                            // Migrate V4 UseFixedPrice to V5 OptimizeProduct
                            if (dictHeader.ContainsKey("usefixedprice") && Convert.ToBoolean(DateiZeilenSpalten[dictHeader["usefixedprice"]]))
                                row.OptimizeProduct = true;

                            // By now OptimizeProduct holds the UseFixedPrice result: a true
                            // UseFixedPrice overrides a false OptimizeProduct, and a false one
                            // leaves the value as read. Convert.ToBoolean, here and for every flag
                            // below, accepts True or False in any letter case with surrounding
                            // spaces. Any other text, such as 1 or ja, throws FormatException and
                            // drops the row.
                            if (dictHeader.ContainsKey("useglobalsettings"))
                                row.UseGlobalSettings = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["useglobalsettings"]]);

                            if (dictHeader.ContainsKey("useproductspecificsettings"))
                                row.UseProductSpecificSettings = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["useproductspecificsettings"]]);

                            // Preise
                            if (dictHeader.ContainsKey("purchaseprice"))
                                row.PurchasePrice = ParseDecimal(DateiZeilenSpalten[dictHeader["purchaseprice"]]);

                            // Empty price cells become 0 through ParseDecimal instead of failing
                            // the row.
                            if (dictHeader.ContainsKey("minprice"))
                                row.MinPrice = ParseDecimal(DateiZeilenSpalten[dictHeader["minprice"]]);

                            if (dictHeader.ContainsKey("maxprice"))
                                row.MaxPrice = ParseDecimal(DateiZeilenSpalten[dictHeader["maxprice"]]);

                            if (dictHeader.ContainsKey("middleprice"))
                                row.MiddlePrice = ParseDecimal(DateiZeilenSpalten[dictHeader["middleprice"]]);

                            // FixedPrice is read after MinPrice and MaxPrice, so a positive value
                            // replaces both: MinPrice 10, MaxPrice 20 and FixedPrice 15 end as 15
                            // and 15. A FixedPrice of 0, or an empty cell that parses to 0, keeps
                            // the separate limits.
                            if (dictHeader.ContainsKey("fixedprice"))
                            {
                                var fixedPrice = ParseDecimal(DateiZeilenSpalten[dictHeader["fixedprice"]]);
                                if (fixedPrice > 0)
                                {
                                    row.MinPrice = fixedPrice;
                                    row.MaxPrice = fixedPrice;
                                }
                            }
                            // Händler beachten
                            if (dictHeader.ContainsKey("pricedifferencestandard"))
                                row.PriceDifferenceStandard = ParseDecimal(DateiZeilenSpalten[dictHeader["pricedifferencestandard"]]);

                            // The type columns are stored as raw text, with no check on their
                            // content.
                            if (dictHeader.ContainsKey("pricedifferencestandardtype"))
                                row.PriceDifferenceStandardType = DateiZeilenSpalten[dictHeader["pricedifferencestandardtype"]];

                            if (dictHeader.ContainsKey("pricedifferencefba"))
                                row.PriceDifferenceFBA = ParseDecimal(DateiZeilenSpalten[dictHeader["pricedifferencefba"]]);

                            if (dictHeader.ContainsKey("pricedifferencefbatype"))
                                row.PriceDifferenceFBAType = DateiZeilenSpalten[dictHeader["pricedifferencefbatype"]];

                            if (dictHeader.ContainsKey("shippingstandard"))
                                row.ShippingStandard = ParseDecimal(DateiZeilenSpalten[dictHeader["shippingstandard"]]);

                            if (dictHeader.ContainsKey("shippingfba"))
                                row.ShippingFBA = ParseDecimal(DateiZeilenSpalten[dictHeader["shippingfba"]]);

                            if (dictHeader.ContainsKey("considerseller0days"))
                                row.ConsiderSeller0Days = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["considerseller0days"]]);

                            if (dictHeader.ContainsKey("considerseller3days"))
                                row.ConsiderSeller3Days = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["considerseller3days"]]);

                            if (dictHeader.ContainsKey("considerseller8days"))
                                row.ConsiderSeller8Days = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["considerseller8days"]]);

                            if (dictHeader.ContainsKey("considerseller14days"))
                                row.ConsiderSeller14Days = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["considerseller14days"]]);

                            if (dictHeader.ContainsKey("considerseller98percent"))
                                row.ConsiderSeller98Percent = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["considerseller98percent"]]);

                            if (dictHeader.ContainsKey("considerseller95percent"))
                                row.ConsiderSeller95Percent = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["considerseller95percent"]]);

                            if (dictHeader.ContainsKey("considerseller90percent"))
                                row.ConsiderSeller90Percent = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["considerseller90percent"]]);

                            if (dictHeader.ContainsKey("considerseller80percent"))
                                row.ConsiderSeller80Percent = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["considerseller80percent"]]);

                            if (dictHeader.ContainsKey("considerseller70percent"))
                                row.ConsiderSeller70Percent = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["considerseller70percent"]]);

                            if (dictHeader.ContainsKey("considerseller69percent"))
                                row.ConsiderSeller69Percent = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["considerseller69percent"]]);

                            // Price Rule

                            if (dictHeader.ContainsKey("pricerule"))
                                row.PriceRule = Convert.ToInt32(DateiZeilenSpalten[dictHeader["pricerule"]]);

                            // PriceRule, read just above, goes through Convert.ToInt32 with the
                            // current culture, so an empty or non-integer cell drops the row.
                            if (dictHeader.ContainsKey("maxpriceonsoleseller"))
                                row.MaxPriceOnSoleSeller = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["maxpriceonsoleseller"]]);

                            if (dictHeader.ContainsKey("middlepriceonsoleseller"))
                                row.MiddlePriceOnSoleSeller = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["middlepriceonsoleseller"]]);

                            if (dictHeader.ContainsKey("minpriceonsoleseller"))
                                row.MinPriceOnSoleSeller = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["minpriceonsoleseller"]]);

                            if (dictHeader.ContainsKey("considersellerjustlaunched"))
                                row.ConsiderSellerJustLaunched = Convert.ToBoolean(DateiZeilenSpalten[dictHeader["considersellerjustlaunched"]]);


                            //Hinzufügen des eingelesenen Datensatzes
                            importProducts.Add(row);
                        }
                        catch (Exception ex)
                        {
                            Helpers.Logging.WriteLog(ex, 3, "", "Fehler beim CSV Import bei Zeile: " + DateiZeile);
                        }
                    }
                }
                // The return sits inside the using, so the reader is disposed after the collection
                // is handed back. For a mode other than Testformat, this is the empty collection
                // created at the start.
                return importProducts;
            }
       }

        /// <summary>
        /// Builds the same kind of position map as CheckHeaderOfFile, but for the settings columns,
        /// lower-casing each cell with the current culture. A cell can match at most one name, so
        /// the separate ifs give the same result as an else-if chain. Unrecognised columns are
        /// ignored. A repeated recognised column makes Dictionary.Add throw ArgumentException,
        /// which escapes ImportProductDetailsFromPP2 because the header is parsed outside the row
        /// try.
        /// </summary>
        private Dictionary<string, int> CheckHeaderOfFileProductDetailsPP2(string headerRow, char trennzeichen)
        {
            Dictionary<string, int> dictHeader = new Dictionary<string, int>();

            string[] spalten = headerRow.Split(trennzeichen);

            for (int i = 0; i < spalten.Length; i++)
            {
                if (spalten[i].ToLower() == "sku")
                    dictHeader.Add("sku", i);
                if (spalten[i].ToLower() == "asin")
                    dictHeader.Add("asin", i);
                if (spalten[i].ToLower() == "optimizeproduct")
                    dictHeader.Add("optimizeproduct", i);
                if (spalten[i].ToLower() == "usefixedprice")
                    dictHeader.Add("usefixedprice", i);
                if (spalten[i].ToLower() == "useglobalsettings")
                    dictHeader.Add("useglobalsettings", i);
                if (spalten[i].ToLower() == "useproductspecificsettings")
                    dictHeader.Add("useproductspecificsettings", i);
                if (spalten[i].ToLower() == "purchaseprice")
                    dictHeader.Add("purchaseprice", i);
                if (spalten[i].ToLower() == "minprice")
                    dictHeader.Add("minprice", i);
                if (spalten[i].ToLower() == "maxprice")
                    dictHeader.Add("maxprice", i);
                if (spalten[i].ToLower() == "middleprice")
                    dictHeader.Add("middleprice", i);
                if (spalten[i].ToLower() == "fixedprice")
                    dictHeader.Add("fixedprice", i);
                if (spalten[i].ToLower() == "pricedifferencestandard")
                    dictHeader.Add("pricedifferencestandard", i);
                if (spalten[i].ToLower() == "pricedifferencestandardtype")
                    dictHeader.Add("pricedifferencestandardtype", i);
                if (spalten[i].ToLower() == "pricedifferencefba")
                    dictHeader.Add("pricedifferencefba", i);
                if (spalten[i].ToLower() == "pricedifferencefbatype")
                    dictHeader.Add("pricedifferencefbatype", i);
                if (spalten[i].ToLower() == "shippingstandard")
                    dictHeader.Add("shippingstandard", i);
                if (spalten[i].ToLower() == "shippingfba")
                    dictHeader.Add("shippingfba", i);
                if (spalten[i].ToLower() == "considerseller0days")
                    dictHeader.Add("considerseller0days", i);
                if (spalten[i].ToLower() == "considerseller3days")
                    dictHeader.Add("considerseller3days", i);
                if (spalten[i].ToLower() == "considerseller8days")
                    dictHeader.Add("considerseller8days", i);
                if (spalten[i].ToLower() == "considerseller14days")
                    dictHeader.Add("considerseller14days", i);
                if (spalten[i].ToLower() == "considerseller98percent")
                    dictHeader.Add("considerseller98percent", i);
                if (spalten[i].ToLower() == "considerseller95percent")
                    dictHeader.Add("considerseller95percent", i);
                if (spalten[i].ToLower() == "considerseller90percent")
                    dictHeader.Add("considerseller90percent", i);
                if (spalten[i].ToLower() == "considerseller80percent")
                    dictHeader.Add("considerseller80percent", i);
                if (spalten[i].ToLower() == "considerseller70percent")
                    dictHeader.Add("considerseller70percent", i);
                if (spalten[i].ToLower() == "considerseller69percent")
                    dictHeader.Add("considerseller69percent", i);
                if (spalten[i].ToLower() == "pricerule")
                    dictHeader.Add("pricerule", i);
                if (spalten[i].ToLower() == "maxpriceonsoleseller")
                    dictHeader.Add("maxpriceonsoleseller", i);
                if (spalten[i].ToLower() == "minpriceonsoleseller")
                    dictHeader.Add("minpriceonsoleseller", i);
                if (spalten[i].ToLower() == "middlepriceonsoleseller")
                    dictHeader.Add("middlepriceonsoleseller", i);
                if (spalten[i].ToLower() == "considersellerjustlaunched")
                    dictHeader.Add("considersellerjustlaunched", i);
            }

            return dictHeader;
        }
    }
}
