/*
 * Stores one timestamped error log row: an integer Level, the type and text of up to two
 * exceptions, a stack trace, the project and three free comment fields. Level is a plain int, and
 * no scale for it is defined here.
 */
using System;
using SQLite;

namespace PriceParser.Model
{
    public class LogEntry
    {
        [AutoIncrement, PrimaryKey]
        public int ID { get; set; }
        public DateTime TimeStamp { get; set; }
        public int Level { get; set; }
        public string ExceptionTyp { get; set; }
        public string ExceptionText { get; set; }
        public string Exception2Typ { get; set; }
        public string Exception2Text { get; set; }
        public string StackTrace { get; set; }
        public string Project { get; set; }
        public string Comment1 { get; set; }
        public string Comment2 { get; set; }
        public string Comment3 { get; set; }
    }
}
