/*
 * Pairs this model's Product with the ItemOffersResponse pricing result from the FikaAmazonAPI
 * SP-API client, so one object carries both.
 */
using FikaAmazonAPI.AmazonSpApiSDK.Models.ProductPricing;

namespace PriceParser.Model
{
    public class MappingProductResponse
    {
        public Product Product { get; set; }
        public ItemOffersResponse ProductPricingOffersResponse { get; set; }
    }
}
