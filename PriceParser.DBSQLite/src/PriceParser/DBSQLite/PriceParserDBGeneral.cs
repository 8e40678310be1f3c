/*
 * Manages the application-wide SQLite file PRICEPARSER.pp5 in a PRICEPARSER folder under the
 * user's application data folder. It holds logs, action logs, licence data, the trial row and CSV
 * import and export profiles. The constructor fixes the path, can archive an oversized file and
 * empty its log, licence and trial tables, then makes sure every table exists and a trial row is
 * present. Every later method opens and disposes its own connection on that path, so the path is
 * the only state they share. Writers insert items with ID 0 and update the rest by primary key;
 * readers return all rows or, for single-record data, the first one.
 */
using PriceParser.Model;
using SQLite;
using BelnoTo.Model;
using System.Collections.ObjectModel;

namespace PriceParser.DBSQLite
{
    public class PriceParserDBGeneral
    {
        private string Path;

        private const long KB = 1024;
        private const long MB = 1048576;
        /// <summary>
        /// 10 * 1048576 gives 10485760 bytes; a file of that size or more triggers a rollover when
        /// one is asked for.
        /// </summary>
        private const long MaxLogSize = 10 * MB;//10Mb

        /// <summary>
        /// With rollover false the file is opened as it is, whatever its size; with true it is
        /// archived and trimmed only once it reaches MaxLogSize.
        /// </summary>
        public PriceParserDBGeneral(bool rollover)
        {
            string s = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

            // The folder is created only when the file is missing, so the first run prepares it
            // before SQLite creates the file.
            if (!File.Exists(System.IO.Path.Combine(s, @"PRICEPARSER\PRICEPARSER.pp5")))
            {
                string folder = System.IO.Path.Combine(s, "PRICEPARSER");

                if (!System.IO.Directory.Exists(folder))
                {
                    System.IO.Directory.CreateDirectory(@folder);
                }
            }

            // The path is set whether or not the folder step ran, and every method below opens
            // this same file.
            Path = System.IO.Path.Combine(s, @"PRICEPARSER\PRICEPARSER.pp5");
            if (rollover)
            {
                try
                {
                    FileInfo fi = new FileInfo(Path);
                    // For a 12 MB file the copy is made and the tables below are dropped; for a 9
                    // MB or missing file the flag is cleared and nothing is dropped.
                    if (fi.Exists && (fi.Length >= MaxLogSize))
                    {
                        // The copy is named from the time of the rollover, for example a rollover
                        // at 14:05:09 on 3 March 2024 gives PRICEPARSER_20240303140509.pp5, so a
                        // later rollover of the same file gets a name of its own.
                        string rolloverFilename = System.IO.Path.Combine(s, string.Format(@"PRICEPARSER\PRICEPARSER_{0}.pp5", DateTime.Now.ToString("yyyyMMddHHmmss")));

                        // CopyTo throws if that name already exists; the catch then clears the
                        // rollover flag, so no table is dropped without its archive copy.
                        fi.CopyTo(rolloverFilename);
                    }
                    else
                        rollover = false;
                }
                catch (Exception)
                {
                    // Any failure reading the size or copying clears the flag, so the file keeps
                    // all its data.
                    rollover = false;
                }
            }

            using (var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true))
            {
                if (rollover)
                {
                    // After archiving, the log, licence and trial tables are emptied by dropping
                    // and recreating them; the CSV profile tables are kept. VACUUM shrinks the
                    // file, which dropping alone leaves at its size, below the limit again.
                    db.DropTable<LogEntry>();
                    db.DropTable<ActionLogEntry>();
                    db.DropTable<AutoProcessActionLogEntry>();
                    db.DropTable<LicenseData>();
                    db.DropTable<Trial>();
                    db.Execute("VACUUM");
                }
                // Runs on every construction, recreating the tables a rollover has just dropped
                // and creating any that are missing from a fresh file.
                db.CreateTable<LogEntry>();
                db.CreateTable<ActionLogEntry>();
                db.CreateTable<AutoProcessActionLogEntry>();
                db.CreateTable<LicenseData>();
                db.CreateTable<Trial>();
                db.CreateTable<ExportCSVProfile>();
                db.CreateTable<ImportCSVProfile>();

                // Init data
                var trial = db.Table<Trial>().FirstOrDefault();
                if (trial is null)
                {
                    trial = new Trial
                    {
                        ID = 0,
                        StartTrial = System.DateTime.Now,
                    };
                    db.Insert(trial);
                }
            }
        }
        /// <summary>
        /// Creates the table and row if missing, so it never returns null: the result is either the
        /// stored row or the one just inserted with the current time.
        /// </summary>
        public Trial GetTrialData()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            db.CreateTable<Trial>();
            var trial = db.Table<Trial>().FirstOrDefault();
            if (trial is null)
            {
                trial = new Trial
                {
                    ID = 0,
                    StartTrial = DateTime.Now,
                };
                db.Insert(trial);
            }

            return trial;
        }

        /// <summary>
        /// When no row is stored, returns an unsaved placeholder with ID 0 and empty strings;
        /// passing it to InsertUpdateLicenseData inserts it.
        /// </summary>
        public LicenseData GetLicenseData()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            db.CreateTable<LicenseData>();
            var licenseData = db.Table<LicenseData>().FirstOrDefault();
            if (licenseData is null)
            {
                licenseData = new LicenseData
                {
                    ID = 0,
                    StripeMail = string.Empty,
                    StripeCode = string.Empty,
                };
            }

            return licenseData;
        }

        #region Licenses

        /// <summary>
        /// ID 0 inserts and returns the row count; any other ID updates and returns how many rows
        /// matched, 0 when none did.
        /// </summary>
        public int InsertUpdateLicenseData(LicenseData data)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            if (data.ID == 0)
            {
                return db.Insert(data);
            }
            else
            {
                return db.Update(data);
            }
        }

        /// <summary>
        /// Loads every licence row, not just the first one that GetLicenseData uses.
        /// </summary>
        public ObservableCollection<LicenseData> GetAllLicenseData()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            db.CreateTable<LicenseData>();
            var products = new ObservableCollection<LicenseData>();
            foreach (var p in db.Table<LicenseData>())
            {
                products.Add(p);
            }
            return products;
        }
        #endregion Licenses

        #region Logs
        /// <summary>
        /// Inserts every entry in one InsertAll call whatever its ID; InsertAllErrors is the
        /// variant that updates entries with a nonzero ID.
        /// </summary>
        public void InsertAllNewErrors(IList<LogEntry> logEntries)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            db.InsertAll(logEntries);
        }

        /// <summary>
        /// ID 0 inserts and other IDs update through UpdateLogEntry, which opens its own
        /// connection; returns the last result, or -1 for an empty list.
        /// </summary>
        public int InsertAllErrors(IList<LogEntry> logEntries)
        {
            int ret = -1;
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            foreach (var le in logEntries)
            {
                if (le.ID == 0)
                {
                    ret = db.Insert(le);
                }
                else
                {
                    ret = UpdateLogEntry(le);
                }
            }
            return ret;
        }

        /// <summary>
        /// Updates by primary key and returns 1, or 0 when no entry has that ID.
        /// </summary>
        public int UpdateLogEntry(LogEntry le)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            return db.Update(le);
        }

        /// <summary>
        /// Loads every log entry into a new collection after making sure the table exists.
        /// </summary>
        public ObservableCollection<LogEntry> GetAllErrors()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            db.CreateTable<LogEntry>();
            var logEntries = new ObservableCollection<LogEntry>();
            foreach (var p in db.Table<LogEntry>())
            {
                logEntries.Add(p);
            }
            return logEntries;
        }
        #endregion Logs

        #region ExportProfiles
        /// <summary>
        /// Creates the table if needed and returns all export profiles, an empty collection when
        /// none are stored.
        /// </summary>
        public ObservableCollection<ExportCSVProfile> GetExportCSVProfiles()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            db.CreateTable<ExportCSVProfile>();
            var profiles = new ObservableCollection<ExportCSVProfile>();
            foreach (var p in db.Table<ExportCSVProfile>())
            {
                profiles.Add(p);
            }
            return profiles;
        }

        /// <summary>
        /// ID 0 inserts and returns the row count; other IDs go through UpdateExportCSVProfile and
        /// its own connection.
        /// </summary>
        public int InsertExportCSVProfile(ExportCSVProfile profile)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            if (profile.ID == 0)
            {
                return db.Insert(profile);
            }
            return UpdateExportCSVProfile(profile);
        }

        public int UpdateExportCSVProfile(ExportCSVProfile profile)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            return db.Update(profile);
        }

        /// <summary>
        /// Deletes by primary key and returns 1, or 0 when no row has that ID.
        /// </summary>
        public int DeleteExportCSVProfile(ExportCSVProfile profile)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            return db.Delete(profile);
        }



        /// <summary>
        /// Same as the export profiles, but for import profiles read from their own table.
        /// </summary>
        public ObservableCollection<ImportCSVProfile> GetImportCSVProfiles()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            db.CreateTable<ImportCSVProfile>();
            var profiles = new ObservableCollection<ImportCSVProfile>();
            foreach (var p in db.Table<ImportCSVProfile>())
            {
                profiles.Add(p);
            }
            return profiles;
        }

        /// <summary>
        /// Same ID rule as InsertExportCSVProfile, applied to import profiles.
        /// </summary>
        public int InsertImportCSVProfile(ImportCSVProfile profile)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            if (profile.ID == 0)
            {
                return db.Insert(profile);
            }
            return UpdateImportCSVProfile(profile);
        }

        public int UpdateImportCSVProfile(ImportCSVProfile profile)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            return db.Update(profile);
        }

        /// <summary>
        /// Returns the number of rows deleted by primary key, 0 when none matched.
        /// </summary>
        public int DeleteImportCSVProfile(ImportCSVProfile profile)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            return db.Delete(profile);
        }
        #endregion ExportProfiles

        #region Signals
        /// <summary>
        /// Overloaded by element type: a list of ActionLogEntry comes here and a list of
        /// AutoProcessActionLogEntry goes to the overload below, each into its own table.
        /// </summary>
        public void InsertAllNewActions(IList<ActionLogEntry> logEntries)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            db.InsertAll(logEntries);
        }

        /// <summary>
        /// ID zero inserts, which sets the new ID on the object; other IDs are updated.
        /// Returns the last result, or -1 for an empty list.
        /// </summary>
        public int InsertUpdateAllActions(IList<ActionLogEntry> logEntries)
        {
            int ret = -1;
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            foreach (var le in logEntries)
            {
                if (le.ID == 0)
                {
                    ret = db.Insert(le);
                }
                else
                {
                    ret = UpdateActionLogEntry(le);
                }
            }
            return ret;
        }

        public int UpdateActionLogEntry(ActionLogEntry ale)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            return db.Update(ale);
        }

        /// <summary>
        /// Loads every action entry after making sure the table exists.
        /// </summary>
        public ObservableCollection<ActionLogEntry> GetAllActions()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            db.CreateTable<ActionLogEntry>();
            var actionLogEntries = new ObservableCollection<ActionLogEntry>();
            foreach (var p in db.Table<ActionLogEntry>())
            {
                actionLogEntries.Add(p);
            }
            return actionLogEntries;
        }
        /// <summary>
        /// Writes the whole list to the auto-process action table in one InsertAll call, whatever
        /// the IDs.
        /// </summary>
        public void InsertAllNewActions(IList<AutoProcessActionLogEntry> logEntries)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            db.InsertAll(logEntries);
        }

        /// <summary>
        /// Same rule as InsertUpdateAllActions for auto-process entries: ID 0 inserts, others
        /// update through UpdateAutoProcessActionLogEntry, and the last result, or -1 for an empty
        /// list, is returned.
        /// </summary>
        public int InsertUpdateAllAutoProcessActions(IList<AutoProcessActionLogEntry> logEntries)
        {
            int ret = -1;
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            foreach (var ale in logEntries)
            {
                if (ale.ID == 0)
                {
                    ret = db.Insert(ale);
                }
                else
                {
                    ret = UpdateAutoProcessActionLogEntry(ale);
                }
            }
            return ret;
        }
        public int UpdateAutoProcessActionLogEntry(AutoProcessActionLogEntry ale)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            return db.Update(ale);
        }
        /// <summary>
        /// Loads every auto-process action entry into a new collection.
        /// </summary>
        public ObservableCollection<AutoProcessActionLogEntry> GetAllAutoProcessActions()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            db.CreateTable<AutoProcessActionLogEntry>();
            var actionLogEntries = new ObservableCollection<AutoProcessActionLogEntry>();
            foreach (var p in db.Table<AutoProcessActionLogEntry>())
            {
                actionLogEntries.Add(p);
            }
            return actionLogEntries;
        }

        #endregion Signals
    }
}
