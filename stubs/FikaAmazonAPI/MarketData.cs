/*
 * Stand-in for the FikaAmazonAPI SP-API client, answering from the local data file: the file's
 * format and its loading. The environment variable PRICEPARSER_AMAZON_DATA names a JSON file
 * holding the seller's id, own listings, competitor offers per ASIN and images per ASIN, and
 * optionally the status that every report or feed ends in (e.g. CANCELLED).
 */
using System.Text.Json;

namespace FikaAmazonAPI.Helpers
{
    /// <summary>The local marketplace data: what the services answer from.</summary>
    public class MarketData
    {
        /// <summary>Environment variable naming the data file.</summary>
        public const string DataVariable = "PRICEPARSER_AMAZON_DATA";

        /// <summary>The seller's own id: own listings appear among the offers under it.</summary>
        public string SellerId { get; set; } = "";
        public List<ListingData> Listings { get; set; } = new();
        /// <summary>Competitor offers by ASIN.</summary>
        public Dictionary<string, List<OfferData>> Offers { get; set; } = new();
        /// <summary>Image links by ASIN.</summary>
        public Dictionary<string, List<string>> Images { get; set; } = new();
        /// <summary>Status every report ends with instead of DONE, e.g. "CANCELLED" (no document).</summary>
        public string? ReportStatus { get; set; }
        /// <summary>Status every feed ends with instead of DONE, e.g. "CANCELLED" (no result document).</summary>
        public string? FeedStatus { get; set; }

        /// <summary>
        /// Reads the file the variable names, on every call. Without the variable there is no
        /// access, as with Amazon when no token is granted.
        /// </summary>
        public static MarketData Load()
        {
            var path = Environment.GetEnvironmentVariable(DataVariable);
            if (string.IsNullOrEmpty(path))
                throw new InvalidOperationException("Error getting LWA Access Token");
            return JsonSerializer.Deserialize<MarketData>(File.ReadAllText(path),
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip }) ?? new MarketData();
        }
    }

    /// <summary>One own listing (a row of the listings report; if active, an own offer).</summary>
    public class ListingData
    {
        public string Sku { get; set; } = "";
        public string Asin { get; set; } = "";
        public string Title { get; set; } = "";
        public decimal Price { get; set; }
        public decimal Shipping { get; set; }
        public int Quantity { get; set; }
        /// <summary>"Active" or "Inactive".</summary>
        public string Status { get; set; } = "Active";
        /// <summary>"DEFAULT" (seller ships) or "AMAZON_EU", "AMAZON_NA" ... (FBA).</summary>
        public string FulfillmentChannel { get; set; } = "DEFAULT";
        /// <summary>"New" or "Used".</summary>
        public string Condition { get; set; } = "New";
        public string OpenDate { get; set; } = "";
        public bool BuyBoxWinner { get; set; }
        public int ShippingMaxHours { get; set; }

        public bool IsActive => Status.Equals("Active", StringComparison.OrdinalIgnoreCase);
        public bool IsFba => FulfillmentChannel.Contains("AMAZON", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>One competitor offer on an ASIN.</summary>
    public class OfferData
    {
        public string SellerId { get; set; } = "";
        public decimal Price { get; set; }
        public decimal Shipping { get; set; }
        public bool Fba { get; set; }
        public bool BuyBoxWinner { get; set; }
        public int ShippingMaxHours { get; set; }
        /// <summary>Positive feedback in percent; absent for a seller just launched.</summary>
        public double? FeedbackRating { get; set; }
        /// <summary>"New" or "Used".</summary>
        public string Condition { get; set; } = "New";
    }
}
