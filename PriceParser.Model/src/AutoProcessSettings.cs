/*
 * Stores eight separate on/off flags, Period0 to Period7, in one database row with an
 * auto-incremented ID. Each flag is a plain bool with no logic attached here.
 */
using SQLite;

namespace PriceParser.Model
{
    public class AutoProcessSettings
    {
        [AutoIncrement, PrimaryKey]
        public int ID { get; set; }
        public bool Period0 { get; set; }
        public bool Period1 { get; set; }
        public bool Period2 { get; set; }
        public bool Period3 { get; set; }
        public bool Period4 { get; set; }
        public bool Period5 { get; set; }
        public bool Period6 { get; set; }
        public bool Period7 { get; set; }
    }
}
