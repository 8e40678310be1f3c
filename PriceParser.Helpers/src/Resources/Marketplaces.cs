namespace PriceParser.Resources
{
    /// <summary>
    /// Amazon's marketplace IDs, as the SP-API knows them.
    /// </summary>
    public static class Marketplaces
    {
        public const string MarketplaceGermany = "A1PA6795UKMFR9";
        public const string MarketplaceFrance = "A13V1IB3VIYZZH";
        public const string MarketplaceSpain = "A1RKKUPIHCS9HS";
        public const string MarketplaceItaly = "APJ6JRA9NG5V4";
        public const string MarketplaceEngland = "A1F83G8C2ARO7P";
        public const string MarketplaceUSA = "ATVPDKIKX0DER";
        public const string MarketplaceAustralia = "A39IBJ37TRP1C6";
        public const string MarketplaceBrazil = "A2Q3Y263D00KWC";
        public const string MarketplaceCanada = "A2EUQ1WTGCTBG2";
        public const string MarketplaceChina = "AAHKV2X7AFYLW";
        public const string MarketplaceIndia = "A21TJRUUN4KGV";
        public const string MarketplaceJapan = "A1VC38T7YXB528";
        public const string MarketplaceMexico = "A1AM78C64UM0Y8";
        public const string MarketplaceTurkey = "A33AVAJ2PDY3EV";
        public const string MarketplaceUnitedArabEmirates = "A2VIGQ35RCS4UG";
        public const string MarketplaceNetherlands = "A1805IZSGTT6HS";
        public const string MarketplaceSweden = "A2NODRKZP88ZB9";
        public const string MarketplacePoland = "A1C3SOZRARQ6R3";
        public const string MarketplaceBelgium = "AMEN7PMS3EDWL";
        public const string MarketplaceIreland = "A28R8C7NBKEWEA";
    }
}
