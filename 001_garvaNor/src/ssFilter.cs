/*
 * Lists the comparison, apply, join and sort options used for filters. Values count up from 0 in
 * declaration order, so reordering the members renumbers them.
 */
namespace garvaNor
{
    public enum ComparisonOperator : int
    {
        Equals, NotEquals, Like, NotLike, GreaterThan, LessThan, In
    };

    public enum CrossApplyType
    {
        CrossApply, OuterApply
    };

    public enum JoinType
    {
        InnerJoin, LeftJoin, RightJoin, FullJoin
    };

    public enum SortOrder
    {
        Ascending, Descending
    };
        
}
