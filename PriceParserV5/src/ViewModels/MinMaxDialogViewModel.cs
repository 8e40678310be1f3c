using System.Collections.Generic;

namespace PriceParser
{
    /// <summary>
    /// Values of the min/max dialog: the min and max price changes, each as an amount ("€") or a
    /// percentage ("%") of the product's price.
    /// </summary>
    public class MinMaxDialogViewModel
    {
        public List<string> Types { get; } = new List<string> { "%", "€" };
        public decimal Min { get; set; }
        public decimal Max { get; set; }
        public string SelectedMinType { get; set; }
        public string SelectedMaxType { get; set; }
    }
}
