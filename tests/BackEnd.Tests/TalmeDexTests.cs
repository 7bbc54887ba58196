using System;
using TalmeDex;
using Xunit;

namespace BackEnd.Tests
{
    public class TalmeDexTests
    {
        [Fact]
        public void ShDataFilterKeepsAQualifiedTableAndAliasesItByItsName()
        {
            var filter = new shDataFilter { cTable = "sh2526.dbo.dlmast" };
            filter.addFilter("subcd = @subcd");

            Assert.Equal("SELECT * FROM sh2526.dbo.dlmast AS dlmast WHERE subcd = @subcd", filter.sql());
        }

        [Fact]
        public void CkycSearchRefusesMissingRequestDetails()
        {
            var search = new shCkycSecuredSearch { FI_Code = "IN1234" };

            Assert.ThrowsAny<Exception>(() => search.Search());
            Assert.Contains("Request Id is not provided.", search.ErrorMsg);
            Assert.Contains("Id Number is not provided.", search.ErrorMsg);
            Assert.DoesNotContain("FI Code", search.ErrorMsg);
        }
    }
}
