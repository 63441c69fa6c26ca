/*
 * Keeps one Firebird connection in a single shared instance, so every caller works through the
 * same connection that setFilename opens. setFilename must run before any query method, because
 * they all hand _cnn to the Firebird command or adapter. The update helpers build an UPDATE
 * statement as text and run it through selectDBS, as do the two sequence readers, which take the
 * first column of the first row. Execution errors in changeDBS, changeDBS1 and selectDBS are shown
 * in a message box rather than thrown, and selectDBS then returns null. createDatabase makes a new
 * database file, deleting any existing one first.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows;

namespace FBKonsoleNormal.DataBase
{
    public class Dbs
    {
        /// <summary>
        /// Created when the class is first used; the private constructor prevents other instances,
        /// so getInstance always returns this object.
        /// </summary>
        private static Dbs dbs = new Dbs();
        public static Dbs getInstance()
        {
            return Dbs.dbs;
        }
        /// <summary>
        /// Shared by all query methods; null until setFilename opens it and again after Close.
        /// </summary>
        private FbConnection _cnn = null;
        private string filename = "";
        private Dbs()
        {
        }

        /// <summary>
        /// The value is wrapped in single quotes with each embedded quote doubled, so O'Neil is
        /// written as 'O''Neil', and a null item writes an empty string. The where text is appended
        /// as given, so it must contain its own WHERE keyword; an empty one updates every row.
        /// </summary>
        public void updateString(string table, string name, string item, string where)
        {
            string sql = "UPDATE " + table + " SET " + name + "='" + (item ?? "").Replace("'", "''") + "' " + where;
            Dbs.dbs.selectDBS(sql);
        }
        public void updateLong(string table, string name, long item, string where)
        {
            string sql = "UPDATE " + table + " SET " + name + "=" + item.ToString() + " " + where;
            Dbs.dbs.selectDBS(sql);
        }
        public void updateInt(string table, string name, int item, string where)
        {
            string sql = "UPDATE " + table + " SET " + name + "=" + item.ToString() + " " + where;
            Dbs.dbs.selectDBS(sql);
        }
        public void updateDouble(string table, string name, double item, string where)
        {
            // Formatted with two decimals and a dot separator whatever the current culture, so
            // 3.456 is written as 3.46 and 1234.5 as 1234.50.
            string sql = "UPDATE " + table + " SET " + name + "=" + item.ToString("#0.00", CultureInfo.InvariantCulture) + " " + where;
            Dbs.dbs.selectDBS(sql);
        }
        public void updateDecimal(string table, string name, decimal item, string where)
        {
            // Same invariant two-decimal formatting as updateDouble.
            string sql = "UPDATE " + table + " SET " + name + "=" + item.ToString("#0.00", CultureInfo.InvariantCulture) + " " + where;
            Dbs.dbs.selectDBS(sql);
        }
        /// <summary>
        /// gen_id with an increment of 0 reads the generator's current value without advancing it.
        /// Returns 0 when selectDBS gives null or no row comes back, so that case cannot be told
        /// apart from a real value of 0. The value is read as long and narrowed to int.
        /// </summary>
        public int getSequenzActualValue(string seqname)
        {
            string sql = "select gen_id( " + seqname + ",0)  FROM RDB$DATABASE;";
            using (DataTable table = Dbs.dbs.selectDBS(sql))
            {
                if (table == null)
                    return 0;
                foreach (DataRow row in table.Rows)
                {
                    object[] itemArray = row.ItemArray;
                    long id = (long)itemArray[0];
                    return (int)id;
                }

                return 0;
            }
        }
        /// <summary>
        /// NEXT VALUE FOR advances the sequence on every call, so each call uses up one number even
        /// if the caller discards it. It has the same 0 fallback as getSequenzActualValue.
        /// </summary>
        public int getSequenz(string seqname)
        {

            string sql = "SELECT NEXT VALUE FOR " + seqname + " FROM RDB$DATABASE;";
            using (DataTable table = Dbs.dbs.selectDBS(sql))
            {
                if (table == null)
                    return 0;
                foreach (DataRow row in table.Rows)
                {
                    object[] itemArray = row.ItemArray;
                    long id = (long)itemArray[0];
                    return (int)id;
                }
                return 0;
            }

        }
        public string getFilename()
        {
            return this.filename;
        }
        /// <summary>
        /// Stores the path and opens a pooled connection to the local server on port 3050,
        /// replacing whatever _cnn held before.
        /// </summary>
        public void setFilename(string filename)
        {
            this.filename = filename;
            // pluginPath only feeds the error message text; the connection uses filename exactly
            // as passed.
            String pluginPath = Environment.CurrentDirectory;
            if (!pluginPath.EndsWith("\\"))
                pluginPath = pluginPath + "\\";
            string connectionString = "User=SYSDBA;" +
                                      "Password=masterkey;" +
                                      "Database=" + filename + ";" +
                                      "DataSource=localhost;" +
                                      "Port=3050;" +
                                      "Dialect=3;" +
                                      "Charset=NONE;" +
                                      "Role=;" +
                                      "Connection lifetime=15;" +
                                      "Pooling=true;" +
                                      "MinPoolSize=0;" +
                                      "MaxPoolSize=50;" +
                                      "Packet Size=8192;" +
                                      "ServerType=1";
            this._cnn = new FbConnection(connectionString);
            if (_cnn == null)
                System.Windows.MessageBox.Show("Fehler beim Öffnen der Datenbank\r\n" + pluginPath + filename, "Fehler");
            else
                this._cnn.Open();
        }

        /// <summary>
        /// Returns false only when an existing file cannot be deleted, after showing a notice.
        /// Otherwise any old file and its data are removed and a new database is created.
        /// Exceptions from CreateDatabase reach the caller. The new database is not opened here;
        /// call setFilename to use it.
        /// </summary>
        public bool createDatabase(string filename)
        {
            if (File.Exists(filename))
            {
                try
                {
                    File.Delete(filename);
                }
                catch (Exception)
                {
                    Basis.ErrorMsg("Die Datenbankdatei ist seitens des Betriebbsystem noch offen\r\nBitte das Programm schließen und erneut erzeugen","Hinweis");
                    return false;
                }
            }
            string connectionString2 = "User=SYSDBA;" +
                                       "Password=masterkey;" +
                                       "Database=" + filename + ";" +
                                       "DataSource=localhost;" +
                                       "Dialect=3;" +
                                       "Packet Size=8192;" +
                                       "ServerType=1";
            FirebirdSql.Data.FirebirdClient.FbConnection.CreateDatabase(connectionString2);
            return true;

        }
        /// <summary>
        /// Setting _cnn to null makes a second call do nothing.
        /// </summary>
        public void Close()
        {
            if (this._cnn != null)
            {
                this._cnn.Close();
                this._cnn = null;
            }
        }
        /// <summary>
        /// For statements that return no rows. Failures are shown and swallowed, so the caller
        /// cannot tell whether the statement ran.
        /// </summary>
        public void changeDBS(string sql)
        {
            try
            {
                FirebirdSql.Data.FirebirdClient.FbCommand cmd = new FirebirdSql.Data.FirebirdClient.FbCommand(sql, _cnn);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Fehlerhafte SQL-Anweisung\r\n" + ex.Message + "\r\n" + sql, "SQL-Fehler", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }
        /// <summary>
        /// Runs the statement through a data adapter and throws away the filled table; errors are
        /// shown, not thrown.
        /// </summary>
        public void changeDBS1(string sSQL)
        {
            using (FbDataAdapter objDataAdapter = new FbDataAdapter(sSQL, _cnn))
            {
                try
                {
                    using (DataTable objDataTable = new DataTable("RELATIONS"))
                    {
                        objDataAdapter.Fill(objDataTable);
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("Fehlerhafte SQL-Anweisung\r\n" + ex.Message + "\r\n" + sSQL, "SQL-Fehler", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
        /// <summary>
        /// Returns a table named RELATIONS holding all result rows, or null after showing the error
        /// and the failing SQL. Callers must check for null, as the sequence methods do.
        /// </summary>
        public DataTable selectDBS(string sSQL)
        {
            try
            {
                FbDataAdapter objDataAdapter = new FbDataAdapter(sSQL, this._cnn);
                DataTable objDataTable = new DataTable("RELATIONS");

                objDataAdapter.Fill(objDataTable);
                return objDataTable;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Fehlerhafte SQL-Anweisung\r\n" + ex.Message + "\r\n" + sSQL, "SQL-Fehler", MessageBoxButton.OK, MessageBoxImage.Hand);
                return null;
            }

        }
        /// <summary>
        /// Unlike selectDBS, this catches nothing, so errors reach the caller. The rows are stored
        /// in the returned DataSet under the name sTable.
        /// </summary>
        public DataSet getDBSDataSet(string sSQL, string sTable)
        {
            FbDataAdapter objDataAdapter = new FbDataAdapter(sSQL, this._cnn);
            DataSet objDataSet = new DataSet();
            objDataAdapter.Fill(objDataSet, sTable);

            return objDataSet;
        }

        public DataTable getTables()
        {
            // Requests the Tables schema collection with the first restriction set to dbo and the
            // others left open.
            DataTable dtbl = GetSchema("Tables", new string[] { "dbo", null, null, null });
            return dtbl;
        }
        /// <summary>
        /// With no open connection, _cnn is null and this throws a NullReferenceException.
        /// </summary>
        public DataTable GetSchema(string sItem, string[] filter)
        {

            return this._cnn.GetSchema(sItem, filter);
        }

        public DataTable getDataTyps(string sTable)
        {
            // sTable goes in the third restriction slot, the table-name position of the Columns
            // collection, so only that table's columns are returned.
            DataTable dtbl = GetSchema("Columns", new string[] { null, null, sTable, null });
            return dtbl;
        }

    }
}
