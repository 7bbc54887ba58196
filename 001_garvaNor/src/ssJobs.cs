/*
 * Loads the local JOBS table from the application's home directory into memory once a server job
 * table name is set. RunJobs reports whether jobs can run by checking that the named server table
 * exists in the admin database.
 */
#region

using System.Data;
using System.Data.Common;
using System.Data.OleDb;

#endregion

namespace garvaNor
{
    public class ssJobs
    {
        private DataTable oLocalJobs = new DataTable("LocalJobs");
        private string _cServerJobTable = string.Empty;
        public bool lApplicationUsesJobs;
        public bool lObjectExist;
        public string cPrePostJob = string.Empty;
        public string cDbType = string.Empty;
        public string cErrorMsg = string.Empty;

        public string cServerJobTable
        {
            get { return _cServerJobTable; }
            set
            {
                _cServerJobTable = value;
                lObjectExist = false;
                // Assigning any non-empty name switches jobs on and loads the local table at once;
                // assigning null or an empty string switches jobs off, and nothing is loaded.
                lApplicationUsesJobs = !string.IsNullOrEmpty(_cServerJobTable);
                OpenJobsTable();
            }
        }


        public void OpenJobsTable()
        {
            if (lApplicationUsesJobs)
            {
                //Open Job-Table in LocalExeDir 
                using (var oConJobs = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + ssApp.oApp.cHomeDir + @";Password="""";Collating Sequence=MACHINE"))
                {
                    // The Visual FoxPro OLE DB provider treats the home directory as the data source,
                    // so JOBS is read from the table found in that folder.
                    oConJobs.Open();

                    using (var cmdJobs = new OleDbCommand {Connection = oConJobs, CommandText = "SELECT * FROM JOBS"})
                    using (DbDataReader readerJobs = cmdJobs.ExecuteReader())
                    {
                        oLocalJobs.Clear();
                        oLocalJobs.Load(readerJobs);
                    }
                }
            }
        }


        public bool RunJobs()
        {
            if (!lApplicationUsesJobs)
            {
                return false;
            }

            // The existence check is cached in lObjectExist, so the database is queried only until
            // the table is first found; while the table is missing, every call checks again.
            if (!lObjectExist)
            {
                if (!ssApp.oApp.oDbEngine.ObjectExists(cServerJobTable, "TABLE", ssApp.oApp.cAdminDbName))
                {
                    return false;
                }
                lObjectExist = true;
            }

            return true;
        }
    }
}
