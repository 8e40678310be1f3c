/*
 * Stand-in for the FikaAmazonAPI SP-API client, answering from the local data file: catalog items
 * with the images the data lists per ASIN.
 */
using FikaAmazonAPI.AmazonSpApiSDK.Models.CatalogItems;
using FikaAmazonAPI.Helpers;
using FikaAmazonAPI.Parameter.CatalogItems;
using FikaAmazonAPI.Utils.Constants;

namespace FikaAmazonAPI.AmazonSpApiSDK.Services
{
    public class CatalogItemService
    {
        /// <summary>The item with one image set holding the ASIN's image links, when images are asked for.</summary>
        public Item GetCatalogItem202204(ParameterGetCatalogItem request)
        {
            var data = MarketData.Load();
            var links = data.Images.GetValueOrDefault(request.ASIN, new List<string>());
            return new Item
            {
                Images = request.includedData?.Contains(IncludedData.Images) == true
                    ? new List<ItemImages> { new() { Images = links.Select(link => new ItemImage { Link = link }).ToList() } }
                    : new List<ItemImages>()
            };
        }
    }
}

namespace FikaAmazonAPI.AmazonSpApiSDK.Models.CatalogItems
{
    public class Item
    {
        /// <summary>Image sets; empty unless images were asked for.</summary>
        public List<ItemImages> Images { get; set; } = new();
    }

    public class ItemImages
    {
        public List<ItemImage> Images { get; set; } = new();
    }

    public class ItemImage
    {
        public string Link { get; set; } = "";
    }
}

namespace FikaAmazonAPI.Parameter.CatalogItems
{
    public class ParameterGetCatalogItem
    {
        public string ASIN { get; set; } = "";
        public List<string>? marketplaceIds { get; set; }
        public List<IncludedData>? includedData { get; set; }
    }
}
