/*
 * Builds a DataSet from several ssDataFilter queries keyed by table alias, where parent-child
 * relations narrow each child's rows to those matching its parent's query. AddDataFilter and
 * AddRelation must run before PopulateData. PopulateData turns each relation into an IN subquery
 * on the child, fills one table per filter through its own SqlDataAdapter, and then links the
 * tables with DataRelations. The adapters stay on the filters so that UpdateData can write edits
 * back later. CrossApplyTable only carries SQL text, an alias and an apply type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace garvaNor
{
    public class CrossApplyTable
    {
        private String _cSql = "";
        public String cSql {
            get { return _cSql; }
            set { _cSql = value; }
        }

        private String _cAlias = "";
        public String cAlias {
            get { return _cAlias; }
            set { _cAlias = value; }
        }

        private CrossApplyType _applyType;
        public CrossApplyType applyType
        {
            get { return _applyType; }
            set { _applyType = value; }
        }
    }

    [Serializable()]
    public class ssDataSet : DataSet
    {
        
        /// <summary>
        /// The key is TableAlias, compared without regard to case. The same alias names the
        /// DataTable filled for that filter, so the table names in a relation must match aliases.
        /// </summary>
        public Dictionary<string, ssDataFilter> ssDataFilter = new Dictionary<string, ssDataFilter>(StringComparer.OrdinalIgnoreCase);

        public ssDataSet() : base()
        {
        }

        public void AddDataFilter(ssDataFilter dataFilter)
        {
            // Dictionary.Add throws ArgumentException when a filter with the same alias, in any
            // case, is already registered.
            this.ssDataFilter.Add(dataFilter.TableAlias, dataFilter);
        }

        public void AddRelation(ssRelation ssRelation)
        {
            // Both filters must be registered first, or the lookup throws KeyNotFoundException.
            // The relation is stored on the parent under the child's alias, so a parent holds at
            // most one relation per child.
            ssDataFilter parentFilter = this.ssDataFilter[ssRelation.ParentTable];
            ssDataFilter childFilter = this.ssDataFilter[ssRelation.ChildTable];

            parentFilter.Relations.Add(childFilter.TableAlias, ssRelation);
        }

        /// <summary>
        /// With no child column, PopulateData matches on the parent column name in both tables.
        /// </summary>
        public void AddRelation(String relationName, String parentTable, String parentColumn, String childTable)
        {
            ssRelation relation = new ssRelation();
            relation.RelationName = relationName;
            relation.ParentTable = parentTable;
            relation.ParentColumn = parentColumn;
            relation.ChildTable = childTable;
            AddRelation(relation);
        }

        public void AddRelation(String relationName, String parentTable, String parentColumn, String childTable, String childColumn)
        {
            ssRelation relation = new ssRelation();
            relation.RelationName = relationName;
            relation.ParentTable = parentTable;
            relation.ParentColumn = parentColumn;
            relation.ChildTable = childTable;
            relation.ChildColumn = childColumn;
            AddRelation(relation);
        }

        public void PopulateData()
        {

            SqlConnection oConnection = ssApp.oApp.oDbEngine.oConnection;
            foreach (KeyValuePair<String, ssDataFilter> kvp in this.ssDataFilter)
            {
                ssDataFilter cssDataFilter = kvp.Value;
                
                foreach(KeyValuePair<String, ssRelation> kValp in cssDataFilter.Relations)
                {
                    
                    ssRelation cRelation = kValp.Value;
                    // The parent's select of the relation column, which already carries the
                    // parent's own conditions, becomes an IN condition on the child. For example,
                    // a parent with ParentColumn OrderId and no child column gives the child
                    // OrderId IN (SELECT OrderId FROM ...). The condition only narrows the child
                    // if the child is enumerated after this parent, because each filter's query is
                    // built and filled only once.
                    ssDataFilter cssDataChildFilter = this.ssDataFilter[cRelation.ChildTable];
                    String cChildColumn = ssExtensions.ssEmpty(cRelation.ChildColumn) ? cRelation.ParentColumn : cRelation.ChildColumn;
                    String cChildSql = cssDataFilter.Sql(cRelation);
                    
                    String cSql = cChildColumn + " IN (" + cChildSql + ")";
                    cssDataChildFilter.AddWhere(cSql);
                }
                String cQuery = cssDataFilter.Sql();
                cssDataFilter.DataAdapter = new SqlDataAdapter(cQuery, oConnection);
                
                // FillSchema first gives the table its column types and keys from the source, and
                // then Fill loads the rows into the table named by the alias.
                cssDataFilter.DataAdapter.FillSchema(this, SchemaType.Source, cssDataFilter.TableAlias);
                cssDataFilter.DataAdapter.Fill(this, cssDataFilter.TableAlias);
               
                ssExtensions.SqlBuildCommands(cssDataFilter.DataAdapter);

            }


            foreach (KeyValuePair<String, ssDataFilter> kvp in this.ssDataFilter)
            {
                
                foreach (KeyValuePair<String, ssRelation> kValp in kvp.Value.Relations)
                {
                    ssRelation cRelation = kValp.Value;

                    // Relations are built in a second pass because both tables must exist by then.
                    // The false argument creates no constraints, so child rows without a parent
                    // are allowed. DataSet.Relations.Add throws if a relation name is repeated.
                    DataColumn parentColumn = Tables[cRelation.ParentTable].Columns[cRelation.ParentColumn];
                    DataColumn childColumn = Tables[cRelation.ChildTable].Columns[ssExtensions.ssEmpty(cRelation.ChildColumn) ? cRelation.ParentColumn : cRelation.ChildColumn];
                    DataRelation relation;
                    relation = new DataRelation(cRelation.RelationName, parentColumn, childColumn, false);
                    this.Relations.Add(relation);
                }
            }
        }

        public Boolean UpdateData()
        {
            foreach (KeyValuePair<String, ssDataFilter> kvp in this.ssDataFilter)
            {
                ssDataFilter cssDataFilter = kvp.Value;
                // PopulateData must run first, since that is where the adapter is created. Tables
                // are written back in dictionary order, and true is returned whenever no exception
                // occurs.
                cssDataFilter.DataAdapter.Update(Tables[cssDataFilter.TableAlias]);
            }

            return true;
        }

        public Boolean UpdateData(String tableName)
        {

            ssDataFilter cssDataFilter = this.ssDataFilter[tableName];
            cssDataFilter.DataAdapter.Update(Tables[cssDataFilter.TableAlias]);
            return true;
        }
    }
}
