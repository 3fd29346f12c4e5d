/*
 * Joins two filters with OR, wrapping each in its own parentheses and both in an outer pair, so
 * filters rendering X and Y give "((X) OR (Y))".
 */
namespace Galmelia.Data
{
    public class OrCompositeDataFieldFilter : Galmelia.Data.BaseClasses.CompositeDataFieldFilter
    {
        public OrCompositeDataFieldFilter(Galmelia.Data.Interfaces.IDataFieldFilter lhsFilter, 
            Galmelia.Data.Interfaces.IDataFieldFilter rhsFilter)
            : base(lhsFilter, rhsFilter)
        {

        }


        public override string FormatAsSql()
        {
            return string.Format("(({0}) OR ({1}))", this.m_LhsFilter.FormatAsSql(), this.m_RhsFilter.FormatAsSql());
        }
    }
}
