/*
 * Stand-in for the FikaAmazonAPI SP-API client, answering from the local data file: marketplaces
 * with their currencies, the request constants and the currency codes.
 */
using FikaAmazonAPI.ConstructFeed.BaseXML;

namespace FikaAmazonAPI.Utils
{
    /// <summary>One Amazon marketplace: its public ID and its currency.</summary>
    public class MarketPlace
    {
        private static readonly MarketPlace[] All =
        {
            new("A1PA6795UKMFR9", BaseCurrencyCode.EUR), // DE
            new("A13V1IB3VIYZZH", BaseCurrencyCode.EUR), // FR
            new("A1RKKUPIHCS9HS", BaseCurrencyCode.EUR), // ES
            new("APJ6JRA9NG5V4", BaseCurrencyCode.EUR), // IT
            new("A1F83G8C2ARO7P", BaseCurrencyCode.GBP), // UK
            new("ATVPDKIKX0DER", BaseCurrencyCode.USD), // US
            new("A39IBJ37TRP1C6", BaseCurrencyCode.AUD), // AU
            new("A2Q3Y263D00KWC", BaseCurrencyCode.BRL), // BR
            new("A2EUQ1WTGCTBG2", BaseCurrencyCode.CAD), // CA
            new("AAHKV2X7AFYLW", BaseCurrencyCode.CNY), // CN
            new("A21TJRUUN4KGV", BaseCurrencyCode.INR), // IN
            new("A1VC38T7YXB528", BaseCurrencyCode.JPY), // JP
            new("A1AM78C64UM0Y8", BaseCurrencyCode.MXN), // MX
            new("A33AVAJ2PDY3EV", BaseCurrencyCode.TRY), // TR
            new("A2VIGQ35RCS4UG", BaseCurrencyCode.AED), // AE
            new("A1805IZSGTT6HS", BaseCurrencyCode.EUR), // NL
            new("A2NODRKZP88ZB9", BaseCurrencyCode.SEK), // SE
            new("A1C3SOZRARQ6R3", BaseCurrencyCode.PLN), // PL
            new("AMEN7PMS3EDWL", BaseCurrencyCode.EUR), // BE
            new("A28R8C7NBKEWEA", BaseCurrencyCode.EUR), // IE
        };

        private MarketPlace(string id, BaseCurrencyCode currency)
        {
            ID = id;
            Currency = currency;
        }

        public string ID { get; }
        public BaseCurrencyCode Currency { get; }

        /// <summary>The marketplace with this ID, or null for an unknown ID.</summary>
        public static MarketPlace? GetMarketPlaceByID(string id) => All.FirstOrDefault(m => m.ID == id);
    }

    /// <summary>Marketplace IDs of a report request.</summary>
    public class MarketplaceIds : List<string> { }
}

namespace FikaAmazonAPI.Utils.Constants
{
    public enum CustomerType { Consumer }
    public enum ItemCondition { New, Used }
    public enum IncludedData { Images }
}

namespace FikaAmazonAPI.ConstructFeed.BaseXML
{
    /// <summary>Currency codes of the marketplaces and of price messages.</summary>
    public enum BaseCurrencyCode { AED, AUD, BRL, CAD, CNY, DKK, EUR, GBP, INR, JPY, MXN, PLN, SEK, SGD, TRY, USD }
}
