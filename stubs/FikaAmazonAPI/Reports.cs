/*
 * Stand-in for the FikaAmazonAPI SP-API client, answering from the local data file: listing
 * reports built from the own listings, as tab-separated files with a header row.
 */
using System.Collections.Concurrent;
using System.Globalization;
using FikaAmazonAPI.AmazonSpApiSDK.Models.Reports;
using FikaAmazonAPI.Helpers;
using FikaAmazonAPI.Parameter.Report;

namespace FikaAmazonAPI.Services
{
    /// <summary>
    /// Reports are done as soon as they are asked for; the file is written from the data when it
    /// is fetched. Active listings only for GET_MERCHANT_LISTINGS_DATA, all for
    /// GET_MERCHANT_LISTINGS_ALL_DATA.
    /// </summary>
    public class ReportService
    {
        private const string DocumentPrefix = "DOC-";
        private const string CompactLayoutMarketplace = "A13V1IB3VIYZZH";
        private static readonly string[] StandardLayout =
        {
            "item-name", "item-description", "listing-id", "seller-sku", "price", "quantity", "open-date", "image-url",
            "item-is-marketplace", "product-id-type", "zshop-shipping-fee", "item-note", "item-condition", "zshop-category1",
            "zshop-browse-path", "zshop-storefront-feature", "asin1", "asin2", "asin3", "will-ship-internationally",
            "expedited-shipping", "zshop-boldface", "product-id", "bid-for-featured-placement", "add-delete",
            "pending-quantity", "fulfillment-channel", "merchant-shipping-group", "status"
        };
        /// <summary>The layout of the French marketplace: fewer columns, other positions.</summary>
        private static readonly string[] CompactLayout =
        {
            "item-name", "listing-id", "seller-sku", "price", "quantity", "open-date", "product-id-type", "item-note",
            "item-condition", "will-ship-internationally", "expedited-shipping", "product-id", "pending-quantity",
            "fulfillment-channel", "merchant-shipping-group", "status"
        };

        private readonly AmazonConnection _connection;
        private readonly ConcurrentDictionary<string, ParameterCreateReportSpecification> _reports = new();

        internal ReportService(AmazonConnection connection) => _connection = connection;

        /// <summary>Registers the request and returns its report id.</summary>
        public string CreateReport(ParameterCreateReportSpecification specification)
        {
            MarketData.Load();
            var id = Guid.NewGuid().ToString("N");
            _reports[id] = specification;
            return id;
        }

        /// <summary>
        /// DONE with a document id for a known report (or the data's report status, without a
        /// document), FATAL for an unknown one.
        /// </summary>
        public Report GetReport(string reportId)
        {
            var status = MarketData.Load().ReportStatus;
            return !_reports.ContainsKey(reportId) ? new Report { ProcessingStatus = Report.ProcessingStatusEnum.FATAL }
                : status != null ? new Report { ProcessingStatus = Enum.Parse<Report.ProcessingStatusEnum>(status) }
                : new Report { ProcessingStatus = Report.ProcessingStatusEnum.DONE, ReportDocumentId = DocumentPrefix + reportId };
        }

        /// <summary>Writes the report into the temp folder and returns the file's path.</summary>
        public string GetReportFile(string reportDocumentId, bool isRestrictedReport = false)
        {
            var data = MarketData.Load();
            if (!reportDocumentId.StartsWith(DocumentPrefix) ||
                !_reports.TryGetValue(reportDocumentId.Substring(DocumentPrefix.Length), out var specification))
                throw new ArgumentException("Unknown report document " + reportDocumentId);

            var marketplace = _connection.FindMarketPlace(specification.marketplaceIds?.FirstOrDefault());
            var layout = marketplace?.ID == CompactLayoutMarketplace ? CompactLayout : StandardLayout;
            var lines = new List<string> { string.Join('\t', layout) };
            foreach (var listing in data.Listings)
            {
                if (specification.reportType == Constants.ReportTypes.GET_MERCHANT_LISTINGS_DATA && !listing.IsActive)
                    continue;
                var values = new Dictionary<string, string>
                {
                    ["item-name"] = listing.Title,
                    ["seller-sku"] = listing.Sku,
                    ["price"] = listing.Price.ToString(CultureInfo.InvariantCulture),
                    ["quantity"] = listing.Quantity.ToString(CultureInfo.InvariantCulture),
                    ["open-date"] = listing.OpenDate,
                    // Amazon's condition codes: 11 is new, 1 to 4 are used grades.
                    ["item-condition"] = listing.Condition.Equals("Used", StringComparison.OrdinalIgnoreCase) ? "1" : "11",
                    ["asin1"] = listing.Asin,
                    ["product-id"] = listing.Asin,
                    ["fulfillment-channel"] = listing.FulfillmentChannel,
                    ["status"] = listing.Status
                };
                lines.Add(string.Join('\t', layout.Select(column =>
                    values.GetValueOrDefault(column, "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' '))));
            }

            var path = Path.Combine(Path.GetTempPath(), reportDocumentId + ".txt");
            File.WriteAllLines(path, lines);
            return path;
        }
    }
}

namespace FikaAmazonAPI.AmazonSpApiSDK.Models.Reports
{
    /// <summary>State of a requested report.</summary>
    public class Report
    {
        public enum ProcessingStatusEnum { CANCELLED, DONE, FATAL, INPROGRESS }

        public ProcessingStatusEnum? ProcessingStatus { get; set; }
        public string? ReportDocumentId { get; set; }
    }

    /// <summary>Report options (name/value); the listing reports take none.</summary>
    public class ReportOptions : Dictionary<string, string> { }
}

namespace FikaAmazonAPI.Parameter.Report
{
    /// <summary>A report request. The listing reports ignore the time window, as Amazon's do.</summary>
    public class ParameterCreateReportSpecification
    {
        public Constants.ReportTypes reportType { get; set; }
        public Utils.MarketplaceIds? marketplaceIds { get; set; }
        public AmazonSpApiSDK.Models.Reports.ReportOptions? reportOptions { get; set; }
        public DateTime? dataStartTime { get; set; }
        public DateTime? dataEndTime { get; set; }
    }
}
