/*
 * Lets the session's client pick today's delivery trades on NSE and BSE for MTF funding and submit
 * them as a request. Page_Load gates the page on session flags and the DLAGREE Reg_Mtf setting,
 * then on first load queries the trades into a DataTable kept in Session["tblTrades"] and binds
 * grdTrades to it. grdTrades_RowUpdating copies each grid edit into that session table and cancels
 * the grid's own update, so the table is the only store until btnSubmit_Click writes the selected
 * rows to MTFREQUEST. After a successful save the mail is built from the same table, and only then
 * is the table removed from Session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using garvaNor;
using DevExpress.Web;
using DevExpress.Web.Data;

namespace Connect_DotNet
{
	public partial class Client_MtfRequest: System.Web.UI.Page
	{
		/// <summary>
		/// Resolved on every access rather than cached, so each use reads whatever
		/// ssApp.oApp.SessionVars returns at that moment.
		/// </summary>
		static ssConnectApplication SessionVars { get { return ssApp.oApp.SessionVars; } }
		protected void Page_Load(object sender, EventArgs e)
		{
			// Session flags set by earlier requests short-circuit the page: IsNotMtfReg is set
			// below when Reg_Mtf is false, and AlreadyRequested after a found or newly saved
			// request, so none of the queries run again in this session.
			if(Session["IsNotMtfReg"]!=null && bool.Parse(Session["IsNotMtfReg"].ToString()))
			{
				divTop.Visible=false;
				divGrid.Visible=false;
				divSubmit.Visible=false;
				divSummary.Visible=false;
				divMtfReg.Visible=true;
				return;
			}
			if(Session["AlreadyRequested"]!=null && bool.Parse(Session["AlreadyRequested"].ToString()))
			{
				divTop.Visible=false;
				divGrid.Visible=false;
				divSubmit.Visible=false;
				divSummary.Visible=false;
				divAlreadyRequested.Visible=true;
				return;
			}

			// Rebinding on every request, postbacks included, gives the grid its rows from the
			// session table, which carries the edits kept by grdTrades_RowUpdating; it has to come
			// before the IsPostBack return below.
			if(Session["tblTrades"]!=null)
			{
				grdTrades.DataSource=(Session["tblTrades"] as DataTable).DefaultView;
				grdTrades.DataBind();
			}
			if(IsPostBack) return;

			ssDataFilter oFlt = new ssDataFilter("DLAGREE");
			oFlt.Columns = "Reg_Mtf";
			oFlt.AddWhere("SubCd='"+SessionVars.Subcd+"'");
			ssDataTable dt_DlAgree = oFlt.getDataTable(false);
			// Expects a DLAGREE row for the client; a false Reg_Mtf shows only the registration
			// message and sets the session flag that the top of Page_Load checks on later
			// requests.
			if(!(bool)dt_DlAgree.Rows[0]["Reg_Mtf"])
			{
				divTop.Visible=false;
				divGrid.Visible=false;
				divSubmit.Visible=false;
				divSummary.Visible=false;
				divMtfReg.Visible=true;
				Session["IsNotMtfReg"]=true;
				return;
			}
			string lvcSqlStr = "SELECT System, Co FROM " + ssFunctions.GetDbTableName("COLIST") + " WHERE SYSTEM IN ('NSE','BSE','MTF')";
			SqlDataAdapter lvoCoDap = new SqlDataAdapter(lvcSqlStr, SessionVars.oDbEngine.oConnection);
			DataTable lvoTblCo = new DataTable();
			lvoCoDap.Fill(lvoTblCo);
			// Keying on System lets Rows.Find fetch each exchange's company code; Find returns
			// null for a missing system, so COLIST needs an NSE, a BSE and an MTF row, and a
			// duplicate System value makes setting the key throw.
			lvoTblCo.PrimaryKey = new DataColumn[] { lvoTblCo.Columns["System"] };
			string lcNseCo = lvoTblCo.Rows.Find("NSE")["Co"].ToString();
			string lcBseCo = lvoTblCo.Rows.Find("BSE")["Co"].ToString();
			string lcNseMtfCo = lvoTblCo.Rows.Find("MTF")["Co"].ToString();
			string cNseMtfCd = SessionVars.Subcd;
			string dToday = ssFunctions.GetServerDateTime(true);
			// When IsRuntime is false, a fixed client code and date replace the session code and
			// server date in every query below.
			if(!SessionVars.IsRuntime)
			{
				cNseMtfCd = "CP00000971";
				dToday = "2017-09-14";
			}
			lblDate.Text = dToday.ToSchDate();
			#region check if already requested
			// Counts rows already saved for this client and date under either exchange company;
			// any match shows the already-requested panel and sets its session flag.
			lvcSqlStr = @"SELECT COUNT(Npk) FROM " + ssFunctions.GetDbTableName("MTFREQUEST") + @" 
							WHERE Co IN (@NseCo,@BseCo) AND TrDt = @TrDt AND SubCd = @SubCd";
			SqlCommand lvoCmd = new SqlCommand(lvcSqlStr, SessionVars.oDbEngine.oConnection);
			lvoCmd.Parameters.AddWithValue("@NseCo", lcNseCo);
			lvoCmd.Parameters.AddWithValue("@BseCo", lcBseCo);
			lvoCmd.Parameters.AddWithValue("@TrDt", dToday);
			lvoCmd.Parameters.AddWithValue("@SubCd", cNseMtfCd);
			if(int.Parse(lvoCmd.ExecuteScalar().ToString())>0)
			{
				divTop.Visible=false;
				divGrid.Visible=false;
				divSubmit.Visible=false;
				divSummary.Visible=false;
				divAlreadyRequested.Visible=true;
				Session["AlreadyRequested"]=true;
				return;
			}
			#endregion
			grdTrades.AutoGenerateColumns=false;
			// Builds one row per company, security and Type for purchases and another for sales,
			// limited to delivery types of securities for which IsGroup1Sec returns 1. Share is
			// the NSE code and series, or Descr when Nse_ItemCd is blank. ActRate and NetRate are
			// SUM/COUNT averages, e.g. buy rates 100 and 102 over two rows give 101. Holdings
			// negates getMTFStock. IsSelected, FundedQty and FundedVal start at 0 for the grid to
			// edit; purchase and sale rows never merge in the UNION because BuySale differs.
			lvcSqlStr = @";WITH cte_MtfTrades AS 
				(
					SELECT T.Co AS Co, TrDt, RTRIM(SubCd) AS SubCd, RTRIM(T.ItemCd) AS ItemCd, 0 AS IsSelected, 
						(CASE WHEN I.Nse_ItemCd = '' 
							THEN RTRIM(I.Descr) 
							ELSE RTRIM(I.Nse_ItemCd) + ' ' + RTRIM(I.Nse_Series) 
							END) AS Share, 
						RTRIM([System]) AS Exchange, 
						'Purchase' AS BuySale, SUM(BuyQty) AS Qty, T.[type] AS Type,
						(SELECT " + ssFunctions.GetDbTableName("getMTFStock") + @"(SubCd,T.ItemCd,@TrDt) * (-1)) AS Holdings,
						0 AS FundedQty,
						(SUM(BuyRate)/COUNT(T.ItemCd)) AS ActRate, (SUM(BuyCost)/COUNT(T.ItemCd)) AS NetRate, 
						0.00 AS FundedVal
					FROM " + ssFunctions.GetDbTableName("SETTSH") + @" AS T
					JOIN " + ssFunctions.GetDbTableName("ITC") + @" AS I ON I.ItemCd = T.ItemCd
					JOIN " + ssFunctions.GetDbTableName("COLIST") + @" AS C ON C.Co = T.Co
					WHERE SubCd = @SubCd AND TrDt = @TrDt AND T.Co IN (@NseCo,@BseCo) AND BuyQty <> 0 AND [System] IN ('NSE','BSE')
						AND " + ssFunctions.GetDbTableName("IsGroup1Sec") + @"(T.ItemCd,@TrDt,[System]) = 1 AND T.[Type] LIKE 'Del%'
					GROUP BY T.Co, TrDt, SubCd, T.ItemCd, I.Descr, I.Nse_ItemCd, I.Nse_Series, [System], T.[Type]

					UNION

					SELECT T.Co AS Co, TrDt, RTRIM(SubCd) AS SubCd, RTRIM(T.ItemCd) AS ItemCd, 0 AS IsSelected, 
						(CASE WHEN I.Nse_ItemCd = '' 
							THEN RTRIM(I.Descr) 
							ELSE RTRIM(I.Nse_ItemCd) + ' ' + RTRIM(I.Nse_Series) 
							END) AS Share, 
						RTRIM([System]) AS Exchange, 
						'Sale' AS BuySale, SUM(SaleQty) AS Qty, T.[type] AS Type,
						(SELECT " + ssFunctions.GetDbTableName("getMTFStock") + @"(SubCd,T.ItemCd,@TrDt) * (-1)) AS Holdings,
						0 AS FundedQty,
						(SUM(SaleRate)/COUNT(T.ItemCd)) AS ActRate, (SUM(SaleCost)/COUNT(T.ItemCd)) AS NetRate, 
						0.00 AS FundedVal
					FROM " + ssFunctions.GetDbTableName("SETTSH") + @" AS T
					JOIN " + ssFunctions.GetDbTableName("ITC") + @" AS I ON I.ItemCd = T.ItemCd
					JOIN " + ssFunctions.GetDbTableName("COLIST") + @" AS C ON C.Co = T.Co
					WHERE SubCd = @SubCd AND TrDt = @TrDt AND T.Co IN (@NseCo,@BseCo) AND SaleQty <> 0 AND [System] IN ('NSE','BSE')
						AND " + ssFunctions.GetDbTableName("IsGroup1Sec") + @"(T.ItemCd,@TrDt,[System]) = 1 AND T.[Type] LIKE 'Del%'
					GROUP BY T.Co, TrDt, SubCd, T.ItemCd, I.Descr, I.Nse_ItemCd, I.Nse_Series, [System], T.[Type]
				)
				SELECT * FROM cte_MtfTrades AS T ORDER BY T.SubCd, T.ItemCd, T.[Type]";
			DataTable lvoTblTrans = new DataTable();
			using(SqlCommand lvoCmd2 = new SqlCommand(lvcSqlStr, SessionVars.oDbEngine.oConnection))
			{
				lvoCmd2.Parameters.AddWithValue("@NseCo", lcNseCo);
				lvoCmd2.Parameters.AddWithValue("@BseCo", lcBseCo);
				lvoCmd2.Parameters.AddWithValue("@SubCd", cNseMtfCd);
				lvoCmd2.Parameters.AddWithValue("@TrDt", dToday);

				SqlDataAdapter oDap = new SqlDataAdapter(lvoCmd2);
				oDap.Fill(lvoTblTrans);
			}
			// Numbers rows 1 to n in query order into a new Npk column and makes it the primary
			// key, which the edit and row-prepared handlers use through e.Keys["Npk"], e.KeyValue
			// and Rows.Find.
			int lnRowCnt = 0;
			lvoTblTrans.Columns.Add("Npk", typeof(int));
			foreach (DataRow loDr in lvoTblTrans.Rows)
			{
				loDr["Npk"] = ++lnRowCnt;
			}
			lvoTblTrans.PrimaryKey = new DataColumn[] { lvoTblTrans.Columns["Npk"] };
			// Kept in Session so postbacks, edits and submit all work on this one table instead of
			// re-querying.
			Session["tblTrades"] = lvoTblTrans;
			grdTrades.DataSource=(Session["tblTrades"] as DataTable).DefaultView;
			grdTrades.DataBind();

			#region get Summary details
			lvcSqlStr = @"SELECT " + ssFunctions.GetDbTableName("getSingleLedgerBalance") + @"(@MtfCo,'62',@SubCd,@TrDt)";
			SqlCommand lvoCmd3 = new SqlCommand(lvcSqlStr, SessionVars.oDbEngine.oConnection);
			lvoCmd3.Parameters.AddWithValue("@MtfCo", lcNseMtfCo);
			lvoCmd3.Parameters.AddWithValue("@SubCd", cNseMtfCd);
			lvoCmd3.Parameters.AddWithValue("@TrDt", dToday);
			// The ledger balance is negated before display, e.g. -5000 shows as 5000; ToString("")
			// uses the general format.
			lblCurrent.Text = (Convert.ToDouble(lvoCmd3.ExecuteScalar().ToString()) * -1).ToString("");
			#endregion
		}

		protected void btnSubmit_Click(object sender, EventArgs e)
		{
			DataTable lvoDt = Session["tblTrades"] as DataTable;
			// Without the session table, as after an expired session or a completed submit,
			// nothing is saved.
			if(lvoDt==null) return;

			#region setting up empty schema table
			// WHERE 1=2 returns no rows, so Fill yields an empty table with the MTFREQUEST
			// columns, and the same adapter later sends the rows added to it through Update.
			String lvcSql = @"SELECT Npk, Co, TrDt, SubCd, ItemCd, Qty, ActRate, NetRate, Amount, LoginBy, LoginUserName, ConfDTime, IpAddress
							FROM " + ssFunctions.GetDbTableName("MTFREQUEST") + @" WHERE 1=2";
			SqlDataAdapter lvoDap = new SqlDataAdapter(lvcSql, SessionVars.oDbEngine.oConnection);
			lvoDap.SqlBuildCommands();
			DataTable lvoTblData = new DataTable();
			lvoDap.Fill(lvoTblData);
			#endregion
			// One server timestamp is taken for the whole submit, so every saved row shares the
			// same ConfDTime.
			string lcConfDTime = ssFunctions.GetServerDateTime(false); 

			#region setting datatable values for saving in database
			foreach(DataRow loDr in lvoDt.Rows)
			{
				// Rows whose IsSelected still reads 0, as the query set it, are skipped.
				if(loDr["IsSelected"].ToString() == "0") continue;
				DataRow loDrWrite = lvoTblData.NewRow();

				loDrWrite["Npk"] = 0;
				loDrWrite["Co"] = loDr["Co"];
				loDrWrite["TrDt"] = loDr["TrDt"];
				loDrWrite["SubCd"] = SessionVars.Subcd;
				loDrWrite["ItemCd"] = loDr["ItemCd"];
				// Purchases are stored negative and sales positive: FundedQty 100 gives Qty -100
				// on a Purchase row and 100 on a Sale row. Amount always flips FundedVal, e.g.
				// 2500 becomes -2500.
				int lnPB = loDr["BuySale"].ToString()=="Purchase" ? -1 : 1;
				loDrWrite["Qty"] = int.Parse(loDr["FundedQty"].ToString()) * lnPB;
				loDrWrite["Amount"] = double.Parse(loDr["FundedVal"].ToString()) * -1;
				loDrWrite["ActRate"] = loDr["ActRate"];
				loDrWrite["NetRate"] = loDr["NetRate"];
				loDrWrite["LoginBy"] = SessionVars.cLoginType;
				loDrWrite["LoginUserName"] = SessionVars.UserName;
				loDrWrite["ConfDTime"] = lcConfDTime;
				loDrWrite["IpAddress"] = Request.UserHostAddress;
				lvoTblData.Rows.Add(loDrWrite);
			}
			#endregion

			// Update returns the number of rows written; it is also 0 when no row was selected, so
			// an empty selection shows the same alert and leaves the session table in place.
			if(lvoDap.Update(lvoTblData) <= 0)
			{
				ClientScript.RegisterStartupScript(this.GetType(), "Alert", "alert('Could not save request due to technical error.\\nPlease try again.');", true);
				return;
			}

			// Must run before Session.Remove, because generateMailContent reads the selected rows
			// from Session["tblTrades"]. A mail failure only adds an alert; the saved request
			// stands and the success panel still shows.
			sendMtfIntimationMail();

			#region cleaning session data
			Session.Remove("tblTrades");
			#endregion

			// Set after saving so later loads of this page in the session go straight to the
			// already-requested panel.
			Session["AlreadyRequested"]=true;
			divTop.Visible = false;
			divGrid.Visible = false;
			divSubmit.Visible = false;
			divSummary.Visible = false;
			divSuccessful.Visible = true;

		}

		/// <summary>
		/// Keeps grid edits in the session table only: the row is found by its Npk key and the
		/// three editable values are copied in. CancelEdit closes the editor and e.Cancel stops the
		/// grid's own update, so nothing reaches the database until submit.
		/// </summary>
		protected void grdTrades_RowUpdating(object sender, ASPxDataUpdatingEventArgs e)
		{
			DataTable lvoData = Session["tblTrades"] as DataTable;
			ASPxGridView lvoGrdView = (ASPxGridView)sender;
			DataRow lvoDr = lvoData.Rows.Find(e.Keys["Npk"]);
			lvoDr["IsSelected"] = e.NewValues["IsSelected"];
			lvoDr["FundedQty"] = e.NewValues["FundedQty"];
			lvoDr["FundedVal"] = e.NewValues["FundedVal"];

			lvoGrdView.CancelEdit();
			e.Cancel = true;
			Session["tblTrades"] = lvoData;
		}
		private void sendMtfIntimationMail()
		{
			// Returns without sending unless COLIST has exactly one MTF row; that row's Descr
			// becomes the sender name and its ComplEmail both the copy address and the sender user
			// name.
			string lcSql = @"SELECT RTRIM(System), Co, Descr, ComplEmail FROM " + ssFunctions.GetDbTableName("COLIST") + " WHERE System = 'MTF'";
			SqlDataAdapter loDa = new SqlDataAdapter(lcSql, SessionVars.oDbEngine.oConnection);
			DataTable lvoTbeMtfPan = new DataTable();
			loDa.Fill(lvoTbeMtfPan);
			if(lvoTbeMtfPan.Rows.Count != 1) return;
			DataRow lvoDr = lvoTbeMtfPan.Rows[0];

			ssGenerateMail loEmail = new ssGenerateMail();
			loEmail.cId = SessionVars.Subcd;
			loEmail.cIdType = "Client";
			loEmail.cIdName = SessionVars.UserFullName;
			loEmail.lReport = false;
			loEmail.cReportCat = "MTF Req Intmtn";
			// ParseExact expects GetServerDateTime(false) in yyyy-MM-dd HH:mm:ss.fff form and
			// throws a FormatException on any other layout.
			loEmail.dDate = DateTime.ParseExact(ssFunctions.GetServerDateTime(false), "yyyy-MM-dd HH:mm:ss.fff", null);

			ssDataFilter loFltMail = new ssDataFilter("MailMast");
			loFltMail.Columns = "email";
			loFltMail.AddWhere("id='C" + SessionVars.Subcd + "'");
			ssDataTable lODtMail = loFltMail.getDataTable(false);
			// The client's address comes from MailMast under id C followed by Subcd; without
			// exactly one match the To field is empty.
			loEmail.cTo = lODtMail.Rows.Count == 1 ? lODtMail.Rows[0]["email"].ToString().Trim() : "";
			loEmail.cCc = lvoDr["ComplEmail"].ToString().Trim();
			loEmail.cSubject = "MTF Request Intimation";
			loEmail.cBodyText = "Dear Sir/Madam, This is an auto generated email. Please do not respond. Thank you";
			loEmail.cUser = "MANAGER";
			loEmail.lSigned = true;
			ssSignMetadata loClsSignMeta = new ssSignMetadata();
			loClsSignMeta.lSignVisible = true;
			loEmail.cMetaData = loClsSignMeta.GetMetadata(ssSignMetadata.SignPosition.Center);
			loEmail.cSenderName = lvoDr["Descr"].ToString().Trim();
			loEmail.cUserName = lvoDr["ComplEmail"].ToString().Trim();

			string lcHtml = generateMailContent();
			// The HTML from generateMailContent travels as the MTFActiveConf.html attachment,
			// while the body stays a fixed notice.
			loEmail.AddAttachment("MTFActiveConf.html", "", lcHtml, true);
			loEmail.nPriority = 10;
			bool lbMailStatus = loEmail.GenerateMail();
			if(!lbMailStatus)
			{
				// Uses the same Alert key as the save error, but that path returns before the mail
				// is sent, so only one of the two alerts can be registered per request.
				ClientScript.RegisterStartupScript(this.GetType(), "Alert", "alert('Confirmation mail could not be sent due to technical error. Please try again.');", true);
			}
		}

		/// <summary>
		/// Builds the mail's HTML from the selected session rows: one table row each, with Qty and
		/// FundedQty rounded to two places away from zero, e.g. 3.125 becomes 3.13.
		/// </summary>
		private string generateMailContent()
		{
			DataTable lvoData = Session["tblTrades"] as DataTable;
			string lcTbodyText = "";
			double lnCred = 0, lnDebit = 0, lnTot = 0;
			foreach (DataRow loDr in lvoData.Rows)
			{
				if (loDr["IsSelected"].ToString() == "0") continue;
				lcTbodyText += string.Format(@"
			<tr>
				<td>{0}</td>
				<td>{1}</td>
				<td>{2}</td>
				<td class=""alignRight"">{3}</td>
				<td class=""alignRight"">{4}</td>
				<td class=""alignRight"">{5}</td>
				<td class=""alignRight"">{6}</td>
				<td class=""alignRight"">{7}</td>
			</tr>
", loDr["Share"], loDr["Exchange"], loDr["BuySale"], (Math.Round(double.Parse(loDr["Qty"].ToString()), 2, MidpointRounding.AwayFromZero)), (Math.Round(double.Parse(loDr["FundedQty"].ToString()), 2, MidpointRounding.AwayFromZero)), loDr["ActRate"], loDr["NetRate"], loDr["FundedVal"]);
				// A positive FundedVal adds to Fresh Funding, a zero or negative one to Funding
				// Release, and every amount to Final Funding: 1000 and -400 give 1000, -400 and
				// 600.
				double lnAmt = double.Parse(loDr["FundedVal"].ToString());
				lnTot += lnAmt;
				if(lnAmt > 0) lnCred += lnAmt;
				else lnDebit += lnAmt;
			}
			// Braces in the CSS are doubled because string.Format reads single braces as
			// placeholders; {0} to {4} are the date label, the rows and the three totals.
			string lcHtml = string.Format(@"
<html>
	<head>
		<style>
			body, table {{ background-color:white; color:black; font-family:Tahoma,Verdana,Arial,'Microsoft Sans Serif',sans-serif; font-size:10px; padding:20px }}
			table {{ width:100%; border-collapse:collapse }}
			th, td {{ padding:2px 5px }}
			.data td, .data th {{ border:1px solid silver }}
			.summary td {{ border-bottom:1px solid silver; text-align:right }}
			.summary td:first-child {{ border:none }}
			.alignLeft {{ text-align:left }}
			.alignRight {{ text-align:right }}
		</style>
	</head>
	<body>
		<table>
			<tr><td><h3>MTF Intimation</h3></td></tr>
			<tr><td>Date : {0}</td></tr>
			<tr><td>The following trades were executed. Please mark for MTF.</td></tr>
		</table>
		</br>
		<table class=""data"">
			<tr>
				<th>Share Name</th>
				<th>Exchange</th>
				<th>Transaction Type</th>
				<th>No. Of Shares</th>
				<th>Funded Quantity</th>
				<th>Average Rate</th>
				<th>Net MTF Rate</th>
				<th>Funded Value</th>
			</tr>
			{1}
		</table>
		</br>
		<table class=""summary"">
			<colgroup>
				<col style=""width:80%""/><col style=""width:10%""/><col style=""width:10%""/>
			</colgroup>
			<tr>
				<td></td>
				<td>Fresh Funding :</td>
				<td>{2}</td>
			</tr>
			<tr>
				<td></td>
				<td>Funding Release :</td>
				<td>{3}</td>
			</tr>
			<tr>
				<td></td>
				<td>Final Funding :</td>
				<td>{4}</td>
			</tr>
			<tr>
				<td></td>
				<td colspan=""2""></td>
			</tr>
		</table>
	</body>
</html>
", lblDate.Text, lcTbodyText, lnCred, lnDebit, lnTot);
			return lcHtml;
		}
		
		protected void grdTrades_HtmlRowPrepared(object sender, ASPxGridViewTableRowEventArgs e)
		{
			// Rows without a key value are left unchanged.
			if(e.KeyValue == null) return;
			DataRow lvoDr = (Session["tblTrades"] as DataTable).Rows.Find(e.KeyValue);
			// Sale rows get a fixed background colour and an onclick that stops the click bubbling
			// past the row; every loaded row passed the query's Type LIKE 'Del%' filter, so the
			// Type test holds for each of them.
			if(lvoDr["BuySale"].ToString().ToLower()=="sale" && lvoDr["Type"].ToString().ToLower().StartsWith("del"))
			{
				e.Row.BackColor = ColorTranslator.FromHtml("#f7cac9");
				e.Row.Attributes.Add("onclick", "event.cancelBubble = true");
			}
		}
	}
}
