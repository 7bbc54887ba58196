/*
 * Builds the text file of e-sign coordinates for one eKYC request and returns its path. Sections
 * come from a JSON setup read with GetKeyData under COORDINATES_KYC_SETUP and are appended in a
 * fixed order. Which sections are included depends on the request's DDPI flag, the nominee opt-out
 * flag, and whether an authorised representative other than "Skip" is stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DocumentFormat.OpenXml.Office2010.Drawing;
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto.Parameters;
using garvaNor;

namespace Connect_DotNet.eKYC
{
    public partial class eSign : Page
    {
        /// <summary>
        /// The eKYC request id, used to name the file and to select nominee and representative
        /// rows.
        /// </summary>
        string ekycId;

        private string createEsignCoordinatesFile(int lastPageNo, string baseEKYCTemplatesFolderPath, string baseEKYCTempFolderPath, ssDataTable dtEKYC_REQUESTS)
        {
            // The time stamp, down to ten-thousandths of a second, separates the files from
            // repeated calls for the same request.
            string CoordinatesFileNameFull = "temp_" + ekycId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + "EKYC_Coordinates.txt";
            string CoordinatesFilePathFull = baseEKYCTempFolderPath + @"\" + CoordinatesFileNameFull;
            string coordinatesSetup = ssFunctions.GetKeyData("COORDINATES_KYC_SETUP", "", 0).Trim();
            dynamic coordinates = JsonConvert.DeserializeObject(coordinatesSetup);

            ssDataTable dtEKYCNominee = garvaNor.ssFunctions.getDataTable("EKYC_Nominees", "ekycId=@ekycId", new Dictionary<string, object>
            { { "@ekycId", ekycId } }, "");
            // Reads the first nominee row, so a request without an EKYC_Nominees row throws here.
            bool OptOut = Convert.ToBoolean(dtEKYCNominee.Rows[0]["optOut"]);
            bool isDDPI = Convert.ToBoolean(dtEKYC_REQUESTS.Rows[0]["DDPI"]);

            string CoordinatesFileContent = coordinates["CommonPages"];
            CoordinatesFileContent += coordinates["ApplicantEsign"];

            if (isDDPI)
            {
                CoordinatesFileContent += coordinates["DDPIAddition"];
            }

            if (OptOut)
            {
                CoordinatesFileContent += coordinates["OptOutNomination"];
            }
            else
            {
                CoordinatesFileContent += coordinates["Nomination"];
            }

            // True when no representative with a name other than "Skip" exists. The section below
            // is appended only in the opposite case, when such a name is found.
            bool isAuthRepAdded = string.IsNullOrEmpty(ssCon.Db().getSingleFieldParameterized(ssCon.vars().cDbName + "..EKYC_AUTHREP",
                "Name", "ekycId=@ekycId AND Name<>'Skip'",
                new Dictionary<string, object>() { { "@ekycId", ekycId } }));
            if (!isAuthRepAdded)
            {
                CoordinatesFileContent += coordinates["AuthorizedRepresentative"];
            }

            if (!string.IsNullOrEmpty(CommonFunctions.JsonToString(coordinates["LastPage"])))
            {
                // The page number is prefixed with a hyphen: a last page of 12 gives "12-"
                // followed by the LastPage text. An empty LastPage adds nothing.
                CoordinatesFileContent += lastPageNo + "-" + coordinates["LastPage"];
            }

            File.WriteAllText(CoordinatesFilePathFull, CoordinatesFileContent);
            return CoordinatesFilePathFull;
        }
    }
}
