/*
 * Holds one project's settings as the single row of its ProjectSettings table: the seller
 * connection, marketplace and currency, the parse method, the comparison strategies, the price
 * differences, the price rules, the export options, the delivery-time and rating filters and the
 * product grid's column layout.
 */
using SQLite;

namespace PriceParser.Model
{
    public class ProjectSettings
    {
        [AutoIncrement, PrimaryKey]
        public int ID { get; set; }
        public string ProjectName { get; set; }
        public string CurrencySymbol { get; set; }
        public string TraderID { get; set; }
        public string AccessKey { get; set; }
        public string SecretKey { get; set; }
        public string AuthToken { get; set; }
        /// <summary>
        /// Marketplace number 1-20 in the numbering of UseFullMethods.GetMarketplaceID.
        /// </summary>
        public int Marketplace { get; set; }
        public byte[] LayoutString { get; set; }

        // Parse method
        public bool ParseMethodeAmazon { get; set; }
        public bool ParseMethodeWebside { get; set; }

        // Comparison strategy for standard and FBA offers
        public bool StandardWithLowestGenerally { get; set; }
        public bool StandardWithStandard { get; set; }
        public bool StandardWithFBA { get; set; }
        public bool StandardWithStandardWhenNoFBA { get; set; }
        public bool FBAWithLowestGenerally { get; set; }
        public bool FBAWithStandard { get; set; }
        public bool FBAOnlyFBA { get; set; }
        public bool FBAOnlyFBAElseStandard { get; set; }

        // Price differences (amount and "€" or "%")
        public decimal PriceDifferenceStdStd { get; set; }
        public decimal PriceDifferenceStdFBA { get; set; }
        public decimal PriceDifferenceFBAFBA { get; set; }
        public decimal PriceDifferenceFBAStd { get; set; }
        public string PriceDifferenceTypeStdStd { get; set; }
        public string PriceDifferenceTypeStdFBA { get; set; }
        public string PriceDifferenceTypeFBAFBA { get; set; }
        public string PriceDifferenceTypeFBAStd { get; set; }

        // Price rules
        public bool PriceRuleSmallerMinMinPriceBiggerMaxMaxPrice { get; set; }
        public bool PriceRuleSmallerMinMinPriceBiggerMaxMyPrice { get; set; }
        public bool PriceRuleSmallerMinMyPriceBiggerMaxMaxPrice { get; set; }
        public bool PriceRuleSmallerMinMyPriceBiggerMaxMyPrice { get; set; }
        public bool PriceRuleMaxPriceOnSoleSeller { get; set; }
        public bool PriceRuleMinPriceOnSoleSeller { get; set; }
        public bool PriceRuleMiddlePriceOnSoleSeller { get; set; }
        public bool PriceRuleNoChangeOnSoleSeller { get; set; }
        public bool NoChangeOnBuyBox { get; set; }

        // Export options
        public bool ExportNo0NewPrice { get; set; }
        public bool ExportAll0NewPriceAs0 { get; set; }
        public bool ExportAll0NewPriceAsWithMyPrice { get; set; }
        public bool ExportAll0NewPriceAsWithOldPrice { get; set; }
        public bool ExportNoSellerNameExport { get; set; }
        public bool ExportNoSellerNameNoExport { get; set; }

        // Delivery-time and rating filters
        public bool ConsiderDeliveryTime0To2 { get; set; }
        public bool ConsiderDeliveryTime3To7 { get; set; }
        public bool ConsiderDeliveryTime8To13 { get; set; }
        public bool ConsiderDeliveryTime14AndMore { get; set; }
        public bool ConsiderRating98To100 { get; set; }
        public bool ConsiderRating95To97 { get; set; }
        public bool ConsiderRating90To94 { get; set; }
        public bool ConsiderRating80To89 { get; set; }
        public bool ConsiderRating70To79 { get; set; }
        public bool ConsiderRating69AndLess { get; set; }
        public bool ConsiderSellerJustLaunched { get; set; }

        // Product grid columns
        public bool ColumnNoVisible { get; set; }
        public int ColumnNoVisibleIndex { get; set; }
        public bool ColumnSKUVisible { get; set; }
        public int ColumnSKUVisibleIndex { get; set; }
        public bool ColumnNameVisible { get; set; }
        public int ColumnNameVisibleIndex { get; set; }
        public bool ColumnASINVisible { get; set; }
        public int ColumnASINVisibleIndex { get; set; }
        public bool ColumnCategoryVisible { get; set; }
        public int ColumnCategoryVisibleIndex { get; set; }
        public bool ColumnConditionVisible { get; set; }
        public int ColumnConditionVisibleIndex { get; set; }
        public bool ColumnSubConditionVisible { get; set; }
        public int ColumnSubConditionVisibleIndex { get; set; }
        public bool ColumnQuantityVisible { get; set; }
        public int ColumnQuantityVisibleIndex { get; set; }
        public bool ColumnHasProductDetailsVisible { get; set; }
        public int ColumnHasProductDetailsVisibleIndex { get; set; }
        public bool ColumnFBAVisible { get; set; }
        public int ColumnFBAVisibleIndex { get; set; }
        public bool ColumnMyPriceVisible { get; set; }
        public int ColumnMyPriceVisibleIndex { get; set; }
        public bool ColumnMyShippingVisible { get; set; }
        public int ColumnMyShippingVisibleIndex { get; set; }
        public bool ColumnLowestPriceVisible { get; set; }
        public int ColumnLowestPriceVisibleIndex { get; set; }
        public bool ColumnLowestPriceShippingVisible { get; set; }
        public int ColumnLowestPriceShippingVisibleIndex { get; set; }
        public bool ColumnSellerVisible { get; set; }
        public int ColumnSellerVisibleIndex { get; set; }
        public bool ColumnSoleSellerVisible { get; set; }
        public int ColumnSoleSellerVisibleIndex { get; set; }
        public bool ColumnPriceAdjustmentVisible { get; set; }
        public int ColumnPriceAdjustmentVisibleIndex { get; set; }
        public bool ColumnNewPriceVisible { get; set; }
        public int ColumnNewPriceVisibleIndex { get; set; }
        public bool ColumnBuyBoxVisible { get; set; }
        public int ColumnBuyBoxVisibleIndex { get; set; }
        public bool ColumnActiveVisible { get; set; }
        public int ColumnActiveVisibleIndex { get; set; }
        public int ColumnSyncVisibleIndex { get; set; }
        public bool ColumnDifferenzpreisVisible { get; set; }
        public int ColumnDifferenzpreisIndex { get; set; }
        public bool ColumnDifferenzpreisInProzentVisible { get; set; }
        public int ColumnDifferenzpreisInProzentIndex { get; set; }
        public bool ColumnDifferenzpreisNewPriceVisible { get; set; }
        public int ColumnDifferenzpreisNewPriceIndex { get; set; }
        public bool ColumnDifferenzpreisInProzentNewPriceVisible { get; set; }
        public int ColumnDifferenzpreisInProzentNewPriceIndex { get; set; }
        public bool ColumnSalesRankVisible { get; set; }
        public int ColumnSalesRankIndex { get; set; }
        public bool ColumnCommissionVisible { get; set; }
        public int ColumnCommissionIndex { get; set; }
    }
}
