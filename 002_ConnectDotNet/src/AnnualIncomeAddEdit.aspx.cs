/*
 * Declares a page class derived from ssPageClass with a load handler and helpers to show, save and
 * clear data; each show and save call takes subCd, and SaveData's accDescr defaults to an empty
 * string.
 */
using System;
using System.Data.SqlClient;
using garvaNor;

namespace Connect_DotNet
{
    public partial class AnnualIncomeAddEdit : ssPageClass
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        private void ShowData(string subCd, string accDescr)
        {
        }

        private void SaveData(string subCd, string accDescr = "")
        {
        }

        private void ClearData()
        {
        }
    }
}
