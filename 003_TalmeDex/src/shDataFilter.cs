using System;
using System.Linq;

using garvaNor;

namespace TalmeDex
{
	public class shDataFilter : garvaNor.dataFilter
	{
		public shDataFilter() : base()
		{
		}

		// The fluent form the web pages write: Fields/Table/From set the query; Where starts its
		// condition (or goes on inside a bracket just opened), And/Or/OpenBracket/CloseBracket add to it.
		public shDataFilter Fields(string cFieldList) { aFields.Clear(); cFields = cFieldList; return this; }
		public shDataFilter Table(string cTableName) { cTable = cTableName; return this; }
		public shDataFilter From(string cTableName, string cAlias = "") { cTable = cTableName; cTableAlias = cAlias; return this; }

		public shDataFilter Where(string cField, string cOperator, string cValue, shDataFilterOperands nOperand = shDataFilterOperands.Equals, shDataFilterCValue nCValue = shDataFilterCValue.No)
		{
			string cCondition = getCondition(cField, cOperator, cValue, nOperand);
			if (aFilters.Count == 1 && aFilters[0].EndsWith("(")) aFilters[0] += cCondition;
			else { aFilters.Clear(); aFilters.Add(cCondition); }
			return this;
		}

		public shDataFilter And(string cField, string cOperator, string cValue) { aFilters[0] += " AND " + getCondition(cField, cOperator, cValue, shDataFilterOperands.Equals); return this; }
		public shDataFilter Or(string cField, string cOperator, string cValue, shDataFilterOperands nOperand = shDataFilterOperands.Equals, shDataFilterCValue nCValue = shDataFilterCValue.No) { aFilters[0] += " OR " + getCondition(cField, cOperator, cValue, nOperand); return this; }
		public shDataFilter OpenBracket() { aFilters[0] += " AND ("; return this; }
		public shDataFilter CloseBracket() { aFilters[0] += ")"; return this; }

		/// <summary>"field op value", the value as written; Like compares with LIKE.</summary>
		string getCondition(string cField, string cOperator, string cValue, shDataFilterOperands nOperand)
		{
			return cField + (nOperand == shDataFilterOperands.Like ? " LIKE " : " " + cOperator + " ") + cValue;
		}

		/// <summary>Reads the table from the database cDbName (e.g. "mimer"): db.dbo.table.</summary>
		public System.Data.DataTable GetDataTable(string cDbName)
		{
			if (!cTable.Contains('.')) cTable = cDbName + ".dbo." + cTable;
			return GetDataTable();
		}

		public override string getFromTables()
		{
			string cAliasStr = "";
			if (cTableAlias != "")
			{
				cAliasStr = " AS " + cTableAlias;
			}
			else
			{
				cAliasStr = " AS " + cTable;
			}

			if (cTable.Contains('.'))
			{
				if (cTableAlias == "")
				{
					cAliasStr = " AS " + cAliasStr.Split('.').Last();
				}
				return cTable + cAliasStr;
			}
			else
			{
				return ssFunctions.GetDbTableName(cTable) + cAliasStr;
			}
		}
	}

	/// <summary>How Where/Or compare: Equals uses the operator given, Like uses LIKE.</summary>
	public enum shDataFilterOperands { Equals, Like }

	/// <summary>No: the value is written into the condition as given (quoted by the caller).</summary>
	public enum shDataFilterCValue { No }
}
