using crypto;
using Connect_DotNet;
using Connect_DotNet.eKYC;
using Xunit;

namespace BackEnd.Tests
{
    public class ReKYCTests
    {
        // ConfirmDetails picks the first step from the first change; each step page moves on to the
        // next changed item after it, and to IPV when nothing follows.
        [Fact]
        public void StepsFollowTheChangedItems()
        {
            Assert.Equal("contact", ReKYCFunctions.getStepByChangeItem("Email"));
            Assert.Equal("DigiLockerKYC", ReKYCFunctions.getStepByChangeItem("Address"));
            Assert.Equal("TradingPreference", ReKYCFunctions.getNextStepFromChanges("Income,Segments", "IncomeProfile"));
            Assert.Equal("DematAccount", ReKYCFunctions.getNextStepFromChanges("Segments,DDPI", "TradingPreference"));
            Assert.Equal("IPV", ReKYCFunctions.getNextStepFromChanges("Income", "IncomeProfile"));
            Assert.Equal("IncomeProfile.aspx", ReKYCFunctions.getRedirectPage("IncomeProfile"));
        }
    }
}
