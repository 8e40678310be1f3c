/*
 * Stand-in for the FikaAmazonAPI SP-API client, answering from the local data file: the offers on
 * an item (competitor offers plus the seller's own active listings) and the seller's own prices.
 */
using FikaAmazonAPI.AmazonSpApiSDK.Models.ProductPricing;
using FikaAmazonAPI.Helpers;
using FikaAmazonAPI.Parameter.ProductPricing;
using FikaAmazonAPI.Utils.Constants;

namespace FikaAmazonAPI.AmazonSpApiSDK.Services
{
    /// <summary>
    /// Offers come as Amazon gives them: of the asked condition, lowest landed price (price plus
    /// shipping) first, at most 20, the seller's own offers among them.
    /// </summary>
    public class ProductPricingService
    {
        private const int MaxOffers = 20;
        private readonly AmazonConnection _connection;

        internal ProductPricingService(AmazonConnection connection) => _connection = connection;

        /// <summary>One response per request, in order; an unknown SKU gets a null Payload.</summary>
        public GetBatchOffersResponse GetListingOffersBatch(ParameterGetListingOffersBatchRequest request)
        {
            var data = MarketData.Load();
            var response = new GetBatchOffersResponse();
            foreach (var query in request.ParameterGetListingOffers.Select(r => r.QueryParams))
            {
                var listing = data.Listings.FirstOrDefault(l => l.Sku == query.SellerSKU);
                response.Responses.Add(new ItemOffersResponse
                {
                    Body = new GetOffersResponse
                    {
                        Payload = listing == null ? null : new GetOffersResult
                        {
                            SKU = listing.Sku,
                            Offers = FindOffers(data, listing.Asin, query.ItemCondition, query.MarketplaceId)
                        }
                    }
                });
            }
            return response;
        }

        /// <summary>The offers on an ASIN.</summary>
        public GetOffersResult GetItemOffers(ParameterGetItemOffers request)
        {
            var data = MarketData.Load();
            return new GetOffersResult { Offers = FindOffers(data, request.Asin, request.ItemCondition, request.MarketplaceId) };
        }

        /// <summary>The seller's own active offers per ASIN; Offers is null where there are none.</summary>
        public List<Price> GetPricing(ParameterGetPricing request)
        {
            var data = MarketData.Load();
            var currency = Currency(request.MarketplaceId);
            return request.Asins.Select(asin =>
            {
                var own = data.Listings.Where(l => l.IsActive && l.Asin == asin).Select(l => new OfferType
                {
                    BuyingPrice = new PriceType { ListingPrice = Money(l.Price, currency), Shipping = Money(l.Shipping, currency) }
                }).ToList();
                return new Price { ASIN = asin, Product = new PricingProduct { Offers = own.Count > 0 ? own : null } };
            }).ToList();
        }

        private List<OfferDetail> FindOffers(MarketData data, string asin, ItemCondition condition, string? marketplaceId)
        {
            var currency = Currency(marketplaceId);
            bool Matches(string offerCondition) => offerCondition.Equals(condition.ToString(), StringComparison.OrdinalIgnoreCase);

            var own = data.Listings.Where(l => l.IsActive && l.Asin == asin && Matches(l.Condition))
                .Select(l => Offer(data.SellerId, l.Price, l.Shipping, l.IsFba, l.BuyBoxWinner, l.ShippingMaxHours, null, currency));
            var others = data.Offers.GetValueOrDefault(asin, new List<OfferData>()).Where(o => Matches(o.Condition))
                .Select(o => Offer(o.SellerId, o.Price, o.Shipping, o.Fba, o.BuyBoxWinner, o.ShippingMaxHours, o.FeedbackRating, currency));
            return own.Concat(others).OrderBy(o => o.ListingPrice.Amount + o.Shipping.Amount).Take(MaxOffers).ToList();
        }

        private static OfferDetail Offer(string sellerId, decimal price, decimal shipping, bool fba, bool buyBox, int maxHours,
            double? rating, string currency) => new()
        {
            SellerId = sellerId,
            ListingPrice = Money(price, currency),
            Shipping = Money(shipping, currency),
            IsFulfilledByAmazon = fba,
            IsBuyBoxWinner = buyBox,
            ShippingTime = new DetailedShippingTimeType { MaximumHours = maxHours },
            SellerFeedbackRating = rating == null ? null : new SellerFeedbackType { SellerPositiveFeedbackRating = rating }
        };

        private static MoneyType Money(decimal amount, string currency) => new() { Amount = amount, CurrencyCode = currency };

        private string Currency(string? marketplaceId) => _connection.FindMarketPlace(marketplaceId)?.Currency.ToString() ?? "";
    }
}

namespace FikaAmazonAPI.AmazonSpApiSDK.Models.ProductPricing
{
    public enum HttpMethodEnum { GET }

    /// <summary>One request of a batch.</summary>
    public class ListingOffersRequest
    {
        public HttpMethodEnum HttpMethod { get; set; }
        public ParameterGetListingOffers QueryParams { get; set; } = new();
    }

    public class GetBatchOffersResponse
    {
        public List<ItemOffersResponse> Responses { get; set; } = new();
    }

    public class ItemOffersResponse
    {
        public GetOffersResponse Body { get; set; } = new();
    }

    public class GetOffersResponse
    {
        /// <summary>Null when the asked SKU is unknown.</summary>
        public GetOffersResult? Payload { get; set; }
    }

    public class GetOffersResult
    {
        public string? SKU { get; set; }
        public List<OfferDetail> Offers { get; set; } = new();
    }

    /// <summary>One seller's offer on an item.</summary>
    public class OfferDetail
    {
        public string SellerId { get; set; } = "";
        public bool? IsFulfilledByAmazon { get; set; }
        public bool? IsBuyBoxWinner { get; set; }
        public MoneyType ListingPrice { get; set; } = new();
        public MoneyType Shipping { get; set; } = new();
        public DetailedShippingTimeType ShippingTime { get; set; } = new();
        /// <summary>Null for a seller without ratings (just launched).</summary>
        public SellerFeedbackType? SellerFeedbackRating { get; set; }
    }

    public class MoneyType
    {
        public decimal? Amount { get; set; }
        public string? CurrencyCode { get; set; }
    }

    public class DetailedShippingTimeType
    {
        public long? MaximumHours { get; set; }
    }

    public class SellerFeedbackType
    {
        /// <summary>Positive feedback in percent.</summary>
        public double? SellerPositiveFeedbackRating { get; set; }
    }

    /// <summary>The seller's own prices on one ASIN (GetPricing).</summary>
    public class Price
    {
        public string? ASIN { get; set; }
        public PricingProduct Product { get; set; } = new();
    }

    /// <summary>The item of a Price with the seller's own offers on it.</summary>
    public class PricingProduct
    {
        public List<OfferType>? Offers { get; set; }
    }

    public class OfferType
    {
        public PriceType BuyingPrice { get; set; } = new();
    }

    public class PriceType
    {
        public MoneyType ListingPrice { get; set; } = new();
        public MoneyType Shipping { get; set; } = new();
    }
}

namespace FikaAmazonAPI.Parameter.ProductPricing
{
    /// <summary>Up to 20 listing-offer requests, one per SKU.</summary>
    public class ParameterGetListingOffersBatchRequest
    {
        public List<ListingOffersRequest> ParameterGetListingOffers { get; set; } = new();
    }

    public class ParameterGetListingOffers
    {
        public string? SellerSKU { get; set; }
        public CustomerType CustomerType { get; set; }
        public ItemCondition ItemCondition { get; set; }
        public string? MarketplaceId { get; set; }
    }

    public class ParameterGetItemOffers
    {
        public string Asin { get; set; } = "";
        public CustomerType CustomerType { get; set; }
        public ItemCondition ItemCondition { get; set; }
        public string? MarketplaceId { get; set; }
    }

    public class ParameterGetPricing
    {
        public List<string> Asins { get; set; } = new();
        public string? MarketplaceId { get; set; }
    }
}
