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
    /// Builds text exports from a product list. Rows are written in the collection's order, and the
    /// text goes back to the caller rather than to a file.
    /// </summary>
    public class CSVExport
    {
        /// <summary>
        /// This list is read on every export call, so assigning another collection changes what the
        /// next export writes.
        /// </summary>
        public ObservableCollection<Product> Products;

        /// <summary>
        /// Separator and quote mark of the running export; MakeValueCsvFriendly reads them to put a
        /// text into the standard CSV form.
        /// </summary>
        private string Seperator = ";";
        private string AnschlagCharacter = "";

        public CSVExport(ObservableCollection<Product> products)
        {
            Products = products;
        }

        /// <summary>
        /// Fixed-layout export. The header has 25 columns, and each row writes 22 base fields
        /// before the product-detail part. Products that fail while being formatted are logged and
        /// the loop goes on with the next one.
        /// </summary>
        public string Export(string Marketplace, bool withQuotationMarks)
        {
            StringBuilder sb = new StringBuilder();
            Seperator = ";";
            AnschlagCharacter = withQuotationMarks ? "\"" : "";

            // The quoted and unquoted headers must list the same columns in the same order as the
            // row code below. A parser that reads by position depends on this.
            if (withQuotationMarks)
                sb.AppendLine("\"SKU\";\"ASIN\";\"Name\";\"MyPrice\";\"MyShipping\";\"LowestPrice\";\"LowestPriceShipping\";\"NewPrice\";\"Verkaeufer\";\"Quantity\";\"Condition\";\"Subcondition\";\"FBA\";\"SoleSeller\";\"PriceDifference\";\"PriceDifference%\";\"PriceDifferenceNewPrice\";\"PriceDifferenceNewPrice%\";\"PriceSuggestion\";\"SalesRank\";\"Commission\";\"HasProductDetails\";\"MinPrice\";\"MaxPrice\";\"FixedPrice\"");
            else
                sb.AppendLine("SKU;ASIN;Name;MyPrice;MyShipping;LowestPrice;LowestPriceShipping;NewPrice;Verkaeufer;Quantity;Condition;Subcondition;FBA;SoleSeller;PriceDifference;PriceDifference%;PriceDifferenceNewPrice;PriceDifferenceNewPrice%;PriceSuggestion;SalesRank;Commission;HasProductDetails;MinPrice;MaxPrice;FixedPrice");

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


                    // The detail part depends only on the HasProductDetails flag, so
                    // ProductDetails has to be set whenever that flag is true. Otherwise the
                    // member access throws and the catch below logs the product.
                    if (item.HasProductDetails)
                    {
                        if (withQuotationMarks)
                        {
                            // The three detail columns are MinPrice, MaxPrice and FixedPrice.
                            // OptimizeProduct fills the first two and UseFixedPrice the third; the
                            // optimize block leaves the FixedPrice field open when a fixed price
                            // follows. When neither is set, three empty fields are written instead.
                            if (item.ProductDetails.OptimizeProduct)
                            {
                                sb.Append(";\"" + item.ProductDetails.MinPrice + "\";\"" + item.ProductDetails.MaxPrice + "\";\"" + (item.ProductDetails.UseFixedPrice ? "" : "\""));
                            }

                            if (item.ProductDetails.UseFixedPrice)
                            {
                                // Math.Round with two digits uses round-half-to-even by default,
                                // so a midpoint such as 2.125 becomes 2.12, not 2.13.
                                sb.Append((item.ProductDetails.OptimizeProduct ? "" : ";\"\";\"\";\"") + Math.Round(item.ProductDetails.FixedPrice, 2) + "\"");
                            }
                            if (!item.ProductDetails.UseFixedPrice && !item.ProductDetails.OptimizeProduct)
                                sb.Append(";\"\";\"\";\"\"");
                        }
                        else
                        {
                            if (item.ProductDetails.OptimizeProduct)
                            {
                                sb.Append(";" + item.ProductDetails.MinPrice + ";" + item.ProductDetails.MaxPrice + ";");
                            }

                            if (item.ProductDetails.UseFixedPrice)
                            {
                                // Without the optimize block, two leading empty fields keep the
                                // fixed price in the third detail column, where the header puts
                                // FixedPrice.
                                sb.Append((item.ProductDetails.OptimizeProduct ? "" : ";;;") + Math.Round(item.ProductDetails.FixedPrice, 2));
                            }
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
                    sb.Length = rowStart;
                    // Trace output goes to whatever listeners the process has set up. With no
                    // listener attached, these messages are not kept anywhere.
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
        /// Short export. The first line is a product count rather than a header, so a reader must
        /// skip one line before the column names. The count is Products.Count, which includes
        /// products that later fail in the loop.
        /// </summary>
        public string Export2()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Anzahl Produkte: " + Products.Count);
            sb.AppendLine("SKU;ASIN;MyPrice;MyShipping;LowestPrice;LowestPriceShipping;NewPrice");
            foreach (Product item in Products)
            {
                try
                {
                    sb.AppendLine(item.cSellerSKU + ";" + item.Asin + ";" + item.MyPrice + ";" + item.MyShipping + ";" + item.LowestPrice + ";" + item.LowestPriceShipping + ";" + item.NewPrice);
                }
                catch (Exception ex)
                {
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
        /// Keeps only products marked for Synchronize. When both the website parse method and the
        /// no-seller setting are on, products without a usable seller name are also dropped. The
        /// source list is never changed, and the result holds the same product instances.
        /// </summary>
        public static ObservableCollection<Product> GetListAllMarkedProducts(ObservableCollection<Product> listProducts, ProjectSettings settings)
        {
            ObservableCollection<Product> listToBeExported = new ObservableCollection<Product>();
            foreach (Product product in listProducts)
            {
                if (product.Synchronize)
                {
                    bool test = false;
                    // The seller check applies only when both settings are true. With either one
                    // off, every synchronized product is kept, including those without a seller.
                    if (settings.ParseMethodeWebside == true && settings.ExportNoSellerNameNoExport == true)
                    {
                        // A seller counts as missing when it is empty, null, or equal to the
                        // no-seller resource text after trimming. Because || short-circuits, Trim
                        // is only reached for non-null values. Whitespace-only names are not
                        // caught unless they trim to that resource text.
                        if (product.Verkaeufer == "" || product.Verkaeufer == null || product.Verkaeufer.Trim() == StringResources.NoSellerName)
                        {
                            test = true;
                        }
                    }
                    if (!test)
                        listToBeExported.Add(product);
                }
            }
            return listToBeExported;
        }

        /// <summary>
        /// Same filter as above, with one extra rule: products whose NewPrice is exactly zero are
        /// left out. Negative prices pass this test.
        /// </summary>
        public static ObservableCollection<Product> GetListProductsForExportNo0NewPrice(ObservableCollection<Product> listProducts, ProjectSettings settings)
        {
            ObservableCollection<Product> listToBeExported = new ObservableCollection<Product>();
            foreach (Product product in listProducts)
            {
                // The non-short-circuit & evaluates both operands, which is harmless here because
                // both are plain property reads.
                if (product.NewPrice != 0 & product.Synchronize)
                {
                    bool test = false;
                    if (settings.ParseMethodeWebside == true && settings.ExportNoSellerNameNoExport == true)
                    {
                        if (product.Verkaeufer == "" || product.Verkaeufer == null || product.Verkaeufer.Trim() == StringResources.NoSellerName)
                        {
                            test = true;
                        }
                    }
                    if (!test)
                        listToBeExported.Add(product);
                }
            }
            return listToBeExported;
        }

        /// <summary>
        /// Same filter, but it returns copies in which a NewPrice of zero or below is replaced by
        /// MyPrice. The flag argument gates the whole result: when it is false, the list comes back
        /// empty.
        /// </summary>
        public static ObservableCollection<Product> GetListProductsForExportAll0NewPriceAsMyPrice(ObservableCollection<Product> listProducts, ProjectSettings settings, bool exportAll0NewPriceAsWithMyPrice)
        {
            ObservableCollection<Product> listToBeExported = new ObservableCollection<Product>();
            foreach (Product product in listProducts)
            {
                if (product.Synchronize & exportAll0NewPriceAsWithMyPrice == true)
                {
                    bool test = false;
                    if (settings.ParseMethodeWebside == true && settings.ExportNoSellerNameNoExport == true)
                    {
                        if (product.Verkaeufer == "" || product.Verkaeufer == null || product.Verkaeufer.Trim() == StringResources.NoSellerName)
                        {
                            test = true;
                        }
                    }
                    // A new Product is built so that the NewPrice substitution below never changes
                    // the caller's product. Fields not copied here keep the defaults of a new
                    // Product.
                    if (!test)
                    {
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
                        // For example, NewPrice 0 with MyPrice 19.99 exports 19.99, while NewPrice
                        // 17.50 stays 17.50. A negative NewPrice is also replaced by MyPrice.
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
                        // ProductDetails is assigned by reference, so the copy and the original
                        // share one details object.
                        newProduct.ProductDetails = product.ProductDetails;
                        listToBeExported.Add(newProduct);
                    }
                }
            }
            return listToBeExported;
        }


        /// <summary>
        /// Profile-driven export. Each enabled profile flag adds one column, to the header and to
        /// every row, in the fixed order below. The header and row blocks must stay in the same
        /// order, or values land under the wrong column names.
        /// </summary>
        public string ExportUserDefined(string marketplace, ExportCSVProfile profile)
        {
            StringBuilder sb = new StringBuilder();

            //Überchriftenzeile
            #region Überschriften

            Seperator = profile.SeparatorChar;

            // Only the exact word "Tabulator" is turned into a tab character. Any other profile
            // value is used verbatim as the separator.
            if (Seperator == "Tabulator")
                Seperator = "\t";

            // An empty quoting string writes fields unquoted, but for texts that MakeValueCsvFriendly
            // has to quote. Otherwise every field, including empty ones, is wrapped in double quotes.
            AnschlagCharacter = "";
            if (profile.ExportWithQuotationMarks == true)
                AnschlagCharacter = "\"";

            if (profile.ProductSKU)
                sb.Append(AnschlagCharacter + "SKU" + AnschlagCharacter + Seperator);
            if (profile.ProductASIN)
                sb.Append(AnschlagCharacter + "ASIN" + AnschlagCharacter + Seperator);
            if (profile.ProductName)
                sb.Append(AnschlagCharacter + "Name" + AnschlagCharacter + Seperator);
            if (profile.ProductMyPrice)
                sb.Append(AnschlagCharacter + "MyPrice" + AnschlagCharacter + Seperator);
            if (profile.ProductMyShipping)
                sb.Append(AnschlagCharacter + "MyShipping" + AnschlagCharacter + Seperator);
            if (profile.ProductQuantity)
                sb.Append(AnschlagCharacter + "Quantity" + AnschlagCharacter + Seperator);
            if (profile.ProductLowestPrice)
                sb.Append(AnschlagCharacter + "LowestPrice" + AnschlagCharacter + Seperator);
            if (profile.ProductLowestPriceShipping)
                sb.Append(AnschlagCharacter + "LowestPriceShipping" + AnschlagCharacter + Seperator);
            if (profile.ProductLowestPriceFBA)
                sb.Append(AnschlagCharacter + "LowestPriceFBA" + AnschlagCharacter + Seperator);
            if (profile.ProductNewPrice)
                sb.Append(AnschlagCharacter + "NewPrice" + AnschlagCharacter + Seperator);
            if (profile.ProductPriceAdjustment)
                sb.Append(AnschlagCharacter + "PriceAdjustment" + AnschlagCharacter + Seperator);
            if (profile.ProductSeller)
                sb.Append(AnschlagCharacter + "Seller" + AnschlagCharacter + Seperator);
            if (profile.ProductSoleSeller)
                sb.Append(AnschlagCharacter + "SoleSeller" + AnschlagCharacter + Seperator);
            if (profile.ProductCategory)
                sb.Append(AnschlagCharacter + "Category" + AnschlagCharacter + Seperator);
            if (profile.ProductCondition)
                sb.Append(AnschlagCharacter + "Condition" + AnschlagCharacter + Seperator);
            if (profile.ProductSubCondition)
                sb.Append(AnschlagCharacter + "SubCondition" + AnschlagCharacter + Seperator);
            if (profile.ProductSalesRank)
                sb.Append(AnschlagCharacter + "SalesRank" + AnschlagCharacter + Seperator);
            if (profile.ProductCommission)
                sb.Append(AnschlagCharacter + "Commission" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsOptimizeProduct)
                    sb.Append(AnschlagCharacter + "OptimizeProduct" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsUseFixedPrice)
                    sb.Append(AnschlagCharacter + "UseFixedPrice" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsFixedPrice)
                    sb.Append(AnschlagCharacter + "FixedPrice" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsPurchasePrice)
                    sb.Append(AnschlagCharacter + "PurchasePrice" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsMinPrice)
                    sb.Append(AnschlagCharacter + "MinPrice" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsMaxPrice)
                    sb.Append(AnschlagCharacter + "MaxPrice" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsUseGlobalSettings)
                sb.Append(AnschlagCharacter + "UseGlobalSettings" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsUseProductSpecificSettings)
                sb.Append(AnschlagCharacter + "UseProductSpecificSettings" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsPriceRule)
                    sb.Append(AnschlagCharacter + "PriceRule" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsPriceDifferenceStandard)
                    sb.Append(AnschlagCharacter + "PriceDifferenceStandard" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsPriceDifferenceStandardType)
                    sb.Append(AnschlagCharacter + "PriceDifferenceStandardType" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsPriceDifferenceFBA)
                    sb.Append(AnschlagCharacter + "PriceDifferenceFBA" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsPriceDifferenceFBAType)
                    sb.Append(AnschlagCharacter + "PriceDifferenceFBAType" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsShippingStandard)
                    sb.Append(AnschlagCharacter + "ShippingStandard" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsShippingFBA)
                    sb.Append(AnschlagCharacter + "ShippingFBA" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller0Days)
                    sb.Append(AnschlagCharacter + "ConsiderSeller0Days" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller3Days)
                    sb.Append(AnschlagCharacter + "ConsiderSeller3Days" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller8Days)
                    sb.Append(AnschlagCharacter + "ConsiderSeller8Days" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller14Days)
                    sb.Append(AnschlagCharacter + "ConsiderSeller14Days" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller98Percent)
                    sb.Append(AnschlagCharacter + "ConsiderSeller98Percent" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller95Percent)
                    sb.Append(AnschlagCharacter + "ConsiderSeller95Percent" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller90Percent)
                    sb.Append(AnschlagCharacter + "ConsiderSeller90Percent" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller80Percent)
                    sb.Append(AnschlagCharacter + "ConsiderSeller80Percent" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller70Percent)
                    sb.Append(AnschlagCharacter + "ConsiderSeller70Percent" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsConsiderSeller69Percent)
                    sb.Append(AnschlagCharacter + "ConsiderSeller69Percent" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsConsiderSellerJustLaunched)
                    sb.Append(AnschlagCharacter + "ConsiderSellerJustLaunched" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsMaxPriceOnSoleSeller)
                    sb.Append(AnschlagCharacter + "MaxPriceOnSoleSeller" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsMinPriceOnSoleSeller)
                    sb.Append(AnschlagCharacter + "MinPriceOnSoleSeller" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsMiddlePriceOnSoleSeller)
                    sb.Append(AnschlagCharacter + "MiddlePriceOnSoleSeller" + AnschlagCharacter + Seperator);
            if (profile.ProductDetailsMiddlePrice)
                    sb.Append(AnschlagCharacter + "MiddlePrice" + AnschlagCharacter + Seperator);
            // This cuts off the trailing separator after the last header field. It assumes the
            // separator is one character long and that at least one column is enabled. With no
            // column enabled, the builder is empty and Remove is called with a negative start,
            // which throws.
            sb.Remove(sb.Length - 1, 1);


            // The header line break follows the trim, so the line ends right after the last column
            // name.
            sb.AppendLine();

            #endregion

            // Each product becomes one row. An exception is logged with the product's SKU, and the
            // loop moves on.
            foreach (Product item in Products)
            {
                try
                {
                    #region DatenZeilen
                    // The row fields below mirror the header blocks one for one. Adding a column
                    // means adding it at the same position in both places.
                    if (profile.ProductSKU)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.cSellerSKU) + AnschlagCharacter + Seperator);
                    if (profile.ProductASIN)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.Asin) + AnschlagCharacter + Seperator);
                    if (profile.ProductName)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.Name) + AnschlagCharacter + Seperator);
                    if (profile.ProductMyPrice)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.MyPrice) + AnschlagCharacter + Seperator);
                    if (profile.ProductMyShipping)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.MyShipping) + AnschlagCharacter + Seperator);
                    if (profile.ProductQuantity)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.Quantity) + AnschlagCharacter + Seperator);
                    if (profile.ProductLowestPrice)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.LowestPrice) + AnschlagCharacter + Seperator);
                    if (profile.ProductLowestPriceShipping)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.LowestPriceShipping) + AnschlagCharacter + Seperator);
                    if (profile.ProductLowestPriceFBA)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.LowestPriceSellerFBA) + AnschlagCharacter + Seperator);
                    if (profile.ProductNewPrice)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.NewPrice) + AnschlagCharacter + Seperator);
                    if (profile.ProductPriceAdjustment)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.PriceAdjustment) + AnschlagCharacter + Seperator);
                    if (profile.ProductSeller)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.Verkaeufer) + AnschlagCharacter + Seperator);
                    if (profile.ProductSoleSeller)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.SoleSeller) + AnschlagCharacter + Seperator);
                    if (profile.ProductCategory)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.Category) + AnschlagCharacter + Seperator);
                    if (profile.ProductCondition)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.Condition) + AnschlagCharacter + Seperator);
                    if (profile.ProductSubCondition)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.SubCondition) + AnschlagCharacter + Seperator);
                    if (profile.ProductSalesRank)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.SalesRank) + AnschlagCharacter + Seperator);
                    if (profile.ProductCommission)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.Commission) + AnschlagCharacter + Seperator);
                    // From here on, a product without ProductDetails still writes an empty field
                    // for every enabled detail column, so the row keeps the same column count as
                    // the header.
                    if (item.ProductDetails != null && profile.ProductDetailsOptimizeProduct)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.OptimizeProduct) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsOptimizeProduct)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsUseFixedPrice)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.UseFixedPrice) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsUseFixedPrice)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsFixedPrice)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.FixedPrice) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsFixedPrice)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsPurchasePrice)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.PurchasePrice) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsPurchasePrice)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsMinPrice)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.MinPrice) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsMinPrice)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsMaxPrice)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.MaxPrice) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsMaxPrice)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsUseGlobalSettings)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.UseGlobalSettings) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsUseGlobalSettings)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsUseProductSpecificSettings)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.UseProductSpecificSettings) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsUseProductSpecificSettings)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsPriceRule)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.PriceRule) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsPriceRule)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsPriceDifferenceStandard)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.PriceDifferenceStandard) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsPriceDifferenceStandard)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsPriceDifferenceStandardType)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.PriceDifferenceStandardType) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsPriceDifferenceStandardType)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsPriceDifferenceFBA)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.PriceDifferenceFBA) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsPriceDifferenceFBA)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsPriceDifferenceFBAType)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.PriceDifferenceFBAType) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsPriceDifferenceFBAType)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsShippingStandard)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.ShippingStandard) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsShippingStandard)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsShippingFBA)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.ShippingFBA) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsShippingFBA)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller0Days)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller0Days) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller0Days)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller3Days)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller3Days) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller3Days)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller8Days)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller8Days) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller8Days)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller14Days)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller14Days) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller14Days)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller98Percent)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller98Percent) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller98Percent)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller95Percent)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller95Percent) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller95Percent)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller90Percent)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller90Percent) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller90Percent)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller80Percent)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller80Percent) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller80Percent)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller70Percent)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller70Percent) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller70Percent)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSeller69Percent)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSeller69Percent) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSeller69Percent)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsConsiderSellerJustLaunched)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.ConsiderSellerJustLaunched) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsConsiderSellerJustLaunched)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsMaxPriceOnSoleSeller)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.MaxPriceOnSoleSeller) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsMaxPriceOnSoleSeller)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsMinPriceOnSoleSeller)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.MinPriceOnSoleSeller) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsMinPriceOnSoleSeller)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsMiddlePriceOnSoleSeller)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.MiddlePriceOnSoleSeller) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsMiddlePriceOnSoleSeller)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    if (item.ProductDetails != null && profile.ProductDetailsMiddlePrice)
                        sb.Append(AnschlagCharacter + MakeValueCsvFriendly(item.ProductDetails.MiddlePrice) + AnschlagCharacter + Seperator);
                    else if (profile.ProductDetailsMiddlePrice)
                        sb.Append(AnschlagCharacter + AnschlagCharacter + Seperator);
                    // As in the header, this drops the separator that follows the last field and
                    // relies on a one-character separator.
                    sb.Remove(sb.Length - 1, 1);
                    #endregion

                    sb.AppendLine();
                }
                catch (Exception ex)
                {
                    Logging.WriteLog(ex, 3, "", "Fehler beim CSV Export bei Artikel: " + item.cSellerSKU);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Udpated dass Datentypen richtig zugeordnet werden
        /// </summary>
        private string MakeValueCsvFriendly(object value)
        {
            if (value == null) return "";
            // The INullable cast is only reached after the first type test succeeds, because &&
            // short-circuits.
            if (value is Nullable && ((INullable)value).IsNull) return "";

            if (value is Collection<string>) return "";
            if (value is ProductDetail) return ""; 

            // Dates use a fixed ISO-like pattern instead of the culture's format. The time part is
            // dropped when it is exactly midnight.
            if (value is DateTime)
            {
                // TotalSeconds is zero only at exactly midnight. A single millisecond past
                // midnight already keeps the time part.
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
            if (AnschlagCharacter != "")
                return text.Replace("\"", "\"\"");
            if (text.IndexOfAny((Seperator + "\"\r\n").ToCharArray()) >= 0)
                return "\"" + text.Replace("\"", "\"\"") + "\"";
            return text;
        }

    }
}
