using System.Collections;

namespace Galmelia.Data.Interfaces
{
    /// <summary>
    /// A filter on one or more data fields that can be written as a SQL WHERE expression.
    /// </summary>
    public interface IDataFieldFilter
    {
        /// <summary>
        /// Format the filter expression as a valid textual SQL string
        /// </summary>
        string FormatAsSql();

        /// <summary>
        /// Add the filter's value(s) to the list as DbParameter(s) created by the helper.
        /// </summary>
        void AddFieldValuesAsDbParameters(DataAccessHelper daHelper, ArrayList parametersList);
    }
}
