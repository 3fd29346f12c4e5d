using System.Collections;

namespace Galmelia.Data.BaseClasses
{
    /// <summary>
    /// A data field filter comprised of 2 filters combined according a boolean operator.
    /// </summary>
    public abstract class CompositeDataFieldFilter : Interfaces.IDataFieldFilter
    {

        /// <summary>
        /// Both operands must be non-null. They are not checked here, and the subclasses call them
        /// directly.
        /// </summary>
        protected Interfaces.IDataFieldFilter m_LhsFilter;

        protected Interfaces.IDataFieldFilter m_RhsFilter;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lhsFilter"></param>
        /// <param name="rhsFilter"></param>
        public CompositeDataFieldFilter(Interfaces.IDataFieldFilter lhsFilter, Interfaces.IDataFieldFilter rhsFilter)
        {
           m_LhsFilter = lhsFilter;
           m_RhsFilter = rhsFilter;
        }

        /// <summary>
        /// Format the filter expression as a valid textual SQL string
        /// </summary>
        public abstract string FormatAsSql();

        /// <summary>
        /// Add the filter's value(s) to a collection of DataAccessFields as associated Oracle DbParameter(s).
        /// </summary>
        public void AddFieldValuesAsDbParameters(DataAccessHelper daHelper, ArrayList parametersList)
        {
            // Parameters are added left then right, which must match the order of the placeholders
            // in FormatAsSql.
            m_LhsFilter.AddFieldValuesAsDbParameters(daHelper, parametersList);
            m_RhsFilter.AddFieldValuesAsDbParameters(daHelper, parametersList);
        }

    }

}
