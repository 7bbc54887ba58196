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
					cAliasStr = " AS " + cAliasStr.Split('.')[2];
				}
				return cTable + cAliasStr;
			}
			else
			{
				return ssFunctions.GetDbTableName(cTable) + cAliasStr;
			}
		}
	}
}
