/*
 * One finding of the plausibility check of a product's min, middle and max prices.
 */
namespace PriceParser.Model
{
    public class ResultPlausibilityCheck
    {
        public ResultTypsPlausibilityCheck Typ { get; set; }
        public string Asin { get; set; }
        public string Sku { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>
    /// Weight of a finding.
    /// </summary>
    public enum ResultTypsPlausibilityCheck
    {
        Info,
        Warning,
        Error
    }
}
