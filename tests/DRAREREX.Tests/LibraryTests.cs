/*
 * Converting an OLE DB connection string for SqlClient drops Provider and Auto Translate, turns
 * Integrated Security=SSPI into True and keeps the rest in order.
 */
using DRAREREX.Misc;
using Xunit;

namespace DRAREREX.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void Oledb2SqlKeepsTheSqlClientKeysAndDropsTheOleDbOnes()
        {
            Assert.Equal("Data Source=127.0.0.1;Initial Catalog=MonitorSSTV;Integrated Security=True;User ID=sa;Password=p",
                DRAREREXConnectionStringUtils.Oledb2Sql("Provider=SQLOLEDB.1;Data Source=127.0.0.1;Initial Catalog=MonitorSSTV;Integrated Security=SSPI;User ID=sa;Password=p;Auto Translate=True"));
        }
    }
}
