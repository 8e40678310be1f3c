/*
 * Stores a marketplace as a row that holds only an integer primary key. Without AutoIncrement, the
 * caller must assign the ID.
 */
using FikaAmazonAPI;
using FikaAmazonAPI.AmazonSpApiSDK.Services;
using SQLite;

namespace PriceParser.Model
{
    public class Marketplace
    {
        public Marketplace() { }

        [PrimaryKey]
        public int ID { get; set; }
    }
}
