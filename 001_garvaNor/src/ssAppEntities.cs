/*
 * Holds descriptive fields for one application entity (name, key, master table, key field and
 * prefix), each starting as an empty string.
 */
namespace garvaNor
{
    public class ssAppEntities
    {
    }
    public class ssAppEntity
    {
        public string cName = "";
        public string cKey = "";
        public string cMasterTable = "";
        public string cKeyField = "";
        public string cPrefix = "";
    }
}
