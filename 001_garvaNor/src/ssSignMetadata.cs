/*
 * Holds signing settings for a document and converts them to and from a six-line text in which
 * each line wraps one value in a tag. GetMetadata writes the lines in a fixed order and LoadData
 * reads them back by position, so both must keep the same order.
 */
using System;

namespace garvaNor
{
    public class ssSignMetadata
    {
        public enum SignPosition { BottomLeft, BottomMiddle, BottomRight, TopLeft, TopMiddle, TopRignt, Center }

        public string cPassword = "";
        /// <summary>
        /// This field is not part of the text from GetMetadata, and LoadData does not set it.
        /// </summary>
        public string cPasswordType = "none";
        public string cReason = "";
        public string cContact = "";
        public string cLocation = "";
        public bool lSignVisible = false;
        public string cSignPosition = "BOTTON RIGHT";
        /// <summary>
        /// Tag names are not checked. The first line becomes cPassword, the second cReason, the
        /// third cContact, the fourth cLocation, the fifth the visibility flag and the sixth
        /// cSignPosition. RemoveEmptyEntries drops blank lines, and if fewer than six lines remain
        /// the indexing below throws.
        /// </summary>
        public void LoadData(string cMetaData)
        {
            string[] arrMetaData = cMetaData.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < arrMetaData.Length; i++)
            {
                // The value is the text between the first > and the last <. For example,
                // <REASON>Approved</REASON> gives nStart 8, nEnd 16 and the value Approved. A line
                // with no < gives nEnd -1, and Substring throws.
                int nStart = arrMetaData[i].IndexOf(">") + 1;
                int nEnd = arrMetaData[i].LastIndexOf("<");
                arrMetaData[i] = arrMetaData[i].Substring(nStart, nEnd - nStart);
            }

            cPassword = arrMetaData[0];
            cReason = arrMetaData[1];
            cContact = arrMetaData[2];
            cLocation = arrMetaData[3];
            // Only YES, in any letter case, counts as visible.
            lSignVisible = arrMetaData[4].ToUpper() == "YES";
            cSignPosition = arrMetaData[5];
        }
        /// <summary>
        /// Also stores the chosen position text in cSignPosition. A value containing a CR LF pair
        /// would split into extra lines when LoadData reads it back.
        /// </summary>
        public string GetMetadata(SignPosition signPosition)
        {
            string cSignVisible = lSignVisible ? "YES" : "NO";
            switch (signPosition)
            {
                case SignPosition.BottomLeft:
                    cSignPosition = "BOTTON LEFT";
                    break;
                case SignPosition.BottomMiddle:
                    cSignPosition = "BOTTON MIDDLE";
                    break;
                case SignPosition.BottomRight:
                    cSignPosition = "BOTTON RIGHT";
                    break;
                case SignPosition.TopLeft:
                    cSignPosition = "TOP LEFT";
                    break;
                case SignPosition.TopMiddle:
                    cSignPosition = "TOP MIDDLE";
                    break;
                case SignPosition.TopRignt:
                    cSignPosition = "TOP RIGHT";
                    break;
                case SignPosition.Center:
                    cSignPosition = "CENTER";
                    break;
                default:
                    break;
            }

            return "<PASSWORD>" + cPassword + "</PASSWORD>\r\n<REASON>" + cReason + "</REASON>\r\n" +
                "<CONTACT>" + cContact + "</CONTACT>\r\n<LOCATION>" + cLocation + "</LOCATION>\r\n" +
                "<SIGNVISIBLE>" + cSignVisible + "</SIGNVISIBLE>\r\n<SIGNPOSITION>" + cSignPosition + "</SIGNPOSITION>";
        }
    }
}
