using PriceParser.Model;

namespace PriceParser
{
    /// <summary>
    /// The four price-difference types ("%" or the currency) chosen in the price-difference dialog,
    /// starting from the project's settings.
    /// </summary>
    public class PriceDifferenceDialogViewModel
    {
        public PriceDifferenceDialogViewModel(ProjectSettings settings)
        {
            PriceDifferenceTypeStdStd = settings.PriceDifferenceTypeStdStd;
            PriceDifferenceTypeStdFBA = settings.PriceDifferenceTypeStdFBA;
            PriceDifferenceTypeFBAFBA = settings.PriceDifferenceTypeFBAFBA;
            PriceDifferenceTypeFBAStd = settings.PriceDifferenceTypeFBAStd;
        }

        public string PriceDifferenceTypeStdStd { get; set; }
        public string PriceDifferenceTypeStdFBA { get; set; }
        public string PriceDifferenceTypeFBAFBA { get; set; }
        public string PriceDifferenceTypeFBAStd { get; set; }
    }
}
