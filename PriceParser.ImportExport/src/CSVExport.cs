/*
 * Turns a collection of products into CSV text and picks which products go into an export. The
 * static Get… methods filter a product list by its Synchronize flag, by NewPrice and by seller
 * name, and each returns a new collection of the type the constructor takes. Export writes a fixed
 * 25-column semicolon layout, ExportUserDefined writes only the columns an ExportCSVProfile
 * enables, and ExportTestformat writes a short seven-column check list. Export and
 * ExportUserDefined first set the shared Seperator and QuoteCharacter fields, which
 * MakeValueCsvFriendly reads while rows are built, so its escaping matches the export that is
 * running. A product whose row throws is logged, and the export goes on with the next one.
 */
using PriceParser.Helpers;
using PriceParser.Model;
using PriceParser.Resources;
using System;
using System.Collections.ObjectModel;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace PriceParser.ImportExport
{
    /// <summary>
    /// Holds the product collection and the quoting state of the export in progress. One instance
    /// can run several exports one after another, because Export and ExportUserDefined each reset
    /// that state before writing.
    /// </summary>
    public class CSVExport
    {
        /// <summary>
        /// The collection every export method walks. It is read when an export runs, so products
        /// added or removed after construction show up in the next export.
        /// </summary>
        public ObservableCollection<Product> Products;

        /// <summary>
        /// Separator and quote mark of the running export; MakeValueCsvFriendly reads them to put a
        /// text into the standard CSV form.
        /// </summary>
        private string Seperator = ";";
        /// <summary>
        /// An empty value writes fields bare and lets MakeValueCsvFriendly add quotes only where a
        /// text needs them. A double quote means the caller wraps every field, and
        /// MakeValueCsvFriendly only doubles inner quotes.
        /// </summary>
        private string QuoteCharacter = "";

        /// <summary>
        /// A null collection is stored as it is, and each export then throws NullReferenceException
        /// when it reads it, outside the per-product try blocks.
        /// </summary>
        public CSVExport(ObservableCollection<Product> products)
        {
            Products = products;
        }

        /// <summary>
        /// Writes one header line with 25 column names and one line per product: 22 product values,
        /// then the three detail columns MinPrice, MaxPrice and FixedPrice. withQuotationMarks
        /// chooses between wrapping every field in double quotes and writing bare fields; the
        /// separator is always a semicolon. With an empty collection, the result is only the header
        /// line.
        /// </summary>
        public string Export(string Marketplace, bool withQuotationMarks)
        {
            StringBuilder sb = new StringBuilder();
            // Reset on every call because ExportUserDefined on the same instance may have left a
            // different separator. MakeValueCsvFriendly uses the separator to decide which Name
            // and Verkaeufer texts need quoting in the bare layout.
            Seperator = ";";
            QuoteCharacter = withQuotationMarks ? "\"" : "";

            // The header names must stay in the order in which the row code below appends its
            // values. The quoted header and the bare header hold the same 25 names.
            if (withQuotationMarks)
                sb.AppendLine("\"SKU\";\"ASIN\";\"Name\";\"MyPrice\";\"MyShipping\";\"LowestPrice\";\"LowestPriceShipping\";\"NewPrice\";\"Verkaeufer\";\"Quantity\";\"Condition\";\"Subcondition\";\"FBA\";\"SoleSeller\";\"PriceDifference\";\"PriceDifference%\";\"PriceDifferenceNewPrice\";\"PriceDifferenceNewPrice%\";\"PriceSuggestion\";\"SalesRank\";\"Commission\";\"HasProductDetails\";\"MinPrice\";\"MaxPrice\";\"FixedPrice\"");
            else
                sb.AppendLine("SKU;ASIN;Name;MyPrice;MyShipping;LowestPrice;LowestPriceShipping;NewPrice;Verkaeufer;Quantity;Condition;Subcondition;FBA;SoleSeller;PriceDifference;PriceDifference%;PriceDifferenceNewPrice;PriceDifferenceNewPrice%;PriceSuggestion;SalesRank;Commission;HasProductDetails;MinPrice;MaxPrice;FixedPrice");

            // Each product is built into the shared builder inside its own try, so one failing
            // product does not stop the rest.
            foreach (Product item in Products)
            {
                // Where this product's row starts, so that a product that fails leaves no part of
                // its row behind.
                int rowStart = sb.Length;
                try
                {
                    // Name and seller take the standard CSV form; the other field values go into
                    // the row as they are. Numbers take the current culture's formatting, so under
                    // a culture with a decimal comma, 12.5 is written as "12,5".
                    if (withQuotationMarks)
                        sb.Append("\"" + item.cSellerSKU + "\";\"" + item.Asin + "\";\"" + MakeValueCsvFriendly(item.Name) + "\";\"" + item.MyPrice + "\";\"" + item.MyShipping + "\";\"" + item.LowestPrice + "\";\"" + item.LowestPriceShipping + "\";\"" + item.NewPrice + "\";\"" + MakeValueCsvFriendly(item.Verkaeufer) + "\";\"" +
                            item.Quantity+ "\";\"" + item.Condition + "\";\"" + item.SubCondition +"\";\"" + item.FBA + "\";\"" + item.SoleSeller + "\";\"" + item.Differenzpreis + "\";\"" + item.DifferenzpreisInProzent + "\";\"" + item.DifferenzpreisNewPrice + "\";\"" + item.DifferenzpreisInProzentNewPrice + "\";\"" + item.PriceAdjustment + "\";\"" +
                            item.SalesRank + "\";\"" + item.Commission + "\";\"" + item.HasProductDetails + "\"");
                    else
                        sb.Append(item.cSellerSKU + ";" + item.Asin + ";" + MakeValueCsvFriendly(item.Name) + ";" + item.MyPrice + ";" + item.MyShipping + ";" + item.LowestPrice + ";" + item.LowestPriceShipping + ";" + item.NewPrice + ";" + MakeValueCsvFriendly(item.Verkaeufer) + ";" + item.Quantity + ";" + item.Condition + ";" + item.SubCondition + ";" + item.FBA + ";" + item.SoleSeller + ";" + item.Differenzpreis + ";" + item.DifferenzpreisInProzent + ";" + item.DifferenzpreisNewPrice + ";" + item.DifferenzpreisInProzentNewPrice + ";" + item.PriceAdjustment + ";" + item.SalesRank + ";" + item.Commission + ";" + item.HasProductDetails);


                    // ProductDetails is only read in this branch. When HasProductDetails is true
                    // but ProductDetails is null, the first read throws NullReferenceException,
                    // and the catch below removes the row.
                    if (item.HasProductDetails)
                    {
                        // The quoted branch and the bare branch each write exactly three detail
                        // fields, so every row matches the 25-column header.
                        if (withQuotationMarks)
                        {
                            // The three detail columns are MinPrice, MaxPrice and FixedPrice.
                            // OptimizeProduct fills the first two and UseFixedPrice the third; the
                            // optimize block leaves the FixedPrice field open when a fixed price
                            // follows. When neither is set, three empty fields are written instead.
                            if (item.ProductDetails.OptimizeProduct)
                            {
                                // Traced with MinPrice 5 and MaxPrice 9: without a fixed price
                                // this writes ;"5";"9";"" and the row is done. With a fixed price
                                // it stops at ;"5";"9";" and the next block closes that field.
                                sb.Append(";\"" + item.ProductDetails.MinPrice + "\";\"" + item.ProductDetails.MaxPrice + "\";\"" + (item.ProductDetails.UseFixedPrice ? "" : "\""));
                            }

                            if (item.ProductDetails.UseFixedPrice)
                            {
                                // Only the fixed price is rounded to two decimals; MinPrice and
                                // MaxPrice go out as stored. With OptimizeProduct and a fixed
                                // price of 7.456, the row ends ;"5";"9";"7.46". Without
                                // OptimizeProduct, it ends ;"";"";"7.46".
                                sb.Append((item.ProductDetails.OptimizeProduct ? "" : ";\"\";\"\";\"") + Math.Round(item.ProductDetails.FixedPrice, 2) + "\"");
                            }
                            // When the product has details but neither switch is set, three empty
                            // quoted fields keep the row at 25 columns.
                            if (!item.ProductDetails.UseFixedPrice && !item.ProductDetails.OptimizeProduct)
                                sb.Append(";\"\";\"\";\"\"");
                        }
                        else
                        {
                            if (item.ProductDetails.OptimizeProduct)
                            {
                                // With MinPrice 5 and MaxPrice 9 this writes ;5;9; and its
                                // trailing separator opens the FixedPrice field. The fixed-price
                                // block fills that field; otherwise it stays empty.
                                sb.Append(";" + item.ProductDetails.MinPrice + ";" + item.ProductDetails.MaxPrice + ";");
                            }

                            if (item.ProductDetails.UseFixedPrice)
                            {
                                // Without the optimize block, two leading empty fields keep the
                                // fixed price in the third detail column, where the header puts
                                // FixedPrice.
                                sb.Append((item.ProductDetails.OptimizeProduct ? "" : ";;;") + Math.Round(item.ProductDetails.FixedPrice, 2));
                            }
                            // With neither switch set, three separators give three empty detail
                            // fields, matching the header's column count.
                            if (!item.ProductDetails.UseFixedPrice && !item.ProductDetails.OptimizeProduct)
                                sb.Append(";;;");
                        }

                    }
                    else
                        sb.Append(";\"\";\"\";\"\"");

                    // The line break is only added after the whole row has been built. A product
                    // handled by the catch has its partial row removed.
                    sb.AppendLine();
                }
                catch (Exception ex)
                {
                    // Cuts the builder back to where this product's row began, so the output holds
                    // only whole rows. The header and earlier rows stay.
                    sb.Length = rowStart;
                    // Writes a timestamp, a fixed German message, the product's SKU, the full
                    // exception and a rule line to the Trace listeners, one per line.
                    Trace.WriteLine(DateTime.Now);
                    Trace.WriteLine("Fehler beim Export - Produktdetails konnte nicht exportiert werden für");
                    Trace.WriteLine(item.cSellerSKU);
                    Trace.WriteLine(ex.ToString());
                    Trace.WriteLine("___________________________________________");
                }
            }
            // Every line, the last included, ends with the line break that AppendLine writes
            // (Environment.NewLine).
            return sb.ToString();
        }

        /// <summary>
        /// Writes a product-count line, a seven-column header and one row per product with SKU,
        /// ASIN and the price and shipping values. The values are joined by semicolons, with no
        /// quoting and without MakeValueCsvFriendly, exactly as their ToString gives them.
        /// </summary>
        public string ExportTestformat()
        {
            StringBuilder sb = new StringBuilder();
            // The count covers every product in the collection, including any whose row fails
            // below, so it can be larger than the number of rows that follow.
            sb.AppendLine("Anzahl Produkte: " + Products.Count);
            sb.AppendLine("SKU;ASIN;MyPrice;MyShipping;LowestPrice;LowestPriceShipping;NewPrice");
            foreach (Product item in Products)
            {
                try
                {
                    // The whole row string is built before AppendLine runs, so a product that
                    // throws while its row is built adds nothing to the output and needs no
                    // clean-up.
                    sb.AppendLine(item.cSellerSKU + ";" + item.Asin + ";" + item.MyPrice + ";" + item.MyShipping + ";" + item.LowestPrice + ";" + item.LowestPriceShipping + ";" + item.NewPrice);
                }
                catch (Exception ex)
                {
                    // Same Trace entry as in Export: timestamp, message, SKU, exception and a rule
                    // line.
                    Trace.WriteLine(DateTime.Now);
                    Trace.WriteLine("Fehler beim Export - Produktdetails konnte nicht exportiert werden für");
                    Trace.WriteLine(item.cSellerSKU);
                    Trace.WriteLine(ex.ToString());
                    Trace.WriteLine("___________________________________________");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns a new collection with the products whose Synchronize flag is set, in input
        /// order, and leaves listProducts unchanged. When settings.ParseMethodeWebside and
        /// settings.ExportNoSellerNameNoExport are both true, products without a seller name are
        /// left out as well. An empty input gives an empty collection.
        /// </summary>
        public static ObservableCollection<Product> GetListAllMarkedProducts(ObservableCollection<Product> listProducts, ProjectSettings settings)
        {
            ObservableCollection<Product> listToBeExported = new ObservableCollection<Product>();
            foreach (Product product in listProducts)
            {
                if (product.Synchronize)
                {
                    // Set only by the seller-name test below. Unless both settings are true, every
                    // marked product is kept.
                    bool noSellerName = false;
                    if (settings.ParseMethodeWebside == true && settings.ExportNoSellerNameNoExport == true)
                    {
                        // The null test runs before Trim, so a null seller counts as missing
                        // without throwing. Trim lets a seller that is the
                        // StringResources.NoSellerName text with surrounding spaces count as
                        // missing too.
                        if (product.Verkaeufer == "" || product.Verkaeufer == null || product.Verkaeufer.Trim() == StringResources.NoSellerName)
                        {
                            noSellerName = true;
                        }
                    }
                    if (!noSellerName)
                        listToBeExported.Add(product);
                }
            }
            return listToBeExported;
        }

        /// <summary>
        /// Uses the same selection and seller-name rule as GetListAllMarkedProducts, and the
        /// product's NewPrice must also not be 0. Negative NewPrice values pass this test.
        /// </summary>
        public static ObservableCollection<Product> GetListProductsForExportNo0NewPrice(ObservableCollection<Product> listProducts, ProjectSettings settings)
        {
            ObservableCollection<Product> listToBeExported = new ObservableCollection<Product>();
            foreach (Product product in listProducts)
            {
                // The single & evaluates both sides, but with two bool operands the result is the
                // same as with &&.
                if (product.NewPrice != 0 & product.Synchronize)
                {
                    bool noSellerName = false;
                    if (settings.ParseMethodeWebside == true && settings.ExportNoSellerNameNoExport == true)
                    {
                        if (product.Verkaeufer == "" || product.Verkaeufer == null || product.Verkaeufer.Trim() == StringResources.NoSellerName)
                        {
                            noSellerName = true;
                        }
                    }
                    if (!noSellerName)
                        listToBeExported.Add(product);
                }
            }
            return listToBeExported;
        }

        /// <summary>
        /// Returns copies of the marked products in which a NewPrice of 0 or less is replaced by
        /// MyPrice, under the same seller-name rule as the other two filters. When
        /// exportAll0NewPriceAsWithMyPrice is false, no product passes the test below and the
        /// result is empty.
        /// </summary>
        public static ObservableCollection<Product> GetListProductsForExportAll0NewPriceAsMyPrice(ObservableCollection<Product> listProducts, ProjectSettings settings, bool exportAll0NewPriceAsWithMyPrice)
        {
            ObservableCollection<Product> listToBeExported = new ObservableCollection<Product>();
            foreach (Product product in listProducts)
            {
                // The flag is the same for every product, so it lets either all marked products
                // through or none.
                if (product.Synchronize & exportAll0NewPriceAsWithMyPrice == true)
                {
                    bool noSellerName = false;
                    if (settings.ParseMethodeWebside == true && settings.ExportNoSellerNameNoExport == true)
                    {
                        if (product.Verkaeufer == "" || product.Verkaeufer == null || product.Verkaeufer.Trim() == StringResources.NoSellerName)
                        {
                            noSellerName = true;
                        }
                    }
                    if (!noSellerName)
                    {
                        // A new Product is filled so that NewPrice can be replaced without
                        // changing the product in listProducts. Only the properties set below are
                        // carried over; every other property keeps the value a new Product gives
                        // it.
                        Product newProduct = new Product();
                        newProduct.Asin = product.Asin;
                        newProduct.Category = product.Category;
                        newProduct.cSellerSKU = product.cSellerSKU;
                        newProduct.Differenzpreis = product.Differenzpreis;
                        newProduct.DifferenzpreisInProzent = product.DifferenzpreisInProzent;
                        newProduct.DifferenzpreisNewPrice = product.DifferenzpreisNewPrice;
                        newProduct.LowestPrice = product.LowestPrice;
                        newProduct.LowestPriceShipping = product.LowestPriceShipping;
                        newProduct.MyPrice = product.MyPrice;
                        newProduct.MyShipping = product.MyShipping;
                        newProduct.Name = product.Name;
                        // For example, a NewPrice of 12.50 stays 12.50, and a NewPrice of 0 with a
                        // MyPrice of 19.99 becomes 19.99. A negative NewPrice is replaced by
                        // MyPrice as well.
                        if (product.NewPrice > 0)
                            newProduct.NewPrice = product.NewPrice;
                        else
                            newProduct.NewPrice = product.MyPrice;
                        newProduct.PriceAdjustment = product.PriceAdjustment;
                        newProduct.Quantity = product.Quantity;
                        newProduct.SoleSeller = product.SoleSeller;
                        newProduct.Synchronize = product.Synchronize;
                        newProduct.Verkaeufer = product.Verkaeufer;
                        newProduct.SalesRank = product.SalesRank;
                        newProduct.Commission = product.Commission;
                        newProduct.HasProductDetails = product.HasProductDetails;
                        // The copy gets the source product's ProductDetails together with its
                        // HasProductDetails, so Export writes the same detail columns for the copy
                        // as for the source.
                        newProduct.ProductDetails = product.ProductDetails;
                        listToBeExported.Add(newProduct);
                    }
                }
            }
            return listToBeExported;
        }


        /// <summary>
        /// Writes a header and one row per product with only the columns the profile enables, in a
        /// fixed order, using the profile's separator and quoting choice. Product columns come
        /// first, then the ProductDetails columns. A product without ProductDetails gets empty
        /// fields in those columns, so every row keeps the header's column count.
        /// </summary>
        public string ExportUserDefined(string marketplace, ExportCSVProfile profile)
        {
            StringBuilder sb = new StringBuilder();

            //Überchriftenzeile
            #region Überschriften

            Seperator = profile.SeparatorChar;

            // Only the exact text "Tabulator" is turned into a tab; any other profile value is
            // used as the separator as it is.
            if (Seperator == "Tabulator")
                Seperator = "\t";

            // An empty quoting string writes fields unquoted, but for texts that MakeValueCsvFriendly
            // has to quote. Otherwise every field, including empty ones, is wrapped in double quotes.
            QuoteCharacter = "";
            if (profile.ExportWithQuotationMarks == true)
                QuoteCharacter = "\"";

            // Each enabled name is followed by the separator, and the trailing one is cut after
            // the last column. The order here must match the order of the row code below, or
            // values land under the wrong names.
            if (profile.ProductSKU)
                sb.Append(QuoteCharacter + "SKU" + QuoteCharacter + Seperator);
            if (profile.ProductASIN)
                sb.Append(QuoteCharacter + "ASIN" + QuoteCharacter + Seperator);
            if (profile.ProductName)
                sb.Append(QuoteCharacter + "Name" + QuoteCharacter + Seperator);
            if (profile.ProductMyPrice)
                sb.Append(QuoteCharacter + "MyPrice" + QuoteCharacter + Seperator);
            if (profile.ProductMyShipping)
                sb.Append(QuoteCharacter + "MyShipping" + QuoteCharacter + Seperator);
            if (profile.ProductQuantity)
                sb.Append(QuoteCharacter + "Quantity" + QuoteCharacter + Seperator);
            if (profile.ProductLowestPrice)
                sb.Append(QuoteCharacter + "LowestPrice" + QuoteCharacter + Seperator);
            if (profile.ProductLowestPriceShipping)
                sb.Append(QuoteCharacter + "LowestPriceShipping" + QuoteCharacter + Seperator);
            // In the rows below, the LowestPriceFBA column is filled from LowestPriceSellerFBA,
            // and the Seller column from Verkaeufer.
            if (profile.ProductLowestPriceFBA)
                sb.Append(QuoteCharacter + "LowestPriceFBA" + QuoteCharacter + Seperator);
            if (profile.ProductNewPrice)
                sb.Append(QuoteCharacter + "NewPrice" + QuoteCharacter + Seperator);
            if (profile.ProductPriceAdjustment)
                sb.Append(QuoteCharacter + "PriceAdjustment" + QuoteCharacter + Seperator);
            if (profile.ProductSeller)
                sb.Append(QuoteCharacter + "Seller" + QuoteCharacter + Seperator);
            if (profile.ProductSoleSeller)
                sb.Append(QuoteCharacter + "SoleSeller" + QuoteCharacter + Seperator);
            if (profile.ProductCategory)
                sb.Append(QuoteCharacter + "Category" + QuoteCharacter + Seperator);
            if (profile.ProductCondition)
                sb.Append(QuoteCharacter + "Condition" + QuoteCharacter + Seperator);
            if (profile.ProductSubCondition)
                sb.Append(QuoteCharacter + "SubCondition" + QuoteCharacter + Seperator);
            if (profile.ProductSalesRank)
                sb.Append(QuoteCharacter + "SalesRank" + QuoteCharacter + Seperator);
            if (profile.ProductCommission)
                sb.Append(QuoteCharacter + "Commission" + QuoteCharacter + Seperator);
            // The detail column names follow; their values come from item.ProductDetails.
            if (profile.ProductDetailsOptimizeProduct)
                    sb.Append(QuoteCharacter + "OptimizeProduct" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsUseFixedPrice)
                    sb.Append(QuoteCharacter + "UseFixedPrice" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsFixedPrice)
                    sb.Append(QuoteCharacter + "FixedPrice" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsPurchasePrice)
                    sb.Append(QuoteCharacter + "PurchasePrice" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsMinPrice)
                    sb.Append(QuoteCharacter + "MinPrice" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsMaxPrice)
                    sb.Append(QuoteCharacter + "MaxPrice" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsUseGlobalSettings)
                sb.Append(QuoteCharacter + "UseGlobalSettings" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsUseProductSpecificSettings)
                sb.Append(QuoteCharacter + "UseProductSpecificSettings" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsPriceRule)
                    sb.Append(QuoteCharacter + "PriceRule" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsPriceDifferenceStandard)
                    sb.Append(QuoteCharacter + "PriceDifferenceStandard" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsPriceDifferenceStandardType)
                    sb.Append(QuoteCharacter + "PriceDifferenceStandardType" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsPriceDifferenceFBA)
                    sb.Append(QuoteCharacter + "PriceDifferenceFBA" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsPriceDifferenceFBAType)
                    sb.Append(QuoteCharacter + "PriceDifferenceFBAType" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsShippingStandard)
                    sb.Append(QuoteCharacter + "ShippingStandard" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsShippingFBA)
                    sb.Append(QuoteCharacter + "ShippingFBA" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller0Days)
                    sb.Append(QuoteCharacter + "ConsiderSeller0Days" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller3Days)
                    sb.Append(QuoteCharacter + "ConsiderSeller3Days" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller8Days)
                    sb.Append(QuoteCharacter + "ConsiderSeller8Days" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller14Days)
                    sb.Append(QuoteCharacter + "ConsiderSeller14Days" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller98Percent)
                    sb.Append(QuoteCharacter + "ConsiderSeller98Percent" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller95Percent)
                    sb.Append(QuoteCharacter + "ConsiderSeller95Percent" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller90Percent)
                    sb.Append(QuoteCharacter + "ConsiderSeller90Percent" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller80Percent)
                    sb.Append(QuoteCharacter + "ConsiderSeller80Percent" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller70Percent)
                    sb.Append(QuoteCharacter + "ConsiderSeller70Percent" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller69Percent)
                    sb.Append(QuoteCharacter + "ConsiderSeller69Percent" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsConsiderSellerJustLaunched)
                    sb.Append(QuoteCharacter + "ConsiderSellerJustLaunched" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsMaxPriceOnSoleSeller)
                    sb.Append(QuoteCharacter + "MaxPriceOnSoleSeller" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsMinPriceOnSoleSeller)
                    sb.Append(QuoteCharacter + "MinPriceOnSoleSeller" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsMiddlePriceOnSoleSeller)
                    sb.Append(QuoteCharacter + "MiddlePriceOnSoleSeller" + QuoteCharacter + Seperator);
            if (profile.ProductDetailsMiddlePrice)
                    sb.Append(QuoteCharacter + "MiddlePrice" + QuoteCharacter + Seperator);
            // Drops the last character, which is the separator after the last column, so the
            // separator is expected to be one character long. If the profile enables no column,
            // the builder is still empty here. Remove then gets a start of -1 and throws
            // ArgumentOutOfRangeException, which leaves this method because the header is outside
            // any try.
            sb.Remove(sb.Length - 1, 1);


            sb.AppendLine();

            #endregion

            // Rows follow the header's column order. Each value goes through MakeValueCsvFriendly
            // and is then wrapped in QuoteCharacter.
            foreach (Product item in Products)
            {
                try
                {
                    #region DatenZeilen
                    // With quoting on, a SKU AB"1 becomes "AB""1". With quoting off and a
                    // semicolon separator, a SKU A;B becomes "A;B" through MakeValueCsvFriendly.
                    if (profile.ProductSKU)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.cSellerSKU) + QuoteCharacter + Seperator);
                    if (profile.ProductASIN)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.Asin) + QuoteCharacter + Seperator);
                    if (profile.ProductName)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.Name) + QuoteCharacter + Seperator);
                    if (profile.ProductMyPrice)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.MyPrice) + QuoteCharacter + Seperator);
                    if (profile.ProductMyShipping)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.MyShipping) + QuoteCharacter + Seperator);
                    if (profile.ProductQuantity)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.Quantity) + QuoteCharacter + Seperator);
                    if (profile.ProductLowestPrice)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.LowestPrice) + QuoteCharacter + Seperator);
                    if (profile.ProductLowestPriceShipping)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.LowestPriceShipping) + QuoteCharacter + Seperator);
                    if (profile.ProductLowestPriceFBA)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.LowestPriceSellerFBA) + QuoteCharacter + Seperator);
                    if (profile.ProductNewPrice)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.NewPrice) + QuoteCharacter + Seperator);
                    if (profile.ProductPriceAdjustment)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.PriceAdjustment) + QuoteCharacter + Seperator);
                    if (profile.ProductSeller)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.Verkaeufer) + QuoteCharacter + Seperator);
                    if (profile.ProductSoleSeller)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.SoleSeller) + QuoteCharacter + Seperator);
                    if (profile.ProductCategory)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.Category) + QuoteCharacter + Seperator);
                    if (profile.ProductCondition)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.Condition) + QuoteCharacter + Seperator);
                    if (profile.ProductSubCondition)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.SubCondition) + QuoteCharacter + Seperator);
                    if (profile.ProductSalesRank)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.SalesRank) + QuoteCharacter + Seperator);
                    if (profile.ProductCommission)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.Commission) + QuoteCharacter + Seperator);
                    // A product without ProductDetails still gets this column. With quoting on it
                    // is written as "" followed by the separator, and without quoting as just the
                    // separator, so later columns stay in place.
                    if (item.ProductDetails != null && profile.ProductDetailsOptimizeProduct)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.OptimizeProduct) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsOptimizeProduct)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsUseFixedPrice)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.UseFixedPrice) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsUseFixedPrice)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsFixedPrice)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.FixedPrice) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsFixedPrice)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsPurchasePrice)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.PurchasePrice) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsPurchasePrice)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsMinPrice)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.MinPrice) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsMinPrice)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsMaxPrice)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.MaxPrice) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsMaxPrice)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsUseGlobalSettings)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.UseGlobalSettings) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsUseGlobalSettings)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsUseProductSpecificSettings)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.UseProductSpecificSettings) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsUseProductSpecificSettings)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsPriceRule)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.PriceRule) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsPriceRule)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsPriceDifferenceStandard)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.PriceDifferenceStandard) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsPriceDifferenceStandard)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsPriceDifferenceStandardType)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.PriceDifferenceStandardType) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsPriceDifferenceStandardType)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsPriceDifferenceFBA)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.PriceDifferenceFBA) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsPriceDifferenceFBA)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsPriceDifferenceFBAType)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.PriceDifferenceFBAType) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsPriceDifferenceFBAType)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsShippingStandard)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.ShippingStandard) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsShippingStandard)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsShippingFBA)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.ShippingFBA) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsShippingFBA)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller0Days)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller0Days) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller0Days)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller3Days)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller3Days) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller3Days)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller8Days)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller8Days) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller8Days)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller14Days)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller14Days) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller14Days)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller98Percent)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller98Percent) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller98Percent)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller95Percent)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller95Percent) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller95Percent)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller90Percent)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller90Percent) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller90Percent)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller80Percent)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller80Percent) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller80Percent)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller70Percent)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller70Percent) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller70Percent)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller69Percent)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller69Percent) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller69Percent)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSellerJustLaunched)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSellerJustLaunched) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSellerJustLaunched)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsMaxPriceOnSoleSeller)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.MaxPriceOnSoleSeller) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsMaxPriceOnSoleSeller)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsMinPriceOnSoleSeller)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.MinPriceOnSoleSeller) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsMinPriceOnSoleSeller)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsMiddlePriceOnSoleSeller)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.MiddlePriceOnSoleSeller) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsMiddlePriceOnSoleSeller)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsMiddlePrice)
                        sb.Append(QuoteCharacter + MakeValueCsvFriendly(item.ProductDetails.MiddlePrice) + QuoteCharacter + Seperator);
                    else if (profile.ProductDetailsMiddlePrice)
                        sb.Append(QuoteCharacter + QuoteCharacter + Seperator);
                    // Removes the separator after the last value; with at least one column
                    // enabled, the row always ends in one.
                    sb.Remove(sb.Length - 1, 1);
                    #endregion

                    sb.AppendLine();
                }
                catch (Exception ex)
                {
                    // Logs the exception and the product's SKU through Logging.WriteLog, then
                    // continues with the next product.
                    Logging.WriteLog(ex, 3, "", "Fehler beim CSV Export bei Artikel: " + item.cSellerSKU);
                }
            }
            // The header and each completed row end with a line break.
            return sb.ToString();
        }

        /// <summary>
        /// Udpated dass Datentypen richtig zugeordnet werden
        /// </summary>
        private string MakeValueCsvFriendly(object value)
        {
            // A null reference becomes an empty field.
            if (value == null) return "";
            // INullable comes from System.Data.SqlTypes. A SQL value such as a SqlString whose
            // IsNull is true is written as an empty field, not through its ToString.
            if (value is INullable && ((INullable)value).IsNull) return "";

            // Collections of strings and ProductDetail objects are written as empty fields rather
            // than through ToString.
            if (value is Collection<string>) return "";
            if (value is ProductDetail) return ""; 

            // Dates use a set pattern instead of the culture's default date format.
            if (value is DateTime)
            {
                // A value exactly at midnight is written as the date alone (yyyy-MM-dd). Any time
                // part, even half a second after midnight, makes TotalSeconds greater than 0 and
                // selects the full pattern with hours, minutes and seconds.
                if (((DateTime)value).TimeOfDay.TotalSeconds == 0)
                    return ((DateTime)value).ToString("yyyy-MM-dd");
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
            }

            // Every other type uses its ToString, so numbers and booleans follow the current
            // culture, for example True/False for booleans and a decimal comma for numbers under
            // cultures that use one. The text then takes the standard CSV form: in a quoted field
            // an inner quote is doubled, and an unquoted text that holds the separator, a quote or
            // a line break is quoted that way.
            string text = value.ToString();
            // In a quoted export the caller already wraps the field, so only inner quotes are
            // doubled here. A name 10" Tablet becomes 10"" Tablet, and then "10"" Tablet" in the
            // row.
            if (QuoteCharacter != "")
                return text.Replace("\"", "\"\"");
            // In a bare export, the text is checked for any character of the current separator, a
            // quote, a carriage return or a line feed. With a tab separator, a name holding a tab
            // is quoted, while one holding only a semicolon is not.
            if (text.IndexOfAny((Seperator + "\"\r\n").ToCharArray()) >= 0)
                return "\"" + text.Replace("\"", "\"\"") + "\"";
            // Texts that need no quoting are returned unchanged.
            return text;
        }

    }
}
