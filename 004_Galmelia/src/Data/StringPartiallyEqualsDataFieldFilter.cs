/*
 * Filter that matches a field with LIKE. The '%' wildcards are added to the bound value rather
 * than the SQL text, so the value "abc" is bound as the string "%abc%".
 */
using System;
using System.Collections;
using System.Data;

namespace Galmelia.Data
{
    public class StringPartiallyEqualsDataFieldFilter : Galmelia.Data.BaseClasses.DataFieldFilter
    {
        public StringPartiallyEqualsDataFieldFilter(string fieldName, object value)
            : base(fieldName, value, DbType.String)
        {

        }


        public override string FormatAsSql()
        {
            return string.Format(" {0} like {1}", this.m_FieldName, this.m_UniqueDbParameterName); ;
        }

        public override void AddFieldValuesAsDbParameters(DataAccessHelper daHelper, ArrayList parametersList)
        {
            // A null value formats as "%%", which matches every non-null field.
            string fieldValue = string.Format("%{0}%", this.m_FieldValue);
            parametersList.Add(daHelper.CreateDbDataParameter(this.m_UniqueDbParameterName, this.m_FieldDbType, fieldValue));
        }
    }
}
