/*
 * Stand-in for the FikaAmazonAPI SP-API client, answering from the local data file: price feeds
 * are built as JSON listings feeds and written to a local folder (PRICEPARSER_AMAZON_FEEDS,
 * default "amazon-feeds" in the temp folder) instead of being sent to Amazon.
 */
using System.Text.Json;
using FikaAmazonAPI.AmazonSpApiSDK.Models.Feeds;
using FikaAmazonAPI.ConstructFeed.Messages;
using FikaAmazonAPI.Helpers;

namespace FikaAmazonAPI.Services
{
    /// <summary>Feeds are stored as files named by their feed id and are done at once.</summary>
    public class FeedService
    {
        /// <summary>Environment variable naming the folder the submitted feeds go to.</summary>
        public const string FeedsVariable = "PRICEPARSER_AMAZON_FEEDS";

        private static string FeedsFolder()
        {
            var folder = Environment.GetEnvironmentVariable(FeedsVariable);
            return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "amazon-feeds") : folder;
        }

        private static string FeedPath(string feedId) => Path.Combine(FeedsFolder(), feedId + ".json");

        /// <summary>Writes the feed document to the feeds folder and returns its feed id.</summary>
        public string SubmitFeed(string feedContent, Constants.FeedType feedType, List<string>? marketPlaceIds = null,
            Dictionary<string, string>? feedOptions = null, Constants.ContentType contentType = Constants.ContentType.JSON,
            Constants.ContentFormate contentFormate = Constants.ContentFormate.AutoDetect)
        {
            MarketData.Load();
            var feedId = DateTime.UtcNow.ToString("yyyyMMddHHmmss") + "-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(FeedsFolder());
            File.WriteAllText(FeedPath(feedId), feedContent);
            return feedId;
        }

        /// <summary>
        /// A stored feed is processed at once; its result document is the stored feed. With a feed
        /// status in the data, the feed ends in that status without a result document.
        /// </summary>
        public Feed GetFeed(string feedId)
        {
            var status = MarketData.Load().FeedStatus;
            if (!File.Exists(FeedPath(feedId)))
                throw new ArgumentException("Unknown feed " + feedId);
            return status != null ? new Feed { ProcessingStatus = Enum.Parse<Feed.ProcessingStatusEnum>(status) }
                : new Feed { ProcessingStatus = Feed.ProcessingStatusEnum.DONE, ResultFeedDocumentId = feedId };
        }

        /// <summary>The text of the stored feed document.</summary>
        public string GetFeedDocument(string feedDocumentId)
        {
            MarketData.Load();
            return File.ReadAllText(FeedPath(feedDocumentId));
        }
    }
}

namespace FikaAmazonAPI.AmazonSpApiSDK.Models.Feeds
{
    /// <summary>State of a submitted feed.</summary>
    public class Feed
    {
        public enum ProcessingStatusEnum { CANCELLED, DONE, FATAL, INPROGRESS }

        public ProcessingStatusEnum? ProcessingStatus { get; set; }
        public string? ResultFeedDocumentId { get; set; }
    }
}

namespace FikaAmazonAPI.ConstructFeed.Messages
{
    /// <summary>A new price for one SKU.</summary>
    public class PriceMessage
    {
        public string SKU { get; set; } = "";
        public StandardPrice? StandardPrice { get; set; }
    }

    /// <summary>Amount and currency code (e.g. "EUR").</summary>
    public class StandardPrice
    {
        public string currency { get; set; } = "";
        public decimal Value { get; set; }
    }
}

namespace FikaAmazonAPI.ConstructFeed
{
    /// <summary>
    /// Builds a JSON_LISTINGS_FEED document: a header with the seller id, and per price message a
    /// PATCH that replaces the SKU's purchasable_offer with the new price.
    /// </summary>
    public class ConstructJSONFeedService
    {
        private readonly string _sellerId;
        private readonly string _version;
        private readonly string _language;
        private readonly List<object> _messages = new();

        public ConstructJSONFeedService(string sellerId, string messageTypeVersion = "2.0", string language = "en_US")
        {
            _sellerId = sellerId;
            _version = messageTypeVersion;
            _language = language;
        }

        public void AddPriceMessage(IList<PriceMessage> messages)
        {
            foreach (var message in messages)
                _messages.Add(new Dictionary<string, object>
                {
                    ["messageId"] = _messages.Count + 1,
                    ["sku"] = message.SKU,
                    ["operationType"] = "PATCH",
                    ["productType"] = "PRODUCT",
                    ["patches"] = new[]
                    {
                        new Dictionary<string, object>
                        {
                            ["op"] = "replace",
                            ["path"] = "/attributes/purchasable_offer",
                            ["value"] = new[]
                            {
                                new Dictionary<string, object>
                                {
                                    ["currency"] = message.StandardPrice?.currency ?? "",
                                    ["our_price"] = new[] { new { schedule = new[] { new { value_with_tax = message.StandardPrice?.Value ?? 0 } } } }
                                }
                            }
                        }
                    }
                });
        }

        public string GetJSON() => JsonSerializer.Serialize(new
        {
            header = new { sellerId = _sellerId, version = _version, issueLocale = _language },
            messages = _messages
        });
    }
}
