/*
 * Checks TalmeDex helpers against the shared database: shDataFilter's SQL text,
 * shCkycSecuredSearch's refusal of incomplete requests, segment lookups in the company list, and
 * the banks shSegmentBanks offers a segment. A lookup of a missing item does not throw; each one
 * is followed by a check of cErrorMsg.
 */
using System;
using System.Linq;
using TalmeDex;
using Xunit;

namespace BackEnd.Tests
{
    [Collection("database")]
    public class TalmeDexTests
    {
        [Fact]
        public void ShDataFilterKeepsAQualifiedTableAndAliasesItByItsName()
        {
            var filter = new shDataFilter { cTable = "sh2526.dbo.dlmast" };
            filter.addFilter("subcd = @subcd");

            // A three-part table name is kept whole and aliased by its last part, dlmast.
            Assert.Equal("SELECT * FROM sh2526.dbo.dlmast AS dlmast WHERE subcd = @subcd", filter.sql());
        }

        [Fact]
        public void CkycSearchRefusesMissingRequestDetails()
        {
            var search = new shCkycSecuredSearch { FI_Code = "IN1234" };

            // Search throws, yet ErrorMsg lists each missing field with its own message. FI_Code,
            // which was given, is not mentioned.
            Assert.ThrowsAny<Exception>(() => search.Search());
            Assert.Contains("Request Id is not provided.", search.ErrorMsg);
            Assert.Contains("Id Number is not provided.", search.ErrorMsg);
            Assert.DoesNotContain("FI Code", search.ErrorMsg);
        }

        [Fact]
        public void SegmentsComeFromTheCompanyListWithTheirExchange()
        {
            var segments = new shSegments();

            var nse = segments.GetSegment("SH");
            Assert.Equal("NSE|NSE - CM", nse.System + "|" + nse.Exchange);
            Assert.Contains(segments.GetSegmentList(), s => s.Co == "CD" && s.System == "CDSL" && s.DpId == "12000000");
            segments.GetSegment("ZZ");
            Assert.Equal("No such segment is found in company list.", segments.cErrorMsg);
        }

        // A segment's banks are the open client collection accounts of its exchange or of none.
        [Fact]
        public void SegmentBanksAreTheOpenCollectionAccountsOfItsExchange()
        {
            string table = garvaNor.ssFunctions.GetDbTableName("MASTMSFILE");
            void Sql(string sql) => new System.Data.SqlClient.SqlCommand(sql, garvaNor.ssApp.oApp.oDbEngine.oConnection).ExecuteNonQuery();
            // Stale TSB rows are cleared first, then four are inserted: open NSE, open BSE, closed
            // NSE, and one with no exchange.
            Sql($"DELETE FROM {table} WHERE tt LIKE 'TSB%'; INSERT INTO {table} (tt, descr, acno, accttype, exchange, closeddt) VALUES " +
                "('TSB1', 'Try NSE Collection', '111', 'BANK-CLIENT', 'NSE', ''), ('TSB2', 'Try BSE Collection', '222', 'BANK-CLIENT', 'BSE', ''), " +
                "('TSB3', 'Try Closed', '333', 'BANK-CLIENT', 'NSE', '2025-01-01'), ('TSB4', 'Try Any Exchange', '444', 'BANK-USCNBA', '', '')");
            try
            {
                var banks = new shSegmentBanks("SH");

                var bank = banks.GetBank("TSB1");
                Assert.Equal("Try NSE Collection|111|NSE", bank.Descr + "|" + bank.AcNo + "|" + bank.Exchange);
                // Worked example for SH: of the TSB rows only TSB1 (NSE, open) and TSB4 (no
                // exchange) are listed. TSB2 belongs to BSE and TSB3 is closed.
                Assert.Equal(new[] { "TSB1", "TSB4" }, banks.GetBankList().Select(b => b.TT).Where(t => t.StartsWith("TSB")).OrderBy(t => t));
                banks.GetBank("TSB2");
                // A bank outside the list leaves this message in cErrorMsg instead of throwing.
                Assert.Equal("No such bank is found in bank list.", banks.cErrorMsg);
            }
            finally { Sql($"DELETE FROM {table} WHERE tt LIKE 'TSB%'"); }
        }
    }
}
