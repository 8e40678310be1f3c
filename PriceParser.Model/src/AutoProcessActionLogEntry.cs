/*
 * Stores one timestamped log row for automatic processing, with the project name and path, a
 * comment and an integer ExportID, keyed by an auto-incremented ID.
 */
using System;
using SQLite;

namespace PriceParser.Model
{
    public class AutoProcessActionLogEntry
    {
        [AutoIncrement, PrimaryKey]
        public int ID { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Project { get; set; }
        public string ProjectPath { get; set; }
        public string Comment { get; set; }
        public int ExportID { get; set; }
    }
}
