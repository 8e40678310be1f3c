/*
 * The open project: its file, its settings and shipping rows and its products with their details.
 * Not a table; it is built from the project file when the project is opened.
 */
using System.Collections.ObjectModel;

namespace PriceParser.Model
{
    public class Project
    {
        public string ProjectPath { get; set; }
        public ProjectSettings Settings { get; set; }
        public Shipping Shipping { get; set; }
        public ObservableCollection<Product> Products { get; set; }
        public ObservableCollection<ProductDetail> ProductDetails { get; set; }
    }
}
