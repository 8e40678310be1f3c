/*
 * Describes one project for automatic processing as a database row. It holds the project's order
 * number, name and path, its marketplace and import path, whether it exports to a file (with all
 * data or not) and where, and whether price rules are imported and from which path. The export
 * profile is kept as a plain string, not as a numeric key.
 */
using SQLite;

namespace PriceParser.Model
{
    public class AutoProcessProject
    {
        [AutoIncrement, PrimaryKey]
        public int ID { get; set; }
        public int OrderNumber { get; set; }
        public string ProjectName { get; set; }
        public string ProjectPath { get; set; }
        public string Marketplace { get; set; }
        public bool ExportsToFile { get; set; }
        public bool ExportsWithAllData { get; set; }
        public string PathExport { get; set; }
        public bool ImportPriceRules { get; set; }
        public string PathImportPriceRule { get; set; }
        public string PathImport { get; set; }
        public string ExportProfile { get; set; }
    }
}
