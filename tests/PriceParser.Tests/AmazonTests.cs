using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.Json;
using FikaAmazonAPI;
using FikaAmazonAPI.Utils;
using PriceParser.Helpers;
using PriceParser.Model;
using PriceParser.Model.Enums;
using PriceParser.Parser;
using Xunit;

namespace PriceParser.Tests;

/// <summary>
/// The Amazon part against the SP-API stand-in. Every test here sets the process-wide variables
/// PRICEPARSER_AMAZON_DATA / PRICEPARSER_AMAZON_FEEDS, so they all stay in this one class (xunit
/// runs the tests of one class one after another).
/// </summary>
public class AmazonTests
{
    private const string Seller = "A1OWNSELLER0001";

    private static object Listing(string sku, string asin, decimal price, decimal shipping = 0, bool buyBox = false,
        string channel = "DEFAULT", string status = "Active", string condition = "New", int quantity = 5) =>
        new { sku, asin, title = "Item " + sku, price, shipping, quantity, status, fulfillmentChannel = channel, condition, buyBoxWinner = buyBox };

    /// <summary>A competitor offer; no rating means a seller who has just launched.</summary>
    private static object Offer(string sellerId, decimal price, decimal shipping = 0, bool fba = false, int hours = 0, double? rating = null) =>
        new { sellerId, price, shipping, fba, shippingMaxHours = hours, feedbackRating = rating };

    /// <summary>
    /// Writes the marketplace data file and points the stand-in at it and at a fresh feeds folder;
    /// a report or feed status makes every report or feed end in it, without a document.
    /// </summary>
    private static void UseData(object[] listings, Dictionary<string, object[]> offers = null, string reportStatus = null, string feedStatus = null)
    {
        var path = TestEnvironment.NewFile(".json");
        File.WriteAllText(path, JsonSerializer.Serialize(new { sellerId = Seller, listings, offers = offers ?? new(), reportStatus, feedStatus }));
        Environment.SetEnvironmentVariable("PRICEPARSER_AMAZON_DATA", path);
        Environment.SetEnvironmentVariable("PRICEPARSER_AMAZON_FEEDS", TestEnvironment.NewFile(""));
    }

    private static AmazonConnection Connection(int marketplace = 1) => new(new AmazonCredential
    {
        RefreshToken = "token",
        MarketPlace = MarketPlace.GetMarketPlaceByID(UseFullMethods.GetMarketplaceID(marketplace))
    });

    /// <summary>
    /// Global rules: standard products compare with FBA offers, else with any; FBA products with
    /// the lowest offer generally; only 0-2 days delivery and 90 %+ or just launched sellers.
    /// </summary>
    private static ProjectSettings Settings() => new()
    {
        TraderID = Seller, Marketplace = 1,
        StandardWithFBA = true, StandardWithStandardWhenNoFBA = true, FBAWithLowestGenerally = true,
        PriceDifferenceStdStd = 0.10m, PriceDifferenceFBAStd = 0.10m, PriceDifferenceFBAFBA = 0.10m, PriceDifferenceStdFBA = 1m,
        PriceDifferenceTypeStdStd = "€", PriceDifferenceTypeFBAStd = "€", PriceDifferenceTypeFBAFBA = "€", PriceDifferenceTypeStdFBA = "€",
        PriceRuleMaxPriceOnSoleSeller = true, NoChangeOnBuyBox = true,
        ConsiderDeliveryTime0To2 = true, ConsiderRating98To100 = true, ConsiderRating95To97 = true, ConsiderRating90To94 = true,
        ConsiderSellerJustLaunched = true, ExportNo0NewPrice = true
    };

    /// <summary>A product with a price rule made from prices, as the price-rule import and the min/max dialog make it.</summary>
    private static Product WithDetails(string sku, string asin, decimal min = 10, decimal max = 20, bool fba = false, decimal middle = 15) => new()
    {
        cSellerSKU = sku, Asin = asin, Condition = "New", FBA = fba,
        ProductDetails = new ProductDetail(asin, sku, min, max, middle, 0)
    };

    /// <summary>Runs the comparison as the view models do and returns the reported steps.</summary>
    private static List<double> Compare(params Product[] products)
    {
        var steps = new List<double>();
        var api = new AmazonSpApiCompareProducts(Settings(), new Shipping { ShippingAPIChecked = true }, "0,1",
            new ObservableCollection<Product>(products), TestEnvironment.Root, Connection());
        api.ChangeProcentEvent += (_, e) => { lock (steps) steps.Add(e.Steps); };
        api.StartParsing(false);
        for (var waited = 0; !api.ParsingFinished && waited < 60_000; waited += 100)
            Thread.Sleep(100);
        Assert.True(api.ParsingFinished);
        return steps;
    }

    [Fact]
    public void ComparisonSetsNewPricesByTheRules()
    {
        UseData(
            new[]
            {
                Listing("cheap", "B1", 12.50m, 3.90m), Listing("min", "B2", 12.50m), Listing("max", "B3", 12m),
                Listing("sole", "B4", 12m), Listing("buybox", "B5", 12m, buyBox: true), Listing("filters", "B6", 14m),
                Listing("fba", "B7", 12m, channel: "AMAZON_EU")
            },
            new()
            {
                ["B1"] = new[] { Offer("C1", 11.90m, 3.90m) },
                ["B2"] = new[] { Offer("C1", 8m) },
                ["B3"] = new[] { Offer("C1", 30m) },
                ["B5"] = new[] { Offer("C1", 11m) },
                // 9.00 delivers in 4 days and 10.00 is rated 85 %: both filtered out.
                ["B6"] = new[] { Offer("C1", 9m, hours: 96), Offer("C2", 10m, rating: 85), Offer("C3", 12m) },
                ["B7"] = new[] { Offer("C1", 10m), Offer("C2", 11m, fba: true) },
            });
        // LowestPriceSellerFBA is stored with the product: a value left from an earlier run must not
        // choose the std-vs-FBA margin (1.00) when the cheapest offer now is a standard one.
        var cheap = WithDetails("cheap", "B1");
        cheap.LowestPriceSellerFBA = true;
        var products = new[]
        {
            cheap, WithDetails("min", "B2"), WithDetails("max", "B3"), WithDetails("sole", "B4"), WithDetails("buybox", "B5"),
            WithDetails("filters", "B6"), WithDetails("fba", "B7", min: 5, fba: true)
        };

        Assert.Equal(-1, Compare(products).Last());

        var bySku = products.ToDictionary(p => p.cSellerSKU);
        Assert.Equal((12.50m, 3.90m, 11.90m), (cheap.MyPrice, cheap.MyShipping, cheap.LowestPrice));
        Assert.Equal(11.80m, cheap.NewPrice); // 11.90 + 3.90 - 3.90 - 0.10
        Assert.Equal(10m, bySku["min"].NewPrice); // 7.90 kept at the minimum
        Assert.Equal(20m, bySku["max"].NewPrice); // 29.90 kept at the maximum
        Assert.True(bySku["sole"].SoleSeller);
        Assert.Equal(20m, bySku["sole"].NewPrice); // sole seller: max price
        Assert.True(bySku["buybox"].BuyBox);
        Assert.Equal((0m, false), (bySku["buybox"].NewPrice, bySku["buybox"].Synchronize)); // no change on buy box
        Assert.Equal((12m, 11.90m), (bySku["filters"].LowestPrice, bySku["filters"].NewPrice));
        Assert.Equal(9.90m, bySku["fba"].NewPrice); // FBA with the lowest generally: the standard 10.00
        Assert.All(products.Where(p => p.NewPrice != 0), p => Assert.True(p.Synchronize));
    }

    [Fact]
    public void ComparisonTakesAPriceLimitOf0AsUnset()
    {
        UseData(new[] { Listing("none", "B1", 12m), Listing("solemin", "B2", 12m), Listing("solemiddle", "B3", 12m), Listing("nomax", "B4", 12m) },
            new() { ["B4"] = new[] { Offer("C1", 11m) } });
        var none = WithDetails("none", "B1", min: 0, max: 0, middle: 0);
        var soleMin = WithDetails("solemin", "B2", max: 0);
        soleMin.ProductDetails.UseProductSpecificSettings = soleMin.ProductDetails.MinPriceOnSoleSeller = true;
        var soleMiddle = WithDetails("solemiddle", "B3", min: 0, max: 0, middle: 0);
        soleMiddle.ProductDetails.UseProductSpecificSettings = soleMiddle.ProductDetails.MiddlePriceOnSoleSeller = true;
        var noMax = WithDetails("nomax", "B4", min: 5, max: 0);

        Assert.Equal(-1, Compare(none, soleMin, soleMiddle, noMax).Last());

        // No price is synced as 0: a rule without limits changes nothing, a missing maximum cuts nothing.
        Assert.Equal((0m, false), (none.NewPrice, none.Synchronize));
        Assert.Equal((10m, true), (soleMin.NewPrice, soleMin.Synchronize)); // sole seller: the minimum
        Assert.Equal((0m, false), (soleMiddle.NewPrice, soleMiddle.Synchronize));
        Assert.Equal((10.90m, true), (noMax.NewPrice, noMax.Synchronize)); // 11 - 0.10
    }

    [Fact]
    public void ComparisonAsksGetPricingWhenTheOwnOfferIsNotAmongTheFirst20()
    {
        UseData(new[] { Listing("own", "B1", 25m, 2m) },
            new() { ["B1"] = Enumerable.Range(5, 20).Select(price => Offer("C" + price, price, rating: 99)).ToArray() });
        var product = WithDetails("own", "B1", min: 4, max: 30);

        Assert.Equal(-1, Compare(product).Last());

        Assert.Equal((25m, 2m), (product.MyPrice, product.MyShipping));
        Assert.Equal((4m, true), (product.NewPrice, product.Synchronize)); // 5 - 2 - 0.10 kept at the minimum 4
    }

    [Fact]
    public void ComparisonWithoutAccessEndsWithMinus3()
    {
        Environment.SetEnvironmentVariable("PRICEPARSER_AMAZON_DATA", null);
        var product = WithDetails("own", "B1");

        Assert.Equal(-3, Compare(product).Last());
        Assert.Equal((0m, false), (product.NewPrice, product.Synchronize));
    }

    [Fact]
    public void ImportReadsActiveAllAndCompactListingReports()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        UseData(new[]
        {
            Listing("SKU-1", "B1", 1234.50m, quantity: 7),
            Listing("SKU-2", "B2", 9.99m, channel: "AMAZON_EU", status: "Inactive", condition: "Used", quantity: 3),
            Listing("SKU-3", "B3", 5m, quantity: 0),
        });
        var cts = new CancellationTokenSource();
        ObservableCollection<Product> Import(int marketplace, ImportMode mode) =>
            AmazonService.ImportDataFromAmazon(Connection(marketplace), Settings(), marketplace, null, ref cts, TestEnvironment.Root, mode);

        // Active listings with stock only.
        var active = Assert.Single(Import(1, ImportMode.MissingPrices));
        Assert.Equal(("Item SKU-1", "SKU-1", "B1", 1234.50m, 7, "New", false),
            (active.Name, active.cSellerSKU, active.Asin, active.MyPrice, active.Quantity, active.Condition, active.FBA));

        var all = Import(1, ImportMode.AmazonImportNew);
        Assert.Equal(new[] { "SKU-1", "SKU-2", "SKU-3" }, all.Select(p => p.cSellerSKU));
        Assert.Equal(("B2", 9.99m, 3, "Used", true), (all[1].Asin, all[1].MyPrice, all[1].Quantity, all[1].Condition, all[1].FBA));

        // Marketplace 2 (France) delivers the compact layout.
        var compact = Import(2, ImportMode.AmazonImportNew);
        Assert.Equal(new[] { "B1", "B2", "B3" }, compact.Select(p => p.Asin));
        Assert.Equal(("SKU-2", 9.99m, 3, true), (compact[1].cSellerSKU, compact[1].MyPrice, compact[1].Quantity, compact[1].FBA));
    }

    [Fact]
    public void ImportEndsOnACancelledReportAndWhenCancelled()
    {
        var cts = new CancellationTokenSource();
        Task<ObservableCollection<Product>> Import() => Task.Run(() =>
            AmazonService.ImportDataFromAmazon(Connection(), Settings(), 1, null, ref cts, TestEnvironment.Root, ImportMode.AmazonImportNew));

        // Amazon cancels a report that has no data: no document will come, the import fails.
        UseData(new[] { Listing("SKU-1", "B1", 5m) }, reportStatus: "CANCELLED");
        var cancelledReport = Import();
        Assert.Equal(0, Task.WaitAny(cancelledReport, Task.Delay(10_000)));
        Assert.True(cancelledReport.IsFaulted);

        // Cancel on the wait screen ends the wait for a report still in progress; nothing is imported.
        UseData(new[] { Listing("SKU-1", "B1", 5m) }, reportStatus: "INPROGRESS");
        cts.Cancel();
        var cancelled = Import();
        Assert.Equal(0, Task.WaitAny(cancelled, Task.Delay(10_000)));
        Assert.Null(cancelled.Result);
    }

    [Fact]
    public void ExportFailsWhenAmazonCancelsTheFeed()
    {
        UseData(Array.Empty<object>(), feedStatus: "CANCELLED");
        var products = new ObservableCollection<Product> { new() { cSellerSKU = "A", MyPrice = 12.50m, NewPrice = 11.80m, Synchronize = true } };

        var export = Task.Run(() => AmazonService.ExportToAmazon(Connection(), Settings(), Seller, "", products));

        Assert.Equal(0, Task.WaitAny(export, Task.Delay(10_000)));
        Assert.True(export.IsFaulted);
    }

    [Fact]
    public void ExportUploadsMarkedPricesInTheMarketplacesCurrency()
    {
        UseData(Array.Empty<object>());
        var products = new ObservableCollection<Product>
        {
            new() { cSellerSKU = "A", MyPrice = 12.50m, NewPrice = 11.80m, Synchronize = true },
            new() { cSellerSKU = "B", MyPrice = 12.50m, NewPrice = 9m },
            new() { cSellerSKU = "C", MyPrice = 12.50m, Synchronize = true }, // no new price: left out
        };

        for (var marketplace = 1; marketplace <= 20; marketplace++)
        {
            var folder = TestEnvironment.NewFile("");
            Environment.SetEnvironmentVariable("PRICEPARSER_AMAZON_FEEDS", folder);
            var settings = Settings();
            settings.Marketplace = marketplace;

            AmazonService.ExportToAmazon(Connection(marketplace), settings, Seller, "", products);

            var feed = JsonDocument.Parse(File.ReadAllText(Assert.Single(Directory.GetFiles(folder)))).RootElement;
            Assert.Equal(Seller, feed.GetProperty("header").GetProperty("sellerId").GetString());
            var message = Assert.Single(feed.GetProperty("messages").EnumerateArray());
            var offer = message.GetProperty("patches")[0].GetProperty("value")[0];
            Assert.Equal("A", message.GetProperty("sku").GetString());
            Assert.Equal(11.80m, offer.GetProperty("our_price")[0].GetProperty("schedule")[0].GetProperty("value_with_tax").GetDecimal());
            var currency = MarketPlace.GetMarketPlaceByID(UseFullMethods.GetMarketplaceID(marketplace))!.Currency.ToString();
            Assert.Equal((marketplace, currency), (marketplace, offer.GetProperty("currency").GetString()));
        }
    }
}
