/*
 * Inserts three reference code rows into the shared SQL Server test database and reads them back
 * through SheriffDataModule, by full reference code and by machine code prefix.
 */
using System.Linq;
using Galmelia.Licensing.Sheriff.Data;
using Galmelia.Licensing.Sheriff.Service;
using Galmelia.Tests.Data;
using Xunit;

namespace Galmelia.Tests.Licensing
{
    [Collection("SqlServer")]
    public class SheriffDataModuleTests
    {
        private readonly SqlServerFixture m_Database;

        public SheriffDataModuleTests(SqlServerFixture database)
        {
            m_Database = database;
        }

        [Fact]
        public void ReferenceCodesAreReadByCodeAndByMachineCode()
        {
            m_Database.Insert("[Client Ref Codes]", 1, "Client A", "iVAT", "P1", "M1-0001", "KEY1", "2020-01-01", 0, "", 5, 10, "EXTRA", 1, "2020-02-02", 1);
            m_Database.Insert("[Client Ref Codes]", 2, "Client A", "iVAT", "P1", "M1-0002", "KEY2", "2020-01-01", 1, "2021-01-01", 5, 10, System.DBNull.Value, 1, "2020-02-02", 0);
            m_Database.Insert("[Client Ref Codes]", 3, "Client B", "iVAT", "P1", "M2-0001", "KEY3", "2020-01-01", 0, "", 5, 10, "", 1, "2020-02-02", 0);
            SheriffDataModule module = new SheriffDataModule(m_Database.ConnectionString);

            ReferenceCodeInfo code = module.GetReferenceCode("M1-0001");
            // DateStarted comes back as the text that was stored.
            Assert.Equal(new object[] { 1, "Client A", "KEY1", "2020-01-01", 5, "EXTRA", 1 }, new object[] { code.ID, code.ClientName, code.ClientLicenceKey, code.DateStarted, code.UsersLimit, code.ExtraKey, code.AdminUser });
            // An unknown code gives null.
            Assert.Null(module.GetReferenceCode("M9-0001"));

            // Only the two M1 rows match; the null extra key of the second comes back as an empty
            // string, and sorting removes any dependence on the module's order.
            Assert.Equal(new[] { "M1-0001/EXTRA", "M1-0002/" }, module.GetReferenceCodes("M1").Select(c => c.ReferenceCode + "/" + c.ExtraKey).OrderBy(s => s));
        }
    }
}
