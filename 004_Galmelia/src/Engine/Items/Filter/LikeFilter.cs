/*
 * Builds SQL LIKE conditions as text for fixed item columns. The small per-column classes pass
 * their column name to the shared LikeFilter helpers, which differ only in the pattern placed
 * before the filter.
 */
using Galmelia.Common;

namespace Galmelia.Engine.Items.Filter
{
    internal static class LikeFilter
    {
        /// <summary>
        /// Only the filter passes through ConvertToSQLHarmlessString; the field is inserted as
        /// given, and a trailing % is always appended. With field ITM_CPC, matcher % and a
        /// converted filter abc, the result is (ITM_CPC Like '%abc%').
        /// </summary>
        private static string ConstructSqlFilter(string field, string filter, string sqlMatcher)
        {
            string sqlFilter = string.Format("({0} Like '{1}{2}%')",
                                  field,
                                  sqlMatcher,
                                  ConvertEx.ConvertToSQLHarmlessString(filter));
            return sqlFilter;
        }

        public static string FieldStartsWith(string field, string filter)
        {
            return ConstructSqlFilter(field, filter, "");
        }

        public static string FieldContains(string field, string filter)
        {
            return ConstructSqlFilter(field, filter, "%");
        }

        /// <summary>
        /// In LIKE, _ matches exactly one character, so '_%abc%' needs at least one character
        /// before some occurrence of abc.
        /// </summary>
        public static string FieldContainsButDoesNotStartsWith(string field, string filter)
        {
            return ConstructSqlFilter(field, filter, "_%");
        }
    }

    internal static class ItemDescriptionLikeFilter
    {
        private static string m_ColumnName = "OMS_TextUni";
        public static string StartsWith(string filter)
        {
            return LikeFilter.FieldStartsWith(m_ColumnName, filter);
        }
        public static string Contains(string filter)
        {
            return LikeFilter.FieldContains(m_ColumnName, filter);
        }

        public static string ContainsButDoesNotStartsWith(string filter)
        {
            return LikeFilter.FieldContainsButDoesNotStartsWith(m_ColumnName, filter);
        }
    }

    /// <summary>
    /// Only a prefix match is offered for this column, as for the TaricCode and CPC classes below.
    /// </summary>
    internal static class IntrastatCodeLikeFilter
    {
        private static string m_ColumnName = "ITM_IntrastatCode";
        public static string StartsWith(string filter)
        {
            return LikeFilter.FieldStartsWith(m_ColumnName, filter);
        }
    }

    internal static class TaricCodeLikeFilter
    {
        private static string m_ColumnName = "ITM_TaricCode";
        public static string StartsWith(string filter)
        {
            return LikeFilter.FieldStartsWith(m_ColumnName, filter);
        }
    }

    internal static class CPCCodeLikeFilter
    {
        private static string m_ColumnName = "ITM_CPC";
        public static string StartsWith(string filter)
        {
            return LikeFilter.FieldStartsWith(m_ColumnName, filter);
        }
    }

}
