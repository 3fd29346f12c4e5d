using System;
using Galmelia.Data.BaseClasses;
using Galmelia.Data.Interfaces;

namespace Galmelia.Data
{
    /// <summary>
    /// A data field filter comprised of 2 filters combined using a "logical AND" operator
    /// </summary>
    public class AndCompositeDataFieldFilter : CompositeDataFieldFilter
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public AndCompositeDataFieldFilter(IDataFieldFilter lhsFilter, IDataFieldFilter rhsFilter):
             base(lhsFilter, rhsFilter)
        {
        }

        /// <summary>
        /// Format the filter expression as a valid textual SQL string
        /// </summary>
        public override string FormatAsSql()
        {
            // Both operands are wrapped in parentheses so that nested OR filters keep their
            // precedence, e.g. "((a=1) AND (b=2))".
            return String.Format("(({0}) AND ({1}))", m_LhsFilter.FormatAsSql(), m_RhsFilter.FormatAsSql());
        }

    }
}
