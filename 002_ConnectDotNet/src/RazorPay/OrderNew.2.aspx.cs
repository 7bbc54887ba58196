/*
 * Runs a two-step Razorpay payment page for a client. The client comes either from the logged-in
 * session or from a client code typed on the page. A license check and a registration check come
 * first, then the page loads segments, bank accounts and contact details. On payment it creates a
 * Razorpay order and writes one matching row to livedrcr. Hidden fields (hdnSubcd, hdnName,
 * hdnEmail, hdnMobile) carry the client across postbacks, and btnPay's caption decides which step
 * runs. Bank-transfer details come either from a Razorpay virtual account, created on demand and
 * stored in dlagree2, or from the firm's own bank account in MASTMSFILE.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using Razorpay.Api;
using System.Net;
using System.Data.SqlClient;

namespace Connect_DotNet.RazorPay
{
	public partial class OrderNew : commonPageClass
	{
		/// <summary>
		/// Read when the page object is built, so each request takes the current settings; key and
		/// secret go into every RazorpayClient this page creates.
		/// </summary>
		public string key = garvaNor.ssFunctions.GetKeyData("API_RAZOR_KEY", "", 0);
		string secret = garvaNor.ssFunctions.GetKeyData("API_RAZOR_SECRETKEY", "", 0);

		/// <summary>
		/// Default payment method; btnPay_Click sets it to "netbanking" or "upi", and
		/// Save_Transaction writes it to livedrcr as PayMode.
		/// </summary>
		public string orderMethod = "netbanking";
		CommonFunctions oCommonFunctions = new CommonFunctions();
		/// <summary>
		/// Set only inside Save_Transaction, which builds the single livedrcr row through them.
		/// </summary>
		garvaNor.ssDataFilter oLivedrcrFilter;
		garvaNor.ssDataTable oLivedrcrTable;

		public string cAccountNumber;
		public string cifsc;
		/// <summary>
		/// Start empty on every request and are filled only by setBankTransferData or
		/// CreateVirtualAccount; if neither finds data they stay empty.
		/// </summary>
		public string virtual_account_id = "";
        public string virtual_account_no = "";
        public string virtual_account_ifsc = "";

		public string cReceiptid;
		public string cPruductId;

		/// <summary>
		/// Filled only after Order.Create succeeds in btnPay_Click; on any other path they stay
		/// null.
		/// </summary>
		public string orderId;
		public string orderEntity;
		public string orderAmount;
		public string orderAmount_paid;
		public string orderAmount_due;
		public string orderCurrency;
		public string orderReceipt;
		public string orderStatus;
		public string orderOffer_id;
		public string orderAttempts;
		public string orderNotes;
		public string orderCreated_at;
		/// <summary>
		/// The two captions double as step markers: btnPay_Click treats the caption "GO" as the
		/// client-code step and anything else as the payment step.
		/// </summary>
		public const string GotoPayment = "GO";
		public const string MakePayment = "PAY";

		public const string DemoMobile = "";
		public const string DemoEmail = "";

		protected void Page_Load(object sender, EventArgs e)
		{
			// Without the license both panels are hidden and the pay button removed, so no later
			// step can run.
			Boolean validLicense = garvaNor.ssFunctions.IsLicenseAvailable("PAYMENT_RAZORPAY");
			if (!validLicense)
			{
				divPaymentDetails.Style.Value = "display:none";
				divClientCode.Style.Value = "display:none";
				lblmsg.Visible = true;
				lblmsg.Text = "You do not have licence to make payment using RazorPay Payment gateway!!!";
				btnPay.Visible = false;
				ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('You do not have licence to make payment using RazorPay Payment gateway! Please contact Contoso Systems for support. !!!')", true);
			}
			else
			{
				// UPI is hidden only when the setting trims to "NO" in any letter case; an empty
				// or any other value keeps it visible.
				Boolean bShowUpi = garvaNor.ssFunctions.GetKeyData("API_RAZOR_PAYUPI", "", 0).Trim().ToUpper() != "NO".ToUpper();
				if (!bShowUpi)
					divPayUPI.Style.Value = "display:none";

				// Only the first load picks the client; postbacks rely on the hidden fields and
				// btnPay's caption kept from this request.
				if (!this.Page.IsPostBack)
				{
					companyName.InnerText = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("COList"), "DESCR", "co = '01' ");
					string cSubcd = ssApp.oApp.SessionVars.Subcd;
					// With no Subcd or no connectSessionid the page works as an outside login and
					// asks for a client code. hdnSubcd is still empty here, so setBankTransferData
					// can only fill the firm's own account.
					if (string.IsNullOrEmpty(cSubcd) || string.IsNullOrEmpty(Convert.ToString(Session["connectSessionid"])))
					{
						setBankTransferData();
						divClientCode.Style.Value = "display:block";
						divPaymentDetails.Style.Value = "display:none";
						btnPay.Text = GotoPayment;
					}
					else
					{
						// IsClientRegistered has already hidden the payment panel and shown the
						// message, so returning leaves the page in that state.
						if (!IsClientRegistered(cSubcd))
						{
							return;
						}
						hdnSubcd.Value = cSubcd;
						txtClientCode.Value = ssApp.oApp.SessionVars.UserName;
						DataLoad();
						divClientCode.Style.Value = "display:none";
						divPaymentDetails.Style.Value = "display:block";
					}
				}
			}
		}
		/// <summary>
		/// A client counts as registered only when DLMAST.RegPending is non-empty and converts to
		/// false. For example "False" means registered, while "True" or an empty value means not
		/// registered. A value Convert.ToBoolean cannot parse throws.
		/// </summary>
		private bool IsClientRegistered(string cSubcd)
		{
			Boolean bIsRegistered = false;

			string cRegistered = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "RegPending", "SUBCD = @cSubcd ", new Dictionary<string, object> { { "@cSubcd", cSubcd } });
			if (!string.IsNullOrEmpty(cRegistered))
			{
				bIsRegistered = !Convert.ToBoolean(cRegistered);
			}

			if (!bIsRegistered)
			{
				divPaymentDetails.Style.Value = "display:none";
				lblmsg.Visible = true;
				lblmsg.Text = "You are trying to make payment for Client which is not yet registered !!!";
				ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('Client not yet registered !!!')", true);
			}

			return bIsRegistered;
		}
		/// <summary>
		/// Expects hdnSubcd and txtClientCode to be set already. bIsOutSideLogin is true from the
		/// GO step, so clients who typed a code get blank email and mobile, and the Razorpay
		/// customer is then created without contact details.
		/// </summary>
		private void DataLoad(bool bIsOutSideLogin = false)
		{
			hdnName.Value = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "DESCR", "SUBCD = @Subcd ", new Dictionary<string, object> { { "@Subcd", hdnSubcd.Value } });
			// Builds the display name, for example "RAM TRADERS [ C001 ]"; btnPay_Click later
			// sends this text as the bank account name and in the order notes.
			txtName.Value = hdnName.Value + " [ " + txtClientCode.Value + " ]";

			Bind_cboSegment();
			Bind_cboBank(hdnSubcd.Value);
			hdnEmail.Value = "";
			hdnMobile.Value = "";
			if (!bIsOutSideLogin)
			{
				hdnEmail.Value = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "EMAIL1", "SUBCD = @Subcd ", new Dictionary<string, object> { { "@Subcd", hdnSubcd.Value } });
				hdnMobile.Value = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "MOBILE", "SUBCD = @Subcd ", new Dictionary<string, object> { { "@Subcd", hdnSubcd.Value } });
			}
			else
			{
				hdnEmail.Value = "";
				hdnMobile.Value = "";
			}
			setBankTransferData();
		}

		/// <summary>
		/// Picks bank-transfer details from one of two sources: a per-client Razorpay virtual
		/// account when smart pay is on, otherwise the firm's own account when that is allowed.
		/// </summary>
		void setBankTransferData()
		{
			// Smart pay needs the exact, case-sensitive value "Yes", whereas the own-account
			// switch is on unless it is exactly "No", so an empty setting turns it on.
			Boolean bBankTransfer= garvaNor.ssFunctions.GetKeyData("API_RAZOR_SMARTPAY", "", 0).Trim ()=="Yes";
			Boolean bShowOwnBankAc = garvaNor.ssFunctions.GetSysProp("WEBSYSTEM", "WEB_GATEWAY_SHOWOWN_AC", "", "", default, "").Trim() != "No";
			// The virtual-account branch needs a client, so an empty hdnSubcd falls through to the
			// own-account branch.
			if (bBankTransfer && !string.IsNullOrEmpty(hdnSubcd.Value))
			{
				divBankTransfer.Visible = true;
				virtual_account_id = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLAGREE2"), "RPAY_VIRTUALACID", "Subcd = @Subcd ", new Dictionary<string, object> { { "@Subcd", hdnSubcd.Value } });
				virtual_account_no = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLAGREE2"), "RPAY_VIRTUALACNO", "Subcd = @Subcd ", new Dictionary<string, object> { { "@Subcd", hdnSubcd.Value } });

				// May be empty; CreateVirtualAccount then takes the IFSC from Razorpay's reply and
				// saves it to the settings.
				virtual_account_ifsc = garvaNor.ssFunctions.GetKeyData("API_RAZOR_IFSC", "", 0);

				// A stored account number means one was created before, so the Razorpay call runs
				// only for clients that have none yet.
				if (string.IsNullOrEmpty(virtual_account_no))
				{
					CreateVirtualAccount();
				}
			}
			else if(bShowOwnBankAc)
			{
				divBankTransfer.Visible=true;
                // The types are a fixed literal list; the descending order puts BANK-USCNBA rows
                // ahead of BANK-CLIENT-PO rows.
                string cActTypes = "'BANK-USCNBA','BANK-CLIENT-PO'";
                // Packs IFSC and account number into one field with "####" between them, so a
                // single-value lookup returns both.
                string sql = @"SELECT BM.rtgs + '####' + MMS.acno 
                                FROM " + garvaNor.ssFunctions.GetDbTableName("MASTMSFILE") + @" MMS
                                LEFT JOIN " + garvaNor.ssFunctions.GetDbTableName("BANKMAST") + @" BM
                                ON MMS.bankcd = BM.bankcd
                                WHERE MMS.bankcd<>'' and MMS.tt<>'' and MMS.accttype IN (" + cActTypes + ") order by accttype desc ";

                string s = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(sql);
                if (!string.IsNullOrEmpty (s))
				{
				    // For example "ABCD0001234####00112233" splits into IFSC "ABCD0001234" and
				    // account "00112233"; the code expects the separator to be present.
				    string [] arr = s.Split(new string[] { "####" }, StringSplitOptions.None);
				    virtual_account_ifsc = arr[0];
				    virtual_account_no = arr[1];
				}
            }
		}
		/// <summary>
		/// The selected value (co) and text (segment) become the co and segment columns of the
		/// livedrcr row.
		/// </summary>
		void Bind_cboSegment()
		{
			garvaNor.ssDataFilter oDataFilter = new garvaNor.ssDataFilter();
			oDataFilter.Columns = "segment,co";
			oDataFilter.TableName = "M_ATOMSETUP";
			cboSegment.DataSource = oDataFilter.getDataTable();
			cboSegment.DataValueField = "co";
			cboSegment.DataTextField = "segment";
			cboSegment.DataBind();


		}

		/// <summary>
		/// Each item's value is "BankCd#AcNo#RTGS", which Save_Transaction and btnPay_Click split
		/// on '#'. The text hides all but the last three digits, so AcNo "0012345678" shows as
		/// "[**678] Bank - Branch". Primary accounts sort first, so a Primary account becomes the
		/// default selection.
		/// </summary>
		void Bind_cboBank(string subCd)
		{
			garvaNor.ssDataFilter oDataFilter = new garvaNor.ssDataFilter("BKMAST");
			oDataFilter.TableAlias = "M";
			oDataFilter.Columns = @"M.AcNo,M.ClientName,M.Type,M.AcType,'[' + RTRIM(B.BankCd) + '] ' + RTRIM(B.Descr) + 
										' - ' + RTRIM(B.Branch) AS Descr,'[**' + RIGHT(RTRIM(M.ACNO), 3) + '] ' + RTRIM(B.Descr) + 
										' - ' + RTRIM(B.Branch) AS Descr2, RTRIM(B.BankCd)+ '#'+ RTRIM(M.AcNo) + '#' + RTRIM(B.RTGS) AS Accdetails, B.MicrNo,B.Rtgs";
			garvaNor.ssJoinClause oDataJoin = oDataFilter.AddJoin("BANKMAST", "BankCd");
			oDataJoin.JoinTableAlias = "B";
			oDataFilter.AddWhere("M.SubCd=@subCd");
			oDataFilter.OrderByClause = "CASE M.[TYPE] WHEN 'Primary' THEN 1 ELSE 2 END";
			garvaNor.ssDataTable oDataTable = oDataFilter.getDataTable(new Dictionary<string, object> { { "@subCd", subCd } });

			cboBank.DataSource = oDataTable;
			cboBank.DataValueField = "Accdetails";
			cboBank.DataTextField = "Descr2";
			cboBank.DataBind();
		}

		/// <summary>
		/// Creates (or, with fail_existing "0", fetches) the Razorpay customer for the client in
		/// the hidden fields and returns its id. On failure it shows an alert and returns "", and
		/// the caller still goes on with that empty id.
		/// </summary>
		string getRazorCusomerId()
		{
			string cReturnVal = "";

			Dictionary<string, object> createcustomer = new Dictionary<string, object> { { "name", hdnName.Value },
														{ "contact", hdnMobile.Value }, { "email", hdnEmail.Value }, { "fail_existing", "0" } };

			Dictionary<string, object> notes = new Dictionary<string, object>();
			notes.Add("name", hdnName.Value);
			notes.Add("ucc", txtClientCode.Value);
			createcustomer.Add("notes", notes);

			// Sets TLS 1.2 for the whole process before each Razorpay call.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			RazorpayClient client = new RazorpayClient(key, secret);
			try
			{
				Customer customer = client.Customer.Create(createcustomer);
				cReturnVal = customer["id"].ToString();

				string cName = customer["name"].ToString();
				string cEmail = customer["email"].ToString();
				string cContact = customer["contact"].ToString();
				string cCreated_at = customer["created_at"].ToString();
			}
			catch (Exception ex)
			{
				ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('" + ex.Message.ToString() + "')", true);
			}

			return cReturnVal;
		}

		/// <summary>
		/// Asks Razorpay for a bank-account receiver and lists every bank account the client holds
		/// in BKMAST as an allowed payer. It then saves the returned account to dlagree2 and copies
		/// it into the page fields. Any failure, including a database error, ends in an alert and
		/// leaves the fields as they were.
		/// </summary>
		void CreateVirtualAccount()
		{
			string cCustomerId = getRazorCusomerId();
			string cBrokerName = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("COList"), "DESCR", "co = '01' ");

			Dictionary<string, object> createVirtualAccount = new Dictionary<string, object>();

			Dictionary<string, object> receivers = new Dictionary<string, object>();
			string[] types = { "bank_account" };
			receivers.Add("types", types);

			createVirtualAccount.Add("receivers", receivers);

			garvaNor.ssDataFilter oDataFilter = new garvaNor.ssDataFilter("BKMAST");
			oDataFilter.TableAlias = "M";
			oDataFilter.Columns = @"M.AcNo,M.ClientName,M.Type,M.AcType,'[' + RTRIM(B.BankCd) + '] ' + RTRIM(B.Descr) + 
										' - ' + RTRIM(B.Branch) AS Descr,'[**' + RIGHT(RTRIM(M.ACNO), 3) + '] ' + RTRIM(B.Descr) + 
										' - ' + RTRIM(B.Branch) AS Descr2, RTRIM(B.BankCd)+ '#'+ RTRIM(M.AcNo) + '#' + RTRIM(B.RTGS) AS Accdetails, B.MicrNo,B.Rtgs";
			garvaNor.ssJoinClause oDataJoin = oDataFilter.AddJoin("BANKMAST", "BankCd");
			oDataJoin.JoinTableAlias = "B";
			oDataFilter.AddWhere("M.SubCd=@Subcd");
			garvaNor.ssDataTable oDataTable = oDataFilter.getDataTable(new Dictionary<string, object> { { "@Subcd", hdnSubcd.Value } });

			// Sized to the client's account count, so a client with no BKMAST rows sends an empty
			// allowed_payers list.
			Dictionary<string, object>[] allowed_payers = new Dictionary<string, object>[oDataTable.Rows.Count];
		
			for (int i = 0; i < oDataTable.Rows.Count; i++)
			{
				Dictionary<string, object> allowed_payers_data = new Dictionary<string, object>();
				allowed_payers_data.Add("type", "bank_account");
				Dictionary<string, object> bank_account = new Dictionary<string, object>();
				bank_account.Add("ifsc", oDataTable.Rows[i]["Rtgs"].ToString().Trim());
				bank_account.Add("account_number", oDataTable.Rows[i]["AcNo"].ToString().Trim());
				allowed_payers_data.Add("bank_account", bank_account);

				allowed_payers[i] = allowed_payers_data;
			}
			createVirtualAccount.Add("allowed_payers", allowed_payers);

			createVirtualAccount.Add("description", "Virtual Account created for " + hdnName.Value);
			createVirtualAccount.Add("customer_id", cCustomerId);

			Dictionary<string, object> notes = new Dictionary<string, object>();
			notes.Add("name", hdnName.Value);
			notes.Add("ucc", txtClientCode.Value);
			notes.Add("project_name", cBrokerName);
			createVirtualAccount.Add("notes", notes);

			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			RazorpayClient client = new RazorpayClient(key, secret);
			try
			{
				VirtualAccount va = client.VirtualAccount.Create(createVirtualAccount);

				string va_id = va["id"].ToString();
                string va_name = va["name"].ToString();
                string va_customer_id = va["customer_id"].ToString();
                string va_status = va["status"].ToString();

                string va_accno = "";
                string va_entity = "";
                string va_ifsc = "";
                string va_bank_name = "";
                string va_name_as_per_bank = "";
                string va_number = "";


                // Only the first receiver with a non-empty account number is saved; the break at
                // the end of that block stops the loop.
                foreach (var receiver in va["receivers"])
                {
                    va_accno = receiver["id"].ToString();
                    va_entity = receiver["entity"].ToString();
                    va_ifsc = receiver["ifsc"].ToString();
                    va_bank_name = receiver["bank_name"].ToString();
                    va_name_as_per_bank = receiver["name"].ToString();
                    va_number = receiver["account_number"].ToString();
                    if (!string.IsNullOrEmpty(va_number))
                    {
                        try
                        {
                            // Saving the id, number and customer id lets later loads find
                            // RPAY_VIRTUALACNO, so setBankTransferData does not create a second
                            // account.
                            string sql = @"Update " + ssConnApp.oApp.cDbName + @"..dlagree2 set RPAY_VIRTUALACID=@RPAY_VIRTUALACID, RPAY_VIRTUALACNO=@RPAY_VIRTUALACNO, RPAY_CUSTOMERID=@RPAY_CUSTOMERID where  Subcd=@Subcd";
                            SqlCommand cmd = new SqlCommand(sql, ssConnApp.oApp.oDbEngine.oConnection);
                            cmd.Parameters.AddWithValue("@Subcd", hdnSubcd.Value);
                            cmd.Parameters.AddWithValue("@RPAY_VIRTUALACID", va_id);
                            cmd.Parameters.AddWithValue("@RPAY_VIRTUALACNO", va_number);
                            cmd.Parameters.AddWithValue("@RPAY_CUSTOMERID", cCustomerId);
                            cmd.ExecuteNonQuery();
                            // The shared IFSC setting in the admin database is written only when
                            // none was configured; the page fields take the returned IFSC either
                            // way.
                            if (string.IsNullOrEmpty(virtual_account_ifsc.Trim()))
							{
								sql = @"Update " + ssConnApp.oApp.cAdminDbName + @"..sysdata set cdata=@cdata where  cdatatype='Text' AND cdataid='API_RAZOR_IFSC'";
								SqlCommand cmd1 = new SqlCommand(sql, ssConnApp.oApp.oDbEngine.oConnection);
								cmd1.Parameters.AddWithValue("@cdata", va_ifsc);
								cmd1.ExecuteNonQuery();
                            }
                            virtual_account_id = va_id;
                            virtual_account_no = va_number;
                            virtual_account_ifsc = va_ifsc;
                        }
                        catch (Exception)
                        { throw; }

                        break;
                    }

                }
			}
			catch (Exception ex)
			{
				ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('" + ex.Message.ToString() + "')", true);
			}

		}

		/// <summary>
		/// Writes one livedrcr row keyed by the Razorpay order id in mer_txnid and returns false if
		/// the update throws. cboBank must have a selection whose value holds three '#'-separated
		/// parts.
		/// </summary>
		private bool Save_Transaction(string cOrderId)
		{
			string[] arr = cboBank.SelectedItem.Value.ToString().Split('#');
			string cBankCd = arr[0];
			cAccountNumber = arr[1];
			cifsc = arr[2];
			string cBank = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("BANKMAST"), "DESCR", "BANKCD = @cBankCD ", new Dictionary<string, object> { { "@cBankCD", cBankCd } });
			
			oLivedrcrFilter = new garvaNor.ssDataFilter();
			oLivedrcrFilter.TableName = "livedrcr";
			// The always-false filter loads only the table's columns, so ssAppendBlank adds the
			// single row written below.
			oLivedrcrFilter.AddWhere("1=2");
			oLivedrcrTable = oLivedrcrFilter.getDataTable();
			oLivedrcrTable.ssAppendBlank();
			oLivedrcrTable.ssReplace("co", cboSegment.SelectedItem.Value);
			oLivedrcrTable.ssReplace("segment", cboSegment.SelectedItem.Text);
			oLivedrcrTable.ssReplace("date", garvaNor.ssFunctions.GetServerDateTime());
			oLivedrcrTable.ssReplace("subcd", hdnSubcd.Value);
			oLivedrcrTable.ssReplace("clientcode", txtClientCode.Value);
			oLivedrcrTable.ssReplace("bankcd", cBankCd);
			oLivedrcrTable.ssReplace("acno", cAccountNumber);
			oLivedrcrTable.ssReplace("PayMode", orderMethod);
			oLivedrcrTable.ssReplace("gateway", "RazorPay");
			oLivedrcrTable.ssReplace("mer_txnid", cOrderId);
			// Stores the amount exactly as typed, not the rounded paise figure sent to Razorpay.
			oLivedrcrTable.ssReplace("Amount", txtAmount.Value);
			oLivedrcrTable.ssReplace("bank_name", cBank);

			try
			{
				oLivedrcrTable.ssUpdate();
				return true;
			}
			catch (Exception)
			{
				return false;
			}

		}

		/// <summary>
		/// A "GO" caption resolves the typed client code and switches the page to "PAY". Any other
		/// caption validates the entry, creates the Razorpay order and saves it locally.
		/// </summary>
		protected void btnPay_Click(object sender, EventArgs e)
		{
			// GotoPayment step 1
			if (btnPay.Text == GotoPayment)
			{
				txtClientCode.Value = txtClientCode.Value.Trim();
				if (string.IsNullOrEmpty(txtClientCode.Value))
				{
					ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('Client Code can not be empty !!!')", true);
					return;
				}
				
				// The typed code is matched against DLMAST.NSE_ALIAS; no match leaves hdnSubcd
				// empty, which the next check rejects.
				hdnSubcd.Value = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "SUBCD", "NSE_ALIAS = @ClientCode ", new Dictionary<string, object> { { "@ClientCode", txtClientCode.Value } });

				if (string.IsNullOrEmpty(hdnSubcd.Value))
				{
					ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('Invalid Client Code !!!')", true);
					return;
				}
				if (!IsClientRegistered(hdnSubcd.Value))
				{
					return;
				}
				divClientCode.Style.Value = "display:none";
				divPaymentDetails.Style.Value = "display:block";
				btnPay.Text = MakePayment;
				// Passes true because this client was not taken from a login session, so email and
				// mobile stay blank.
				DataLoad(true);
				return;
			}

			// MakePayment step 2
			
			if (!IsClientRegistered(hdnSubcd.Value))
			{
				// Registration is checked again on PAY because hdnSubcd comes back from the
				// browser and may refer to a client that is no longer registered.
				return;
			}
			if (cboBank.SelectedItem == null)
			{
				ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('Bank Account not found !!!')", true);
				return;
			}
			decimal nAmount;
			if (!decimal.TryParse(txtAmount.Value, out nAmount))
			{
				ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('Invalid Amount !!!')", true);
				return;
			}
			// The receipt id comes from the RazorPay_TXNID serial, so each attempt gets a new
			// number even if the order later fails.
			cReceiptid = garvaNor.ssFunctions.GetSerial("RazorPay_TXNID").ToString();
			
			string[] arr = cboBank.SelectedItem.Value.ToString().Split('#');
			cAccountNumber = arr[1];
			cifsc = arr[2];
			// Any state other than net banking checked is sent as "upi".
			if (flexRadioNetBanking.Checked)
			{
				orderMethod = "netbanking";
			}
			else
			{
				orderMethod = "upi";
			}

			Dictionary<string, object> options = new Dictionary<string, object>();
			// For example 10.005 gives 1000.5, which decimal Math.Round rounds to the even 1000;
			// 250.75 gives 25075.
			options.Add("amount", Convert.ToInt64(Math.Round(nAmount * 100))); // amount in the smallest currency unit
			options.Add("method", orderMethod);
			options.Add("currency", "INR");
			options.Add("receipt", cReceiptid);
			// Asks Razorpay to capture the payment automatically once it is authorised.
			options.Add("payment_capture", 1);
			Dictionary<string, object> bank_account = new Dictionary<string, object>
			{
				{ "account_number",  cAccountNumber},
				{ "name", txtName.Value },
				{ "ifsc", cifsc  },
			};
			options.Add("bank_account", bank_account);

			Dictionary<string, object> notes = new Dictionary<string, object>();
			notes.Add("name", txtName.Value);
			notes.Add("ucc", txtClientCode.Value);
			options.Add("notes", notes);
			
			if (Convert.ToString (orderMethod) == "banktransfer")
			{
				hdnRazorpayPaymentClick.Value = "2";
			}
			else
			{
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
				RazorpayClient client = new RazorpayClient(key, secret);
				try
				{
					// The order is created before the local save, so if Save_Transaction fails the
					// order already exists at Razorpay with no livedrcr row.
					Order order = client.Order.Create(options);
					orderId = order["id"].ToString();
					orderEntity = order["entity"].ToString();
					orderAmount = order["amount"].ToString();
					orderAmount_paid = order["amount_paid"].ToString();
					orderAmount_due = order["amount_due"].ToString();
					orderCurrency = order["currency"].ToString();
					orderReceipt = order["receipt"].ToString();
					orderStatus = order["status"].ToString();
					orderOffer_id = order["offer_id"].ToString();
					orderAttempts = order["attempts"].ToString();
					orderNotes = order["notes"].ToString();
					orderCreated_at = order["created_at"].ToString();
					if (!Save_Transaction(orderId))
					{
						ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('Something is wrong! Unable to Save Data !!!')", true);
						return;
					}

					// Set only after both the order and the local row succeed. setBankTransferData
					// runs again because the virtual-account fields are empty on each new request.
					hdnRazorpayPaymentClick.Value = "1";
					setBankTransferData();
				}
				catch (Exception ex)
				{
					// The message is JavaScript-encoded here, so quotes in it cannot break the
					// alert string.
					ScriptManager.RegisterClientScriptBlock(this, GetType(), "alertMessage", "alert('" + HttpUtility.JavaScriptStringEncode(ex.Message.ToString()) + "')", true);
				}
			}
		}
	}
}
