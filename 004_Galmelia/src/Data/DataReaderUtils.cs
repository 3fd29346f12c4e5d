/*
 * Reads one named column from the current row of an IDataReader, mapping DBNull to a default: ""
 * for strings, 0 for numbers and false for booleans. Each method finds the ordinal by name and
 * then calls the typed getter, so the column's stored type has to suit that getter. Only the
 * string and integer readers are extension methods.
 */
using System.Data;

namespace Galmelia.Data
{
	/// <summary>
	/// Contains utility methods for retrieving values from IDataReader instances
	/// </summary>
	public static class DataReaderUtils
	{
		public static string GetStringFromDataReader(this IDataReader dataReader, string columnName)
		{
			// An unknown column name fails in GetOrdinal instead of returning the default.
			int ordinal = dataReader.GetOrdinal( columnName);

			if (!dataReader.IsDBNull( ordinal))
			{
				return dataReader.GetString( ordinal);				
			}
            else
            {
                return "";
            }
		}

		public static int GetIntegerFromDataReader(this IDataReader dataReader, string columnName)
		{
			int ordinal = dataReader.GetOrdinal( columnName);

			if (!dataReader.IsDBNull( ordinal))
			{
				return dataReader.GetInt32( ordinal);				
			}
            else
            {
                // A null column returns 0, which looks the same as a stored 0.
                return 0;
            }
		}

        public static float GetFloatFromDataReader(IDataReader dataReader, string columnName)
        {
            int ordinal = dataReader.GetOrdinal(columnName);

            if (!dataReader.IsDBNull(ordinal))
            {
                return dataReader.GetFloat(ordinal);
            }
            else
            {
                return 0;
            }
        }

        public static double GetDoubleFromDataReader(IDataReader dataReader, string columnName)
        {
            int ordinal = dataReader.GetOrdinal(columnName);

            if (!dataReader.IsDBNull(ordinal))
            {
                return dataReader.GetDouble(ordinal);
            }
            else
            {
                return 0;
            }
        }

		public static bool GetBooleanFromDataReader(IDataReader dataReader, string columnName)
		{
			int ordinal = dataReader.GetOrdinal(columnName);

            // The && stops before GetBoolean when the value is DBNull, which returns false.
            return !dataReader.IsDBNull(ordinal) && dataReader.GetBoolean(ordinal);
		}

		public static byte GetByteFromDataReader(IDataReader dataReader, string columnName)
		{
			int ordinal = dataReader.GetOrdinal(columnName);

			if (!dataReader.IsDBNull(ordinal))
			{
				return dataReader.GetByte(ordinal);				
			}
			else
			{
				return 0;
			}
		}

	}
}
