using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace DRAREREX.Misc
{
    /// <summary>
    /// Преобразования строк соединения.
    /// </summary>
    public static class DRAREREXConnectionStringUtils
    {
        /// <summary>
        /// Строку соединения OLE DB (Provider=SQLOLEDB;...) переводит в форму SqlClient: ключи, которые понимает
        /// SqlClient, переносятся, остальные (Provider и прочие ключи только OLE DB) отбрасываются.
        /// </summary>
        public static string Oledb2Sql(string oledbConnectionString)
        {
            var oledb = new DbConnectionStringBuilder { ConnectionString = oledbConnectionString };
            var sql = new SqlConnectionStringBuilder();
            foreach (string key in oledb.Keys)
            {
                try
                {
                    sql[key] = oledb[key];
                }
                catch (ArgumentException)
                {
                }
            }
            return sql.ConnectionString;
        }
    }
}
