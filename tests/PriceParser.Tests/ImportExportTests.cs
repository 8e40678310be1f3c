using System.Collections.ObjectModel;
using PriceParser.Helpers;
using PriceParser.ImportExport;
using PriceParser.Model;
using PriceParser.Model.Enums;
using PriceParser.Resources;
using Xunit;

namespace PriceParser.Tests;

public class ImportExportTests
{
    private static string Write(string text)
    {
        string path = TestEnvironment.NewFile(".csv");
        File.WriteAllText(path, text);
        return path;
    }

    private static ObservableCollection<Product> Import(string text, ImportModeCSV mode, out bool priceRules) =>
        new CSVImport().Import(Write(text), mode, out priceRules);

    private static string[] Lines(string text) => text.ReplaceLineEndings("\n").Split('\n');

    /// <summary>Two products as a comparison leaves them; A-1's NewPrice is set after LowestPrice, as the program does.</summary>
    private static ObservableCollection<Product> TwoProducts()
    {
        var a = new Product { cSellerSKU = "A-1", Asin = "B001", Name = "Widget", MyPrice = 12.50m, LowestPrice = 11.00m, LowestPriceShipping = 2m, Verkaeufer = "Shop", Quantity = 3, Condition = "New", Differenzpreis = 1.50m, DifferenzpreisInProzent = 113.64m, SalesRank = 42, Synchronize = true };
        a.NewPrice = 10.99m;
        var b = new Product { cSellerSKU = "B-2", Asin = "B002", MyPrice = 6m, NewPrice = 5.00m, Quantity = 1, HasProductDetails = true, ProductDetails = new ProductDetail { UseFixedPrice = true, FixedPrice = 9.99m } };
        return new ObservableCollection<Product> { a, b };
    }

    [Fact]
    public void NormalImportReadsColumnsByNameInAnyOrder()
    {
        var p = Assert.Single(Import("Name;ASIN;Artikelnummer;Extra;VKBruttopreis;Kategorie\nWidget;B001;A-1;x;12,50;Tools\n", ImportModeCSV.ImportAsNew, out bool rules));
        Assert.Equal(("A-1", "B001", 12.50m, "Widget", "Tools"), (p.cSellerSKU, p.Asin, p.MyPrice, p.Name, p.Category));
        Assert.False(rules);
    }

    [Fact]
    public void StockImportReadsTheTabSeparatedFile()
    {
        var p = Assert.Single(Import("sku\tasin\tprice\tquantity\nA-1\tB001\t9.99\t7\n", ImportModeCSV.OnlyQuantity, out bool rules));
        Assert.Equal(("A-1", "B001", 9.99m, 7), (p.cSellerSKU, p.Asin, p.MyPrice, p.Quantity));
        Assert.False(rules);
    }

    [Fact]
    public void PriceRuleImportKeepsTheRuleTextsAndReportsPriceRules()
    {
        var p = Assert.Single(Import("Artikelnummer;EKPreis;MinPreis;MaxPreis;MittelPreis\nA-1;5,00;10,00;20,00;15,00\n", ImportModeCSV.PriceRule, out bool rules));
        Assert.Equal(("A-1", "5,00", "10,00", "20,00", "15,00"), (p.cSellerSKU, p.PurchasePrice, p.MinPrice, p.MaxPrice, p.MiddlePrice));
        Assert.True(rules);
    }

    [Fact]
    public void AllDataImportReadsProductsWithPriceRulesAndPrefersThePriceColumn()
    {
        var p = Assert.Single(Import("SKU;Name;ASIN;Preis;Price;Quantity;EKPreis;MinPreis;MaxPreis\nA-1;Widget;B001;1,00;19,99;3;5;10;20\n", ImportModeCSV.OverwriteProductsAndProductDetails, out bool rules));
        Assert.Equal(("A-1", "Widget", "B001", 19.99m, 3, "5", "10", "20"), (p.cSellerSKU, p.Name, p.Asin, p.MyPrice, p.Quantity, p.PurchasePrice, p.MinPrice, p.MaxPrice));
        Assert.True(rules);
    }

    [Theory]
    [InlineData(ImportModeCSV.ImportAsNew, "Artikelnummer;ASIN;Preis")]
    [InlineData(ImportModeCSV.OnlyQuantity, "sku;asin;price;quantity")]
    [InlineData(ImportModeCSV.PriceRule, "SKU;EKPreis;MinPreis")]
    [InlineData(ImportModeCSV.OverwriteProductsAndProductDetails, "SKU;ASIN;Price;EKPreis;MinPreis;MaxPreis")]
    public void ImportRejectsAFileWithoutTheModesRequiredColumns(ImportModeCSV mode, string header)
    {
        var ex = Assert.Throws<InvalidOperationException>(() => Import(header + "\nA-1;B001;1;2;3;4\n", mode, out _));
        Assert.StartsWith("Kein gültiges Dateiformat!", ex.Message);
    }

    [Fact]
    public void ImportsLeaveOutRowsThatDoNotParseAndLogThem()
    {
        var products = Import("Artikelnummer;ASIN;VKBruttopreis;Quantity\nA-1;B001;12,50;1\nDROP-1;B002;1.234,50;1\nDROP-2\nDROP-3;B003;2,50;\nA-4;B004;1,5;2\n", ImportModeCSV.ImportAsNew, out _);
        Assert.Equal(new[] { "A-1", "A-4" }, products.Select(p => p.cSellerSKU));

        var details = new CSVImport().ImportProductDetailsFromPP2(Write("SKU;ASIN;OptimizeProduct\nA-1;B001;True\nDROP-4;B002;vielleicht\nDROP-5\n"), ImportModeCSV.productdetails);
        Assert.Equal("A-1", Assert.Single(details).SKU);

        lock (Logging.LogEntries)
            Assert.All(new[] { "DROP-1;B002;1.234,50;1", "DROP-2", "DROP-3;B003;2,50;", "DROP-4;B002;vielleicht", "DROP-5" },
                row => Assert.Contains(Logging.LogEntries, e => e.Comment1 == "Fehler beim CSV Import bei Zeile: " + row));
    }

    [Fact]
    public void ProductDetailsImportSkipsTheCountLineAndAppliesTheFixedPrice()
    {
        string path = Write("Anzahl Produkte: 2\n"
            + "SKU;ASIN;UseFixedPrice;PurchasePrice;MinPrice;MaxPrice;MiddlePrice;FixedPrice;PriceDifferenceStandard;PriceDifferenceStandardType;PriceRule;ConsiderSeller3Days;MinPriceOnSoleSeller\n"
            + "A-1;B001;False;5,00;10,00;20,00;15,00;0;0,50;Euro;2;True;True\n"
            + "A-2;B002;True;5;10;20;;9,99;;;0;False;False\n");

        var details = new CSVImport().ImportProductDetailsFromPP2(path, ImportModeCSV.productdetails);
        Assert.Equal(2, details.Count);
        var a = details[0];
        Assert.Equal(("A-1", "B001", false, 5m, 10m, 20m, 15m), (a.SKU, a.ASIN, a.OptimizeProduct, a.PurchasePrice, a.MinPrice, a.MaxPrice, a.MiddlePrice));
        Assert.Equal((0.50m, "Euro", 2, true, true), (a.PriceDifferenceStandard, a.PriceDifferenceStandardType, a.PriceRule, a.ConsiderSeller3Days, a.MinPriceOnSoleSeller));
        var b = details[1];
        Assert.Equal((true, 9.99m, 9.99m, 0m), (b.OptimizeProduct, b.MinPrice, b.MaxPrice, b.MiddlePrice));

        Assert.Empty(new CSVImport().ImportProductDetailsFromPP2(path, ImportModeCSV.ImportAsNew));
    }

    [Fact]
    public void StandardExportWritesOneFieldPerHeaderColumn()
    {
        var export = new CSVExport(TwoProducts());
        string[] lines = Lines(export.Export(Marketplaces.MarketplaceGermany, false));
        Assert.Equal(25, lines[0].Split(';').Length);
        Assert.Equal(new[] { "A-1", "B001", "Widget", "12,50", "0", "11,00", "2", "10,99", "Shop", "3", "New", "", "False", "False", "1,50", "113,64", "-0,01", "99,91", "0", "42", "", "False", "\"\"", "\"\"", "\"\"" }, lines[1].Split(';'));
        string[] fixedPrice = lines[2].Split(';');
        Assert.Equal(25, fixedPrice.Length);
        Assert.Equal(new[] { "", "", "9,99" }, fixedPrice[22..]);

        string[] quoted = Lines(export.Export(Marketplaces.MarketplaceGermany, true));
        Assert.StartsWith("\"SKU\";\"ASIN\";", quoted[0]);
        Assert.Equal("\"113,64\"", quoted[1].Split(';')[15]);
    }

    [Fact]
    public void StandardExportPutsMinMaxAndFixedPriceUnderTheirColumns()
    {
        var products = new ObservableCollection<Product>
        {
            new Product { cSellerSKU = "opt", HasProductDetails = true, ProductDetails = new ProductDetail { OptimizeProduct = true, MinPrice = 8m, MaxPrice = 12m, MiddlePrice = 10m } },
            new Product { cSellerSKU = "both", HasProductDetails = true, ProductDetails = new ProductDetail { OptimizeProduct = true, MinPrice = 8m, MaxPrice = 12m, UseFixedPrice = true, FixedPrice = 9.5m } },
        };
        var export = new CSVExport(products);
        string[] lines = Lines(export.Export(Marketplaces.MarketplaceGermany, false));
        Assert.Equal(new[] { "8", "12", "" }, lines[1].Split(';')[22..]);
        Assert.Equal(new[] { "8", "12", "9,5" }, lines[2].Split(';')[22..]);

        string[] quoted = Lines(export.Export(Marketplaces.MarketplaceGermany, true));
        Assert.Equal(new[] { "\"8\"", "\"12\"", "\"\"" }, quoted[1].Split(';')[22..]);
        Assert.Equal(new[] { "\"8\"", "\"12\"", "\"9,5\"" }, quoted[2].Split(';')[22..]);
    }

    [Fact]
    public void StandardExportLeavesOutAProductThatFailsWithoutTouchingTheNextRow()
    {
        var products = TwoProducts();
        products.Insert(1, new Product { cSellerSKU = "broken", HasProductDetails = true });
        string[] lines = Lines(new CSVExport(products).Export(Marketplaces.MarketplaceGermany, false));
        Assert.Equal(new[] { "A-1", "B-2", "" }, lines[1..].Select(l => l.Split(';')[0]));
        Assert.Equal(25, lines[2].Split(';').Length);
    }

    [Fact]
    public void ExportsQuoteTextsThatHoldTheSeparatorOrAQuote()
    {
        var products = TwoProducts();
        products[0].Name = "Mug; blue";
        products[0].Verkaeufer = "Shop \"A\"";
        var export = new CSVExport(products);
        Assert.Contains(";\"Mug; blue\";12,50;", export.Export(Marketplaces.MarketplaceGermany, false));
        Assert.Contains(";10,99;\"Shop \"\"A\"\"\";3;", export.Export(Marketplaces.MarketplaceGermany, false));
        Assert.Contains(";\"Shop \"\"A\"\"\";\"3\";", export.Export(Marketplaces.MarketplaceGermany, true));

        var profile = new ExportCSVProfile { SeparatorChar = ",", ProductSKU = true, ProductName = true, ProductMyPrice = true, ProductSeller = true };
        Assert.Equal("A-1,Mug; blue,\"12,50\",\"Shop \"\"A\"\"\"", Lines(export.ExportUserDefined(Marketplaces.MarketplaceGermany, profile))[1]);
        profile.ExportWithQuotationMarks = true;
        Assert.Equal("\"A-1\",\"Mug; blue\",\"12,50\",\"Shop \"\"A\"\"\"", Lines(export.ExportUserDefined(Marketplaces.MarketplaceGermany, profile))[1]);
        Assert.Equal("\"B-2\",\"\",\"6\",\"\"", Lines(export.ExportUserDefined(Marketplaces.MarketplaceGermany, profile))[2]);
    }

    [Fact]
    public void ShortExportStartsWithTheCountLineThatTheDetailsImportSkips()
    {
        string text = new CSVExport(TwoProducts()).ExportTestformat();
        Assert.Equal(new[] { "Anzahl Produkte: 2", "SKU;ASIN;MyPrice;MyShipping;LowestPrice;LowestPriceShipping;NewPrice", "A-1;B001;12,50;0;11,00;2;10,99", "B-2;B002;6;0;0;0;5,00", "" }, Lines(text));

        var details = new CSVImport().ImportProductDetailsFromPP2(Write(text), ImportModeCSV.productdetails);
        Assert.Equal(new[] { "A-1", "B-2" }, details.Select(d => d.SKU));
    }

    [Fact]
    public void AmazonPriceFileWithAndWithoutQuantity()
    {
        var export = new CsvExport<Product>(TwoProducts());
        Assert.Equal("sku\tprice\tquantity\nA-1\t10.99\t3\nB-2\t5.00\t1",
            export.ExportAmazon(true, Marketplaces.MarketplaceEngland, true, false).ReplaceLineEndings("\n"));
        Assert.Equal("\"sku\"\t\"price\"\t\"quantity\"\n\"A-1\"\t\"10,99\"\t\n\"B-2\"\t\"5,00\"\t",
            export.ExportAmazon(true, Marketplaces.MarketplaceGermany, false, true).ReplaceLineEndings("\n"));
    }

    [Fact]
    public void StockExportWritesSkuAsinQuantityAndNewPrice()
    {
        Assert.Equal("sku\tasin\tquantity\tprice\nA-1\tB001\t3\t10.99\nB-2\tB002\t1\t5.00",
            new CsvExport<Product>(TwoProducts()).ExportLagerbestand(true, Marketplaces.MarketplaceEngland, false).ReplaceLineEndings("\n"));
    }

    [Fact]
    public void LogExportWritesEveryPropertyAndCleansValues()
    {
        var entries = new ObservableCollection<LogEntry>
        {
            new LogEntry { ID = 1, TimeStamp = new DateTime(2024, 5, 1), Level = 2, ExceptionTyp = "X", ExceptionText = "a;b\nc", Project = "Shop" },
            new LogEntry { ID = 2, TimeStamp = new DateTime(2024, 5, 1, 8, 30, 0), Level = 1 },
        };
        Assert.Equal(new[]
        {
            "ID;TimeStamp;Level;ExceptionTyp;ExceptionText;Exception2Typ;Exception2Text;StackTrace;Project;Comment1;Comment2;Comment3",
            "1;2024-05-01;2;X;abc;;;;Shop;;;",
            "2;2024-05-01 08:30:00;1;;;;;;;;;",
            "",
        }, Lines(new CsvExport<LogEntry>(entries).Export()));
    }

    [Fact]
    public void ProfileExportWritesTheChosenColumnsWithSeparatorAndQuotes()
    {
        var products = TwoProducts();
        products[0].ProductDetails = new ProductDetail { OptimizeProduct = true, MinPrice = 8.50m };
        products[1].ProductDetails = null;
        var profile = new ExportCSVProfile { SeparatorChar = "Tabulator", ExportWithQuotationMarks = true, ProductSKU = true, ProductQuantity = true, ProductNewPrice = true, ProductDetailsOptimizeProduct = true, ProductDetailsMinPrice = true };

        Assert.Equal(new[]
        {
            "\"SKU\"\t\"Quantity\"\t\"NewPrice\"\t\"OptimizeProduct\"\t\"MinPrice\"",
            "\"A-1\"\t\"3\"\t\"10,99\"\t\"True\"\t\"8,50\"",
            "\"B-2\"\t\"1\"\t\"5,00\"\t\"\"\t\"\"",
            "",
        }, Lines(new CSVExport(products).ExportUserDefined(Marketplaces.MarketplaceGermany, profile)));
    }

    [Fact]
    public void ExportFiltersKeepMarkedProductsWithSellerAndPrice()
    {
        var products = TwoProducts();
        products[1].Synchronize = false;
        products.Add(new Product { cSellerSKU = "zero", Synchronize = true, MyPrice = 7m, Verkaeufer = "Shop" });
        products.Add(new Product { cSellerSKU = "noseller", Synchronize = true, NewPrice = 4m, Verkaeufer = StringResources.NoSellerName + " " });
        var sellerCheck = new ProjectSettings { ParseMethodeWebside = true, ExportNoSellerNameNoExport = true };

        Assert.Equal(new[] { "A-1" }, CSVExport.GetListProductsForExportNo0NewPrice(products, sellerCheck).Select(p => p.cSellerSKU));
        Assert.Equal(new[] { "A-1", "noseller" }, CSVExport.GetListProductsForExportNo0NewPrice(products, new ProjectSettings()).Select(p => p.cSellerSKU));

        var withMyPrice = CSVExport.GetListProductsForExportAll0NewPriceAsMyPrice(products, sellerCheck, true);
        Assert.Equal(new[] { ("A-1", 10.99m), ("zero", 7m) }, withMyPrice.Select(p => (p.cSellerSKU, p.NewPrice)));
        Assert.Equal((113.64m, 99.91m), (withMyPrice[0].DifferenzpreisInProzent, withMyPrice[0].DifferenzpreisInProzentNewPrice));
        Assert.Equal(0m, products[2].NewPrice);
        Assert.Empty(CSVExport.GetListProductsForExportAll0NewPriceAsMyPrice(products, sellerCheck, false));
    }
}
