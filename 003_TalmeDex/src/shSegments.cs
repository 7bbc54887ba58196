using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

using garvaNor;

namespace TalmeDex
{
	#region "shSegments"

	/// <summary>
	/// Loads and exposes all relevant trading segments, their codes and corresponding DP IDs.
	/// </summary>
	public class shSegments : shObject
	{
		private DataTable tblCoList = null;
		public string cErrorMsg { get { return _cErrorMsg; } }
		private string _cErrorMsg = "";

		public shSegments()
		{
			// Load company list into table
			SqlDataAdapter Da = new SqlDataAdapter("SELECT system, dpid, co " + 
				"FROM " + ssFunctions.GetDbTableName("COLIST"), ssApp.oApp.oDbEngine.oConnection);
			tblCoList = new DataTable();
			Da.Fill(tblCoList);
			tblCoList.PrimaryKey = new DataColumn[] { tblCoList.Columns["co"] };
		}

		/// <summary>
		/// Returns an object of the shSegment class corresponding to the passed Co.
		/// </summary>
		/// <param name="Co">Co of the segment</param>
		/// <returns>shSegment object</returns>
		public shSegment GetSegment(string Co)
		{
			shSegment Seg = new shSegment();
			DataRow Row = tblCoList.Rows.Find(Co);

			if (Row == null)
			{
				_cErrorMsg = "No such segment is found in company list.";
				return Seg;
			}

			// Use reflection to set instance variables' values, instead of doing this manually for each field
			foreach (PropertyInfo PropInfo in Seg.GetType().GetProperties(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public))
			{
				if (PropInfo.CanWrite && tblCoList.Columns.Contains(PropInfo.Name))
					PropInfo.SetValue(Seg, Row[PropInfo.Name].ToString().Trim());
			}

			Seg.Exchange = shFunctions.Exchange(Seg.Co, "REAL");

			return Seg;
		}

		/// <summary>
		/// Returns a List object of all shSegment objects based on their passed Co.
		/// </summary>
		/// <returns>List of shSegment objects</returns>
		public List<shSegment> GetSegmentList()
		{
			List<shSegment> ls = new List<shSegment>();

			foreach (DataRow Row in tblCoList.Rows)
			{
				shSegment Seg = new shSegment();

				// Use reflection to set instance variables' values, instead of doing this manually for each field
				foreach (PropertyInfo PropInfo in Seg.GetType().GetProperties(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public))
				{
					if (PropInfo.CanWrite && tblCoList.Columns.Contains(PropInfo.Name))
						PropInfo.SetValue(Seg, Row[PropInfo.Name].ToString().Trim());
				}

				Seg.Exchange = shFunctions.Exchange(Seg.Co, "REAL");
				ls.Add(Seg);
			}

			return ls;
		}

		/// <summary>
		/// This class holds all values for each segment.
		/// </summary>
		public class shSegment : shObject
		{
			public string Co { get; set; }
			public string System { get; set; }
			public string DpId { get; set; }
			public string Exchange { get; set; }
		}
	}
	#endregion

	#region shEntityBanks
	/// <summary>
	/// Loads bank account details for any System Account.
	/// </summary>
	public class shEntityBanks : shObject
	{
		private DataTable tblBanks = null;
		public string cErrorMsg { get { return _cErrorMsg; } }
		private string _cErrorMsg = "";

		/// <summary>
		/// Constructor for the shEntityBanks class.
		/// </summary>
		/// <param name="SubCd">SubCd of the counterpart in Net Position</param>
		/// <param name="Co">Trading segment (e.g. NSEFO/BSECSH)</param>
		public shEntityBanks(string SubCd, string Co)
		{
			string SQL = "";
			shSegments Segs = new shSegments();

			// Load bank details based on the segment's system
			shSegments.shSegment Seg = Segs.GetSegment(Co);
			if (Seg.System == null)
			{
				_cErrorMsg = Segs.cErrorMsg;
				tblBanks = new DataTable();
				return;
			}

			if (Seg.System.StartsWith("NSDL") || Seg.System.StartsWith("CDSL"))
			{
				SQL = "SELECT DpBankMast.bankcd AS BankCd, DpBankMast.name AS Descr, 'Primary' AS Type, ClList.benbnkac AS AcNo" +
					" FROM " + ssFunctions.GetDbTableName("CLLIST") + " AS ClList " +
					" LEFT JOIN " + ssFunctions.GetDbTableName("DPBANKMAST") + " AS DpBankMast " +
					" ON ClList.micrcode = DpBankMast.micr AND ClList.divbrnum = DpBankMast.micridnt " +
					"WHERE ClList.benacnum=@SubCd";
			}
			else
			{
				SQL = "SELECT BkMast.bankcd AS BankCd, BankMast.descr as Descr, BkMast.type AS Type, BkMast.acno AS AcNo" +
					" FROM " + ssFunctions.GetDbTableName("BKMAST") + " AS BkMast " +
					" JOIN " + ssFunctions.GetDbTableName("BANKMAST") + " AS BankMast" +
					" ON BkMast.bankcd = BankMast.bankcd " +
					"WHERE BkMast.subcd=@SubCd AND BkMast.Closed=0  ORDER BY BkMast.type";
			}

			SqlDataAdapter Da = new SqlDataAdapter(SQL, ssApp.oApp.oDbEngine.oConnection);
			Da.SelectCommand.Parameters.AddWithValue("@SubCd", (object)SubCd ?? DBNull.Value);
			tblBanks = new DataTable();
			Da.Fill(tblBanks);
		}

		/// <summary>
		/// Returns an object of the shBank class corresponding to the passed bank code and account number.
		/// </summary>
		/// <param name="BankCd">Code of the bank</param>
		/// <param name="AcNo">Account number</param>
		/// <returns>shBank object</returns>
		public shBank GetBank(string BankCd, string AcNo)
		{
			shBank Bank = new shBank();
			DataRow Row = null;

			foreach (DataRow BankRow in tblBanks.Rows)
			{
				if (string.Equals(BankRow["BankCd"].ToString(), BankCd, StringComparison.OrdinalIgnoreCase) &&
					string.Equals(BankRow["AcNo"].ToString(), AcNo, StringComparison.OrdinalIgnoreCase))
				{
					Row = BankRow;
					break;
				}
			}

			if (Row == null)
			{
				_cErrorMsg = "No such bank is found in bank list.";
				return Bank;
			}

			// Use reflection to set instance variables' values, instead of doing this manually for each field
			foreach (PropertyInfo PropInfo in Bank.GetType().GetProperties(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public))
			{
				if (PropInfo.CanWrite && tblBanks.Columns.Contains(PropInfo.Name))
					PropInfo.SetValue(Bank, Row[PropInfo.Name].ToString().Trim());
			}

			return Bank;
		}

		public List<shBank> GetBankList()
		{
			List<shBank> ls = new List<shBank>();

			foreach (DataRow Row in tblBanks.Rows)
			{
				shBank Bank = new shBank();

				// Use reflection to set instance variables' values, instead of doing this manually for each field
				foreach (PropertyInfo PropInfo in Bank.GetType().GetProperties(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public))
				{
					if (PropInfo.CanWrite && tblBanks.Columns.Contains(PropInfo.Name))
						PropInfo.SetValue(Bank, Row[PropInfo.Name].ToString().Trim());
				}
				ls.Add(Bank);
			}

			return ls;
		}


		public class shBank : shObject
		{
			public string BankCd { get; set; }
			public string Descr { get; set; }
			public string Type { get; set; }
			public string AcNo { get; set; }
		}
	}
	#endregion
}
