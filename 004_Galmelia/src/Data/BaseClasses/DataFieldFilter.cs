/*
 * Holds one field comparison for a WHERE clause: a subclass renders it as SQL through FormatAsSql,
 * and AddFieldValuesAsDbParameters adds the matching value as a parameter built by a
 * DataAccessHelper, so the SQL text and the parameter list have to be collected from the same
 * filter instance.
 */
using Galmelia.Data.Interfaces;
using System;
using System.Data;
using System.Collections;
using System.Text.RegularExpressions;

namespace Galmelia.Data.BaseClasses
{   
    public abstract class DataFieldFilter : IDataFieldFilter
    {
        protected string m_FieldName;
        protected string m_UniqueDbParameterName;
        protected DbType m_FieldDbType;
        protected object m_FieldValue;
        
        public abstract string FormatAsSql();
        
        public DataFieldFilter(string fieldName, object value, DbType databaseType)
        {
            // The GUID is cut down to its digits and appended to the field name, giving "@" +
            // field + digits, so two filters on the same field still get different parameter
            // names.
            string guidString = Guid.NewGuid().ToString();
            guidString = Regex.Replace(guidString, "[^0-9]", string.Empty);
            m_UniqueDbParameterName = string.Format("@{0}{1}", fieldName, guidString);
            m_FieldName = fieldName;
            m_FieldValue = value;
            m_FieldDbType = databaseType;
        }

        public virtual void AddFieldValuesAsDbParameters(DataAccessHelper daHelper, ArrayList parametersList)
        {
            parametersList.Add(daHelper.CreateDbDataParameter(m_UniqueDbParameterName, m_FieldDbType, m_FieldValue));
        }
    }
}
