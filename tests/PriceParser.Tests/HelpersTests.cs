using PriceParser.DBSQLite;
using PriceParser.Helpers;
using PriceParser.Model;
using PriceParser.Model.Enums;
using PriceParser.Resources;
using Xunit;

namespace PriceParser.Tests;

[Collection("General database")]
public class HelpersTests
{
    private static Product WithDetails(string sku, decimal min, decimal max, decimal middle, bool optimize = true) =>
        new Product { cSellerSKU = sku, ProductDetails = new ProductDetail { MinPrice = min, MaxPrice = max, MiddlePrice = middle, OptimizeProduct = optimize } };

    [Fact]
    public void PlausibilityCheckReportsErrorsWarningsAndInfos()
    {
        var results = PausibilityCheck.CheckMinMaxMiddlePrice(new List<Product>
        {
            WithDetails("ok", 10, 20, 15),
            WithDetails("nomiddle", 10, 20, 0),
            WithDetails("inverted", 12, 10, 0),
            WithDetails("unset", 0, 0, 0, optimize: false),
            WithDetails("order", 10, 20, 25),
            new Product { cSellerSKU = "nodetails" },
        });

        ILookup<string, ResultTypsPlausibilityCheck> bySku = results.ToLookup(r => r.Sku, r => r.Typ);
        Assert.Empty(bySku["ok"]);
        Assert.Empty(bySku["nodetails"]);
        Assert.Equal(new[] { ResultTypsPlausibilityCheck.Warning }, bySku["nomiddle"]);
        Assert.Equal(new[] { ResultTypsPlausibilityCheck.Warning, ResultTypsPlausibilityCheck.Error }, bySku["inverted"]);
        Assert.Equal(new[] { ResultTypsPlausibilityCheck.Info, ResultTypsPlausibilityCheck.Error, ResultTypsPlausibilityCheck.Error }, bySku["unset"]);
        Assert.Equal(new[] { ResultTypsPlausibilityCheck.Error }, bySku["order"]);
    }

    [Fact]
    public void LogsAreSavedToTheGeneralDatabaseAndSurviveAReload()
    {
        Logging.InitializeLog();
        Logging.WriteLog(new InvalidOperationException("outer", new ArgumentException("inner")), 2, "Shop", "c1", "c2", "c3");
        Logging.WriteLog(null, LogTyp.Error, "Shop", "only a comment");
        Logging.WriteLog("Daten importiert", "Shop", "3 Produkte");
        Logging.WriteLog("Shop", "/tmp/shop.pp5db", "Upload", 7);
        Logging.SaveLog();
        Logging.WriteLog("unsaved", "Shop", "still here after the second initialisation");
        Logging.InitializeLog();

        var general = new PriceParserDBGeneral(false);
        var error = general.GetAllErrors().Single(e => e.Comment1 == "c1");
        Assert.Equal((2, "System.InvalidOperationException", "outer", "inner"), (error.Level, error.ExceptionTyp, error.ExceptionText, error.Exception2Text));
        Assert.Contains(general.GetAllErrors(), e => e.Comment1 == "only a comment" && e.Level == 1 && e.ExceptionTyp == null);
        Assert.Contains(general.GetAllAutoProcessActions(), e => e.ExportID == 7 && e.ProjectPath == "/tmp/shop.pp5db");
        Assert.Single(general.GetAllActions(), a => a.Action == "Daten importiert");
        Assert.Single(Logging.ActionLogEntries, a => a.Action == "unsaved");
        Assert.Contains(Logging.LogEntries, e => e.Comment1 == "c1" && e.ID != 0);
    }

    [Fact]
    public void StoredUploadRoundTripsThroughCompression()
    {
        string text = "sku\tprice\nSKU-1\t12,50\nÄÖÜ\t1";
        byte[] stored = UseFullMethods.Compress(UseFullMethods.StringToByteArray(text));
        Assert.Equal(text, UseFullMethods.ByteArrayToString(UseFullMethods.Decompress(stored)));
    }

    [Fact]
    public void AutoProcessPeriodTakesTheFirstFlagSetAndDefaultsToADay()
    {
        Assert.Equal(TimeSpan.FromMinutes(15), UseFullMethods.GetTimeSpanForPeriod(new AutoProcessSettings { Period1 = true, Period3 = true }));
        Assert.Equal(TimeSpan.FromHours(24), UseFullMethods.GetTimeSpanForPeriod(new AutoProcessSettings { Period7 = true }));
        Assert.Equal(TimeSpan.FromDays(1), UseFullMethods.GetTimeSpanForPeriod(new AutoProcessSettings()));
    }

    [Fact]
    public void MarketplaceNumbersMapToIdsAndNames()
    {
        Assert.Equal(Marketplaces.MarketplaceUSA, UseFullMethods.GetMarketplaceID(MarketplaceNames.Amazon_AmazonUsa));
        Assert.Equal("ATVPDKIKX0DER", UseFullMethods.GetMarketplaceID(6));
        Assert.Equal("A28R8C7NBKEWEA", UseFullMethods.GetMarketplaceID(20));
        Assert.Equal("Irland", UseFullMethods.GetMarketplaceName(20));
        Assert.Equal(Marketplaces.MarketplaceGermany, UseFullMethods.GetMarketplaceID(0));
        Assert.Equal("Deutschland", UseFullMethods.GetMarketplaceName(99));
    }

    [Fact]
    public void VersionsCompareByTheirParts()
    {
        Assert.True(VersionHelper.SameVersions("5.1.0.2", "5.1.0.2"));
        Assert.False(VersionHelper.SameVersions("1.2", "1.2.0"));
        Assert.True(VersionHelper.SameVersions("beta", "BETA"));
        Assert.Equal("5.01.10", VersionHelper.CreateCompleteVersion("5.1.10"));
        Assert.True(VersionHelper.IsNewerVersion("5.10.0.0", "5.9.02.03"));
        Assert.False(VersionHelper.IsNewerVersion("5.9.2.3", "5.10.0.0"));
    }
}
