namespace PriceParser.ViewModels
{
    /// <summary>
    /// Holds a single settable column name.
    /// </summary>
    public class AssignMent
    {
        public string ColumnName { get; set; }
        /// <summary>
        /// Sets nothing, so ColumnName stays null until assigned.
        /// </summary>
        public AssignMent()
        {
        }
    }
}
