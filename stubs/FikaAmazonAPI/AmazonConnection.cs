/*
 * Stand-in for the FikaAmazonAPI SP-API client, answering from the local data file
 * (PRICEPARSER_AMAZON_DATA, see FikaAmazonAPI.Helpers.MarketData): the connection, its credential
 * and the report/feed constants that callers write as Constants.X under `using FikaAmazonAPI`.
 */
using System.Globalization;
using FikaAmazonAPI.AmazonSpApiSDK.Services;
using FikaAmazonAPI.Services;
using FikaAmazonAPI.Utils;

namespace FikaAmazonAPI
{
    /// <summary>
    /// Keys and marketplace of one seller account. The stand-in checks no key: access depends only
    /// on the data file being named.
    /// </summary>
    public class AmazonCredential
    {
        public string? AccessKey { get; set; }
        public string? SecretKey { get; set; }
        public string? RoleArn { get; set; }
        public string? ClientId { get; set; }
        public string? ClientSecret { get; set; }
        public string? RefreshToken { get; set; }
        /// <summary>Default marketplace, used where a request names none.</summary>
        public MarketPlace? MarketPlace { get; set; }
    }

    /// <summary>
    /// Entry point to the services. Constructing it never throws; each service call reads the data
    /// file anew and throws "Error getting LWA Access Token" when no data file is named.
    /// </summary>
    public class AmazonConnection
    {
        private readonly AmazonCredential _credentials;

        /// <summary>refNumber, culture and logger are accepted and not used (callers pass null).</summary>
        public AmazonConnection(AmazonCredential credentials, string? refNumber = null, CultureInfo? cultureInfo = null, object? logger = null)
        {
            _credentials = credentials;
            Reports = new ReportService(this);
            Feed = new FeedService();
            ProductPricing = new ProductPricingService(this);
            CatalogItem = new CatalogItemService();
        }

        public ReportService Reports { get; }
        public FeedService Feed { get; }
        public ProductPricingService ProductPricing { get; }
        public CatalogItemService CatalogItem { get; }

        /// <summary>The marketplace an ID names, else the credential's marketplace.</summary>
        internal MarketPlace? FindMarketPlace(string? marketplaceId) =>
            MarketPlace.GetMarketPlaceByID(marketplaceId ?? "") ?? _credentials?.MarketPlace;
    }

    /// <summary>
    /// Report and feed constants (written Constants.X under `using FikaAmazonAPI`); the request
    /// constants are in the namespace FikaAmazonAPI.Utils.Constants, which callers import.
    /// </summary>
    public static class Constants
    {
        public enum ReportTypes { GET_MERCHANT_LISTINGS_DATA, GET_MERCHANT_LISTINGS_ALL_DATA }
        public enum FeedType { JSON_LISTINGS_FEED }
        public enum ContentType { JSON }
        public enum ContentFormate { AutoDetect }
    }
}
