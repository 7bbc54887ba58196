/*
 * Holds the details of one bounced message: the bounced address, message date, identifier, type
 * code, mail serial number and body text.
 */
using System;
using System.Windows.Forms;

using garvaNor;

namespace garvaNor
{
    public class ssBouncedMailDetails : ssObject
    {
        public String cBouncedAddress = "";
        public DateTime EmailDate = DateTime.MinValue;
        public String cBouncedUId = "";

        public int cBouncedType = 0;
        public int cMailSlno = 0;

        public String cMailBody = "";

    }
}
