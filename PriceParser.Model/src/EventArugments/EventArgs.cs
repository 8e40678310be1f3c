/*
 * Arguments handed to the main window's background workers and events.
 */
using System;
using System.Collections.ObjectModel;
using PriceParser.Model.Enums;

namespace PriceParser.Model.EventArugments
{
    /// <summary>
    /// Raised when products of the project at ProjectPath were deleted.
    /// </summary>
    public class ProductDeleteEventArgs : EventArgs
    {
        public ProductDeleteEventArgs(string projectPath)
        {
            ProjectPath = projectPath;
        }

        public string ProjectPath { get; set; }
    }

    /// <summary>
    /// The CSV file to import and the kind of file it is.
    /// </summary>
    public class ImportCSVEventArgs : EventArgs
    {
        public ImportModeCSV Mode { get; set; }
        public string FilePath { get; set; }
    }

    /// <summary>
    /// Min and max prices to set on the given products, each as an amount ("€") or a percentage
    /// ("%").
    /// </summary>
    public class MinMaxEventArgs : EventArgs
    {
        public MinMaxEventArgs(decimal min, decimal max, string minType, string maxType, ObservableCollection<Product> products)
        {
            Min = min;
            Max = max;
            MinType = minType;
            MaxType = maxType;
            DetailsForProducts = products;
        }

        public decimal Min { get; set; }
        public decimal Max { get; set; }
        public string MinType { get; set; }
        public string MaxType { get; set; }
        public ObservableCollection<Product> DetailsForProducts { get; set; }
    }
}
