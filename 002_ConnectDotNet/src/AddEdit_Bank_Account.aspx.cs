/*
 * Declares a page class with handlers for page load, saving, clearing and bank text changes, a
 * primary-account check, and a static method that page script can call with a prefix and count to
 * get a completion list.
 */
using garvaNor;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web.Services;


namespace Connect_DotNet
{
	public partial class AddEdit_Bank_Account : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
        }

		private void _saveData()
		{
        }


        [System.Web.Script.Services.ScriptMethod()]
        [System.Web.Services.WebMethod]
        public static List<string> GetBankCompletionList(string prefixText, int count)
        {
            return null;
        }

        protected void txtBank_TextChanged(object sender, EventArgs e)
        {
        }

        private bool _isPrimaryPresent()
        {
            return false;
        }

        private void _clearData()
        {
        }
    }
}
