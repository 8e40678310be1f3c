using System.Collections.ObjectModel;
using System.Linq;
using BelnoTo.Model.Administration;

namespace PriceParser
{
    /// <summary>
    /// The releases and changes the update view shows; NewestVersion is the highest release
    /// number among them.
    /// </summary>
    public class UpdateReleaseViewModel
    {
        public UpdateReleaseViewModel(ObservableCollection<Release> releases, ObservableCollection<Change> changes)
        {
            Releases = releases;
            Changes = changes;
        }

        public ObservableCollection<Release> Releases { get; }
        public ObservableCollection<Change> Changes { get; }
        public string NewestVersion => Releases.OrderByDescending(r => System.Version.TryParse(r.releaseNumber, out var v) ? v : null).FirstOrDefault()?.releaseNumber;
    }
}
