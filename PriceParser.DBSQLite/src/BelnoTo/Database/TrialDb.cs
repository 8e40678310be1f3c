/*
 * Creates a SQLite file holding one Trial row stamped with the time it is first made, and reads
 * that row back. CreateTrialDb, or Init which just forwards to it, must run on a path before
 * GetTrial, since only CreateTrialDb creates the table.
 */
using BelnoTo.Model;
using SQLite;

namespace BelnoTo.Database
{
    public static class TrialDb
    {
        public static void CreateTrialDb(string path)
        {
            if (!File.Exists(path))
                File.Create(path).Close();

            using var db = new SQLiteConnection(path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            db.CreateTable<Trial>();
            // A row already present keeps its original start time, so repeated calls leave the
            // trial start unchanged.
            var trial = db.Table<Trial>().FirstOrDefault();
            if (trial is null)
            {
                trial = new Trial
                {
                    StartTrial = DateTime.Now,
                };
                db.Insert(trial);
            }
        }

        public static void Init(string TrialDbPath) => CreateTrialDb(TrialDbPath);

        public static Trial? GetTrial(string trialDbPath)
        {
            using var db = new SQLiteConnection(trialDbPath, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            var trial = db.Table<Trial>().FirstOrDefault();
            return trial;
        }
    }
}
