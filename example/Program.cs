/*
 * Builds a one-table DataSet of units keyed on "key" and deletes one row. It then prints what the
 * Common extension methods return for a column, the keys and one row. Finally it renames the
 * table, attaches a PackedFile and adds a duplicate key, printing IsFileTable, IsFileTableFromCA
 * and RefreshErrors.
 */
using System;
using System.Data;
using Common;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            DataSet set = new DataSet();
            DataTable table = set.Tables.Add("land_units_tables");
            table.ExtendedProperties["TableType"] = "land_units_tables";
            table.PrimaryKey = new[] { table.Columns.Add("key") };
            table.Columns.Add("men", typeof(int));
            table.Columns.Add("category");
            table.Rows.Add("spearmen", 160, "infantry");
            table.Rows.Add("archers", 120, "missile");
            table.Rows.Add("knights", 60, "cavalry");
            table.AcceptChanges();
            // After AcceptChanges, Delete only marks archers as Deleted, so the row stays at index
            // 1 and Rows[2] below is still knights.
            table.Rows[1].Delete();

            Console.WriteLine("men: " + string.Join(", ", table.Columns["men"].GetItemArray()));
            Object[,] keys = table.GetPrimaryKeyArray();
            for (int row = 0; row < keys.GetLength(0); row++)
                Console.WriteLine("key " + row + ": " + keys[row, 0]);
            DataRow knights = table.Rows[2];
            Console.WriteLine("row key: " + string.Join(", ", knights.GetPrimaryKeyArray()) + "; values: " + string.Join(", ", knights.GetValueArray()));

            table.TableName = "my_mod_units";
            // The table name no longer matches its TableType, and data.pack is one of the names in
            // PackFile.caPackList.
            table.ExtendedProperties["PackedFile"] = new PackedFile(new PackFile("/games/rome2/data/data.pack"));
            Console.WriteLine("IsFileTable: " + table.IsFileTable() + "; IsFileTableFromCA: " + table.IsFileTableFromCA());

            // Without this, adding a second "spearmen" key would throw a ConstraintException.
            set.EnforceConstraints = false;
            DataRow duplicate = table.Rows.Add("spearmen", 200, "infantry");
            Console.WriteLine("RefreshErrors: " + table.RefreshErrors() + "; RowError: " + duplicate.RowError);
        }
    }
}
