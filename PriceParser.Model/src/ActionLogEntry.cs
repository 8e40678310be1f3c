/*
 * Stores one timestamped action log row as a database record: the action text, the project it
 * concerns and a free comment, keyed by an auto-incremented ID.
 */
using System;
using SQLite;

namespace PriceParser.Model
{
    public class ActionLogEntry
    {
        [AutoIncrement, PrimaryKey]
        public int ID { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Action { get; set; }
        public string Project { get; set; }
        public string Comment { get; set; }
    }
}
