/*
 * Loads the bank accounts usable for one company segment into a table keyed by tt, then hands them
 * out as shBank objects, either one by tt or as a full list. The exchange filter comes from the
 * caller or, if that is empty, from the segment's System value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Data.SqlClient;

using garvaNor;

namespace TalmeDex
{
	public class shSegmentBanks : shObject
	{
		public class shBank : shObject
		{
			public string TT { get; set; }
			public string Descr { get; set; }
			public string AcNo { get; set; }
			public string Exchange { get; set; }
		}

		private string _cErrorMsg = "";
		private DataTable tblBanks;

		public string cErrorMsg
		{
			get { return _cErrorMsg; }
		}

		public shSegmentBanks(string Co, string Exchange = "") : base()
		{
			shSegments oSegments = new shSegments();
			shSegments.shSegment oSegment = oSegments.GetSegment(Co);
			if (Exchange == "")
			{
				Exchange = oSegment.System ?? "";
			}

			// Escaping [ lets the LIKE with ESCAPE '\' match a literal bracket instead of opening
			// a character set.
			if (Exchange.Contains("["))
			{
				Exchange = Exchange.Replace("[", "\\[");
			}
			// Rows with a blank exchange also match; ordering exchange descending puts them after
			// the specific ones.
			SqlDataAdapter oda = new SqlDataAdapter($@"SELECT descr, tt, acno, exchange
								FROM {ssFunctions.GetDbTableName("MASTMSFILE")} 
								WHERE tt<>'' AND acno<>'' AND lWebDAllow=0 AND 
								(acctType LIKE 'BANK-CLIENT%' OR acctType LIKE 'BANK-USCNBA%') AND
								(exchange LIKE '%' + @Exchange + '%' ESCAPE '\' OR exchange='') AND closeddt=''
								ORDER BY exchange DESC", ssApp.oApp.oDbEngine.oConnection);
			oda.SelectCommand.Parameters.AddWithValue("@Exchange", Exchange);
			tblBanks = new DataTable();
			oda.Fill(tblBanks);
			// Setting tt as the key throws if two selected rows share a tt.
			tblBanks.PrimaryKey = new DataColumn[] { tblBanks.Columns["tt"] };
		}

		public shBank GetBank(string TT)
		{
			shBank oBank = new shBank();

			// A missing TT sets cErrorMsg and returns a shBank whose four own properties stay
			// null.
			DataRow dr = tblBanks.Rows.Find(TT);
			if (dr == null)
			{
				_cErrorMsg = "No such bank is found in bank list.";
				return oBank;
			}
			// Copies each writable public property whose name matches a column, compared without
			// case, so TT reads tt and AcNo reads acno; values are trimmed.
			foreach (PropertyInfo pi in oBank.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase))
			{
				if (pi.CanWrite && (tblBanks.Columns.Contains(pi.Name)))
				{
					pi.SetValue(oBank, dr[pi.Name].ToString().Trim());
				}
			}

			return oBank;
		}

		public List<shBank> GetBankList()
		{
			List<shBank> oBankList = new List<shBank>();

			foreach (DataRow dr in tblBanks.Rows)
			{
				shBank oBank = new shBank();
				foreach (PropertyInfo pi in oBank.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase))
				{
					if (pi.CanWrite && (tblBanks.Columns.Contains(pi.Name)))
					{
						pi.SetValue(oBank, dr[pi.Name].ToString().Trim());
					}
				}
				oBankList.Add(oBank);
			}

			return oBankList;
		}
	}
}
