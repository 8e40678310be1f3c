/*
 * Marketplace numbers as stored in ProjectSettings.Marketplace, in the numbering of
 * UseFullMethods.GetMarketplaceID.
 */
namespace PriceParser.Model
{
    public static class MarketplaceNames
    {
        public const int Amazon_AmazonDe = 1;
        public const int Amazon_AmazonFr = 2;
        public const int Amazon_AmazonEs = 3;
        public const int Amazon_AmazonIt = 4;
        public const int Amazon_AmazonUk = 5;
        public const int Amazon_AmazonUsa = 6;
        public const int Amazon_AmazonNl = 16;
        public const int Amazon_AmazonSe = 17;
        public const int Amazon_AmazonPl = 18;
        public const int Amazon_AmazonBe = 19;
        public const int Amazon_AmazonIe = 20;
    }
}
