/*
 * Holds one applied subquery's SQL, alias and apply keyword, CROSS APPLY by default.
 */
namespace garvaNor {
  public class crossApplyTable {
    public string cSql;
    public string cAlias;
    public string cApplyType = "CROSS APPLY";
  }
}
