/*
 * A published release of the program and one change that came with it, as the release service
 * lists them.
 */
namespace BelnoTo.Model.Administration
{
    public class Release
    {
        public int id { get; set; }
        public string releaseNumber { get; set; }
        public bool upgradeNecessary { get; set; }
    }

    public class Change
    {
        public int id { get; set; }
        public int releaseId { get; set; }
        public string text { get; set; }
        public bool fix { get; set; }
        public bool change { get; set; }
    }
}
