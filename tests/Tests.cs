/*
 * Runs named checks of the Common DataTable, DataRow and DataGridViewRow extension methods, each
 * on a fresh table from MakeTable. Run joins each result with commas, or takes an exception's type
 * name, and compares it to the expected string. Outcomes go into shared static totals, which Main
 * prints and turns into an exit code of 0 or 1.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Common;

namespace Tests
{
    public static class Tests
    {
        static int passed, failed;

        // An exception counts as what the test got
        static void Run(string name, string expected, Func<Object[]> test)
        {
            string got;
            try
            {
                got = string.Join(",", test());
            }
            catch (Exception e)
            {
                // A throwing test then fails with the exception's name instead of stopping the
                // remaining tests.
                got = e.GetType().Name;
            }
            if (got == expected)
                passed++;
            else
            {
                failed++;
                Console.WriteLine("FAIL " + name + ": got " + got);
            }
        }

        // Table "units" in a DataSet: key "id", value columns "name" and "men"; row "b" deleted
        static DataTable MakeTable()
        {
            DataTable table = new DataSet().Tables.Add("units");
            table.PrimaryKey = new[] { table.Columns.Add("id") };
            table.Columns.Add("name");
            table.Columns.Add("men", typeof(int));
            table.Rows.Add("a", "spearmen", 160);
            table.Rows.Add("b", "archers", 120);
            table.Rows.Add("c", "knights", 60);
            // Accepting first makes the later Delete mark "b" as Deleted rather than remove it, so
            // "c" stays at Rows[2]. The expected "160,60" shows the deleted row is skipped.
            table.AcceptChanges();
            table.Rows[1].Delete();
            return table;
        }

        /// <summary>
        /// Only ArgumentException and its subclasses count; any other exception reaches Run and
        /// becomes the result.
        /// </summary>
        static bool Throws(Action action)
        {
            try
            {
                action();
            }
            catch (ArgumentException)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The GetDataRow test creates Windows Forms controls, which need a single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        public static int Main()
        {
            Run("GetItemArray", "160,60", () => MakeTable().Columns["men"].GetItemArray());

            Run("DataTable.GetPrimaryKeyArray", "a,160,c,60", () =>
            {
                DataTable table = MakeTable();
                table.PrimaryKey = new[] { table.Columns["id"], table.Columns["men"] };
                // Casting the two-dimensional array enumerates it row by row, flattening keys
                // {a,160} and {c,60} to "a,160,c,60".
                return table.GetPrimaryKeyArray().Cast<Object>().ToArray();
            });

            Run("DataRow.GetPrimaryKeyArray/GetValueArray", "knights,c,60", () =>
            {
                DataTable table = MakeTable();
                table.PrimaryKey = new[] { table.Columns["name"] };
                // With "name" as the key, the value array is expected to hold the remaining
                // columns, giving "knights" then "c,60".
                return table.Rows[2].GetPrimaryKeyArray().Concat(table.Rows[2].GetValueArray()).ToArray();
            });

            Run("GetDataRow", "a,True", () =>
            {
                using (Form form = new Form())
                {
                    DataGridView view = new DataGridView { DataSource = MakeTable() };
                    // Parenting the grid to a shown form gives it a binding context, so it fills
                    // its rows from the table.
                    form.Controls.Add(view);
                    form.Show();
                    // The last grid row is the blank new-row line DataGridView adds by default,
                    // which is expected to map to null.
                    return new Object[] { view.Rows[0].GetDataRow()["id"], view.Rows[view.Rows.Count - 1].GetDataRow() == null };
                }
            });

            Run("IsTableReadOnly", "True,False", () =>
            {
                DataTable table = MakeTable();
                foreach (DataColumn column in table.Columns)
                    column.ReadOnly = true;
                bool allReadOnly = table.IsTableReadOnly();
                table.Columns["men"].ReadOnly = false;
                return new Object[] { allReadOnly, table.IsTableReadOnly() };
            });

            Run("GetTableType/GetPackedFile", "True,units,True", () =>
            {
                DataTable table = MakeTable();
                // Before either property is set, both getters are expected to throw an
                // ArgumentException.
                bool missing = Throws(() => table.GetTableType()) && Throws(() => table.GetPackedFile());
                PackedFile packed = new PackedFile(new PackFile("C:/data.pack"));
                table.ExtendedProperties["TableType"] = "units";
                table.ExtendedProperties["PackedFile"] = packed;
                return new Object[] { missing, table.GetTableType(), table.GetPackedFile() == packed };
            });

            Run("IsFileTable/IsFileTableFromCA", "False,True,True,False", () =>
            {
                DataTable table = MakeTable();
                table.ExtendedProperties["TableType"] = "units";
                table.ExtendedProperties["PackedFile"] = new PackedFile(new PackFile("C:/data.pack"));
                // With TableName equal to TableType the test expects False, and after renaming to
                // "units_mod" it expects True. IsFileTableFromCA is expected True for data.pack,
                // which is in caPackList, and False for my_mod.pack.
                bool named = table.IsFileTable();
                table.TableName = "units_mod";
                bool fromCA = table.IsFileTableFromCA();
                table.ExtendedProperties["PackedFile"] = new PackedFile(new PackFile("C:/my_mod.pack"));
                return new Object[] { named, table.IsFileTable(), fromCA, table.IsFileTableFromCA() };
            });

            Run("RefreshErrors", "True,True,False,False", () =>
            {
                DataTable table = MakeTable();
                // Lets the duplicate "a" key be added. RefreshErrors then reports and marks it,
                // and changing its key to "d" clears both.
                table.DataSet.EnforceConstraints = false;
                DataRow duplicate = table.Rows.Add("a", "x", 1);
                bool found = table.RefreshErrors(), hasErrors = duplicate.HasErrors;
                duplicate["id"] = "d";
                return new Object[] { found, hasErrors, table.RefreshErrors(), duplicate.HasErrors };
            });

            Run("SetRefreshErrorsHandler", "True,True,True,2,1", () =>
            {
                DataTable table = MakeTable();
                int firstRuns = 0, secondRuns = 0;
                DataRowChangeEventHandler first = (s, e) => firstRuns++, second = (s, e) => secondRuns++;
                // SetRefreshErrorsHandler is expected to return the handler it replaces, null the
                // first time.
                bool none = table.SetRefreshErrorsHandler(first) == null;
                // Expected counts: first runs for this edit and the delete (2), second for one
                // delete (1), and none after removal with null.
                table.Rows[0]["men"] = 1;
                table.Rows[0].Delete();
                bool replaced = table.SetRefreshErrorsHandler(second) == first;
                table.Rows[2].Delete();
                bool removed = table.SetRefreshErrorsHandler(null) == second;
                table.Rows.Add("d", "x", 1);
                return new Object[] { none, replaced, removed, firstRuns, secondRuns };
            });

            Console.WriteLine(passed + " passed, " + failed + " failed");
            return failed == 0 ? 0 : 1;
        }
    }
}
