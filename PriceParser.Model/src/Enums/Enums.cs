/*
 * The import modes and small enums shared by the parts. Where callers pass a mode under one name
 * and the importers test it under another, the two names are aliases of one value.
 */
namespace PriceParser.Model.Enums
{
    /// <summary>
    /// How imported products and product details meet the stored ones: insert new (1), update (6)
    /// or update and delete (7). A product mode and its product-details twin share a value.
    /// </summary>
    public enum ImportMode
    {
        ProductsInsertOnly = 1,
        ProductsInsetUpdateAndDelete = 2,
        ProductsInsertAndDelte = 3,
        ProductsUpdateOnly = 6,
        ProductsUpdateAndDelete = 7,
        ProductdetailsUpdateOnly = ProductsUpdateOnly,
        ProductdetailsUpdateAndDelete = ProductsUpdateAndDelete,

        Standard = ProductsInsertOnly,
        OnlyMatchingTitle = ProductsInsertOnly,
        UpdateExternProducts = ProductsUpdateOnly,

        Amazon = ProductsInsertOnly,
        AmazonAllActive = ProductsInsertOnly,
        AmazonImportNew = ProductsInsertOnly,
        AmazonImportNewActive = ProductsInsertOnly,
        AmazonUpdate = ProductsUpdateOnly,
        AmazonUpdateActive = ProductsUpdateOnly,
        AmazonUpdateDelete = ProductsUpdateAndDelete,

        MissingPrices = 10,
        PricesMinusHandling = 11,
        AbonierbareArtikel = 12
    }

    /// <summary>
    /// The CSV file kinds CSVImport reads; the callers' names are aliases of CSVImport's.
    /// </summary>
    public enum ImportModeCSV
    {
        ImportCSV,
        ImportCSVAmazon,
        ImportCSVEinfach,
        ImportCSVAllData,
        ImportCSVTestformat,

        ImportAsNew = ImportCSV,
        OnlyQuantity = ImportCSVAmazon,
        PriceRule = ImportCSVEinfach,
        OverwritePriceRulesInProductDetails = ImportCSVEinfach,
        OverwriteProductsAndProductDetails = ImportCSVAllData,
        productdetails = ImportCSVTestformat
    }

    public enum ImportTyp
    {
        AmazonImport,
        StandardWithoutDialog
    }

    public enum PriceRuleImportMode
    {
        add_only,
        merge_prices,
        merge_mixed
    }

    public enum LogTyp
    {
        Error = 1
    }
}
