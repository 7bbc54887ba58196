/*
 * Turns a parsed API response into the heading and body markup of a modal, and picks the layout
 * from the API name selected in ddlAPIList. setDemoDesign compares that selected value against a
 * fixed list of API names, and every branch writes only to DemoDesignModalHeading.InnerHtml and
 * DemoDesignModalbody.InnerHtml. Status-style APIs become a green or red Bootstrap alert,
 * depending on whether jContent["success"] equals 1. List-style APIs become a table with one row
 * per returned record, and the client details API becomes one set of General, Bank and Others tabs
 * per record. Text taken from the response is passed through HtmlText or HttpUtility.HtmlEncode
 * before it goes into the markup, while the two date fields are reformatted as DateTime values
 * instead.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.Http;
using System.Net.Http;
using Newtonsoft.Json;
using System.Web.Script.Serialization;
using System.Web.DynamicData;
using System.Security.Cryptography;


namespace Connect_DotNet.TorriRelAPI
{
    public partial class WebForm1 : System.Web.UI.Page
    {



        /// <summary>
        /// Converts any value to its string form and HTML-encodes it, so characters such as &lt;,
        /// &gt; and &amp; in response data are shown as text instead of being read as markup by
        /// InnerHtml. A null value returns null rather than throwing. String.Format renders a null
        /// argument as an empty string, so such a value leaves an empty cell, span or input.
        /// </summary>
        private static string HtmlText(object value)
        {
            // ToString is called only after the null test, so the null branch is what lets absent
            // values through without an exception.
            return value == null ? null : HttpUtility.HtmlEncode(value.ToString());
        }

        // HTML Binding Function

        private void setDemoDesign(dynamic jContent)
        {


            // Each branch lowercases both the selected value and a fixed API name, so
            // "clientpancheck" and "CLIENTPANCHECK" both reach the ClientPANCheck branch. Branches
            // are tested in order and only the first match runs. A value that matches none of them
            // leaves the heading and body as they were. jContent must already have the shape of
            // the selected API's response, because each branch reads fields by name.
            if (ddlAPIList.SelectedItem.Value.ToLower() == "ClientPANCheck".ToLower())
            {

                // The heading is set before success is tested, so it is the same for both outcomes
                // and only the body differs.
                DemoDesignModalHeading.InnerHtml = "<i class='fa fa-address-card-o' aria-hidden='true'></i> Client PAN Check";

                // Only a success value equal to 1 counts as success; any other value leads to the
                // red error alert.
                if (jContent["success"] == 1)
                {

                    // The template is written into the body first and then read back as the
                    // String.Format pattern on the next statement, so these two assignments must
                    // stay in this order. {0} is the only placeholder, and any literal brace added
                    // to the template would need doubling as {{ or }}.
                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-success'>
                                  <strong><i class='fa fa-check' aria-hidden='true'></i></strong>  {0}
                                </div>";

                    // Replaces {0} with the encoded message, so the alert shows a check icon
                    // followed by the server's text.
                    DemoDesignModalbody.InnerHtml = String.Format(DemoDesignModalbody.InnerHtml, HtmlText(jContent["message"]));

                }
                else
                {
                    // The failure template appends " !" after the message, so an error text of
                    // "Invalid PAN" is shown as "Invalid PAN !" beside a warning icon.
                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-danger'>
                                  <strong><i class='fa fa-exclamation-triangle' aria-hidden='true'></i></strong>  {0} !
                                </div>";

                    DemoDesignModalbody.InnerHtml = String.Format(DemoDesignModalbody.InnerHtml, HtmlText(jContent["message"]));
                }


            }


            else if (ddlAPIList.SelectedItem.Value.ToLower() == "ClientUCCCheck".ToLower())
            {


                // Same pattern as the PAN check: one fixed heading for both outcomes and a
                // one-line alert built from the message field.
                DemoDesignModalHeading.InnerHtml = "<i class='fa fa-user' aria-hidden='true'></i> Client UCC Check";

                if (jContent["success"] == 1)
                {

                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-success'>
                                  <strong><i class='fa fa-check' aria-hidden='true'></i></strong>  {0}
                                </div>";

                    DemoDesignModalbody.InnerHtml = String.Format(DemoDesignModalbody.InnerHtml, HtmlText(jContent["message"]));

                }
                else
                {
                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-danger'>
                                  <strong><i class='fa fa-exclamation-triangle' aria-hidden='true'></i></strong>  {0} !
                                </div>";

                    DemoDesignModalbody.InnerHtml = String.Format(DemoDesignModalbody.InnerHtml, HtmlText(jContent["message"]));
                }


            }

            else if (ddlAPIList.SelectedItem.Value.ToLower() == "NewClientRegistration".ToLower())
            {

                // Unlike the check branches, registration sets a different heading for success and
                // for failure, so each outcome writes its own heading inside the if or the else.
                if (jContent["success"] == 1)
                {

                    DemoDesignModalHeading.InnerHtml = "<i class='fa fa-user-plus' aria-hidden='true'></i> Client Registration";

                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-success'>
                                  <strong><i class='fa fa-check' aria-hidden='true'></i></strong>  {0}
                                </div>";

                    DemoDesignModalbody.InnerHtml = String.Format(DemoDesignModalbody.InnerHtml, HtmlText(jContent["message"]));

                }
                else
                {
                    DemoDesignModalHeading.InnerHtml = "<i class='fa fa-user-plus' aria-hidden='true'></i> Client Registration Failed !";

                    // Assigning the dynamic value to a string variable makes the conversion happen
                    // here at runtime, before the text is split.
                    string ErrorMessage = jContent["message"];

                    // Splits on carriage returns so that each line of the server message becomes
                    // its own entry. For "PAN invalid\r\nMobile missing\r" the pieces are "PAN
                    // invalid", "\nMobile missing" and "". The leftover \n is whitespace in HTML,
                    // and the empty piece is dropped by the Trim test below.
                    string[] ErrMessageSplit = ErrorMessage.Split(new string[] { "\r" }, StringSplitOptions.None);

                    // The same variable is reused as the accumulator, which is safe only because
                    // the split has already taken its original text.
                    ErrorMessage = "";
                    foreach (string TempMsg in ErrMessageSplit)
                    {
                        // Pieces that are empty or contain only whitespace are skipped, so
                        // trailing or doubled line breaks add no blank icon rows.
                        if (TempMsg.Trim() != "")
                        {
                            // Each kept line is encoded on its own and gets an exclamation icon
                            // and a <br>, so the example above produces two icon lines.
                            ErrorMessage = ErrorMessage + " <strong><i class='fa fa-exclamation-circle' aria-hidden='true'></i></strong> " + HttpUtility.HtmlEncode(TempMsg) + " <br>";
                        }
                    }

                    // The accumulated lines are concatenated into the alert instead of going
                    // through String.Format, so braces inside a server message cannot break
                    // formatting; every response value in it has already been encoded.
                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-danger'>
                                   " + ErrorMessage + @"
                                </div>";
                }
            }


            else if (ddlAPIList.SelectedItem.Value.ToLower() == "NewCDSLClientRegistration".ToLower())
            {

                // Same success and failure handling as NewClientRegistration, differing only in
                // heading text; a change to the multi-line error handling has to be repeated in
                // each of these registration-style branches.
                if (jContent["success"] == 1)
                {

                    DemoDesignModalHeading.InnerHtml = "<i class='fa fa-user-plus' aria-hidden='true'></i> CDSL Client Registration";

                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-success'>
                                  <strong><i class='fa fa-check' aria-hidden='true'></i></strong>  {0}
                                </div>";

                    DemoDesignModalbody.InnerHtml = String.Format(DemoDesignModalbody.InnerHtml, HtmlText(jContent["message"]));

                }
                else
                {
                    DemoDesignModalHeading.InnerHtml = "<i class='fa fa-user-plus' aria-hidden='true'></i> CDSL Client Registration Failed !";

                    string ErrorMessage = jContent["message"];

                    string[] ErrMessageSplit = ErrorMessage.Split(new string[] { "\r" }, StringSplitOptions.None);

                    ErrorMessage = "";
                    foreach (string TempMsg in ErrMessageSplit)
                    {
                        if (TempMsg.Trim() != "")
                        {
                            ErrorMessage = ErrorMessage + " <strong><i class='fa fa-exclamation-circle' aria-hidden='true'></i></strong> " + HttpUtility.HtmlEncode(TempMsg) + " <br>";
                        }
                    }

                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-danger'>
                                   " + ErrorMessage + @"
                                </div>";
                }
            }
            else if (ddlAPIList.SelectedItem.Value.ToLower() == "NewNSDLClientRegistration".ToLower())
            {

                // NSDL variant of the registration branch: the same two-heading layout and the
                // same line-by-line error list.
                if (jContent["success"] == 1)
                {

                    DemoDesignModalHeading.InnerHtml = "<i class='fa fa-user-plus' aria-hidden='true'></i> NSDL Client Registration";

                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-success'>
                                  <strong><i class='fa fa-check' aria-hidden='true'></i></strong>  {0}
                                </div>";

                    DemoDesignModalbody.InnerHtml = String.Format(DemoDesignModalbody.InnerHtml, HtmlText(jContent["message"]));

                }
                else
                {
                    DemoDesignModalHeading.InnerHtml = "<i class='fa fa-user-plus' aria-hidden='true'></i> NSDL Client Registration Failed !";

                    string ErrorMessage = jContent["message"];

                    string[] ErrMessageSplit = ErrorMessage.Split(new string[] { "\r" }, StringSplitOptions.None);

                    ErrorMessage = "";
                    foreach (string TempMsg in ErrMessageSplit)
                    {
                        if (TempMsg.Trim() != "")
                        {
                            ErrorMessage = ErrorMessage + " <strong><i class='fa fa-exclamation-circle' aria-hidden='true'></i></strong> " + HttpUtility.HtmlEncode(TempMsg) + " <br>";
                        }
                    }

                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-danger'>
                                   " + ErrorMessage + @"
                                </div>";
                }
            }


            else if (ddlAPIList.SelectedItem.Value.ToLower() == "InsertClientImage".ToLower())
            {

                // Image insert result uses the registration-style layout, so a multi-line failure
                // message becomes one icon line per line of text.
                if (jContent["success"] == 1)
                {

                    DemoDesignModalHeading.InnerHtml = "<i class='fa fa-file-image-o' aria-hidden='true'></i> Insert Client Image";

                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-success'>
                                  <strong><i class='fa fa-check' aria-hidden='true'></i></strong>  {0}
                                </div>";

                    DemoDesignModalbody.InnerHtml = String.Format(DemoDesignModalbody.InnerHtml, HtmlText(jContent["message"]));

                }
                else
                {
                    DemoDesignModalHeading.InnerHtml = "<i class='fa fa-file-image-o' aria-hidden='true'></i>  Unable to Insert Client Image !";

                    string ErrorMessage = jContent["message"];

                    string[] ErrMessageSplit = ErrorMessage.Split(new string[] { "\r" }, StringSplitOptions.None);

                    ErrorMessage = "";
                    foreach (string TempMsg in ErrMessageSplit)
                    {
                        if (TempMsg.Trim() != "")
                        {
                            ErrorMessage = ErrorMessage + " <strong><i class='fa fa-exclamation-circle' aria-hidden='true'></i></strong> " + HttpUtility.HtmlEncode(TempMsg) + " <br>";
                        }
                    }

                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-danger'>
                                   " + ErrorMessage + @"
                                </div>";
                }
            }

            else if (ddlAPIList.SelectedItem.Value.ToLower() == "AddOnlineReceipt".ToLower())
            {

                // Receipt insert result follows the same layout: a success alert with the message,
                // or a failure heading plus one icon line per message line.
                if (jContent["success"] == 1)
                {

                    DemoDesignModalHeading.InnerHtml = "<i class='fa fa-book' aria-hidden='true'></i> Add Online Receipt";

                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-success'>
                                  <strong><i class='fa fa-check' aria-hidden='true'></i></strong>  {0}
                                </div>";

                    DemoDesignModalbody.InnerHtml = String.Format(DemoDesignModalbody.InnerHtml, HtmlText(jContent["message"]));

                }
                else
                {
                    DemoDesignModalHeading.InnerHtml = "<i class='fa fa-book' aria-hidden='true'></i>  Unable to Insert Online Receipt!";

                    string ErrorMessage = jContent["message"];

                    string[] ErrMessageSplit = ErrorMessage.Split(new string[] { "\r" }, StringSplitOptions.None);

                    ErrorMessage = "";
                    foreach (string TempMsg in ErrMessageSplit)
                    {
                        if (TempMsg.Trim() != "")
                        {
                            ErrorMessage = ErrorMessage + " <strong><i class='fa fa-exclamation-circle' aria-hidden='true'></i></strong> " + HttpUtility.HtmlEncode(TempMsg) + " <br>";
                        }
                    }

                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-danger'>
                                   " + ErrorMessage + @"
                                </div>";
                }
            }



            else if (ddlAPIList.SelectedItem.Value.ToLower() == "ClientCredentialCheck".ToLower())
            {


                // Credential check returns to the single-heading pattern, where only the alert
                // changes with the outcome.
                DemoDesignModalHeading.InnerHtml = "<i class='fa fa-address-book' aria-hidden='true'></i> Client Credential Check";

                if (jContent["success"] == 1)
                {

                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-success'>
                                  <strong><i class='fa fa-check' aria-hidden='true'></i></strong>  {0}
                                </div>";

                    DemoDesignModalbody.InnerHtml = String.Format(DemoDesignModalbody.InnerHtml, HtmlText(jContent["message"]));

                }
                else
                {
                    // On failure, a fixed mismatch sentence follows the server message, so the
                    // user sees both the returned reason and "UCC or Password is mismatch !".
                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-danger'>
                                  <strong><i class='fa fa-exclamation-triangle' aria-hidden='true'></i></strong>  {0} ! UCC or Password is mismatch !
                                </div>";

                    DemoDesignModalbody.InnerHtml = String.Format(DemoDesignModalbody.InnerHtml, HtmlText(jContent["message"]));
                }


            }

            else if (ddlAPIList.SelectedItem.Value.ToLower() == "ClientUpdatePwd".ToLower())
            {


                // Password update uses the same single-heading pattern, with the message shown in
                // a green or red alert.
                DemoDesignModalHeading.InnerHtml = "<i class='fa fa-user-circle-o' aria-hidden='true'></i> Client Update New Password";

                if (jContent["success"] == 1)
                {

                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-success'>
                                  <strong><i class='fa fa-check' aria-hidden='true'></i></strong>  {0}
                                </div>";

                    DemoDesignModalbody.InnerHtml = String.Format(DemoDesignModalbody.InnerHtml, HtmlText(jContent["message"]));

                }
                else
                {
                    DemoDesignModalbody.InnerHtml = @"<div class='alert alert-danger'>
                                  <strong><i class='fa fa-exclamation-triangle' aria-hidden='true'></i></strong>  {0} !
                                </div>";

                    DemoDesignModalbody.InnerHtml = String.Format(DemoDesignModalbody.InnerHtml, HtmlText(jContent["message"]));
                }


            }




            else if (ddlAPIList.SelectedItem.Value.ToLower() == "GetDpHoldingData".ToLower())
            {
                // Holding statement branch: reads the curdata list from the response and renders
                // it as a six-column table.
                DemoDesignModalHeading.InnerHtml = "<i class='fa fa-industry' aria-hidden='true'></i> DP Holding Statement";
                // Row markup accumulates here and is spliced into the tbody at the end. It is
                // never empty when used, because both the null case and the empty case add a
                // placeholder row.
                string TempTRData = "";

                // The null test handles a response without this field, and the Count test below
                // handles an empty list; both produce the same single "No records found..." row.
                dynamic curdata = jContent["curdata"];

                if (curdata != null)
                {
                    // Count is read through dynamic binding, so the value must expose a Count
                    // member at runtime.
                    if (curdata.Count > 0)
                    {
                        // Each record supplies six fields in column order: idn, isincd, compname,
                        // balance, closerate and holding, the last shown under the Valuation
                        // header.
                        foreach (dynamic item in jContent["curdata"])
                        {

                            // Each value is encoded through HtmlText, so a missing field becomes
                            // an empty cell. The argument order must match the six header cells
                            // written below.
                            TempTRData = TempTRData + String.Format(@"<tr>
                                        <td>{0}</td>
                                        <td>{1}</td>
                                        <td>{2}</td>
                                        <td>{3}</td>
                                        <td>{4}</td>
                                        <td>{5}</td>
                                    </tr>", HtmlText(item["idn"]), HtmlText(item["isincd"]), HtmlText(item["compname"]), HtmlText(item["balance"]), HtmlText(item["closerate"]), HtmlText(item["holding"]));
                        }
                    }
                    else
                    {
                        // colspan='6' stretches the placeholder across all six columns of this
                        // table.
                        TempTRData = TempTRData + @"<tr>
                                     <td colspan='6'>No records found...</td>
                                </tr>";
                    }

                }
                else
                {
                    TempTRData = TempTRData + @"<tr>
                                     <td colspan='6'>No records found...</td>
                                </tr>";
                }



                // The table is assembled only after all rows are gathered. The header order IDN,
                // ISIN Code, Description, Balance, Close Rate, Valuation must stay aligned with
                // the argument order in the row template.
                DemoDesignModalbody.InnerHtml = @" <table class='table table-hover' style='font-size:12px'>
                                                    <thead>
                                                      <tr>
                                                        <th>IDN</th>
                                                        <th>ISIN Code</th>
                                                        <th>Description</th>
                                                        <th>Balance</th>
                                                        <th>Close Rate</th>
                                                        <th>Valuation</th>
                                                      </tr>
                                                    </thead>
                                                    <tbody>
                                                      " + TempTRData + @"
                                                    </tbody>
                                                  </table>";
            }

            else if (ddlAPIList.SelectedItem.Value.ToLower() == "clientPortfolioCM".ToLower())
            {

                // Portfolio summary branch: reads the pfstocksumapi list and lays out 23 values
                // per record, under the same heading text as the holding branch.
                DemoDesignModalHeading.InnerHtml = "<i class='fa fa-industry' aria-hidden='true'></i> DP Holding Statement";
                string TempTRData = "";

                // Null and empty lists are handled as in the holding table; either case leads to
                // one placeholder row instead of data rows.
                dynamic curdata = jContent["pfstocksumapi"];

                if (curdata != null)
                {
                    if (curdata.Count > 0)
                    {


                        foreach (dynamic item in jContent["pfstocksumapi"])
                        {

                            // Placeholders run from {0} to {22}, and the 23 arguments follow the
                            // header order; for example, {9} is fmc_310118 under FMC_310118 and
                            // {13} is mktrate under Market Rate. Adding or removing a column means
                            // changing the header, the placeholder list and the argument list
                            // together.
                            TempTRData = TempTRData + String.Format(@"<tr>
                                        <td>{0}</td>
                                        <td>{1}</td>
                                        <td>{2}</td>
                                        <td>{3}</td>
                                        <td>{4}</td>
                                        <td>{5}</td>
                                        <td>{6}</td>
                                        <td>{7}</td>
                                        <td>{8}</td>
                                        <td>{9}</td>
                                        <td>{10}</td>
                                        <td>{11}</td>
                                        <td>{12}</td>
                                        <td>{13}</td>
                                        <td>{14}</td>
                                        <td>{15}</td>
                                        <td>{16}</td>
                                        <td>{17}</td>
                                        <td>{18}</td>
                                        <td>{19}</td>
                                        <td>{20}</td>
                                        <td>{21}</td>
                                        <td>{22}</td>
                                    </tr>", HtmlText(item["isin"]), HtmlText(item["share"]), HtmlText(item["buyamt"]), HtmlText(item["buyavgrt"]), HtmlText(item["buyqty"]), HtmlText(item["closerate"]),
                                                                                HtmlText(item["costvalue"]), HtmlText(item["df_amount"]), HtmlText(item["df_qty"]), HtmlText(item["fmc_310118"]), HtmlText(item["ltpl"]), HtmlText(item["ltpl_ntax"]),
                                                                                HtmlText(item["ltpl_tax"]), HtmlText(item["mktrate"]), HtmlText(item["mtmvalue"]), HtmlText(item["opamt"]), HtmlText(item["opqty"]), HtmlText(item["sellamt"]),
                                                                                HtmlText(item["sellavgrt"]), HtmlText(item["sellqty"]), HtmlText(item["stock"]), HtmlText(item["stpl"]), HtmlText(item["sttax"]));
                        }
                    }
                    else
                    {
                        TempTRData = TempTRData + @"<tr>
                                     <td colspan='6'>No records found...</td>
                                </tr>";
                    }

                }
                else
                {
                    TempTRData = TempTRData + @"<tr>
                                     <td colspan='6'>No records found...</td>
                                </tr>";
                }



                // The header declares the 23 columns in the same order as the row template, and
                // the reduced font size helps the wide table fit in the modal.
                DemoDesignModalbody.InnerHtml = @" <table class='table table-hover' style='font-size:12px'>
                                                    <thead>
                                                      <tr>
                                                        <th>ISIN Code</th>
                                                        <th>Share</th>
                                                        <th>Buy Amount</th>
                                                        <th>Buy Avgrt</th>
                                                        <th>Buy Quantity</th>
                                                        <th>Close Rate</th>
                                                        <th>Cost Value</th>
                                                        <th>DF Amount</th>
                                                        <th>DF Quantity</th>
                                                        <th>FMC_310118</th>
										                <th>LTPL</th>
                                                        <th>LTPL N Tax</th>
                                                        <th>LTPL Tax</th>
                                                        <th>Market Rate</th>
                                                        <th>MTM Value</th>
                                                        <th>OP Amount</th>
                                                        <th>OP Quantity</th>
                                                        <th>Sell Amount</th>
                                                        <th>sellavgrt</th>
                                                        <th>sellqty</th>
                                                        <th>stock</th>
                                                        <th>stpl</th>
                                                        <th>sttax</th>
                                                      </tr>
                                                    </thead>
                                                    <tbody>
                                                      " + TempTRData + @"
                                                    </tbody>
                                                  </table>";
            }





            else if (ddlAPIList.SelectedItem.Value.ToLower() == "GetClientDetails".ToLower())
            {

                // Here the whole response, not one field of it, is treated as the list of client
                // records, and each record becomes its own tab group.
                DemoDesignModalHeading.InnerHtml = "<i class='fa fa-address-card' aria-hidden='true'></i> Profile Details";
                // Collects the tab groups for all records, or the no-data alert, and is written to
                // the body once at the end.
                string tempstring = "";

                // TabNo numbers records from 1 and is built into the tab ids, so the second record
                // gets general2, bank2 and others2. Distinct ids keep each record's tab links
                // pointing at its own panes, because Bootstrap's data-toggle='tab' locates the
                // pane through the href selector.
                int TabNo = 0;


                dynamic curdata = jContent;

                // A null response or one whose Count is 0 shows a "No Data found" alert instead of
                // tabs.
                if (curdata != null)
                {
                    if (curdata.Count > 0)
                    {

                        foreach (dynamic item in jContent)
                        {

                            // Incremented before any markup is built, so the first record uses 1
                            // and no id ends in 0.
                            TabNo = TabNo + 1;

                            // Status defaults to the green Active label. Only a cStatus exactly
                            // equal to "INACTIVE" switches it to red Inactive, so "Inactive" or
                            // any other value still shows Active.
                            String ActiveInActiveStatus = "<span style='color:green'><i class='fa fa-check-circle-o' aria-hidden='true'></i> Active</span>";

                            if (item["cStatus"] == "INACTIVE")
                            {
                                ActiveInActiveStatus = "<span style='color:red'><i class='fa fa-ban' aria-hidden='true'></i> Inactive</span>";
                            }


                            // BirthDate is converted to a DateTime so it can be shown as dd MMM
                            // yyyy, e.g. 05 Mar 1990. There is no try/catch here, so a conversion
                            // failure leaves this method before the body is written.
                            DateTime BirthDate = Convert.ToDateTime(item["BirthDate"]);

                            // {0} is the UCC and {1} the status markup, which is inserted
                            // unencoded because it is fixed HTML built above. {2} to {12} are
                            // encoded response fields, and {13} is the formatted birth date. Most
                            // values land inside value='...' attributes of text inputs, so they
                            // must stay encoded.
                            string GeneralHtmlTag = @"<table id='tblGeneral' class='table table-condensed table-responsive'>
										<colgroup><col style='width:15%'><col style='width:25%'><col style='width:15%'><col style='width:25%'><col style='width:20%'></colgroup>
										<tbody><tr>
											<td></td>
											<td colspan='3'>
												<h4>[ {0} ] - {1}</h4>
											</td>
											<td></td>
										</tr>
                                        <tr>
											<td>Name :</td>
											<td colspan='3'>
												<span id='lblPartyName' class='form-control'>{2}</span>
											</td>
											<td></td>
										</tr>
										<tr>
											<td>Address :</td>
											<td colspan='3'>
												<input type='text' id='txtAdd' name='txtAdd' class='form-control input-sm' value='{3}'>
											</td>
											<td></td>
										</tr>	
                                        <tr>
											<td></td>
											<td colspan='3'>
												<input type='text' id='txtAdd2' name='txtAdd2' class='form-control input-sm' value='{4}'>
											</td>
											<td></td>
										</tr>
										<tr>
											<td></td>
											<td colspan='3'>
												<input type='text' id='txtAdd3' name='txtAdd3' class='form-control input-sm' value='{5}'>
											</td>
											<td></td>
										</tr>
										<tr>
											<td>City :</td>
											<td>
												<input type='text' id='txtCity' name='txtCity' class='form-control input-sm' value='{6}'>
											</td>
											<td>
												<span id='lblPin'>Pin :</span>
											</td>
											<td>
												<input type='text' id='txtPin' name='txtPin' class='form-control input-sm' value='{7}'>
											</td>
											<td></td>
										</tr>
                                        <tr>
											<td>State :</td>
											<td colspan='2'>
												<input type='text' id='txtState' name='txtState' class='form-control input-sm' value='{8}'>
											</td>
											<td></td>
											<td></td>
										</tr>
                                        <tr>
											<td>Email :</td>
											<td colspan='2'>
												<input type='text' id='txtEmail' name='txtEmail' class='form-control input-sm' value='{9}'>
											</td>
											<td></td>
											<td></td>
										</tr>
										<tr>
											<td>Mobile :</td>
											<td>
												<input type='text' id='txtMobile' name='txtMobile' class='form-control input-sm' value='{10}'>
											</td>
											<td>
                                                Phone :
                                            </td>
											<td>
                                                <input type='text' id='txtphone' name='txtphone' class='form-control input-sm' value='{11}'>
                                            </td>
										</tr>
                                        <tr>
											<td>PAN Card:</td>
											<td colspan='2'>
												<input type='text' id='txtPancard' name='txtPancard' class='form-control input-sm' value='{12}'>
											</td>
											<td></td>
											<td></td>
										</tr>
										<tr>
											<td>Birth Date :</td>
											<td colspan='2'>
												<input type='text' id='txtbirthdt' name='txtbirthdt' class='form-control input-sm' value='{13}'>
											</td>
											<td></td>
											<td></td>
										</tr>
									</tbody></table> ";

                            // The 14 arguments must stay in placeholder order. Add2 and Add3 pass
                            // through JesonToString before HtmlText, while the other text fields
                            // go to HtmlText directly.
                            GeneralHtmlTag = String.Format(GeneralHtmlTag, HtmlText(item["Ucc"]),
                                                                           ActiveInActiveStatus,
                                                                           HtmlText(item["ClientName"]),
                                                                           HtmlText(item["Address"]),
                                                                           HtmlText(JesonToString(item["Add2"])),
                                                                           HtmlText(JesonToString(item["Add3"])),
                                                                           HtmlText(item["City"]),
                                                                           HtmlText(item["PinCode"]),
                                                                           HtmlText(item["StateId"]),
                                                                           HtmlText(item["EmailAddress"]),
                                                                           HtmlText(item["MobileNumber"]),
                                                                           HtmlText(item["Telephonenumber"]),
                                                                           HtmlText(item["PanNumber"]),
                                                                           BirthDate.ToString("dd MMM yyyy"));





                            // Bank tab template with four placeholders: name in a span, then
                            // account number, MICR and IFSC in inputs.
                            string BankHtmlTag = @"<table id='tblBank' class='table table-condensed table-responsive'>
										<colgroup><col style='width:15%'><col style='width:25%'><col style='width:15%'><col style='width:25%'><col style='width:20%'></colgroup>
										<tbody>
                                        <tr>
											<td>Bank Name :</td>
											<td colspan='3'>
												<span id='lblbankname' class='form-control'>{0}</span>
											</td>
											<td></td>
										</tr>
										<tr>
											<td>Account No :</td>
											<td colspan='3'>
												<input type='text' id='txtbankaccount' name='txtbankaccount' class='form-control input-sm' value='{1}'>
											</td>
											<td></td>
										</tr>	
                                          <tr>
											<td>MICR :</td>
											<td colspan='3'>
												<input type='text' id='txtmicr' name='txtmicr' class='form-control input-sm' value='{2}'>
											</td>
											<td></td>
										</tr>
										<tr>
											<td>IFSC :</td>
											<td colspan='3'>
												<input type='text' id='txtifsc' name='txtifsc' class='form-control input-sm' value='{3}'>
											</td>
											<td></td>
										</tr>
									</tbody></table> ";

                            // bankname and bankaccount go straight to HtmlText, while micr and
                            // ifsc go through JesonToString first, in the same order as {0} to
                            // {3}.
                            BankHtmlTag = String.Format(BankHtmlTag,
                                                                           HtmlText(item["bankname"]),
                                                                           HtmlText(item["bankaccount"]),
                                                                           HtmlText(JesonToString(item["micr"])),
                                                                           HtmlText(JesonToString(item["ifsc"])));



                            // Others tab template: opening date, category, DP ID and annual
                            // income, filled in that order.
                            string OthersHtmlTag = @"<table id='tblOthers' class='table table-condensed table-responsive'>
										<colgroup><col style='width:15%'><col style='width:25%'><col style='width:15%'><col style='width:25%'><col style='width:20%'></colgroup>
										<tbody>
                                        <tr>
											<td>Opening Date :</td>
											<td colspan='3'>
												<input type='text' id='txtdopeningDate' name='txtdopeningDate' class='form-control input-sm' value='{0}'>
											</td>
											<td></td>
										</tr>
										<tr>
											<td>Client Catagory :</td>
											<td colspan='3'>
												<input type='text' id='txtClientCat' name='txtClientCat' class='form-control input-sm' value='{1}'>
											</td>
											<td></td>
										</tr>
                                        <tr>
											<td>DP ID :</td>
											<td colspan='3'>
												<input type='text' id='txtdpid' name='txtdpid' class='form-control input-sm' value='{2}'>
											</td>
											<td></td>
										</tr>
                                        <tr>
											<td>Annual Income :</td>
											<td colspan='3'>
												<input type='text' id='txtAnnualIncome' name='txtAnnualIncome' class='form-control input-sm' value='{3}'>
											</td>
											<td></td>
										</tr>
									</tbody></table> ";

                            // The opening date goes through JesonToString and Convert.ToDateTime
                            // and is formatted like the birth date; being a formatted DateTime, it
                            // is not passed to HtmlText. A value that cannot be converted stops
                            // the method here, just as with BirthDate. The other three fields use
                            // JesonToString and then HtmlText.
                            OthersHtmlTag = String.Format(OthersHtmlTag,
                                                                           Convert.ToDateTime(JesonToString(item["dopeningDate"])).ToString("dd MMM yyyy"),
                                                                           HtmlText(JesonToString(item["ClientCat"])),
                                                                           HtmlText(JesonToString(item["dpid"])),
                                                                           HtmlText(JesonToString(item["AnnualIncome"])));




                            // Wraps the three tables in a Bootstrap tab strip. TabNo is passed for
                            // the six id and href placeholders {0} to {3}, {5} and {7}, and the
                            // finished tables fill {4}, {6} and {8}. Because the tables are format
                            // arguments rather than part of the pattern, braces inside them are
                            // not parsed. An <hr> separates one record's tabs from the next.
                            tempstring = tempstring + String.Format(@"<ul class='nav nav-tabs'>
                                    <li class='active'><a data-toggle='tab' href='#general{0}'>General</a></li>
                                    <li><a data-toggle='tab' href='#bank{1}'>Bank</a></li>
                                    <li><a data-toggle='tab' href='#others{2}'>Others</a></li>
                                  </ul>

                                  <div class='tab-content'>
                                    <div id='general{3}' class='tab-pane fade in active'>
                                      {4}
                                    </div>
                                    <div id='bank{5}' class='tab-pane fade'>
                                      {6}
                                    </div>
                                    <div id='others{7}' class='tab-pane fade'>
                                      {8}
                                    </div>
                                  </div>
                                  <hr>
                                  ", TabNo, TabNo, TabNo, TabNo, GeneralHtmlTag, TabNo, BankHtmlTag, TabNo, OthersHtmlTag);

                        }
                    }
                    else
                    {
                        // An empty record list gets the same red alert as a null response.
                        tempstring = tempstring + @"<div class='alert alert-danger'>
                                  <strong><i class='fa fa-exclamation-triangle' aria-hidden='true'></i></strong> No Data found... !
                                </div>";
                    }

                }
                else
                {
                    tempstring = tempstring + @"<div class='alert alert-danger'>
                                  <strong><i class='fa fa-exclamation-triangle' aria-hidden='true'></i></strong> No Data found... !
                                </div>";
                }




                // Written once after the loop, so the body shows either the tab groups for all
                // records or the single no-data alert.
                DemoDesignModalbody.InnerHtml = tempstring;
            }
        }

    }
}
