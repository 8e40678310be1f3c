using PriceParser.DBSQLite;
using PriceParser.Model;
using PriceParser.Model.Enums;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PriceParser.Helpers
{
    /// <summary>
    /// Error log, action log and auto-process log of the program, kept in memory for the views and
    /// stored in the general database. Writers may be worker threads: every change of a
    /// collection happens under a lock on that collection, which a view can share for its binding.
    /// </summary>
    public static class Logging
    {
        public static ObservableCollection<LogEntry> LogEntries { get; } = new ObservableCollection<LogEntry>();
        public static ObservableCollection<ActionLogEntry> ActionLogEntries { get; } = new ObservableCollection<ActionLogEntry>();
        public static ObservableCollection<AutoProcessActionLogEntry> AutoProcessActionLogEntries { get; } = new ObservableCollection<AutoProcessActionLogEntry>();

        /// <summary>
        /// Stores what is not stored yet, archives a full log file, then loads all logs from the
        /// general database. The collections stay the same objects.
        /// </summary>
        public static void InitializeLog()
        {
            lock (LogEntries) lock (ActionLogEntries) lock (AutoProcessActionLogEntries)
            {
                SaveLog();
                var db = new PriceParserDBGeneral(true);
                Reload(LogEntries, db.GetAllErrors());
                Reload(ActionLogEntries, db.GetAllActions());
                Reload(AutoProcessActionLogEntries, db.GetAllAutoProcessActions());
            }
        }

        /// <summary>
        /// Stores the entries written since the last save (those without an ID).
        /// </summary>
        public static void SaveLog()
        {
            lock (LogEntries) lock (ActionLogEntries) lock (AutoProcessActionLogEntries)
            {
                var db = new PriceParserDBGeneral(false);
                db.InsertAllNewErrors(LogEntries.Where(e => e.ID == 0).ToList());
                db.InsertAllNewActions(ActionLogEntries.Where(e => e.ID == 0).ToList());
                db.InsertAllNewActions(AutoProcessActionLogEntries.Where(e => e.ID == 0).ToList());
            }
        }

        /// <summary>
        /// Error log entry; ex may be null when there is only a comment to log.
        /// </summary>
        public static void WriteLog(Exception ex, int level, string project = "", string c1 = "", string c2 = "", string c3 = "")
        {
            var entry = new LogEntry
            {
                TimeStamp = DateTime.Now,
                Level = level,
                ExceptionTyp = ex?.GetType().ToString(),
                ExceptionText = ex?.Message,
                Exception2Typ = ex?.InnerException?.GetType().ToString(),
                Exception2Text = ex?.InnerException?.Message,
                StackTrace = ex?.StackTrace,
                Project = project,
                Comment1 = c1,
                Comment2 = c2,
                Comment3 = c3
            };
            lock (LogEntries) LogEntries.Add(entry);
        }

        public static void WriteLog(Exception ex, LogTyp typ, string project = "", string c1 = "", string c2 = "", string c3 = "")
            => WriteLog(ex, (int)typ, project, c1, c2, c3);

        /// <summary>
        /// Action log entry: what was done, in which project.
        /// </summary>
        public static void WriteLog(string action, string project, string comment)
        {
            var entry = new ActionLogEntry { TimeStamp = DateTime.Now, Action = action, Project = project, Comment = comment };
            lock (ActionLogEntries) ActionLogEntries.Add(entry);
        }

        /// <summary>
        /// Auto-process log entry, with the ID of the upload it made.
        /// </summary>
        public static void WriteLog(string projectName, string projectPath, string comment, int exportID)
        {
            var entry = new AutoProcessActionLogEntry { TimeStamp = DateTime.Now, Project = projectName, ProjectPath = projectPath, Comment = comment, ExportID = exportID };
            lock (AutoProcessActionLogEntries) AutoProcessActionLogEntries.Add(entry);
        }

        private static void Reload<T>(ObservableCollection<T> target, ObservableCollection<T> stored)
        {
            target.Clear();
            foreach (var item in stored)
            {
                target.Add(item);
            }
        }
    }
}
