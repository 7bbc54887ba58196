/*
 * Sets the client entity's name, key, master table, prefix and key field.
 */
namespace TalmeDex
{
	class shClientEntity : shAppEntity
	{
		public shClientEntity()
		{
			this.cName = "Clients";
			this.cKey = "CLIENT";
			this.cMasterTable = "DLMAST";
			this.cPrefix = "C";
			this.cKeyField = "SubCd";
		}
	}
}
