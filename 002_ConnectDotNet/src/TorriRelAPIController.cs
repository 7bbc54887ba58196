/*
 * Serves two API actions that each check access for their action name, validate fields read from a
 * dynamic JSON body, and query SQL Server through the shared connection on
 * ssConnApp.oApp.oDbEngine. GetLedgerData resolves the co and subcd values, can switch to a
 * year-specific database name, and returns the rows of a table-valued function. ClientPANCheck
 * returns a code and status from a scalar function. JsonToString turns missing JSON values into
 * empty strings or "0", and isJValueGiven tests a value for null.
 */
using garvaNor;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web.Http;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using System.Data.SqlTypes;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using System.IO.Compression;
using System.Web;
using System.Security.Cryptography;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {

        private HttpResponseMessage GetLedgerData(dynamic jContent)
        {
            //Call for Authentication
            string msg = "";
            // A failed access check ends the request with 401 and the message set by CheckAccess,
            // before any body field is read.
            bool Auth = CheckAccess("GetLedgerData", out msg);

            if (!Auth)
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized, msg);
            }

            //Database
            string cDbName = JsonToString(jContent["system"]);

            string cCoCd = JsonToString(jContent["co"]);
            string cUCC = JsonToString(jContent["ucc"]);
            string cSubCd = JsonToString(jContent["subcd"]);
            // cErrMsg holds the database name used in the query; it starts as the application's
            // current database and changes only when a valid year is given.
            string cErrMsg = ssConnApp.oApp.cDbName;

            string cAcYear = JsonToString(jContent["acyear"]);

            if (!string.IsNullOrEmpty(cAcYear))
            {
                if (!Regex.IsMatch(cAcYear, @"^\d+$"))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Invalid account year! ");
                }
                // Replaces the last four-digit run in the current name with the given year and
                // keeps anything after it; e.g. "Books2023" with acyear "2024" becomes "Books" +
                // "2024" = "Books2024". A name with no four digits is left whole and the year is
                // appended.
                cErrMsg = Regex.Replace(ssConnApp.oApp.cDbName, @"(^.+)\d\d\d\d", "$1") + cAcYear;
            }

            string cErrors = "";

            //Validation
            //If provided, check if Co code and UCC is valid
            //If UCC, subcd will be validated in SQL Procedure

            if (!String.IsNullOrEmpty(cUCC.Trim()))
            {
                // A given UCC overrides any subcd in the body with the subcd found through
                // nse_alias. An empty lookup adds an error instead of returning, so the UCC and
                // system checks can both report.
                cSubCd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "subcd"
                                                                , "nse_alias" + "=@ucc"
                                                                , new Dictionary<string, object> { { "@ucc", cUCC } });
                if (string.IsNullOrEmpty(cSubCd))
                {
                    cErrors = cErrors + "UCC does not exist! ";
                }

            }

            if (!String.IsNullOrEmpty(cDbName.Trim()))
            {
                // In the same way, a given system replaces the co from the body with the co
                // registered for that system.
                cCoCd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("COLIST"), "co"
                               , "system" + "=@system"
                               , new Dictionary<string, object> { { "@system", cDbName } });
                if (string.IsNullOrEmpty(cCoCd))
                {
                    cErrors = cErrors + "System does not exist! ";
                }
            }

            if (cErrors != "")
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, cErrors);
            }

            //Build Query String
            string cQuery = "SELECT * FROM " + cErrMsg + ".api.GetLedgerData(@Co, @SubCd)";

            DataTable dt = new DataTable("GetLedgerData");
            using (SqlCommand cmd = new SqlCommand(cQuery, ssConnApp.oApp.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@Co", cCoCd);
                cmd.Parameters.AddWithValue("@SubCd", cSubCd);
                // Zero removes the command timeout, so a long ledger query runs until it finishes.
                cmd.CommandTimeout = 0;

                using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                {
                    sda.Fill(dt);
                }
            }

            return Request.CreateResponse(HttpStatusCode.OK, dt);
        }

        private HttpResponseMessage ClientPANCheck(dynamic jContent)
        {
            //Call for Authentication
            string msg = "";
            bool Auth = CheckAccess("ClientPANCheck", out msg);

            if (!Auth)
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized, msg);
            }
            // Input extraction
            string cPanNo = jContent["pan"];

            //Validation
            string cErrors = "";
            string cQuery = "";
            SqlCommand cmd = null;
            if (string.IsNullOrEmpty(cPanNo))
            {
                cErrors += "You must provide PAN! ";
            }

            if (cErrors != "")
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, cErrors);
            }

            //Build Query String
            cQuery = "SELECT " + ssConnApp.oApp.cDbName + ".api.ClientPANCheck(@cPanNo)";

            // Both anonymous objects have the same property names and types in the same order, so
            // they share one type and the reassignment below compiles.
            var responseData = new { code = 0, status = "PAN does not exist" };
            using (cmd = new SqlCommand(cQuery, ssConnApp.oApp.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@cPanNo", cPanNo);

                // The scalar result is compared as text, so any value other than "1" keeps the
                // "does not exist" response.
                if (cmd.ExecuteScalar().ToString() == "1")
                {
                    responseData = new { code = 1, status = "PAN exists" };
                }
            }


            return Request.CreateResponse(HttpStatusCode.OK, responseData, JsonMediaTypeFormatter.DefaultMediaType);
        }

        private bool isJValueGiven(JValue jValue)
        {
            // Returns true for any JValue instance, even one that holds an empty string.
            if (jValue == null)
            {
                return false;
            }
            return true;
        }

        private String JsonToString(JValue jValue, string cType = "String")
        {
            string result = Convert.ToString(jValue);
            if (String.IsNullOrEmpty(result))
            {
                // When cType equals TypeInt, TypeDouble or TypeBoolean, a missing or empty value
                // becomes "0"; every other type gets an empty string.
                if (cType == TypeInt || cType == TypeDouble || cType == TypeBoolean)
                {
                    result = "0";
                }
                else
                {
                    result = "";
                }
            }
            return result;
        }

    }

}
