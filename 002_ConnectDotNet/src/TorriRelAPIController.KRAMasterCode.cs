/*
 * Maps a caller's value to a KRAMASTER CODE for a given SYSTEM and type with one parameterized
 * lookup. A plain search matches either the description or the code itself. For KRA_CKYC states
 * the value is first resolved through the STATES table, so any of a state's identifiers or its
 * name can be used. The match is then widened to the resolved GST state code and description, and
 * limited to rows whose Code2 is 'IN'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using garvaNor;
using DevExpress.Web;
using Newtonsoft.Json;
using System.Net.Http;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using ZipFile = System.IO.Compression.ZipFile;
using System.Drawing.Imaging;
using System.Web.Http;
using System.Xml.Serialization;

namespace Connect_DotNet
{
    // Ref : https://enveu.com/blog/net-core/aspnet-web-api-guide-to-building-your-first-restful-api/#:~:text=ASP.NET%20Web%20API%20is%20a,GET%2C%20POST%2C%20PUT%2C%20and%20DELETE. and https://www.c-sharpcorner.com/UploadFile/849333/api-controller/
    public partial class TorriRelAPIController : ApiController
    {
        /// <summary>
        /// Returns the single CODE field read by getSingleFieldParameterized, so when several
        /// KRAMASTER rows match, only the one value that call yields comes back.
        /// </summary>
        private string getKRAMASTERCode(string System, string Type, string Search)
        {
            string StateCode = "", DESCR = "";

            // Search can be eg : System="PAN" , Type="C" , Search="Private Ltd" OR // System="PAN" , Type="ENTITY" , Search="HUF" -> Search can be code or description from KRAMASTER
            string cFltr = "SYSTEM = @System AND type=@Type ";
            string cSearchFltr = "Descr=@Search ";

            // Ref : https://www.incometax.gov.in/iec/foportal/sites/default/files/Form_49A_latest.pdf -> "... Failure to specify a valid state code may lead to rejection of application. " 
            if (System == "KRA_CKYC" && Type == "STATE")
            {
                // Packs one STATES row into a '#'-joined string. Search is compared against all
                // four identifiers, so a state number, either code or the full name all reach the
                // same row.
                string cCodeAndDESCR = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select STATECD+'#'+GSTSTATECD+'#'+GSTSTATENO+'#'+RTRIM(DESCR) \r\n                            FROM " + ssConnApp.oApp.cDbName + "..STATES \r\n                            WHERE (STATECD = @Search OR GSTSTATECD = @Search OR GSTSTATENO = @Search OR DESCR=@Search)", new Dictionary<string, Object>() { { "@Search", Search } });

                if (!string.IsNullOrEmpty(cCodeAndDESCR))
                {
                    string[] CodeAndDESCR_String = cCodeAndDESCR.Split('#');

                    // Split positions follow the select order: [0] STATECD, [1] GSTSTATECD, [2]
                    // GSTSTATENO, [3] trimmed DESCR. For example 'AA#BB#07#Name' gives StateCode
                    // 'BB' and DESCR 'Name'. This relies on no field holding a '#'.
                    StateCode = CodeAndDESCR_String[1];
                    DESCR = CodeAndDESCR_String[3];

                    // Added only when the STATES row is found. Otherwise @GSTSTATECD and @DESCR
                    // are still bound as empty strings, but the filter never refers to them.
                    cSearchFltr += " OR SHAREPRO_V=@GSTSTATECD OR Descr=@DESCR ";
                }
                cFltr += " AND Code2 = 'IN' ";
            }
            else
            {
                // Outside the state case the search value may be either a description or a code.
                cSearchFltr += " OR Code=@Search";
            }

            // Only the column values are parameters and the database name is joined into the text.
            // The search part is bracketed so its ORs cannot get past the SYSTEM and type
            // conditions.
            string cKRACode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(@" SELECT CODE
				            FROM " + ssConnApp.oApp.cDbName + @"..KRAMASTER
				            WHERE  " + cFltr + " AND (" + cSearchFltr + ") ", new Dictionary<string, Object>() { { "@Search", Search }, { "@GSTSTATECD", StateCode }, { "@DESCR", DESCR }, { "@System", System }, { "@Type", Type } });

            return cKRACode;
        }

    }
}
