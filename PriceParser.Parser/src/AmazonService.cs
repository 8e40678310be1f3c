/*
 * Moves listing and price data between the program and Amazon's Selling Partner API through an
 * AmazonConnection. Import requests a listings report and polls it until a document exists. It
 * then reads the downloaded file row by row, picks a column layout by marketplace and builds
 * products, dropping unstocked rows in one mode. Export picks a price for each synchronized
 * product from the project's export settings. It wraps positive prices in price messages with a
 * currency derived from the marketplace and submits them as JSON listings feeds in batches,
 * waiting for each to finish. Both directions block the calling thread while polling.
 */
using PriceParser.Helpers;
using PriceParser.Model;
using PriceParser.Model.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using FikaAmazonAPI;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Collections.ObjectModel;
using FikaAmazonAPI.AmazonSpApiSDK.Models.Reports;
using FikaAmazonAPI.ConstructFeed;
using FikaAmazonAPI.ConstructFeed.BaseXML;
using FikaAmazonAPI.ConstructFeed.Messages;
using FikaAmazonAPI.Parameter.Report;
using FikaAmazonAPI.Services;
using FikaAmazonAPI.Utils;
using FikaAmazonAPI.Helpers;
using System.Linq;
using System.Timers;

namespace PriceParser.Parser
{
    public static class AmazonService
    {
        /// <summary>
        /// Upper limit of price messages per submitted feed; ExportToAmazon slices its message list
        /// into chunks of this size.
        /// </summary>
        private const int MaxFeedBatchSize = 25_000;
        /// <summary>
        /// Requests a listings report for one marketplace, polls until its document exists, then
        /// parses each tab-separated row after the header into a product. Rows that throw are
        /// written to the console and skipped, so the result can be partial. Cancelling the token
        /// source while the report is being prepared returns null.
        /// </summary>
        public static ObservableCollection<Product> ImportDataFromAmazon(AmazonConnection amazonConnection, ProjectSettings projectSettings, int marketplaceId,
            BackgroundWorker bgw, ref CancellationTokenSource cts, string openProjectPath, ImportMode importMode)
        {
            // Turns the program's marketplace number into the value placed in the report's
            // marketplace list below.
            var MarketplaceID = UseFullMethods.GetMarketplaceID(marketplaceId);
                // bgw is optional: every progress call is null-conditional, so passing null runs
                // the import without progress. Percentages go 10, 30, 35 while waiting, 70, then
                // 90.
                bgw?.ReportProgress(10, new SetWaitScreen("Import ASINs von Amazon", "Anfrage wird an Amazon geschickt...", "", 10, false, true));
            var report = new ParameterCreateReportSpecification();
            // MissingPrices, PricesMinusHandling and AbonierbareArtikel request the plain merchant
            // listings report; every other mode requests the all-listings variant.
            switch (importMode)
            {
                case ImportMode.MissingPrices:
                case ImportMode.PricesMinusHandling:
                case ImportMode.AbonierbareArtikel:
                    report.reportType = Constants.ReportTypes.GET_MERCHANT_LISTINGS_DATA;
                    break;
                default:
                    report.reportType = Constants.ReportTypes.GET_MERCHANT_LISTINGS_ALL_DATA;
                    break;
            }
                report.marketplaceIds = new MarketplaceIds
                {
                    MarketplaceID
                };
                report.reportOptions = new FikaAmazonAPI.AmazonSpApiSDK.Models.Reports.ReportOptions();
                // The report covers a window from 50 days to 1 day before now, in UTC.
                report.dataStartTime = DateTime.UtcNow.AddDays(-50);
                report.dataEndTime = DateTime.UtcNow.AddDays(-1);
                // Only an ID comes back here; the report is produced later and has to be polled.
                var reportId = amazonConnection.Reports.CreateReport(report);
                bgw?.ReportProgress(30, new SetWaitScreen("Import ASINs von Amazon", "Anfrage wird von Amazon bearbeitet...", "", 30, false, true));
                var text = string.Empty;
                bool reportFinished = false;
                // Seconds waited so far, shown in the progress text. It is printed before being
                // raised, so the first message reads 0 and each later one 5 more, matching the
                // 5000 ms wait.
                var counter = 0;
                // Polls every 5 seconds until a document ID appears. A report that ends FATAL,
                // CANCELLED (e.g. no data) or DONE without a document gets none, so the import
                // fails; cancelling the token source ends the wait.
                while (!reportFinished)
                {
                    var status = amazonConnection.Reports.GetReport(reportId);
                    if (!(string.IsNullOrEmpty(status.ReportDocumentId)))
                    {
                        bgw?.ReportProgress(70, new SetWaitScreen("Import ASINs von Amazon", "Anfrage wurde Amazon bearbeitet. Daten werden heruntergeladen...", "", 70, false, true));
                        // The returned string is later handed to File.ReadLines, so it is used as
                        // the path of the downloaded report file.
                        text = amazonConnection.Reports.GetReportFile(status.ReportDocumentId, false);
                        break;
                    }
                    if (status.ProcessingStatus is Report.ProcessingStatusEnum.FATAL or Report.ProcessingStatusEnum.CANCELLED or Report.ProcessingStatusEnum.DONE)
                    {
                        // The error screen is shown at 100 percent before the exception leaves the
                        // method.
                        bgw?.ReportProgress(100, new SetWaitScreen("Fehler", "Fehler beim abrufen der Daten", "", 100, false, true));
                        throw new Exception("Error with Generate report");
                    }
                    bgw?.ReportProgress(35, new SetWaitScreen("Import ASINs von Amazon", "Anfrage wird von Amazon bearbeitet seit " + counter + " Sekunden", "", 35, false, true));
                    counter += 5;
                    // WaitOne returns true as soon as the token is cancelled, ending the import
                    // with null instead of products; otherwise it returns false after 5 seconds
                    // and polling continues.
                    if (cts.Token.WaitHandle.WaitOne(5000))
                        return null;
                }
                bgw?.ReportProgress(90, new SetWaitScreen("Import ASINs von Amazon", "Daten wurden heruntergeladen. Daten werden ins Programm geladen...", "", 90, false, true));
                ObservableCollection<Product> products = new ObservableCollection<Product>();
                int lineNumber = 0;

                // Lines are streamed one at a time rather than loaded at once.
                foreach (string line in File.ReadLines(text, Encoding.Default))
                {
                    try
                    {
                        if (lineNumber != 0)
                        {
                            // Each row is HTML-decoded, passed through ReplaceSpecialChars and
                            // split on tabs before a layout is chosen.
                            var s = UseFullMethods.ReplaceSpecialChars(HttpUtility.HtmlDecode(line)).Split('\t');
                            if (s != null && s.Length > 0)
                            {
                                // The French marketplace uses a different column layout.
                                if (marketplaceId == MarketplaceNames.Amazon_AmazonFr)
                                {
                                    CreateProductFrance(products, s, importMode);
                                }
                                else
                                {
                                    CreateProduct(products, s, importMode);
                                }

                            }


                        }
                        else
                        {
                            var header = UseFullMethods.ReplaceSpecialChars(HttpUtility.HtmlDecode(line)).Split('\t');
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing row is logged and skipped; the counter below sits outside the
                        // try, so it still advances and header detection stays correct.
                        Console.WriteLine(e.ToString());
                    }
                    lineNumber++;
                }

                return products;
        }

        /// <summary>
        /// Default column layout: 0 name, 3 SKU, 4 price, 5 quantity, 12 condition, 16 product ID,
        /// 26 fulfilment. A column is read only if the row reaches it. A 6-column row, for example,
        /// sets name, SKU, price and quantity and leaves the rest at Product defaults.
        /// </summary>
        private static void CreateProduct(ObservableCollection<Product> products, string[] split, ImportMode importMode)
        {
            Product product = new Product { Name = split[0] };

            if (split.Length > 3)
            {
                product.cSellerSKU = split[3];
            }

            if (split.Length > 16)
            {
                product.Asin = split[16];
            }

            if (split.Length > 4)
            {
                decimal price = 0;
                // Currency style under en-US accepts a symbol and thousands separators, so
                // "$1,234.50" gives 1234.50; a failed parse leaves 0.
                decimal.TryParse(split[4], NumberStyles.Currency, CultureInfo.GetCultureInfo("en-US"), out price);
                product.MyPrice = price;
            }
            if (split.Length > 5)
            {
                int Quantity = 0;
                // Parsed with the current culture; text that is not an integer gives 0, which in
                // MissingPrices mode drops the row below.
                int.TryParse(split[5], out Quantity);
                product.Quantity = Quantity;
            }
            if (split.Length > 26)
            {
                string fba = split[26];
                // Fulfilment text containing "amazon" in any letter case sets FBA true; any other
                // text, including empty, sets it false.
                product.FBA = fba.ToLower().Contains("amazon");
            }

            if (split.Length > 12)
            {
                try
                {
                    // int.Parse throws on non-numeric text, and the empty catch then leaves
                    // Condition unset. The value 11 gives New and any other integer gives Used, so
                    // 1 gives Used.
                    if (int.Parse(split[12]) == 11)
                    {
                        product.Condition = "New";
                    }
                    else
                    {
                        product.Condition = "Used";
                    }
                }
                catch (Exception) { }
            }
            // In MissingPrices mode only stocked items are kept: a quantity of 0 or below,
            // including one from a failed parse, skips the row.
            if (importMode == ImportMode.MissingPrices && product.Quantity <= 0)
            {
                return;
            }
            products.Add(product);
        }
        /// <summary>
        /// Layout for the French marketplace: 0 name, 2 SKU, 3 price, 4 quantity, 11 product ID, 13
        /// fulfilment. This layout has no condition column.
        /// </summary>
        private static void CreateProductFrance(ObservableCollection<Product> products, string[] split, ImportMode importMode)
        {
            if (split == null || split.Length == 0)
                return;

            Product product = new Product { Name = split[0] };

            
            // The same per-column length checks as the default layout, at the French positions.
            if (split.Length > 2) product.cSellerSKU = split[2];
            if (split.Length > 11) product.Asin = split[11];
            if (split.Length > 3)
            {
                decimal price = 0;
                decimal.TryParse(split[3], NumberStyles.Currency, CultureInfo.GetCultureInfo("en-US"), out price);
                product.MyPrice = price;
            }
            if (split.Length > 4)
            {
                int quantity = 0;
                int.TryParse(split[4], out quantity);
                product.Quantity = quantity;
            }
            if (split.Length > 13)
            {
                string fba = split[13];
                product.FBA = fba.ToLower().Contains("amazon");
            }
            // The same MissingPrices filter as CreateProduct.
            if (importMode == ImportMode.MissingPrices && product.Quantity <= 0)
            {
                return;
            }

            products.Add(product);
        }
        #region ExportToAmazon
        /// <summary>
        /// Export data to amazon. 
        /// </summary>
        public static void ExportToAmazon(AmazonConnection amazonConnection, ProjectSettings projectSettings, string sellerId,
            string currencyCode, ObservableCollection<Product> products)
        {
            var priceMessageList = new List<PriceMessage>();
            // Only products marked Synchronize whose export price is above 0 become messages; the
            // rest are left out without notice.
            foreach (Product p in products)
            {
                if (p.Synchronize)
                {
                    var exportPrice = FindExportPrice(p, projectSettings);
                    if (exportPrice > 0)
                    {
                        // The SKU identifies the listing; the currency comes from the project's
                        // marketplace setting.
                        priceMessageList.Add(new PriceMessage()
                        {
                            SKU = p.cSellerSKU,
                            StandardPrice = new StandardPrice()
                            {
                                currency = FindCurrency(projectSettings.Marketplace),
                                Value = exportPrice
                            }
                        });

                    }
                }
            }
            // Aufteilung in Batches bei mehr als 25.000 Nachrichten
            for (int i = 0; i < priceMessageList.Count; i += MaxFeedBatchSize)
            {
                // Example: 60,000 messages give i = 0, 25,000 and 50,000, so batches of 25,000,
                // 25,000 and 10,000. Each submit blocks until its feed finishes, so batches run
                // one after another and an exception stops the rest.
                var batch = priceMessageList.Skip(i).Take(MaxFeedBatchSize).ToList();
                SubmitPriceMessageBatch(amazonConnection, sellerId, batch);
            }
            return;
        }
        /// <summary>
        /// Submits one batch as a JSON listings feed and blocks until a result document ID appears,
        /// checking every 10 seconds. A feed that ends CANCELLED, FATAL or DONE without one throws.
        /// </summary>
        private static void SubmitPriceMessageBatch(AmazonConnection amazonConnection, string sellerId,
            List<PriceMessage> batch)
        {
            // An empty list returns before any feed is built or sent.
            if (batch.Count == 0)
                return;

            // Builds the JSON feed under the seller ID with message type version 2.0 and en_US,
            // then sends it as a JSON listings feed.
            var feedService = new ConstructJSONFeedService(sellerId, messageTypeVersion: "2.0", language: "en_US");
            feedService.AddPriceMessage(batch);
            string jsonPricingFeed = feedService.GetJSON();
            var feedId = amazonConnection.Feed.SubmitFeed(jsonPricingFeed, Constants.FeedType.JSON_LISTINGS_FEED, null, null,
                Constants.ContentType.JSON, Constants.ContentFormate.AutoDetect);
            // Status is read once right after submission, then again after every 10-second sleep,
            // which holds the calling thread for the whole wait.
            FikaAmazonAPI.AmazonSpApiSDK.Models.Feeds.Feed status = amazonConnection.Feed.GetFeed(feedId);
            while (status.ResultFeedDocumentId == null)
            {
                if (status.ProcessingStatus is FikaAmazonAPI.AmazonSpApiSDK.Models.Feeds.Feed.ProcessingStatusEnum.CANCELLED or
                    FikaAmazonAPI.AmazonSpApiSDK.Models.Feeds.Feed.ProcessingStatusEnum.FATAL or
                    FikaAmazonAPI.AmazonSpApiSDK.Models.Feeds.Feed.ProcessingStatusEnum.DONE)
                    throw new Exception("Error with Feed " + feedId + ": " + status.ProcessingStatus);
                Thread.Sleep(10000);
                status = amazonConnection.Feed.GetFeed(feedId);
            }
            amazonConnection.Feed.GetFeedDocument(status.ResultFeedDocumentId);
        }
        /// <summary>
        /// Checks the four export settings in a fixed order and returns the first price found; 0
        /// means the product is not exported. A nonzero NewPrice is returned when any flag is set.
        /// With NewPrice 0, ExportAll0NewPriceAsWithOldPrice or ExportAll0NewPriceAsWithMyPrice
        /// fall back to MyPrice, while the other two flags alone give 0. Example: NewPrice 0,
        /// MyPrice 12.99, only ExportAll0NewPriceAsWithMyPrice set gives 12.99.
        /// </summary>
        private static decimal FindExportPrice(Product p, ProjectSettings projectSettings)
        {

            if (projectSettings.ExportNo0NewPrice && p.NewPrice != 0)
            {
                return p.NewPrice;
            }

            if (projectSettings.ExportAll0NewPriceAsWithOldPrice)
            {
                if (p.NewPrice != 0)
                {
                    return p.NewPrice;
                }
                return p.MyPrice;
            }

            if (projectSettings.ExportAll0NewPriceAs0 && p.NewPrice != 0)
            {
                return p.NewPrice;
            }

            if (projectSettings.ExportAll0NewPriceAsWithMyPrice)
            {
                if (p.NewPrice != 0)
                {
                    return p.NewPrice;
                }
                return p.MyPrice;
            }
            return 0;
        }
        #endregion
        /// <summary>
        /// Maps the marketplace number to a currency code string taken from the enum member's name.
        /// The euro marketplaces and any unlisted number give EUR, and 7 to 15 are matched as
        /// literal numbers.
        /// </summary>
        private static string FindCurrency(int Marketplace)
        {
            switch (Marketplace)
            {
                case MarketplaceNames.Amazon_AmazonDe:
                    return BaseCurrencyCode.EUR.ToString();
                case MarketplaceNames.Amazon_AmazonFr:
                    return BaseCurrencyCode.EUR.ToString();
                case MarketplaceNames.Amazon_AmazonEs:
                    return BaseCurrencyCode.EUR.ToString();
                case MarketplaceNames.Amazon_AmazonIt:
                    return BaseCurrencyCode.EUR.ToString();
                case MarketplaceNames.Amazon_AmazonUk:
                    return BaseCurrencyCode.GBP.ToString();
                case MarketplaceNames.Amazon_AmazonUsa:
                    return BaseCurrencyCode.USD.ToString();
                case 7:
                    return BaseCurrencyCode.AUD.ToString();
                case 8:
                    return BaseCurrencyCode.BRL.ToString();
                case 9:
                    return BaseCurrencyCode.CAD.ToString();
                case 10:
                    return BaseCurrencyCode.CNY.ToString();
                case 11:
                    return BaseCurrencyCode.INR.ToString();
                case 12:
                    return BaseCurrencyCode.JPY.ToString();
                case 13:
                    return BaseCurrencyCode.MXN.ToString();
                case 14:
                    return BaseCurrencyCode.TRY.ToString();
                case 15:
                    return BaseCurrencyCode.AED.ToString();
                case MarketplaceNames.Amazon_AmazonNl:
                    return BaseCurrencyCode.EUR.ToString();
                case MarketplaceNames.Amazon_AmazonSe:
                    return BaseCurrencyCode.SEK.ToString();
                case MarketplaceNames.Amazon_AmazonPl:
                    return BaseCurrencyCode.PLN.ToString();
                case MarketplaceNames.Amazon_AmazonBe:
                    return BaseCurrencyCode.EUR.ToString();
                default:
                    return BaseCurrencyCode.EUR.ToString();
            }
        }
    }
}
