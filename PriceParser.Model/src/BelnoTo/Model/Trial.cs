/*
 * Holds one stored row with the time a trial started, keyed by an auto-incremented ID.
 */
using SQLite;
using System;

namespace BelnoTo.Model
{
    public class Trial
    {
        [AutoIncrement, PrimaryKey]
        public int ID { get; set; }
        public DateTime StartTrial { get; set; }
    }
}
