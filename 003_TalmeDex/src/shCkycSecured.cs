/*
 * Builds, sends and reads signed, encrypted identity-record requests in two forms: a search by ID
 * type and number, and a download by record number and date of birth. Callers set the URL, codes,
 * certificate paths and inputs through write-only properties, then call Search on
 * shCkycSecuredSearch or shCkycSecuredDownload. GetResponseXml checks the inputs. GetRequestXml
 * wraps GetPidXml's payload with a fresh session key and signs it, and the reply's signature is
 * checked against the certificate file before parsing. Each subclass's parser decrypts the reply's
 * session key with the signing certificate's private key, then its PID payload, and fills
 * read-only result properties.
 */
using System;
using System.Data;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using garvaNor;

namespace TalmeDex
{
	public abstract class shCkycSecured
	{
		public enum IdType
		{
			Passport = 0, Voter_ID, PAN, Driving_License, UID, NREGA_JobCard, CKYC_Identifier = 25
		}

		protected enum RequestType
		{
			Search = 0, Download
		}

		/// <summary>
		/// Request inputs set by the properties, paired with _cRet* fields that hold the values the
		/// response echoes back; _cVersion starts at 1.0.
		/// </summary>
		protected string
			_cUrl = "",

			_cFiCode = "",
			_cRetFiCode = "",
			_cReqId = "",
			_cRetReqId = "",
			_cVersion = "1.0",
			_cRetVersion = "",
			_cCersaiCertFilePath = "",
			_cSignCertFilePath = "",
			_cSignCertPassword = "",
			_cSignCertSerialNo = "",
			_cErrorMsg = "",

			_cIdNo = "",
			_cCkycNo = "",
			_cDOB = "";
		/// <summary>
		/// Letter code for the ID type; a space means none was set, which GetResponseXml rejects
		/// for searches.
		/// </summary>
		protected char _cIdType = ' ';

		protected shCkycSecured()
		{
		}

		public string URL
		{
			set { _cUrl = value; }
		}
		/// <summary>
		/// Writing sets the value sent in the request; reading returns the value parsed from the
		/// response, which is empty until a Search has run. Request_Id and Version work the same
		/// way.
		/// </summary>
		public string FI_Code
		{
			get { return _cRetFiCode; }
			set { _cFiCode = value; }
		}
		public string Request_Id
		{
			get { return _cRetReqId; }
			set { _cReqId = value; }
		}
		public string Version
		{
			get { return _cRetVersion; }
			set { _cVersion = value; }
		}
		public string cCersaiCertificateFilePath
		{
			set { _cCersaiCertFilePath = value; }
		}
		public string cSignCertificateFilePath
		{
			set { _cSignCertFilePath = value; }
		}
		public string cSignCertificatePassword
		{
			set { _cSignCertPassword = value; }
		}
		public string cSignCertSerialNumber
		{
			set { _cSignCertSerialNo = value; }
		}
		public string ErrorMsg
		{
			get { return _cErrorMsg; }
			set { _cErrorMsg = value; }
		}
		public IdType Id_Type
		{
			// Maps the enum to a letter by adding 65 to its value: Passport 0 becomes 'A', UID 4
			// becomes 'E', CKYC_Identifier 25 becomes 'Z'.
			set { _cIdType = (char)((int)value + 65); }
		}
		public string Id_No
		{
			set { _cIdNo = value; }
		}
		public string CKYC_No
		{
			set { _cCkycNo = value; }
		}
		public DateTime DOB
		{
			// Stored as day-month-year text, e.g. 7 March 1990 becomes "07-03-1990", ready for the
			// download payload.
			set { _cDOB = value.ToString("dd-MM-yyyy", System.Globalization.CultureInfo.CurrentCulture); }
		}

		/// <summary>
		/// Validates the inputs the request type needs, adding one line per missing value to
		/// _cErrorMsg. It then sends the request and returns the raw response only if its signature
		/// checks out against the certificate file.
		/// </summary>
		protected string GetResponseXml(RequestType requestType)
		{
			if (_cFiCode == "")
			{
				// Assigns rather than appends, so a missing FI Code replaces any earlier text;
				// later checks add their lines after it.
				_cErrorMsg = "FI Code is not provided.";
			}
			if (_cReqId == "")
			{
				_cErrorMsg += "\r\nRequest Id is not provided.";
			}
			if (_cCersaiCertFilePath == "")
			{
				_cErrorMsg += "\r\nCERSAI's Certificate is file path is not provided.";
			}
			if (_cSignCertFilePath == "")
			{
				_cErrorMsg += "\r\nDigital Signature Key file path is not provided.";
			}
			if (_cSignCertPassword == "")
			{
				_cErrorMsg += "\r\nDigital Signature Public Key is not provided.";
			}
			if (requestType == RequestType.Search)
			{
				if (_cIdType == ' ')
				{
					_cErrorMsg += "\r\nId Type is not provided.";
				}
				if (_cIdNo == "")
				{
					_cErrorMsg += "\r\nId Number is not provided.";
				}
			}
			else if (requestType == RequestType.Download)
			{
				if (_cCkycNo == "")
				{
					_cErrorMsg += "\r\nCKYC no. is not provided.";
				}
				if (_cDOB == "")
				{
					_cErrorMsg += "\r\nDOB is not provided.";
				}
			}

			// ErrorMsg is not cleared in this method, so any text in it, whether from these checks
			// or set beforehand, stops the request with this exception.
			if (_cErrorMsg != "")
			{
				throw new Exception("There are error message(s). Please check value of 'ErrorMsg' for details.");
			}

			string cRequestXml = GetRequestXml(requestType);
			string cResponseXml = ssFunctions.GetUrlResponse( _cUrl, cRequestXml, "", "", -1, ssEnums.WebResponseType.STRING);

			try
			{
				// Verification uses the certificate loaded from the certificate file; a mismatch
				// throws instead of returning the response.
				if (!cResponseXml.ssVerifySignedXml(new X509Certificate2(_cCersaiCertFilePath)))
				{
					throw new Exception("Signature verification failed.");
				}
				return cResponseXml;
			}
			catch { throw; }
		}
		/// <summary>
		/// A fresh session key encrypts the PID payload, and the key itself is encrypted with the
		/// certificate file's certificate. Both go into the envelope, which is then signed.
		/// </summary>
		protected string GetRequestXml(RequestType requestType)
		{
//  Get Session Key
			byte[] Key = ssFunctions.GenerateSessionKey();
			string SessionKey = Key.ssEncryptSessionKey(new X509Certificate2(_cCersaiCertFilePath));

//  Get PID Data
			string cPidXml = GetPidXml(requestType);
			string Pid = cPidXml.ssEncryptString(Key);

//  Create request XML
			string cRootElementName = "REQ_ROOT";
			// Search uses REQ_ROOT as the root and Download its own root name; the header and
			// inquiry body are the same for both.
			if (requestType == RequestType.Download)
			{
				cRootElementName = "CKYC_DOWNLOAD_REQUEST";
			}

			string cRequestRoot = $@"
				<{cRootElementName}>
					<HEADER>
						<FI_CODE>{_cFiCode}</FI_CODE>
						<REQUEST_ID>{_cReqId}</REQUEST_ID>
						<VERSION>{_cVersion}</VERSION>
					</HEADER>
					<CKYC_INQ>
						<PID>{Pid}</PID>
						<SESSION_KEY>{SessionKey}</SESSION_KEY>
					</CKYC_INQ>
				</{cRootElementName}>";
			// The whole envelope, header included, is signed with the signing certificate file,
			// password and serial number.
			return ssFunctions.SignXml(cRequestRoot, _cSignCertFilePath, _cSignCertPassword, _cSignCertSerialNo);
		}
		/// <summary>
		/// Builds the plain payload with a timestamp taken now, formatted in the current culture.
		/// Search sends ID_TYPE and ID_NO; Download replaces the whole text with CKYC_NO and DOB.
		/// </summary>
		protected string GetPidXml(RequestType requestType)
		{
			string cPreamble = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>",
				cDateTime = "<DATE_TIME>" + DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture) + "</DATE_TIME>";

			string cRequestPidData =
				cPreamble + 
				"<PID_DATA>" + cDateTime +
				$"<ID_TYPE>{_cIdType}</ID_TYPE>" +
				"<ID_NO>" + _cIdNo + "</ID_NO></PID_DATA>";

			if (requestType == RequestType.Download)
			{
				cRequestPidData =
					cPreamble +
					"<PID_DATA>" + cDateTime + 
					"<CKYC_NO>" + _cCkycNo + "</CKYC_NO>" +
					"<DOB>" + _cDOB + "</DOB></PID_DATA>";
			}

			return cRequestPidData;
		}
	}


	/// <summary>
	/// Search variant: after a call, the header echoes and the decrypted record fields are
	/// available through the read-only properties.
	/// </summary>
	public sealed class shCkycSecuredSearch : shCkycSecured
	{
		private string _cReqDate = "";

		public string Request_Date
		{
			get { return _cReqDate; }
		}
		
//  Output
		private string
			_cCkycNoRet = "",
			_cName = "",
			_cFathersName = "",
			_cAge = "",
			_cPhoto = "",
			_ImageExt = "",
			_cKycDate = "",
			_cUpdatedDate = "";
		/// <summary>
		/// Decoded from the base64 PHOTO field when present; stays null otherwise.
		/// </summary>
		System.Drawing.Bitmap _BitmapPhoto;

		public string CKYC_No_Ret
		{
			get { return _cCkycNoRet; }
		}
		public string Name
		{
			get { return _cName; }
		}
		public string Fathers_Name
		{
			get { return _cFathersName; }
		}
		public string Age
		{
			get { return _cAge; }
		}
		public string Photo
		{
			get { return _cPhoto; }
		}
		public string Image_Type
		{
			get { return _ImageExt; }
		}
		public string KYC_Date
		{
			get { return _cKycDate; }
		}
		public string Updated_Date
		{
			get { return _cUpdatedDate; }
		}

		public System.Drawing.Bitmap BitmapPhoto
		{
			get { return _BitmapPhoto; }
		}

		/// <summary>
		/// Returns true or throws; a reply that carries an ERROR element still returns true, with
		/// its text placed in ErrorMsg.
		/// </summary>
		public bool Search()
		{
			try
			{
				string cResponseXml = GetResponseXml(RequestType.Search);
				Parse_CKYC_XML(cResponseXml);

				return true;
			}
			catch { throw; }
		}

		/// <summary>
		/// Reads the first occurrence of each header tag; a missing tag leaves its field unchanged,
		/// because the list indexer returns null.
		/// </summary>
		private void Parse_CKYC_XML(string cResponseXml)
		{
			XmlDocument xd = new XmlDocument();
			// With no resolver, the parser fetches no external DTDs or entities named in the
			// response.
			xd.XmlResolver = null;
			xd.LoadXml(cResponseXml);

			XmlNode xn = xd.GetElementsByTagName("FI_CODE")[0];
			if (xn != null) { _cRetFiCode = xn.InnerText; }

			xn = xd.GetElementsByTagName("REQUEST_ID")[0];
			if (xn != null) { _cRetReqId = xn.InnerText; }

			xn = xd.GetElementsByTagName("REQ_DATE")[0];
			if (xn != null) { _cReqDate = xn.InnerText; }

			xn = xd.GetElementsByTagName("VERSION")[0];
			if (xn != null) { _cRetVersion = xn.InnerText; }

			xn = xd.GetElementsByTagName("ERROR")[0];
			if (xn != null) { _cErrorMsg = xn.InnerText; }

			xn = xd.GetElementsByTagName("SESSION_KEY")[0];
			// Without a session key or PID, the parse stops here and only the header values are
			// set.
			if (xn == null) { return; }

			// The private key of the signing certificate decrypts the session key that the reply
			// sends.
			X509Certificate2 UserPrivateKey = new X509Certificate2(_cSignCertFilePath, _cSignCertPassword, X509KeyStorageFlags.DefaultKeySet);
			byte[] bSessionKeyByte = xn.InnerText.ssDecryptSessionKey(UserPrivateKey, _cSignCertSerialNo);

			xn = xd.GetElementsByTagName("PID")[0];
			if (xn == null) { return; }
			string cPidXml = xn.InnerText.ssDecryptString(bSessionKeyByte);

			// The decrypted payload is reloaded into the same document, so later tag lookups
			// search only the record.
			xd.LoadXml(cPidXml);
			xn = xd.GetElementsByTagName("CKYC_NO")[0];
			if (xn != null) { _cCkycNoRet = xn.InnerText; }

			xn = xd.GetElementsByTagName("NAME")[0];
			if (xn != null) { _cName = xn.InnerText; }

			xn = xd.GetElementsByTagName("FATHERS_NAME")[0];
			if (xn != null) { _cFathersName = xn.InnerText; }

			xn = xd.GetElementsByTagName("AGE")[0];
			if (xn != null) { _cAge = xn.InnerText; }

			xn = xd.GetElementsByTagName("PHOTO")[0];
			if (xn != null) { _cPhoto = xn.InnerText; }

			xn = xd.GetElementsByTagName("IMAGE_TYPE")[0];
			if (xn != null) { _ImageExt = xn.InnerText; }

			xn = xd.GetElementsByTagName("KYC_DATE")[0];
			if (xn != null) { _cKycDate = xn.InnerText; }

			xn = xd.GetElementsByTagName("UPDATED_DATE")[0];
			if (xn != null) { _cUpdatedDate = xn.InnerText; }


			if (_cPhoto != "")
			{
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream(Convert.FromBase64String(_cPhoto)))
				using (System.Drawing.Bitmap oStreamBitmap = new System.Drawing.Bitmap(ms))
				{
					// Copies the bitmap so the result does not depend on the stream that is
					// disposed when the using blocks end.
					_BitmapPhoto = new System.Drawing.Bitmap(oStreamBitmap);
				}
			}
		}
	}

	/// <summary>
	/// Download variant: the decrypted payload is turned into a DataSet instead of single fields.
	/// </summary>
	public sealed class shCkycSecuredDownload : shCkycSecured
	{
		private string _cReqDate = "";
		private DataSet _dstCkycDetails;

		public string Request_Date
		{
			get { return _cReqDate; }
		}
		public DataSet dstCkycDetails
		{
			get { return _dstCkycDetails; }
		}

		public bool Search()
		{
			try
			{
				string cResponseXml = GetResponseXml(RequestType.Download);
				Parse_CKYC_XML(cResponseXml);

				return true;
			}
			catch { throw; }
		}

		private void Parse_CKYC_XML(string cResponseXml)
		{
			XmlDocument xd = new XmlDocument();
			xd.XmlResolver = null;
			xd.LoadXml(cResponseXml);

			XmlNode xn = xd.GetElementsByTagName("FI_CODE")[0];
			if (xn != null) { _cRetFiCode = xn.InnerText; }

			xn = xd.GetElementsByTagName("REQUEST_ID")[0];
			if (xn != null) { _cRetReqId = xn.InnerText; }

			xn = xd.GetElementsByTagName("REQ_DATE")[0];
			if (xn != null) { _cReqDate = xn.InnerText; }

			xn = xd.GetElementsByTagName("VERSION")[0];
			if (xn != null) { _cRetVersion = xn.InnerText; }

			xn = xd.GetElementsByTagName("ERROR")[0];
			if (xn != null) { _cErrorMsg = xn.InnerText; }

			xn = xd.GetElementsByTagName("SESSION_KEY")[0];
			if (xn == null) { return; }

			X509Certificate2 UserPrivateKey = new X509Certificate2(_cSignCertFilePath, _cSignCertPassword, X509KeyStorageFlags.DefaultKeySet);
			byte[] bSessionKeyByte = xn.InnerText.ssDecryptSessionKey(UserPrivateKey, _cSignCertSerialNo);

			xn = xd.GetElementsByTagName("PID")[0];
			if (xn == null) { return; }
			string cPidXml = xn.InnerText.ssDecryptString(bSessionKeyByte);

			// Converts the whole decrypted payload to a DataSet; this stays null if the reply had
			// no session key or PID.
			_dstCkycDetails = ssFunctions.Xml2DataSet(cPidXml, ssConstants.XmlString);
		}
	}
}
