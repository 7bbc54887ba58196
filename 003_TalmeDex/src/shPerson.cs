/*
 * Holds one person's profile: name, birth date, gender, identity, address, contact, tax, bank and
 * NRI details, each as a read-write property over a private field. The only constructor fills
 * first and last name, birth date, gender, state, PIN code and PAN; every other string starts
 * empty until it is set.
 */
using System;

namespace TalmeDex
{
	public class shPerson
	{
		#region Properties
		/// <summary>
		/// Title is not set by the constructor; it stays empty until assigned.
		/// </summary>
		public string cTitle
		{
			get { return _cTitle; }
			set { _cTitle = value; }
		}
		public string cFirstName
		{
			get { return _cFirstName; }
			set { _cFirstName = value; }
		}
		/// <summary>
		/// Not among the constructor arguments, so it starts empty.
		/// </summary>
		public string cMiddleName
		{
			get { return _cMiddleName; }
			set { _cMiddleName = value; }
		}
		public string cLastName
		{
			get { return _cLastName; }
			set { _cLastName = value; }
		}
		public DateTime dtDoB
		{
			get { return _dtDoB; }
			set { _dtDoB = value; }
		}
		public string cGender
		{
			get { return _cGender; }
			set { _cGender = value; }
		}
		public bool lIsMinor
		{
			get { return _lIsMinor; }
			set { _lIsMinor = value; }
		}
		public string cIdProof
		{
			get { return _cIdProof; }
			set { _cIdProof = value; }
		}
		/// <summary>
		/// Backed by _cIdNo; the property and field names differ.
		/// </summary>
		public string cIdentityNo
		{
			get { return _cIdNo; }
			set { _cIdNo = value; }
		}
		public string cOccupation
		{
			get { return _cOccupation; }
			set { _cOccupation = value; }
		}
		public string cFatherName
		{
			get { return _cFatherName; }
			set { _cFatherName = value; }
		}
//  Address --------------------------------------------------------------------------------
		public string cAddress1
		{
			get { return _cAddress1; }
			set { _cAddress1 = value; }
		}
		public string cAddress2
		{
			get { return _cAddress2; }
			set { _cAddress2 = value; }
		}
		public string cAddress3
		{
			get { return _cAddress3; }
			set { _cAddress3 = value; }
		}
		public string cCity
		{
			get { return _cCity; }
			set { _cCity = value; }
		}
		/// <summary>
		/// State is one of the constructor's values, alongside the PIN code below.
		/// </summary>
		public string cState
		{
			get { return _cState; }
			set { _cState = value; }
		}
		public string cCountry
		{
			get { return _cCountry; }
			set { _cCountry = value; }
		}
		public string cPinCode
		{
			// The PIN code is held as text, so leading zeros and formatting are kept as given.
			get { return _cPinCode; }
			set { _cPinCode = value; }
		}
		public string cAddressProof
		{
			get { return _cAddressProof; }
			set { _cAddressProof = value; }
		}
//  Contact Details ------------------------------------------------------------------------
		public string cPrimaryPhone
		{
			get { return _cPrimaryPhone; }
			set { _cPrimaryPhone = value; }
		}
		public string cSecondaryPhone
		{
			get { return _cSecondaryPhone; }
			set { _cSecondaryPhone = value; }
		}
		public string cAdditionalPhone
		{
			get { return _cAdditionalPhone; }
			set { _cAdditionalPhone = value; }
		}
		public string cPrimaryEmail
		{
			get { return _cPrimaryEmail; }
			set { _cPrimaryEmail = value; }
		}
		public string cSecondaryEmail
		{
			get { return _cSecondaryEmail; }
			set { _cSecondaryEmail = value; }
		}
		public string cFax
		{
			get { return _cFax; }
			set { _cFax = value; }
		}
//  PAN & Tax Details ----------------------------------------------------------------------
		public string cPAN
		{
			get { return _cPAN; }
			set { _cPAN = value; }
		}
		/// <summary>
		/// Backed by _cITCircle, a single string for the circle, ward and district text.
		/// </summary>
		public string cIT_Circle_Ward_District
		{
			get { return _cITCircle; }
			set { _cITCircle = value; }
		}
		public string cTDS
		{
			get { return _cTDS; }
			set { _cTDS = value; }
		}
		public string cAadharNo
		{
			// Stored as text exactly as assigned, with no length or digit check.
			get { return _cAadharNo; }
			set { _cAadharNo = value; }
		}
//  Bank Details ---------------------------------------------------------------------------
		public string cBankCode
		{
			get { return _cBankCode; }
			set { _cBankCode = value; }
		}
		public string cBankName
		{
			get { return _cBankName; }
			set { _cBankName = value; }
		}
		public string cAccountNo
		{
			// The account number is held as text, keeping any leading zeros.
			get { return _cAccNo; }
			set { _cAccNo = value; }
		}
		public string cIFSC
		{
			get { return _cIFSC; }
			set { _cIFSC = value; }
		}
		public string cMICR
		{
			get { return _cMICR; }
			set { _cMICR = value; }
		}
		public string cAccountCurrency
		{
			get { return _cAccCurrency; }
			set { _cAccCurrency = value; }
		}
		public string cAccountType
		{
			get { return _cAccType; }
			set { _cAccType = value; }
		}
//  NRI Details ----------------------------------------------------------------------------
		public string _cRBI_ReferenceNo
		{
			// The public property itself carries the underscore name _cRBI_ReferenceNo; it reads
			// and writes _cRbiRefNo.
			get { return _cRbiRefNo; }
			set { _cRbiRefNo = value; }
		}
		public string cRBI_ApprovalDate
		{
			// The approval date is kept as free text rather than as a DateTime, so no format is
			// checked.
			get { return _cRbiAppDt; }
			set { _cRbiAppDt = value; }
		}
		#endregion
//  Local Member Variables -----------------------------------------------------------------
		private string _cTitle = "", _cFirstName = "", _cMiddleName = "", _cLastName = "";
		/// <summary>
		/// Parsed exactly with invariant culture; the constructor overwrites it in every instance,
		/// so this value never shows.
		/// </summary>
		private DateTime _dtDoB = DateTime.ParseExact("01/01/1900", "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture );
		private string _cGender = "";
		/// <summary>
		/// Not derived from the birth date: it starts true, and an adult stays marked minor until
		/// it is set to false.
		/// </summary>
		private bool _lIsMinor = true;
		private string _cIdProof = "", _cIdNo = "", _cOccupation = "", _cFatherName = "";
		private string _cAddress1 = "", _cAddress2 = "", _cAddress3 = "", _cCity = "", _cState = "", _cCountry = "", _cPinCode = "", _cAddressProof = "";
		private string _cPrimaryPhone = "", _cSecondaryPhone = "", _cAdditionalPhone = "", _cPrimaryEmail = "", _cSecondaryEmail = "", _cFax = "";
		private string _cPAN = "", _cITCircle = "", _cTDS = "", _cAadharNo = "";
		private string _cBankCode = "", _cBankName = "", _cAccNo = "", _cIFSC = "", _cMICR = "", _cAccCurrency = "", _cAccType = "";
		private string _cRbiRefNo = "", _cRbiAppDt = "";

		/// <summary>
		/// Assigns the seven values directly with no validation; null arguments are stored as null,
		/// replacing the empty defaults.
		/// </summary>
		public shPerson( string cFirstName, string LastName,
			DateTime dtDoB, string cGender,
			string cState, string cPinCode, string cPAN )
		{
			_cFirstName = cFirstName;
			_cLastName = LastName;
			_dtDoB = dtDoB;
			_cGender = cGender;
			_cState = cState;
			_cPinCode = cPinCode;
			_cPAN = cPAN;
		}
	}
}
