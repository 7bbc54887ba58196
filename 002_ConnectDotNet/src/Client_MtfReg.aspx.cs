/*
 * Shows either a success panel or an agreement for the session's client. It reads the Reg_Mtf flag
 * from DLAGREE for SessionVars.Subcd, and if the flag is set it hides the agreement and submit
 * sections. Otherwise, on first load only, it fills the agreement section from the
 * CL_MTF_AGREEMENT template and records in a hidden field whether any text was found.
 */
using System;
using garvaNor;
using DevExpress.Web;

namespace Connect_DotNet
{
	public partial class Client_MtfReg: System.Web.UI.Page
	{
		ssConnectApplication SessionVars => ssApp.oApp.SessionVars;

		protected void Page_Load(object sender, EventArgs e)
		{
			ssDataFilter oFlt = new ssDataFilter("DLAGREE");
			oFlt.Columns = "Reg_Mtf";
			oFlt.AddWhere("SubCd='" + SessionVars.Subcd + "'");
			ssDataTable dt_DlAgree = oFlt.getDataTable(false);
			if((bool)dt_DlAgree.Rows[0]["Reg_Mtf"])
			{
				divAgreement.Visible = false;
				divSubmit.Visible = false;
				divSuccessful.Visible = true;
				return;
			}
			// The flag check above runs on every request, postbacks included, so a registered
			// client always gets the success panel; the template query below runs only on first
			// load.
			if(this.Page.IsPostBack) return;
			oFlt = new ssDataFilter("MsgTemplates");
			oFlt.Columns = "TempId,Html";
			oFlt.AddWhere("TempId='CL_MTF_AGREEMENT'");
			ssDataTable dtMsgTemplates = oFlt.getDataTable(false);
			string strMtfAgree = dtMsgTemplates.Rows.Count == 1 ? dtMsgTemplates.Rows[0]["Html"].ToString().Trim() : "";
			divAgreement.InnerHtml = strMtfAgree;
			// T means a non-empty template was found; it switches to F when the template row is
			// missing or its HTML is blank, e.g. zero rows give strMtfAgree "" and so F.
			hdnIsAgreementPresent.Value = "T";
			if(strMtfAgree == "")
			{
				hdnIsAgreementPresent.Value = "F";
			}
		}
	}
}
