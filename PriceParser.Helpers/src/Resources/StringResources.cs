using System.Globalization;
using System.Resources;

namespace PriceParser.Resources
{
    /// <summary>
    /// Texts of the helpers' resource file StringResources.resx.
    /// </summary>
    public class StringResources
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager("PriceParser.Resources.StringResources", typeof(StringResources).Assembly);

        /// <summary>
        /// What stands as seller when no seller name could be read.
        /// </summary>
        public static string NoSellerName => ResourceManager.GetString("NoSellerName", CultureInfo.CurrentUICulture);
    }
}
