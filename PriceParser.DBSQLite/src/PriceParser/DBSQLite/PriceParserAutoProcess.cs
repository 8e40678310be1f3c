/*
 * Keeps auto-process projects and one auto-process settings record in a SQLite file whose path is
 * fixed at construction. The constructor creates both tables. Each method then opens its own
 * short-lived connection on the stored path and disposes it on return, so no connection is shared
 * between calls. Projects with ID 0 are inserted and others updated, while the settings table is
 * kept to one row by reusing the stored row's ID.
 */
using PriceParser.Model;
using SQLite;
using System.Collections.ObjectModel;

namespace PriceParser.DBSQLite
{
    public class PriceParserAutoProcess
    {
        private string Path;

        public PriceParserAutoProcess(string path)
        {
            Path = path;

            using var db = new SQLiteConnection(path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            db.CreateTable<AutoProcessProject>();
            db.CreateTable<AutoProcessSettings>();
        }

        public int InsertAutoProcessProject(AutoProcessProject app)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            if (app.ID == 0)
            {
                return db.Insert(app);
            }
            else
            {
                return db.Update(app);
            }
        }

        public int UpdateAutoProcessProject(AutoProcessProject app)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            return db.Update(app);
        }

        /// <summary>
        /// Makes the table match the given list: stored rows whose ID is absent from the list are
        /// deleted, list items whose ID matches a stored row are updated, and the rest are
        /// inserted. For stored IDs 1, 2, 3 and a list with IDs 2 and 0, rows 1 and 3 are deleted,
        /// 2 is updated and the 0 item is inserted.
        /// </summary>
        public void InsertAllAutoProcessProjects(IList<AutoProcessProject> projects)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            var storedProjects = db.Table<AutoProcessProject>().ToList();

            foreach (var item in storedProjects)
            {
                if (!projects.Any(x => x.ID == item.ID))
                {
                    db.Delete(item);
                }
            }

            foreach (var item in projects)
            {
                if (storedProjects.Any(x => x.ID == item.ID))
                {
                    db.Update(item);
                }
                else
                {
                    db.Insert(item);
                }
            }
        }

        public ObservableCollection<AutoProcessProject> GetAutoProcessProjects()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            db.CreateTable<AutoProcessProject>();
            var projects = new ObservableCollection<AutoProcessProject>();
            foreach (var p in db.Table<AutoProcessProject>())
            {
                projects.Add(p);
            }
            return projects;
        }

        public int InsertAutoProcessSettings(AutoProcessSettings aps)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            // Overwrites the caller's ID with that of the stored row, so the update hits it and
            // this method never adds a second row.
            AutoProcessSettings old = db.Table<AutoProcessSettings>().FirstOrDefault();

            if (old != null)
            {
                aps.ID = old.ID;

                return db.Update(aps);
            }
            else
            {
                return db.Insert(aps);
            }
        }
        public AutoProcessSettings GetAutoProcessSettings()
        {
            // Returns null both when no row exists and when opening or reading the file throws.
            try
            {
                using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
                db.CreateTable<AutoProcessSettings>();
                return db.Table<AutoProcessSettings>().FirstOrDefault();
            }
            catch (Exception)
            {
            }

            return null;
        }
    }

}
