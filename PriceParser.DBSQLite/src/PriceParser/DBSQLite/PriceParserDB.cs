/*
 * Stores the products, product details, project settings, shipping, marketplace and Amazon export
 * records of one project in a SQLite file whose path is set at construction. Every method opens
 * its own connection on that path, with DateTime values stored as ticks, and disposes it before
 * returning, so the path is the only shared state. Writers follow one rule: an ID of 0 means a new
 * row and is inserted, and any other ID is updated by primary key. Readers load all rows into an
 * ObservableCollection, or return the first row or null for the single-record tables.
 */
using System.Collections.ObjectModel;


using SQLite;
using System.Linq;
using PriceParser.Model;
using System;
using System.Collections.Generic;

namespace PriceParser.DBSQLite
{
    public class PriceParserDB
    {
        private string Path;
        /// <summary>
        /// Creates five tables up front; the Marketplace table is not among them and is created by
        /// its own methods instead.
        /// </summary>
        public PriceParserDB(string path)
        {
            Path = path;

            using (var db = new SQLiteConnection(path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true))
            {
                db.CreateTable<Product>();
                db.CreateTable<ProductDetail>();
                db.CreateTable<ProjectSettings>();
                db.CreateTable<Shipping>();
                db.CreateTable<ExportToAmazonData>();
            }
        }

        /// <summary>
        /// Inserts only into an empty table, so a later call with another marketplace leaves the
        /// first one in place and returns with no sign that nothing was written.
        /// </summary>
        public void InsertMarketplace(Marketplace marketplace)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            db.CreateTable<Marketplace>();

            var marketplaceInDB = db.Table<Marketplace>().AsEnumerable();

            if (!marketplaceInDB.Any()) // Só pode existir 1 marketplace. Se já contem saí. 
            {
                db.Insert(marketplace);
            }
        }

        /// <summary>
        /// Gives the ID of the first stored marketplace, or null when none has been inserted yet.
        /// </summary>
        public int? GetMarketplace()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            db.CreateTable<Marketplace>();
            var marketplace = db.Table<Marketplace>().FirstOrDefault();

            return marketplace is null ? null : marketplace.ID;
        }

        #region Products

        /// <summary>
        /// A new product returns the inserted row count. An existing one is passed to
        /// UpdateProduct, which opens a second connection of its own and returns how many rows
        /// matched its ID, 0 when none did.
        /// </summary>
        public int InsertProduct(Product p)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            if (p.ID == 0)
            {
                return db.Insert(p);
            }
            else
            {
                return UpdateProduct(p);
            }
        }

        public int InsertProducts(IList<Product> products)
        {
            // Writes the current time to the console before any product is written.
            Console.WriteLine(DateTime.Now.ToString());

            int ret = -1;
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            foreach (Product p in products)
            {
                try
                {
                    if (p.ID == 0)
                    {
                        // Insert sets the new ID on the caller's own object.
                        ret = db.Insert(p);
                    }
                    else
                    {
                        // An update that matches no row returns 0 without throwing, so the product
                        // is still marked as saved below.
                        ret = UpdateProduct(p);
                    }
                    // Set after the write, so an item whose write throws keeps SavedInDB false.
                    p.SavedInDB = true;
                }
                catch (Exception)
                {
                }
            }
            // Holds the result of the last product only, or -1 for an empty list; a failure on a
            // single product leaves its SavedInDB false and the loop moves on.
            return ret;
        }

        /// <summary>
        /// Unlike InsertProducts, every item is inserted whatever its ID, in one InsertAll call.
        /// The SavedInDB flags are set only after that call returns, so an exception leaves them
        /// all unchanged.
        /// </summary>
        public void InsertAllProducts(IList<Product> products)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            db.InsertAll(products);
            foreach (var p in products)
            {
                p.SavedInDB = true;
            }
        }

        /// <summary>
        /// Removes every row but keeps the table, so later reads return an empty collection.
        /// </summary>
        public void DeleteAllProducts()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            db.DeleteAll<Product>();
        }

        public void DeleteAllProductDetails()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            db.DeleteAll<ProductDetail>();
        }

        public int UpdateProduct(Product pro)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            return db.Update(pro);
        }

        public int DeleteProduct(Product pro)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            return db.Delete(pro);
        }

        /// <summary>
        /// Items with ID 0 go through InsertProduct and its own connection; the rest are updated
        /// here, and each update count is discarded.
        /// </summary>
        public void UpdateProducts(IList<Product> products)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            foreach (var p in products)
            {
                if (p.ID == 0)
                {
                    InsertProduct(p);
                }
                else
                {
                    db.Update(p);
                }
            }
        }

        public ObservableCollection<Product> GetProducts()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            db.CreateTable<Product>();

            // ToList reads every row while the connection is still open; the collection is built
            // from that list and outlives the disposal.
            return new ObservableCollection<Product>(db.Table<Product>().ToList());
        }
        #endregion Products

        #region ProductsDetails
        public int InsertProductDetails(ProductDetail pd)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            // A new row returns its new ID, which Insert has set on the object.
            if (pd.ID == 0)
            {
                db.Insert(pd);
                return pd.ID;
            }
            else
            {
                // So the return means two things: a new detail that gets ID 7 returns 7, while
                // updating detail 7 returns the row count, 1 if the row exists and 0 if not.
                return UpdateProductDetails(pd);
            }
        }

        public int UpdateProductDetails(ProductDetail pd)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            return db.Update(pd);
        }

        /// <summary>
        /// Inserts every item whatever its ID, one call each, and returns the last row count or -1
        /// for an empty list; an exception stops the loop and leaves earlier items inserted.
        /// </summary>
        public int InsertProductDetails(IList<ProductDetail> productsDetails)
        {
            int ret = -1;
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            foreach (var p in productsDetails)
            {
                ret = db.Insert(p);
            }
            return ret;
        }

        /// <summary>
        /// Inserts the whole list in one InsertAll call, whatever the IDs, and reports no count.
        /// </summary>
        public void InsertAllProductDetails(IList<ProductDetail> productsDetails)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            db.InsertAll(productsDetails);
        }

        /// <summary>
        /// Updates each item by ID; items with no matching row change nothing and the counts are
        /// discarded.
        /// </summary>
        public void UpdateProductDetails(IList<ProductDetail> productsDetails)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            foreach (var p in productsDetails)
            {
                db.Update(p);
            }
        }

        public ObservableCollection<ProductDetail> GetProductsDetails()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            db.CreateTable<ProductDetail>();
            var productsDetails = new ObservableCollection<ProductDetail>();
            foreach (var p in db.Table<ProductDetail>())
            {
                productsDetails.Add(p);
            }
            return productsDetails;
        }
        #endregion ProductsDetails

        /// <summary>
        /// Inserts when the table is empty. Otherwise it updates by the caller's own ID, which
        /// unlike the auto-process settings is not copied from the stored row, so an ID matching no
        /// row returns 0 and writes nothing.
        /// </summary>
        public int InsertProjectSettings(ProjectSettings ps)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            ObservableCollection<ProjectSettings> projectsSettings = new ObservableCollection<ProjectSettings>();
            foreach (var p in db.Table<ProjectSettings>())
            {
                projectsSettings.Add(p);
            }
            if (projectsSettings.Count == 0)
            {
                return db.Insert(ps);
            }
            else
            {
                return UpdateProjectSettings(ps);
            }
        }

        public int UpdateProjectSettings(ProjectSettings ps)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            return db.Update(ps);
        }

        /// <summary>
        /// Gives the first stored settings row, or null when the table is empty.
        /// </summary>
        public ProjectSettings GetProjectSettings()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            db.CreateTable<ProjectSettings>();
            var projectsSettings = new ObservableCollection<ProjectSettings>();
            foreach (ProjectSettings p in db.Table<ProjectSettings>())
            {
                projectsSettings.Add(p);
            }

            if (projectsSettings.Count > 0)
            {
                return projectsSettings[0];
            }

            return null;
        }

        /// <summary>
        /// Same ID rule as InsertProduct: 0 inserts and returns the row count, and any other ID is
        /// updated through UpdateShipping.
        /// </summary>
        public int InsertShipping(Shipping s)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            if (s.ID == 0)
            {
                return db.Insert(s);
            }
            else
            {
                return UpdateShipping(s);
            }
        }

        public int UpdateShipping(Shipping s)
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            return db.Update(s);
        }

        /// <summary>
        /// Gives the first stored shipping row, or null when there is none.
        /// </summary>
        public Shipping GetShipping()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            db.CreateTable<Shipping>();
            var ships = new ObservableCollection<Shipping>();
            foreach (Shipping ship in db.Table<Shipping>())
            {
                ships.Add(ship);
            }

            if (ships.Count > 0)
            {
                return ships[0];
            }

            return null;
        }

        #region ExportsToAmazonData

        /// <summary>
        /// Stores one export record with its data already compressed by the caller; returns the new
        /// row's ID, or -1 on any failure instead of throwing.
        /// </summary>
        public int InsertExportToAmazonData(byte[] compressedData, DateTime date, string CustomerID, string MarketplaceID, string FeedSubmissionID, int Status)
        {
            try
            {
                var exp = new ExportToAmazonData()
                {
                    CustomerID = CustomerID,
                    MarketplaceID = MarketplaceID,
                    ExportDate = date,
                    ExportData = compressedData,
                    FeedSubmissionID = FeedSubmissionID,
                    Status = Status,
                };

                // The connection is opened only after the record is built, and the ID read inside
                // the using block is the one Insert has just set.
                using (var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true))
                {
                    db.Insert(exp);
                    return exp.ID;
                }
            }
            catch (Exception)
            {

            }

            return -1;
        }

        /// <summary>
        /// Loads every export row, compressed data included, into a new collection.
        /// </summary>
        public ObservableCollection<ExportToAmazonData> GetExportsToAmazonData()
        {
            using var db = new SQLiteConnection(Path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);

            db.CreateTable<ExportToAmazonData>();
            var exports = new ObservableCollection<ExportToAmazonData>();
            foreach (var p in db.Table<ExportToAmazonData>())
            {
                exports.Add(p);
            }
            return exports;
        }
        #endregion ExportsToAmazonData
    }
}
