using System;
using SQLite;

namespace PriceParser.Model
{
    public class ExportToAmazonData
    {
        [AutoIncrement, PrimaryKey]
        public int ID { get; set; }
        public DateTime ExportDate { get; set; }
        public byte[] ExportData { get; set; }
        public string CustomerID { get; set; }
        public string MarketplaceID { get; set; }
        public string FeedSubmissionID { get; set; }
        public int Status { get; set; }
        public string Project { get; set; }

        public static ExportToAmazonData CreateExportToAmazonData(int id, DateTime date, byte[] exportData, string customerID, string marketplaceID, string feedSubmissionID, int status)
        {
            return new ExportToAmazonData()
            {
                ID = id,
                ExportDate = date,
                ExportData = exportData,
                CustomerID = customerID,
                MarketplaceID = marketplaceID,
                FeedSubmissionID = feedSubmissionID,
                Status = status,
                Project = ""
            };
        }

        public static ExportToAmazonData CreateExportToAmazonData(int id, DateTime date, byte[] exportData, string customerID, string marketplaceID, string feedSubmissionID, int status, string project)
        {
            return new ExportToAmazonData()
            {
                ID = id,
                ExportDate = date,
                ExportData = exportData,
                CustomerID = customerID,
                MarketplaceID = marketplaceID,
                FeedSubmissionID = feedSubmissionID,
                Status = status,
                Project = project
            };
        }
    }

    public class ExportToAmazonDataDetails
    {
        public string SKU { get; set; }
        public decimal NewPrice { get; set; }
    }
}
