/*
 * Collects a client, one of their registered bank accounts, a segment and an amount, then creates
 * a Razorpay order for net banking or UPI and records a pending row in livedrcr. Page_Load gates
 * everything on the RazorPay payment licence. It then either shows a client code entry step (no
 * session SUBCD or connectSessionid) or loads the logged-in client directly. btnPay_Click runs in
 * two stages told apart by the button text: GO resolves the code to a SUBCD and loads data, and
 * PAY validates input, creates the order, saves it and sets the hidden click flag. Client identity
 * and contact travel between postbacks in hidden fields, while the public order and virtual
 * account fields are rebuilt on each request.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Net;
using Razorpay.Api;
using garvaNor;

namespace Connect_DotNet.RazorPay
{
    public partial class OrderNew : commonPageClass
    {
        CommonFunctions oCommonFunctions = new CommonFunctions();

        /// <summary>
        /// Default method; the PAY stage overwrites it from the radio choice before
        /// Save_Transaction stores it as PayMode.
        /// </summary>
        public string orderMethod = "netbanking";
        /// <summary>
        /// Read once per page instance from configuration; key and secret together build every
        /// RazorpayClient on this page, and only the key is public.
        /// </summary>
        public string key = garvaNor.ssFunctions.GetKeyData("API_RAZOR_KEY", "", 0);
        string secret = garvaNor.ssFunctions.GetKeyData("API_RAZOR_SECRETKEY", "", 0);

        /// <summary>
        /// Filled by setBankTransferData, either from the client's stored virtual account or from
        /// the firm's own account; they stay empty when neither source applies or yields data.
        /// </summary>
        public string virtual_account_id = "";
        public string virtual_account_no = "";
        public string virtual_account_ifsc = "";

        /// <summary>
        /// Set only inside Save_Transaction, which rebuilds both for each saved order.
        /// </summary>
        garvaNor.ssDataFilter oLivedrcrFilter;
        garvaNor.ssDataTable oLivedrcrTable;

        /// <summary>
        /// The order fields hold the Razorpay order response converted to strings; the first four
        /// are taken from the selected bank entry and the serial counter during the PAY stage.
        /// </summary>
        public string cAccountNumber, cifsc, cReceiptid, cPruductId, orderId, orderEntity, orderAmount, orderAmount_paid, orderAmount_due, orderCurrency, orderReceipt, orderStatus, orderOffer_id, orderAttempts, orderNotes, orderCreated_at;

        /// <summary>
        /// The button text doubles as the stage marker: btnPay_Click treats exactly "GO" as the
        /// lookup stage and any other text as the payment stage. Button text persists in view
        /// state, so the stage survives postbacks.
        /// </summary>
        public const string GotoPayment = "GO";
        public const string MakePayment = "PAY";
        public const string DemoMobile = "";
        public const string DemoEmail = "";

        protected new void Page_Load(object sender, EventArgs e)
        {
            // The base page load runs before the licence check.
            base.Page_Load(sender, e);
            // Without the licence both panels are hidden, the pay button is removed and nothing
            // else on the page loads.
            if (!garvaNor.ssFunctions.IsLicenseAvailable("PAYMENT_RAZORPAY"))
            {
                this.divPaymentDetails.Style.Value = "display:none";
                this.divClientCode.Style.Value = "display:none";
                this.lblmsg.Visible = true;
                this.lblmsg.Text = "You do not have licence to make payment using RazorPay Payment gateway!!!";
                this.btnPay.Visible = false;
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('You do not have licence to make payment using RazorPay Payment gateway! Please contact Contoso Systems for support. !!!')", true);
            }
            else
            {
                // UPI stays offered unless API_RAZOR_PAYUPI is "NO" in any letter case after
                // trimming; an empty value also keeps it shown.
                bool bIsShowPaymentModeUPI = garvaNor.ssFunctions.GetKeyData("API_RAZOR_PAYUPI").Trim().ToUpper() != "NO".ToUpper();
                if (!bIsShowPaymentModeUPI)
                    this.divPayUPI.Style.Value = "display:none";
                // Setup happens only on the first request; after that the controls keep their
                // values through view state and btnPay_Click drives the flow.
                if (!this.Page.IsPostBack)
                {
                    this.companyName.InnerText = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("COList"), "DESCR", "co = '01' ");
                    string cSubCd = ssApp.oApp.SessionVars.Subcd;
                    // Not logged in: hdnSubcd is still empty here, so setBankTransferData can only
                    // take its own-account branch, and the button starts at the GO stage.
                    if (string.IsNullOrEmpty(cSubCd) || string.IsNullOrEmpty(Convert.ToString(Session["connectSessionid"])))
                    {
                        setBankTransferData();

                        this.divClientCode.Style.Value = "display:block";
                        this.divPaymentDetails.Style.Value = "display:none";
                        this.btnPay.Text = GotoPayment;
                    }
                    else
                    {
                        // When the client is unregistered, IsClientRegistered has already hidden
                        // the details and shown the message, so the load simply stops.
                        bool bIsRegistered = IsClientRegistered(cSubCd);
                        if (!bIsRegistered)
                        {
                            return;
                        }

                        // hdnSubcd must be set before DataLoad, because every lookup in DataLoad
                        // filters on it.
                        this.hdnSubcd.Value = cSubCd;
                        this.txtClientCode.Value = ssApp.oApp.SessionVars.UserName;
                        DataLoad(false);
                        this.divClientCode.Style.Value = "display:none";
                        this.divPaymentDetails.Style.Value = "display:block";
                    }
                }
            }
        }

        /// <summary>
        /// Registration is read from DLMAST.RegPending for the SUBCD. A client counts as registered
        /// only when that text is present and converts to false. A missing row or an empty value
        /// leaves the result false. Convert.ToBoolean accepts only "true" or "false" text, in any
        /// case. On failure it also hides the payment panel, shows the label and raises an alert.
        /// </summary>
        private bool IsClientRegistered(string cSubcd)
        {
            bool bIsRegistered = false;
            string regPending = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "RegPending", "SUBCD = @cSubcd ", new Dictionary<string, object>() { { "@cSubcd", cSubcd } });

            if (!string.IsNullOrEmpty(regPending))
            {
                bIsRegistered = !Convert.ToBoolean(regPending);
            }
            if (!bIsRegistered)
            {
                this.divPaymentDetails.Style.Value = "display:none";
                this.lblmsg.Visible = true;
                this.lblmsg.Text = "You are trying to make payment for Client which is not yet registered !!!";
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Client not yet registered !!!')", true);
            }

            return bIsRegistered;
        }

        /// <summary>
        /// Order matters: hdnName, hdnEmail and hdnMobile are filled before setBankTransferData,
        /// because creating a virtual account sends them to Razorpay as the customer's details.
        /// </summary>
        private void DataLoad(bool bIsOutSideLogin = false)
        {
            this.hdnName.Value = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "DESCR", "SUBCD = @Subcd ", new Dictionary<string, object>() { { "@Subcd", this.hdnSubcd.Value } });
            // Display form is "name [ code ]", e.g. "NAME [ C001 ]". The same text is later sent
            // as the bank account name and in the order notes.
            this.txtName.Value = this.hdnName.Value + " [ " + this.txtClientCode.Value + " ]";

            Bind_cboSegment();
            Bind_cboBank(this.hdnSubcd.Value);


            this.hdnEmail.Value = "";
            this.hdnMobile.Value = "";
            // For a client who entered a code outside login (true), email and mobile stay empty,
            // so any customer created later gets blank contact details.
            if (!bIsOutSideLogin)
            {
                this.hdnEmail.Value = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "EMAIL1", "SUBCD = @Subcd ", new Dictionary<string, object>() { { "@Subcd", this.hdnSubcd.Value } });
                this.hdnMobile.Value = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "MOBILE", "SUBCD = @Subcd ", new Dictionary<string, object>() { { "@Subcd", this.hdnSubcd.Value } });
            }
            else
            {
                this.hdnEmail.Value = "";
                this.hdnMobile.Value = "";
            }

            setBankTransferData();
        }
        /// <summary>
        /// Chooses where bank transfer details come from. When API_RAZOR_SMARTPAY is exactly "Yes"
        /// (case-sensitive, trimmed) and a SUBCD is known, the client's own virtual account is used
        /// and created if missing. Otherwise, unless WEB_GATEWAY_SHOWOWN_AC is exactly "No", the
        /// firm's own account is used. When neither applies, divBankTransfer visibility is left
        /// unchanged and the three fields keep their values.
        /// </summary>
        private void setBankTransferData()
        {
            bool bShowBankTransferAC = garvaNor.ssFunctions.GetKeyData("API_RAZOR_SMARTPAY").Trim() == "Yes";
            bool bIsShowOwnAC = garvaNor.ssFunctions.GetSysProp("WEBSYSTEM", "WEB_GATEWAY_SHOWOWN_AC", "", "", null, "").Trim() != "No";
            if (bShowBankTransferAC && !String.IsNullOrEmpty(this.hdnSubcd.Value))
            {
                this.divBankTransfer.Visible = true;
                virtual_account_id = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLAGREE2"), "RPAY_VIRTUALACID", "Subcd = @Subcd ", new Dictionary<string, object>() { { "@Subcd", this.hdnSubcd.Value } });
                virtual_account_no = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLAGREE2"), "RPAY_VIRTUALACNO", "Subcd = @Subcd ", new Dictionary<string, object>() { { "@Subcd", this.hdnSubcd.Value } });
                virtual_account_ifsc = garvaNor.ssFunctions.GetKeyData("API_RAZOR_IFSC");
                // An account is created only while DLAGREE2 has no number, and
                // CreateVirtualAccount stores one on success, so later loads reuse it.
                if (string.IsNullOrEmpty(virtual_account_no))
                {
                    CreateVirtualAccount();
                }
            }
            else if (bIsShowOwnAC)
            {
                this.divBankTransfer.Visible = true;
                // Fixed account-type literals are inlined into the IN clause below.
                string banksql = "'BANK-USCNBA','BANK-CLIENT-PO'";
                // Returns "rtgs####acno". Descending accttype puts BANK-USCNBA rows ahead of
                // BANK-CLIENT-PO rows, because 'U' sorts after 'C'. With SQL Server's default null
                // handling, a row with no BANKMAST match concatenates to NULL, and the fields are
                // left as they were.
                string strsql = @"SELECT BM.rtgs + '####' + MMS.acno 
                                FROM " + garvaNor.ssFunctions.GetDbTableName("MASTMSFILE") + @" MMS
                                LEFT JOIN " + garvaNor.ssFunctions.GetDbTableName("BANKMAST") + @" BM
                                ON MMS.bankcd = BM.bankcd
                                WHERE MMS.bankcd<>'' and MMS.tt<>'' and MMS.accttype IN (" + banksql + ") order by accttype desc ";
                string data = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(strsql);
                if (!string.IsNullOrEmpty(data))
                {
                    // e.g. "IFSC1####ACNO1" splits into IFSC "IFSC1" and account number "ACNO1".
                    string[] arrData = data.Split(new[] { "####" }, System.StringSplitOptions.None);
                    virtual_account_ifsc = arrData[0];
                    virtual_account_no = arrData[1];
                }
            }

        }
        /// <summary>
        /// Binds every M_ATOMSETUP row. Save_Transaction stores the selected value as co and its
        /// text as segment.
        /// </summary>
        private void Bind_cboSegment()
        {
            garvaNor.ssDataFilter oSegmentFilter = new garvaNor.ssDataFilter();
            oSegmentFilter.Columns = "segment,co";
            oSegmentFilter.TableName = "M_ATOMSETUP";
            this.cboSegment.DataSource = oSegmentFilter.getDataTable(true);
            this.cboSegment.DataValueField = "co";
            this.cboSegment.DataTextField = "segment";
            this.cboSegment.DataBind();
        }
        /// <summary>
        /// Lists the client's BKMAST accounts joined to BANKMAST, with Primary accounts sorted
        /// first. Each item's value is "BankCd#AcNo#RTGS", which Save_Transaction and btnPay_Click
        /// split on '#' and read by position 0, 1 and 2. The display text shows only the last three
        /// digits, e.g. AcNo "123456789" gives "[**789] BANK - BRANCH".
        /// </summary>
        private void Bind_cboBank(string subCd)
        {
            garvaNor.ssDataFilter oBankFilter = new garvaNor.ssDataFilter("BKMAST");
            oBankFilter.TableAlias = "M";
            oBankFilter.Columns = @"M.AcNo,M.ClientName,M.Type,M.AcType,'[' + RTRIM(B.BankCd) + '] ' + RTRIM(B.Descr) + 
										' - ' + RTRIM(B.Branch) AS Descr,'[**' + RIGHT(RTRIM(M.ACNO), 3) + '] ' + RTRIM(B.Descr) + 
										' - ' + RTRIM(B.Branch) AS Descr2, RTRIM(B.BankCd)+ '#'+ RTRIM(M.AcNo) + '#' + RTRIM(B.RTGS) AS Accdetails, B.MicrNo,B.Rtgs";
            garvaNor.ssJoinClause oJoin = oBankFilter.AddJoin("BANKMAST", "BankCd");
            oJoin.JoinTableAlias = "B";
            oBankFilter.AddWhere(@"M.SubCd=@subCd");
            oBankFilter.OrderByClause = "CASE M.[TYPE] WHEN 'Primary' THEN 1 ELSE 2 END";

            garvaNor.ssDataTable dtBankData = oBankFilter.getDataTable(new Dictionary<string, object> { { "@subCd", subCd } }, false);
            this.cboBank.DataSource = dtBankData;
            this.cboBank.DataValueField = "Accdetails";
            this.cboBank.DataTextField = "Descr2";
            this.cboBank.DataBind();
        }
        /// <summary>
        /// Creates or fetches a Razorpay customer from the hidden name, mobile and email, and
        /// returns its id. With fail_existing "0", Razorpay returns a matching existing customer
        /// instead of failing. Any exception shows an alert and leaves the result as an empty
        /// string, which CreateVirtualAccount treats as a stop.
        /// </summary>
        private string getRazorCusomerId()
        {
            string customerId = "";
            Dictionary<string, object> options = new Dictionary<string, object>();
            options.Add("name", this.hdnName.Value);
            options.Add("contact", this.hdnMobile.Value);
            options.Add("email", this.hdnEmail.Value);
            options.Add("fail_existing", "0");
            Dictionary<string, object> notes = new Dictionary<string, object>();
            notes.Add("name", this.hdnName.Value);
            notes.Add("ucc", this.txtClientCode.Value);
            options.Add("notes", notes);

            // This setting is process-wide and is reapplied before each Razorpay call on this
            // page.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            RazorpayClient client = new RazorpayClient(key, secret);
            try
            {
                Razorpay.Api.Customer customer = client.Customer.Create(options);

                customerId = customer["id"].ToString();
                string customerName = customer["name"].ToString();
                string cemail = customer["email"].ToString();
                string cphone = customer["contact"].ToString();
                string ccreateDate = customer["created_at"].ToString();
            }
            catch (Exception ex)
            {
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('" + ex.Message.ToString() + "')", true);
            }

            return customerId;
        }
        /// <summary>
        /// Needs a customer id first. It then asks Razorpay for a bank-account virtual account that
        /// accepts payers only from the client's registered accounts. From the response it saves
        /// the first receiver that has an account number into dlagree2. Only when that save
        /// succeeds does it copy the details into the page's virtual account fields. API errors end
        /// in an alert, with nothing stored.
        /// </summary>
        private void CreateVirtualAccount()
        {
            string customerId = getRazorCusomerId();
            if (string.IsNullOrEmpty(customerId))
                return;
            string cOrgname = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("COList"), "DESCR", "co = '01' ");
            Dictionary<string, object> options = new Dictionary<string, object>();

            Dictionary<string, object> receivers = new Dictionary<string, object>();
            var types = new[] { "bank_account" };
            receivers.Add("types", types);
            options.Add("receivers", receivers);

            // Repeats the Bind_cboBank query without ordering; only Rtgs and AcNo are used, as
            // IFSC and account number. With zero rows, allowed_payers becomes an empty array.
            garvaNor.ssDataFilter oBankFilter = new garvaNor.ssDataFilter("BKMAST");
            oBankFilter.TableAlias = "M";
            oBankFilter.Columns = @"M.AcNo,M.ClientName,M.Type,M.AcType,'[' + RTRIM(B.BankCd) + '] ' + RTRIM(B.Descr) + 
										' - ' + RTRIM(B.Branch) AS Descr,'[**' + RIGHT(RTRIM(M.ACNO), 3) + '] ' + RTRIM(B.Descr) + 
										' - ' + RTRIM(B.Branch) AS Descr2, RTRIM(B.BankCd)+ '#'+ RTRIM(M.AcNo) + '#' + RTRIM(B.RTGS) AS Accdetails, B.MicrNo,B.Rtgs";
            garvaNor.ssJoinClause oJoin = oBankFilter.AddJoin("BANKMAST", "BankCd");
            oJoin.JoinTableAlias = "B";
            oBankFilter.AddWhere(@"M.SubCd=@Subcd");
            garvaNor.ssDataTable dtBankData = oBankFilter.getDataTable(new Dictionary<string, object> { { "@Subcd", this.hdnSubcd.Value } }, false);
            Dictionary<string, object>[] allowed_payers = new Dictionary<string, object>[dtBankData.Rows.Count];
            for (int i = 0; i < dtBankData.Rows.Count; i++)
            {
                Dictionary<string, object> acInfo = new Dictionary<string, object>();
                acInfo.Add("type", "bank_account");
                Dictionary<string, object> bankAccount = new Dictionary<string, object>();
                bankAccount.Add("ifsc", dtBankData.Rows[i]["Rtgs"].ToString().Trim());
                bankAccount.Add("account_number", dtBankData.Rows[i]["AcNo"].ToString().Trim());
                acInfo.Add("bank_account", bankAccount);
                allowed_payers[i] = acInfo;
            }
            options.Add("allowed_payers", allowed_payers);

            options.Add("description", "Virtual Account created for " + this.hdnName.Value);
            options.Add("customer_id", customerId);
            Dictionary<string, object> notes = new Dictionary<string, object>();
            notes.Add("name", this.hdnName.Value);
            notes.Add("ucc", this.txtClientCode.Value);
            notes.Add("project_name", cOrgname);
            options.Add("notes", notes);
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            RazorpayClient client = new RazorpayClient(key, secret);
            try
            {
                Razorpay.Api.VirtualAccount virtualaccount = client.VirtualAccount.Create(options);

                // This local shadows the page field of the same name; the field is assigned
                // through this. after the database writes.
                string virtual_account_id = virtualaccount["id"].ToString();
                string name = virtualaccount["name"].ToString();
                string cstid = virtualaccount["customer_id"].ToString();
                string accountStatus = virtualaccount["status"].ToString();
                string account_number = "";
                string cbankname = "";
                string ifsc = "";
                string cbankaccname = "";
                string cbankaccifsc = "";
                string cbankacc_acno = "";


                foreach (dynamic receiver in virtualaccount["receivers"])
                {
                    string receiverId = receiver["id"].ToString();
                    string entity = receiver["entity"].ToString();
                    ifsc = receiver["ifsc"].ToString();
                    cbankname = receiver["bank_name"].ToString();
                    cbankaccname = receiver["name"].ToString();
                    cbankacc_acno = receiver["account_number"].ToString();
                    if (!string.IsNullOrEmpty(cbankacc_acno))
                    {
                        try
                        {
                            // The update runs on the shared connection, which must already be open
                            // for ExecuteNonQuery. Database names are prefixed from the
                            // application settings.
                            string update_query = @"Update " + ssConnApp.oApp.cDbName + @"..dlagree2 set RPAY_VIRTUALACID=@RPAY_VIRTUALACID, RPAY_VIRTUALACNO=@RPAY_VIRTUALACNO, RPAY_CUSTOMERID=@RPAY_CUSTOMERID where  Subcd=@Subcd";
                            SqlCommand update_cmd = new SqlCommand(update_query, ssConnApp.oApp.oDbEngine.oConnection);
                            update_cmd.Parameters.AddWithValue("@Subcd", this.hdnSubcd.Value);
                            update_cmd.Parameters.AddWithValue("@RPAY_VIRTUALACID", virtual_account_id);
                            update_cmd.Parameters.AddWithValue("@RPAY_VIRTUALACNO", cbankacc_acno);
                            update_cmd.Parameters.AddWithValue("@RPAY_CUSTOMERID", customerId);
                            update_cmd.ExecuteNonQuery();

                            // At this point virtual_account_ifsc holds the configured
                            // API_RAZOR_IFSC read in setBankTransferData. When that is blank, the
                            // receiver's IFSC is written into the admin sysdata row so later loads
                            // read it from configuration.
                            if (string.IsNullOrEmpty(virtual_account_ifsc.Trim()))
                            {
                                update_query = @"Update " + ssConnApp.oApp.cAdminDbName + @"..sysdata set cdata=@cdata where  cdatatype='Text' AND cdataid='API_RAZOR_IFSC'";
                                update_cmd = new SqlCommand(update_query, ssConnApp.oApp.oDbEngine.oConnection);
                                update_cmd.Parameters.AddWithValue("@cdata", ifsc);
                                update_cmd.ExecuteNonQuery();
                            }

                            // Reached only when both writes succeed; after a save error the page
                            // fields keep their earlier values.
                            this.virtual_account_id = virtual_account_id;
                            this.virtual_account_no = cbankacc_acno;
                            this.virtual_account_ifsc = ifsc;
                        }
                        catch (Exception ex)
                        {
                            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Unable to save virtual account details !!!')", true);
                        }
                        // Stops at the first receiver with an account number, whether or not its
                        // save succeeded.
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('" + ex.Message.ToString() + "')", true);
            }
        }
        /// <summary>
        /// Writes one livedrcr row that links the Razorpay order id (mer_txnid) to the client,
        /// segment, bank account, method and amount. Amount is stored as the text typed into
        /// txtAmount, not the paise value sent to Razorpay. It returns false on any exception
        /// during the update and shows nothing itself; the caller raises the alert. The bank
        /// selection must be non-null, which btnPay_Click checks first.
        /// </summary>
        private bool Save_Transaction(string cOrderId)
        {
            string[] arrBankData = this.cboBank.SelectedItem.Value.ToString().Split('#');
            string cBankCd = arrBankData[0];
            cAccountNumber = arrBankData[1];
            cifsc = arrBankData[2];

            string cBankName = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("BANKMAST"), "DESCR", "BANKCD = @cBankCD ", new Dictionary<string, object>() { { "@cBankCD", cBankCd } });
            this.oLivedrcrFilter = new garvaNor.ssDataFilter();
            this.oLivedrcrFilter.TableName = "livedrcr";
            // A filter of "1=2" matches no rows, so the table carries the livedrcr columns with no
            // data, ready for one appended row.
            this.oLivedrcrFilter.AddWhere("1=2");
            this.oLivedrcrTable = this.oLivedrcrFilter.getDataTable(true);
            this.oLivedrcrTable.ssAppendBlank();
            this.oLivedrcrTable.ssReplace("co", this.cboSegment.SelectedItem.Value);
            this.oLivedrcrTable.ssReplace("segment", this.cboSegment.SelectedItem.Text);
            // The server's time is used here, not the client's.
            this.oLivedrcrTable.ssReplace("date", garvaNor.ssFunctions.GetServerDateTime(false));
            this.oLivedrcrTable.ssReplace("subcd", this.hdnSubcd.Value);
            this.oLivedrcrTable.ssReplace("clientcode", this.txtClientCode.Value);
            this.oLivedrcrTable.ssReplace("bankcd", cBankCd);
            this.oLivedrcrTable.ssReplace("acno", cAccountNumber);
            this.oLivedrcrTable.ssReplace("PayMode", orderMethod);
            this.oLivedrcrTable.ssReplace("gateway", "RazorPay");
            this.oLivedrcrTable.ssReplace("mer_txnid", cOrderId);
            this.oLivedrcrTable.ssReplace("Amount", this.txtAmount.Value);
            this.oLivedrcrTable.ssReplace("bank_name", cBankName);


            try
            {
                this.oLivedrcrTable.ssUpdate();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Stage one (GO) resolves the typed client code, checks registration, switches the panels
        /// and changes the button to PAY. Stage two validates the bank and amount, creates a
        /// Razorpay order, saves it through Save_Transaction and sets hdnRazorpayPaymentClick.
        /// </summary>
        protected void btnPay_Click(object sender, EventArgs e)
        {
            if (this.btnPay.Text == GotoPayment)
            {
                this.txtClientCode.Value = this.txtClientCode.Value.Trim();
                if (String.IsNullOrEmpty(this.txtClientCode.Value))
                {
                    ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Client Code can not be empty !!!')", true);
                }
                else
                {
                    // Client codes are matched against DLMAST.NSE_ALIAS; no match leaves hdnSubcd
                    // empty and shows the invalid-code alert.
                    this.hdnSubcd.Value = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "SUBCD", "NSE_ALIAS = @ClientCode ", new Dictionary<string, object>() { { "@ClientCode", this.txtClientCode.Value } });
                    if (String.IsNullOrEmpty(this.hdnSubcd.Value))
                    {
                        ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Invalid Client Code !!!')", true);
                    }
                    else
                    {
                        bool bIsRegistered = this.IsClientRegistered(hdnSubcd.Value);
                        if (!bIsRegistered)
                        {
                            return;
                        }

                        this.divClientCode.Style.Value = "display:none";
                        this.divPaymentDetails.Style.Value = "display:block";
                        // The next click now takes the payment branch. DataLoad(true) loads the
                        // client's data but leaves email and mobile empty.
                        this.btnPay.Text = MakePayment;

                        this.DataLoad(true);
                    }
                }
            }
            else
            {
                // hdnSubcd comes back from the browser on every postback, so registration is
                // checked again before any order is created.
                bool bIsRegistered = this.IsClientRegistered(hdnSubcd.Value);
                if (!bIsRegistered)
                {
                    return;
                }

                if (this.cboBank.SelectedItem == null)
                {
                    ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Please select a bank account !!!')", true);
                    return;
                }
                double dAmount;
                // TryParse uses the server's current culture; e.g. "1500.50" parses to 1500.5.
                if (!double.TryParse(this.txtAmount.Value, out dAmount))
                {
                    ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Please enter a valid amount !!!')", true);
                    return;
                }

                // The receipt id is the next value of the RazorPay_TXNID serial and is sent as the
                // order receipt.
                cReceiptid = Convert.ToString(garvaNor.ssFunctions.GetSerial("RazorPay_TXNID"));
                string[] arrBankData = this.cboBank.SelectedItem.Value.ToString().Split('#');
                cAccountNumber = arrBankData[1];
                cifsc = arrBankData[2];

                // Any state other than net banking checked, including UPI hidden, selects "upi".
                if (this.flexRadioNetBanking.Checked)
                {
                    orderMethod = "netbanking";
                }
                else
                {
                    orderMethod = "upi";
                }

                Dictionary<string, object> input = new Dictionary<string, object>();
                // Razorpay takes amounts in paise: 1500.50 × 100 = 150050.
                input.Add("amount", Convert.ToInt64(Math.Round(dAmount * 100))); // this amount should be same as transaction amount
                input.Add("method", orderMethod);
                input.Add("currency", "INR");
                input.Add("receipt", cReceiptid);
                // A value of 1 asks Razorpay to capture the payment automatically once it is
                // authorised.
                input.Add("payment_capture", 1);

                // Ties the order to the chosen account number and IFSC, taken from the '#'-split
                // bank value, under the display name.
                Dictionary<string, object> Bankaccdata = new Dictionary<string, object>();
                Bankaccdata.Add("account_number", cAccountNumber);
                Bankaccdata.Add("name", this.txtName.Value);
                Bankaccdata.Add("ifsc", cifsc);
                input.Add("bank_account", Bankaccdata);

                Dictionary<string, object> notes = new Dictionary<string, object>();
                notes.Add("name", this.txtName.Value);
                notes.Add("ucc", this.txtClientCode.Value);
                input.Add("notes", notes);

                // For a banktransfer method no order is created; the flag becomes 2 instead of 1.
                if (Convert.ToString(orderMethod) == "banktransfer")
                {
                    this.hdnRazorpayPaymentClick.Value = "2";
                }
                else
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    RazorpayClient client = new RazorpayClient(key, secret);
                    try
                    {
                        // Any failure from here on, in the API call, a missing response field or
                        // the save, ends in the catch below. The hidden flag is then left
                        // unchanged.
                        Razorpay.Api.Order order = client.Order.Create(input);
                        this.orderId = order["id"].ToString();
                        this.orderEntity = order["entity"].ToString();
                        this.orderAmount = order["amount"].ToString();
                        this.orderAmount_paid = order["amount_paid"].ToString();
                        this.orderAmount_due = order["amount_due"].ToString();
                        this.orderCurrency = order["currency"].ToString();
                        this.orderReceipt = order["receipt"].ToString();
                        this.orderStatus = order["status"].ToString();
                        this.orderOffer_id = order["offer_id"].ToString();
                        this.orderAttempts = order["attempts"].ToString();
                        this.orderNotes = order["notes"].ToString();
                        this.orderCreated_at = order["created_at"].ToString();

                        // The Razorpay order already exists at this point; if the local save
                        // fails, the flag is not set and the user is told.
                        if (!Save_Transaction(orderId))
                        {
                            ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Something is wrong! Unable to Save Data !!!')", true);
                            return;
                        }

                        // The flag becomes 1 only after both the order and its livedrcr row exist.
                        // The bank transfer details are rebuilt because the virtual account fields
                        // are plain instance fields, empty again on each postback.
                        this.hdnRazorpayPaymentClick.Value = "1";
                        setBankTransferData();
                    }
                    catch (Exception ex)
                    {
                        ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('" + HttpUtility.JavaScriptStringEncode(ex.Message.ToString()) + "')", true);
                    }
                }
            }
        }
    }
}
