// Stands in for an ESE (Extensible Storage Engine) store reader. ESE cannot run here and no package reads it, so
// the database is a UTF-8 text file: "[Table]" on a line, then a tab-separated line of column names, then one
// tab-separated line a row. The mail stores that the program loads hold [RootFolder] (PidTagAccount,
// PidTagDisplayName) and [StoreFolder] (PidTagSignature, PidTagAccount, PidTagParentSignature, PidTagDisplayName).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace EseView
{
    public class EseDatabase
    {
        private readonly Dictionary<string, List<DBRow>> tables = new Dictionary<string, List<DBRow>>();

        public List<string> Tables => tables.Keys.ToList();

        // The stand-in never writes, so readOnly changes nothing.
        public Task OpenDatabaseAsync(string path, bool readOnly)
        {
            tables.Clear();
            List<DBRow> rows = null;
            string[] columns = null;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8).Where(line => line.Length > 0))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    tables[line.Substring(1, line.Length - 2)] = rows = new List<DBRow>();
                    columns = null;
                }
                else if (rows != null && columns == null)
                    columns = line.Split('\t');
                else if (rows != null)
                    rows.Add(new DBRow(columns, line.Split('\t')));
            }
            return Task.FromResult(0);
        }

        // The program passes no filter, so every row of the table is read.
        public List<DBRow> Rows(string table, string filter) => tables[table];
    }

    public class DBRow
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        internal DBRow(string[] columns, string[] cells)
        {
            for (int i = 0; i < columns.Length && i < cells.Length; i++)
                values[columns[i]] = cells[i];
        }

        public object GetValue(string column) => values.TryGetValue(column, out string value) ? value : null;
    }
}

namespace Microsoft.Isam.Esent.Interop
{
    // ESE's error for a database that was not shut down cleanly; the text stand-in never raises it.
    public class EsentDatabaseDirtyShutdownException : Exception
    {
    }
}
