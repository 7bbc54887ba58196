/*
 * Holds one join's table, SQL, fields, join type (LEFT JOIN default), filter and alias.
 */
namespace garvaNor {
  public class joinTable {
    public string cJoinedTable;
    public string cSql;
    public string cJoinedFields;
    public string cJoinType = "LEFT JOIN";
    public string cWhere = "";
    public string cAlias = "";
  }
}
