/*
 * Filter that renders " field < @param" with a leading space, and binds the compared value through
 * the base class's single parameter.
 */
using System.Data;

namespace Galmelia.Data
{
    public class SmallerThenDataFieldFilter : Galmelia.Data.BaseClasses.DataFieldFilter
    {
        public SmallerThenDataFieldFilter(string fieldName, object value, DbType databaseType)
            : base(fieldName, value, databaseType)
        {

        }


        public override string FormatAsSql()
        {
            return string.Format(" {0} < {1}", this.m_FieldName, this.m_UniqueDbParameterName);
        }
    }
}
