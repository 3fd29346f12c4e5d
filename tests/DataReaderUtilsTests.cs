using System.Data;
using Galmelia.Data;
using Xunit;

namespace Galmelia.Tests
{
    public class DataReaderUtilsTests
    {
        [Fact]
        public void NullColumnsGiveTypeDefaults()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Count", typeof(int));
            table.Rows.Add(System.DBNull.Value, System.DBNull.Value);
            table.Rows.Add("x", 7);
            using (IDataReader reader = table.CreateDataReader())
            {
                Assert.True(reader.Read());
                Assert.Equal("", reader.GetStringFromDataReader("Name"));
                Assert.Equal(0, reader.GetIntegerFromDataReader("Count"));
                Assert.True(reader.Read());
                Assert.Equal("x", reader.GetStringFromDataReader("Name"));
                Assert.Equal(7, reader.GetIntegerFromDataReader("Count"));
            }
        }
    }
}
