using BelnoTo.Database;
using BelnoTo.Licensing;
using PriceParser.DBSQLite;
using PriceParser.Model;
using Xunit;

namespace PriceParser.Tests;

[Collection("General database")]
public class DatabaseTests
{
    [Fact]
    public void ProjectFileKeepsItsRowsWhenReopened()
    {
        string path = TestEnvironment.NewFile(".pp5db");
        var db = new PriceParserDB(path);
        db.InsertProducts(new List<Product> { new Product { cSellerSKU = "SKU-1", Asin = "B000000001", MyPrice = 12.5m } });
        int detailId = db.InsertProductDetails(new ProductDetail("B000000001", "SKU-1", 10m, 20m, 15m, 8m));
        db.InsertProjectSettings(new ProjectSettings { ProjectName = "Shop", Marketplace = 5, CurrencySymbol = "£", TraderID = "SELLER" });
        db.InsertShipping(new Shipping { ShippingManuelChecked = true, StandardShippingChecked = true, StandardShipping = 3.9m });
        db.InsertMarketplace(new Marketplace { ID = 5 });
        db.InsertMarketplace(new Marketplace { ID = 6 });
        int exportId = db.InsertExportToAmazonData(new byte[] { 1, 2, 3 }, DateTime.Now, "SELLER", "A1F83G8C2ARO7P", "", 1);

        var reopened = new PriceParserDB(path);
        Assert.Equal("SKU-1", Assert.Single(reopened.GetProducts()).cSellerSKU);
        var detail = Assert.Single(reopened.GetProductsDetails());
        Assert.Equal(detailId, detail.ID);
        Assert.Equal(20m, detail.MaxPrice);
        var settings = reopened.GetProjectSettings();
        Assert.Equal(("Shop", 5, "£"), (settings.ProjectName, settings.Marketplace, settings.CurrencySymbol));
        Assert.Equal(3.9m, reopened.GetShipping().StandardShipping);
        Assert.Equal(5, reopened.GetMarketplace());
        var export = Assert.Single(reopened.GetExportsToAmazonData());
        Assert.Equal(exportId, export.ID);
        Assert.Equal(new byte[] { 1, 2, 3 }, export.ExportData);
    }

    [Fact]
    public void InsertedProductsKeepDistinctIdsAndUpdateTouchesOnlyItsRow()
    {
        string path = TestEnvironment.NewFile(".pp5db");
        var db = new PriceParserDB(path);
        var first = new Product { cSellerSKU = "A", MyPrice = 1m };
        var second = new Product { cSellerSKU = "B", MyPrice = 2m };
        db.InsertProducts(new List<Product> { first, second });
        Assert.NotEqual(first.ID, second.ID);
        Assert.True(first.SavedInDB && second.SavedInDB);

        second.MyPrice = 9m;
        db.UpdateProduct(second);
        var stored = db.GetProducts().ToDictionary(p => p.cSellerSKU, p => p.MyPrice);
        Assert.Equal(1m, stored["A"]);
        Assert.Equal(9m, stored["B"]);

        // A write that throws (here the project file is gone) leaves the product unsaved.
        File.Delete(path);
        var third = new Product { cSellerSKU = "C" };
        db.InsertProducts(new List<Product> { third });
        Assert.False(third.SavedInDB);
    }

    [Fact]
    public void ProjectSettingsAreOneRowThatLaterSavesUpdate()
    {
        var db = new PriceParserDB(TestEnvironment.NewFile(".pp5db"));
        var settings = new ProjectSettings { ProjectName = "First" };
        db.InsertProjectSettings(settings);
        settings.ProjectName = "Second";
        db.InsertProjectSettings(settings);
        Assert.Equal("Second", db.GetProjectSettings().ProjectName);
        Assert.Null(new PriceParserDB(TestEnvironment.NewFile(".pp5db")).GetShipping());
    }

    [Fact]
    public void GeneralDatabaseKeepsProfilesAndLicence()
    {
        var general = new PriceParserDBGeneral(false);
        var export = new ExportCSVProfile { ProfileName = "Mine", SeparatorChar = ";", ProductSKU = true };
        general.InsertExportCSVProfile(export);
        general.InsertImportCSVProfile(new ImportCSVProfile { ProfileName = "In" });
        Assert.Contains(general.GetExportCSVProfiles(), p => p.ID == export.ID && p.ProductSKU);
        Assert.Contains(general.GetImportCSVProfiles(), p => p.ProfileName == "In");

        var licence = general.GetLicenseData();
        Assert.Equal(0, licence.ID);
        licence.StripeMail = "shop@example.org";
        general.InsertUpdateLicenseData(licence);
        licence.StripeCode = "CODE";
        general.InsertUpdateLicenseData(licence);
        var stored = new PriceParserDBGeneral(false).GetLicenseData();
        Assert.Equal(("shop@example.org", "CODE"), (stored.StripeMail, stored.StripeCode));
        Assert.Single(general.GetAllLicenseData());

        general.DeleteExportCSVProfile(export);
        Assert.DoesNotContain(general.GetExportCSVProfiles(), p => p.ID == export.ID);
    }

    [Fact]
    public void LogInsertsKeepEachEntrysOwnKey()
    {
        var general = new PriceParserDBGeneral(false);
        var errors = new List<LogEntry> { new LogEntry { Comment1 = "e1" }, new LogEntry { Comment1 = "e2" } };
        var actions = new List<ActionLogEntry> { new ActionLogEntry { Action = "a1" }, new ActionLogEntry { Action = "a2" } };
        var autoActions = new List<AutoProcessActionLogEntry> { new AutoProcessActionLogEntry { Comment = "p1" }, new AutoProcessActionLogEntry { Comment = "p2" } };
        general.InsertAllErrors(errors);
        general.InsertUpdateAllActions(actions);
        general.InsertUpdateAllAutoProcessActions(autoActions);
        Assert.NotEqual(errors[0].ID, errors[1].ID);
        Assert.NotEqual(actions[0].ID, actions[1].ID);
        Assert.NotEqual(autoActions[0].ID, autoActions[1].ID);
    }

    [Fact]
    public void FullLogFileIsArchivedAndShrunkSoTheNextStartKeepsItsLog()
    {
        string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"PRICEPARSER\PRICEPARSER.pp5");
        string[] before = Directory.GetFiles(Path.GetDirectoryName(file), "*PRICEPARSER_*.pp5");
        new PriceParserDBGeneral(false).InsertAllNewErrors(new List<LogEntry> { new LogEntry { StackTrace = new string('x', 10 << 20) } });
        new PriceParserDBGeneral(true);
        Assert.Empty(new PriceParserDBGeneral(false).GetAllErrors());
        Assert.True(new FileInfo(file).Length < 10 << 20);
        File.Delete(Assert.Single(Directory.GetFiles(Path.GetDirectoryName(file), "*PRICEPARSER_*.pp5").Except(before)));
    }

    [Fact]
    public void AutoProcessFileMirrorsProjectsAndKeepsOneSettingsRow()
    {
        var ap = new PriceParserAutoProcess(TestEnvironment.NewFile(".ppap"));
        var a = new AutoProcessProject { ProjectName = "A" };
        var b = new AutoProcessProject { ProjectName = "B" };
        ap.InsertAutoProcessProject(a);
        ap.InsertAutoProcessProject(b);

        a.PathExport = "out.csv";
        var c = new AutoProcessProject { ProjectName = "C" };
        ap.InsertAllAutoProcessProjects(new List<AutoProcessProject> { a, c });
        var stored = ap.GetAutoProcessProjects();
        Assert.Equal(new[] { "A", "C" }, stored.Select(p => p.ProjectName).OrderBy(n => n));
        Assert.Equal("out.csv", stored.Single(p => p.ProjectName == "A").PathExport);

        ap.InsertAutoProcessSettings(new AutoProcessSettings { Period3 = true });
        ap.InsertAutoProcessSettings(new AutoProcessSettings { Period5 = true });
        var settings = ap.GetAutoProcessSettings();
        Assert.True(settings.Period5);
        Assert.False(settings.Period3);
    }

    [Fact]
    public void TrialFileKeepsTheFirstStartDate()
    {
        string path = TestEnvironment.NewFile(".db");
        TrialDb.CreateTrialDb(path);
        var first = TrialDb.GetTrial(path).StartTrial;
        TrialDb.Init(path);
        Assert.Equal(first, TrialDb.GetTrial(path).StartTrial);

        TrialManager.CheckTrialStartDate();
        var trialStart = TrialManager.TrialStart;
        TrialManager.CheckTrialStartDate();
        Assert.Equal(trialStart, TrialManager.TrialStart);
        Assert.True(trialStart + TrialManager.TrialPeriod > DateTime.Now);
    }
}
