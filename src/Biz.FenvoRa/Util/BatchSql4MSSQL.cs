using System.Data.SqlClient;

namespace Biz.FenvoRa.Util
{
    /// <summary>
    /// 批量执行的一条SQL语句及其参数。
    /// </summary>
    public class BatchSql4MSSQL
    {
        /// <summary>
        /// Gets or sets the SQL string.
        /// </summary>
        /// <value>The SQL string.</value>
        public string SqlString { get; set; }

        /// <summary>
        /// Gets or sets the SQL parameters.
        /// </summary>
        /// <value>The SQL parameters.</value>
        public SqlParameter[] SqlParams { get; set; }
    }
}
