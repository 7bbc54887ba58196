// Stand-in for the NSDL/Protean eSign vendor library PKCS7PDF_Signature (Pkcs7pdfEsign, which runs
// a Java jar to build the eSign request XML); only the called member. The vendor's library is not
// available here, so building a request throws.
using System;

namespace PKCS7PDF_Signature
{
    public class Pkcs7pdfEsign
    {
        public string CreateRequestXml(params object[] args)
        {
            throw new NotSupportedException("The NSDL eSign library (PKCS7PDF_Signature) is not available on this machine");
        }
    }
}
