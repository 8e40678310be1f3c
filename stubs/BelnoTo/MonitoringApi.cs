// Stand-in for the maker's release service, which cannot be reached from here. It reads the
// releases and their changes from a local JSON file named by the environment variable
// PRICEPARSER_RELEASES ({"releases": [...], "changes": [...]}); with the variable unset there are
// none.
using System.Text.Json;
using BelnoTo.Model.Administration;

namespace BelnoTo.Administration.App
{
    public static class MonitoringApi
    {
        private class ReleaseFile
        {
            public List<Release> releases { get; set; } = new();
            public List<Change> changes { get; set; } = new();
        }

        public static Task<List<Release>> GetPpReleases() => Task.FromResult(Read().releases);

        public static Task<List<Change>> GetPpChanges() => Task.FromResult(Read().changes);

        private static ReleaseFile Read()
        {
            string path = Environment.GetEnvironmentVariable("PRICEPARSER_RELEASES");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return new ReleaseFile();
            return JsonSerializer.Deserialize<ReleaseFile>(File.ReadAllText(path)) ?? new ReleaseFile();
        }
    }
}
