// Stand-in for the maker's Perfect.Data.Helper.SqlHelper and the vendor's licence database behind
// it (SQL Server, which is not here). It always refuses: Check gives false, Open and ExecuteNonQuery
// a refusal text, ExecuteReader null. The connection text it is given is never read or decoded.
using System.Data.SqlClient;

namespace Perfect.Data.Helper
{
    public class SqlHelper
    {
        private const string m_Refusal = "Không kết nối được cơ sở dữ liệu bản quyền.";

        public SqlHelper(string connection, string key, bool encrypted)
        {
        }

        public bool Check(bool encrypted)
        {
            return false;
        }

        public string Open()
        {
            return m_Refusal;
        }

        public void Close()
        {
        }

        public SqlDataReader ExecuteReader(string procedure, string[] names, object[] values)
        {
            return null;
        }

        public string ExecuteNonQuery(string procedure, string[] names, object[] values)
        {
            return m_Refusal;
        }
    }
}
