/*
 * Runs the data layer against a live SQL Server through one app-wide context that every test in
 * the "database" collection shares. The fixture builds that context once and sets it as the static
 * app of both namespaces. The tests then cover key data, filtered tables, serials, transactions,
 * error numbers, licences, the session hand-off and DP bank lookups. Most tests write rows on the
 * shared connection and read them back through the helpers or raw SQL.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.SessionState;
using Connect_DotNet;
using garvaNor;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The app-wide context as the web app's start makes it, pointed at the SQL Server stand-in that
    /// `bash run.sh test` starts (stubs/SqlServer/start-db.sh), with the names shrdbms_web.ini gives.
    /// </summary>
    public class DatabaseFixture
    {
        /// <summary>
        /// The server name, admin database name and static apps must all be set before the last
        /// line, which queries the server for the current database name.
        /// </summary>
        public DatabaseFixture()
        {
            var app = new ssConnectApplication();
            app.InitialApplication();
            // Uses the SQL Server host-and-port form, with the port taken from SQL_PORT or 14330
            // when that is unset.
            app.oDbEngine.cServerName = "127.0.0.1," + (Environment.GetEnvironmentVariable("SQL_PORT") ?? "14330");
            app.cAdminDbName = "admin";
            // Both static apps hold the same object, so code in either namespace sees one
            // connection and one set of names.
            garvaNor.ssApp.oApp = app;
            ssConnApp.oApp = app;
            app.cDbName = app.oDbEngine.GetSingleField("select admin.dbo.getlastDBName()");
        }
    }

    /// <summary>
    /// xUnit builds one DatabaseFixture for every class in this collection and does not run those
    /// classes in parallel with each other.
    /// </summary>
    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }

    [Collection("database")]
    public class DatabaseTests
    {
        static SqlConnection Connection => garvaNor.ssApp.oApp.oDbEngine.oConnection;

        [Fact]
        public void KeyDataIsWrittenAndReadBackParameterized()
        {
            Assert.True(ssFunctions.SetKeyData("TEST_KEY", "value-1"));

            Assert.Equal("value-1", ssFunctions.GetKeyData("TEST_KEY"));
            // Reads the same row straight from sysdata by cdataid through a bound @id parameter.
            // This confirms the value is stored in cdata.
            Assert.Equal("value-1", garvaNor.ssApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("sysdata"), "cdata",
                "cdataid = @id", new Dictionary<string, object> { { "@id", "TEST_KEY" } }));
        }

        [Fact]
        public void DataFilterFillsReplacesAndUpdates()
        {
            // Takes eight hex digits of a new GUID, so each run starts with no row for its key.
            string key = "TEST_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Each read builds a new filter, so the same parameterized query is sent every time.
            Func<ssDataFilter> filterByKey = () =>
            {
                var filter = new ssDataFilter("sysprop");
                filter.AddWhere("optionkey = @key");
                filter.addSqlParam("@key", key);
                return filter;
            };
            Assert.Equal("[SH2526].[DBO].[SYSPROP]", ssFunctions.GetDbTableName("sysprop"));

            ssDataTable table = filterByKey().getDataTable();
            Assert.Equal(0, table.Rows.Count);
            // Appends a blank row, fills it and saves it, which inserts the row.
            table.ssAppendBlank();
            table.ssReplace("idtype", "SYSTEM");
            table.ssReplace("optionkey", key);
            table.ssReplace("cvalue", "first");
            table.ssUpdate();

            // Changing a row that was read back and saving it again must update that row, not add
            // one: the single row holding "second" shows this.
            table = filterByKey().getDataTable();
            table.ssReplace("cvalue", "second");
            table.ssUpdate();

            table = filterByKey().getDataTable();
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal("second", table.Rows[0]["cvalue"]);
        }

        [Fact]
        public void NewSerialsFollowEachOther()
        {
            // Two calls in a row must return consecutive numbers. This assumes nothing else takes
            // a serial between them.
            int first = ssFunctions.GetNewUniqueSerial("TESTSERIAL");

            Assert.Equal(first + 1, ssFunctions.GetNewUniqueSerial("TESTSERIAL"));
        }

        [Fact]
        public void RolledBackTransactionLeavesNoRow()
        {
            // The insert runs inside the transaction on the shared connection, and the rollback
            // must undo it.
            using (SqlTransaction transaction = Connection.BeginTransaction())
            {
                new SqlCommand("INSERT INTO admin..sysdata (cdataid, cdata) VALUES ('TEST_ROLLBACK', 'x')", Connection, transaction).ExecuteNonQuery();
                transaction.Rollback();
            }

            // GetSingleField returns the count as text, so zero rows comes back as "0".
            Assert.Equal("0", garvaNor.ssApp.oApp.oDbEngine.GetSingleField("SELECT COUNT(*) FROM admin..sysdata WHERE cdataid = 'TEST_ROLLBACK'"));
        }

        [Fact]
        public void TsqlErrorArrivesAsSqlException()
        {
            var error = Assert.Throws<SqlException>(() => new SqlCommand("SELECT * FROM admin..no_such_table", Connection).ExecuteScalar());

            // 208 is SQL Server's error number for an invalid object name.
            Assert.Equal(208, error.Number);
        }

        [Fact]
        public void LicenceIsRefusedWithoutALicenceRow()
        {
            Assert.False(ssFunctions.IsLicenseAvailable("EKYC"));
        }

        [Fact]
        public void SessionHandOffReadsTheBackOfficeSession()
        {
            // Deletes any earlier row first so the test can be rerun. vars holds the session
            // values in tags.
            new SqlCommand("DELETE FROM admin..wwsession WHERE sessionid = 'TESTSESSION1'; INSERT INTO admin..wwsession (sessionid, userid, vars) VALUES ('TESTSESSION1', 'TRYUSER', '<co>SH</co><accyear>2526</accyear><username>TRYUSER</username><clogintype>USER</clogintype>')", Connection).ExecuteNonQuery();
            // NewSessionVars needs a current request with a session, so the test builds both by
            // hand.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("aspnet-session-1",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));

            CommonFunctions.NewSessionVars("TESTSESSION1");

            Assert.Equal("TESTSESSION1", Connect_DotNet.ssApp.oApp.SessionVars.cSessionId);
            Assert.Equal("TRYUSER", Connect_DotNet.ssApp.oApp.SessionVars.Username);
        }

        [Fact]
        public void FailedQueryLeavesLaterReadsOnTheConnection()
        {
            // FillSchema sends SET FMTONLY ON, the query, SET FMTONLY OFF as one batch: the stand-in kept FMTONLY on when the query failed
            var filter = new ssDataFilter("sysprop");
            // The bad column makes the query fail. The later write and read show that the
            // connection still answers normally afterwards.
            filter.AddWhere("no_such_column = 1");
            Assert.Throws<SqlException>(() => filter.getDataTable());

            Assert.True(ssFunctions.SetKeyData("TEST_KEY", "value-2"));
            Assert.Equal("value-2", ssFunctions.GetKeyData("TEST_KEY"));
        }

        [Fact]
        public void DpAccountsBankIsNamedByTheDpBankMaster()
        {
            // shEntityBanks of a DP segment (try row NS: NSDL) reads CLLIST's bank account and DPBANKMAST's bank
            new SqlCommand("DELETE FROM " + ssFunctions.GetDbTableName("CLLIST") + " WHERE benacnum = 'ZT00000000000061'; DELETE FROM " + ssFunctions.GetDbTableName("DPBANKMAST") + " WHERE micr = '999240001';" +
                "INSERT INTO " + ssFunctions.GetDbTableName("CLLIST") + " (benacnum, co, benbnkac, micrcode, divbrnum) VALUES ('ZT00000000000061', 'NS', '50100012345678', '999240001', '01');" +
                "INSERT INTO " + ssFunctions.GetDbTableName("DPBANKMAST") + " (micr, micridnt, bankcd, name) VALUES ('999240001', '01', 'ZTB', 'Zed Test Bank')", Connection).ExecuteNonQuery();

            // Looks up the bank for bank code ZTB and account 50100012345678 of client
            // ZT00000000000061 in segment NS.
            var bank = new TalmeDex.shEntityBanks("ZT00000000000061", "NS").GetBank("ZTB", "50100012345678");

            // The description comes from DPBANKMAST's name for the MICR stored on the client row.
            Assert.Equal("Zed Test Bank", bank.Descr);
            Assert.Equal("Primary", bank.Type);
        }
    }
}
