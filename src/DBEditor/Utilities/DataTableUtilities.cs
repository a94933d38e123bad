/*
 * Extension helpers for ADO.NET tables used by the editor grid. They read column, key and value
 * arrays while skipping deleted rows, and map a grid row back to its DataRow. They read the table
 * type and packed file that are stored in the table's ExtendedProperties. They also re-check
 * constraints to mark row errors, and keep one change handler per table under the
 * "RefreshErrorsHandler" key, so that swapping handlers detaches the old one first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Common;
using System.IO;
using System.ComponentModel;

namespace System.Data
{
    public static class Extensions
    {
        // This extension method has been added to allow deleted rows to be excluded when retrieving columns
        // Currently any code which modifies a DataColumn will crash if there are any deleted rows
        public static Object[] GetItemArray(this DataColumn column)
        {
            // Works only for a column that belongs to a table, since the rows come from
            // column.Table.
            DataTable table = column.Table;

            // Get row collection containing no deleted rows
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow row in table.Rows)
                if (row.RowState != DataRowState.Deleted)
                    rows.Add(row);

            // Get column values
            Object[] columnValues = new Object[rows.Count];
            // Indexes match the filtered rows, not table.Rows; with rows A, deleted B and C, index
            // 1 holds C's value.
            for (int index = 0; index < rows.Count; index++)
                columnValues[index] = rows[index][column];

            return columnValues;
        }

        // This extension override has been added to allow deleted rows to be excluded when retrieving a primary key array
        public static Object[,] GetPrimaryKeyArray(this DataTable table)
        {
            // Get row collection containing no deleted rows
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow row in table.Rows)
                if (row.RowState != DataRowState.Deleted)
                    rows.Add(row);

            // Retrieve primary key arrays
            Object[,] PrimaryKeyArray = new Object[rows.Count, table.PrimaryKey.Length];
            // The result is rows by key columns: 3 live rows and a two-column key give a [3,2]
            // array, in the order of table.PrimaryKey.
            for (int row = 0; row < rows.Count; row++)
                for (int column = 0; column < table.PrimaryKey.Length; column++)
                    PrimaryKeyArray[row, column] = rows[row][table.PrimaryKey[column]];

            return PrimaryKeyArray;
        }

        public static Object[] GetPrimaryKeyArray(this DataRow row)
        {
            // Reads values without checking RowState, so the row must not be deleted.
            DataColumn[] columns = row.Table.PrimaryKey;
            Object[] keys = new Object[columns.Length];
            for (int index = 0; index < columns.Length; index++)
                keys[index] = row[columns[index]];
            return keys;
        }
        public static Object[] GetValueArray(this DataRow row)
        {
            List<DataColumn> PrimaryKeys = new List<DataColumn>(row.Table.PrimaryKey);
            // For 5 columns with 2 of them in the key, the array holds 3 values in column order.
            Object[] Values = new Object[row.ItemArray.Length - PrimaryKeys.Count];
            int valueIndex = 0;
            int columnIndex = 0;
            while (valueIndex < Values.Length) // Number of Keys can be different to Number of elements in Primary Key array
            {
                // Key columns are skipped by testing membership, so they may sit anywhere among
                // the columns.
                if (!PrimaryKeys.Contains(row.Table.Columns[columnIndex]))
                    Values[valueIndex++] = row.ItemArray[columnIndex];
                columnIndex++; // Increment regardless
            }
            return Values;
        }

        #region Binding Helper
        public static DataRow GetDataRow(this DataGridViewRow row)
        {
            // Rows with no bound item, or bound to something other than a DataRowView, yield null
            // rather than throwing.
            if (row.DataBoundItem == null) return null;
            if (!(row.DataBoundItem is DataRowView)) return null;
            return (row.DataBoundItem as DataRowView).Row;
        }
        #endregion

        #region TableHelper

        public static bool IsTableReadOnly(this DataTable table)
        {
            // A table with no columns counts as read-only.
            foreach (DataColumn col in table.Columns)
                if (!col.ReadOnly)
                    return false;
            return true;
        }

        public static string GetTableType(this DataTable table)
        {
            // Both property getters throw ArgumentException when the key is absent, instead of
            // returning null.
            if (!table.ExtendedProperties.ContainsKey("TableType"))
                throw new ArgumentException("table " + table.TableName + " does not contain a TableType property");
            return table.ExtendedProperties["TableType"] as string;
        }

        public static PackedFile GetPackedFile(this DataTable table)
        {
            if (!table.ExtendedProperties.ContainsKey("PackedFile"))
                throw new ArgumentException("table " + table.TableName + " does not contain a PackedFile property");
            return table.ExtendedProperties["PackedFile"] as PackedFile;
        }

        public static bool IsFileTableFromCA(this DataTable table)
        {
            // GetPackedFile throws for a table with no PackedFile entry; IsFileTable is checked
            // first and short-circuits.
            return IsFileTable(table) && PackFile.caPackList.Contains(Path.GetFileName(GetPackedFile(table).PackFile.Filepath));
        }

        public static bool IsFileTable(this DataTable table)
        {
            // A table is treated as a file table when its name differs from its stored TableType.
            return table.GetTableType() != table.TableName;
        }

        /// <summary>
        /// Returns true if any new errors are found. Clears previously found errors.
        /// </summary>
        public static bool RefreshErrors(this DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                row.ClearErrors();
            }

            try
            {
                // Turning enforcement on makes the DataSet check every constraint, and a
                // ConstraintException signals that a violation was found; it is turned off again
                // so that edits are not rejected.
                table.DataSet.EnforceConstraints = true;
                table.DataSet.EnforceConstraints = false;
            }
            catch (ConstraintException)
            {
                return true;
            }

            return false;
        }

        public static DataRowChangeEventHandler SetRefreshErrorsHandler(this DataTable table, DataRowChangeEventHandler rowChangedHandler)
        {
            if (table.ExtendedProperties.ContainsKey("RefreshErrorsHandler"))
            {
                // The stored handler is detached from both events before any replacement, so a
                // handler is never subscribed twice.
                DataRowChangeEventHandler existing = table.ExtendedProperties["RefreshErrorsHandler"] as DataRowChangeEventHandler;
                table.RowDeleted -= existing;
                table.RowChanged -= existing;
                if (rowChangedHandler != null)
                {
                    table.RowDeleted += rowChangedHandler;
                    table.RowChanged += rowChangedHandler;
                    table.ExtendedProperties["RefreshErrorsHandler"] = rowChangedHandler;
                }
                else
                    table.ExtendedProperties.Remove("RefreshErrorsHandler");

                // Returns the handler that was replaced or removed, so the caller can restore it;
                // null means none was stored.
                return existing;
            }
            else if (rowChangedHandler != null)
            {
                table.RowDeleted += rowChangedHandler;
                table.RowChanged += rowChangedHandler;
                table.ExtendedProperties.Add("RefreshErrorsHandler", rowChangedHandler);
            }
            return null;
        }
        #endregion
    }
}
