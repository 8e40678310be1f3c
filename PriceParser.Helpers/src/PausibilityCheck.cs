/*
 * Checks the price settings in each product's details and returns one finding per failed rule.
 * Each finding is tagged as info, warning or error and carries the product's ASIN, SKU and name.
 * Products without details are skipped and produce nothing. The rules are independent, so one
 * product can yield several findings: MinPrice 10, MaxPrice 5 and MiddlePrice 0 give a warning for
 * the missing middle price and an error for min above max.
 */
using PriceParser.Model;
using System.Collections.Generic;

namespace PriceParser.Helpers
{
    public static class PausibilityCheck
    {
        /// <summary>
        /// Prüft die Ergebnisse der P-Felder
        /// </summary>
        /// <param name="products"></param>
        /// <returns></returns>
        public static List<ResultPlausibilityCheck> CheckMinMaxMiddlePrice(List<Product> products)
        {
           // An empty input list, or one in which no product has details, returns an empty list
           // rather than null.
           List<ResultPlausibilityCheck> result = new List<ResultPlausibilityCheck>();

            foreach (var product in products)
            {
                if(product.ProductDetails != null)
                {
                    var pd = product.ProductDetails;
                    // The info entry for a product that is not optimized does not stop the price
                    // checks below.
                    if(pd.OptimizeProduct == false)
                    {
                        ResultPlausibilityCheck res = new ResultPlausibilityCheck() 
                        { 
                            Typ = ResultTypsPlausibilityCheck.Info,
                            Asin = product.Asin,
                            Sku = product.cSellerSKU,
                            Name = product.Name,
                            Comment = "Information: Das Produkt hat Produktdetails, wird aber nicht optimiert."
                        };
                        result.Add(res);
                    }
                    // A missing middle price is only a warning, and only when both bounds are set;
                    // with MinPrice 0, the errors below report instead.
                    if(pd.MinPrice > 0 && pd.MaxPrice > 0 && pd.MiddlePrice == 0)
                    {
                        ResultPlausibilityCheck res = new ResultPlausibilityCheck()
                        {
                            Typ = ResultTypsPlausibilityCheck.Warning,
                            Asin = product.Asin,
                            Sku = product.cSellerSKU,
                            Name = product.Name,
                            Comment = "Warnung: In den Produktdetailsist ist der Mittelpreis nicht gesetzt."
                        };
                        result.Add(res);
                    }
                    // Zero counts as "not set" for min and max; negative values pass these two
                    // checks.
                    if(pd.MinPrice == 0)
                    {
                        ResultPlausibilityCheck res = new ResultPlausibilityCheck()
                        {
                            Typ = ResultTypsPlausibilityCheck.Error,
                            Asin = product.Asin,
                            Sku = product.cSellerSKU,
                            Name = product.Name,
                            Comment = "Fehler: In den Produktdetails ist der mindest Preis nicht gesetzt!"
                        };
                        result.Add(res);
                    }
                    if (pd.MaxPrice == 0)
                    {
                        ResultPlausibilityCheck res = new ResultPlausibilityCheck()
                        {
                            Typ = ResultTypsPlausibilityCheck.Error,
                            Asin = product.Asin,
                            Sku = product.cSellerSKU,
                            Name = product.Name,
                            Comment = "Fehler: In den Produktdetails ist der maximal Preis nicht gesetzt!"
                        };
                        result.Add(res);
                    }
                    // This runs even when one bound is 0: MinPrice 5 with MaxPrice 0 gives both
                    // the missing-max error and this one.
                    if(pd.MinPrice > pd.MaxPrice)
                    {
                        ResultPlausibilityCheck res = new ResultPlausibilityCheck()
                        {
                            Typ = ResultTypsPlausibilityCheck.Error,
                            Asin = product.Asin,
                            Sku = product.cSellerSKU,
                            Name = product.Name,
                            Comment = "Fehler: Der mindest Preis ist größer als der maximal Preis!"
                        };
                        result.Add(res);
                    }
                    // The order is checked only when a middle price is set. MinPrice 5,
                    // MiddlePrice 25 and MaxPrice 20 fail because 25 exceeds 20, while equal
                    // values pass.
                    if(pd.MiddlePrice != 0)
                    {
                        if(pd.MinPrice > pd.MiddlePrice || pd.MiddlePrice > pd.MaxPrice)
                        {
                            ResultPlausibilityCheck res = new ResultPlausibilityCheck()
                            {
                                Typ = ResultTypsPlausibilityCheck.Error,
                                Asin = product.Asin,
                                Sku = product.cSellerSKU,
                                Name = product.Name,
                                Comment = "Fehler: Die Reihenfolge \"Min Preis <= MittelPreis <= Max Preis\" ist nicht korrekt!"
                            };
                            result.Add(res);
                        }
                    }
                }
            }

            return result;
        }
    }
}
