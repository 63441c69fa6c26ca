/*
 * xUnit tests that run the Dbs singleton against an embedded Firebird database file in the temp
 * folder. xUnit builds a new class instance for each test, so each test gets its own file name,
 * and Dispose afterwards closes Dbs and deletes the file.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using FBKonsoleNormal.DataBase;
using FirebirdSql.Data.FirebirdClient;
using Xunit;

namespace FBKonsoleNormal.Tests
{
    public class DbsTests : IDisposable
    {
        /// <summary>
        /// Format N gives 32 hex digits without dashes, so separate runs don't share a file.
        /// </summary>
        private readonly string filename = Path.Combine(Path.GetTempPath(), "fbkonsole-" + Guid.NewGuid().ToString("N") + ".fdb");

        private FbConnection open()
        {
            // ServerType=1 uses the embedded server, so no Firebird service has to run;
            // Pooling=false makes a disposed connection really release the file.
            FbConnection cnn = new FbConnection("User=SYSDBA;Password=masterkey;Database=" + filename + ";ServerType=1;Pooling=false");
            cnn.Open();
            return cnn;
        }

        private void execute(FbConnection cnn, string sql)
        {
            using (FbCommand cmd = new FbCommand(sql, cnn))
                cmd.ExecuteNonQuery();
        }

        public void Dispose()
        {
            // Close comes first because the singleton outlives each test and may still hold the
            // file open.
            Dbs.getInstance().Close();
            File.Delete(filename);
        }

        [Fact]
        public void createDatabaseMakesAnEmptyDatabaseAndReplacesAnOldOne()
        {
            Assert.True(Dbs.getInstance().createDatabase(filename));
            using (FbConnection cnn = open())
                execute(cnn, "CREATE TABLE KUNDEN (ID INTEGER)");

            // Creating the database again over the existing file must drop the table made above,
            // so its count in RDB$RELATIONS is 0.
            Assert.True(Dbs.getInstance().createDatabase(filename));
            using (FbConnection cnn = open())
            using (FbCommand cmd = new FbCommand("SELECT COUNT(*) FROM RDB$RELATIONS WHERE RDB$RELATION_NAME = 'KUNDEN'", cnn))
                Assert.Equal(0, Convert.ToInt32(cmd.ExecuteScalar()));
        }

        // the table list reads name and type from getTables, the field list name and type from getDataTyps.
        // setFilename can't run here (it names a WPF type), so the connection it would open is handed to Dbs.
        [Fact]
        public void getTablesAndGetDataTypsGiveWhatTheListsRead()
        {
            Dbs dbs = Dbs.getInstance();
            dbs.createDatabase(filename);
            FbConnection cnn = open();
            execute(cnn, "CREATE TABLE KUNDEN (ID INTEGER NOT NULL, NAME VARCHAR(50))");
            // The connection is put into the private _cnn field by reflection and is not disposed
            // by the test itself.
            typeof(Dbs).GetField("_cnn", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dbs, cnn);

            DataTable tables = dbs.getTables();
            DataRow kunden = Assert.Single(tables.Select("TABLE_TYPE = 'TABLE'"));
            Assert.Equal("KUNDEN", kunden[2].ToString());
            Assert.Equal("TABLE", (string)kunden[3]);

            DataTable fields = dbs.getDataTyps("KUNDEN");
            Assert.Equal(new[] { "ID", "NAME" }, new[] { (string)fields.Rows[0][3], (string)fields.Rows[1][3] });
            Assert.Equal(new[] { "integer", "varchar" }, new[] { (string)fields.Rows[0][4], (string)fields.Rows[1][4] });
        }
    }
}
