using BelnoTo.Database;

namespace BelnoTo.Licensing
{
    /// <summary>
    /// The trial of the program: it starts on the first run, is stored in a trial file of its own
    /// under the user's ApplicationData folder, and lasts TrialPeriod.
    /// </summary>
    public static class TrialManager
    {
        private static readonly string TrialDbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PRICEPARSER", "Trial.db");

        public static TimeSpan TrialPeriod { get; } = TimeSpan.FromDays(14);

        public static DateTime TrialStart { get; private set; }

        /// <summary>
        /// Creates the trial file on the first run and reads the stored start date into TrialStart.
        /// </summary>
        public static void CheckTrialStartDate()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(TrialDbPath));
            TrialDb.Init(TrialDbPath);
            TrialStart = TrialDb.GetTrial(TrialDbPath).StartTrial;
        }
    }
}
