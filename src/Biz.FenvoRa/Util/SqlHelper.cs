/*
 * Runs SQL against the database named by the "U8" connection string, opening a new connection for
 * every call and closing it before the call returns. Queries fill a DataTable, single statements
 * return their affected-row count, and a batch runs inside one transaction that commits only when
 * every statement succeeds. No connection or transaction outlives a call, so the methods may be
 * called in any order.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace Biz.FenvoRa.Util
{
    /// <summary>
    /// 访问U8数据库（SQL Server），连接串取自配置文件的 U8 连接。
    /// </summary>
    public class SqlHelper
    {
        /// <summary>
        /// 配置文件中连接串的名称
        /// </summary>
        public const string CONNECTION_NAME = "U8";

        /// <summary>
        /// Read when the helper is constructed; ConnectionStrings gives null for a missing "U8"
        /// entry, so construction then throws NullReferenceException.
        /// </summary>
        private readonly string connectionString = ConfigurationManager.ConnectionStrings[CONNECTION_NAME].ConnectionString;

        /// <summary>
        /// 执行查询，返回结果表。
        /// </summary>
        /// <param name="sql">The SQL.</param>
        /// <returns>DataTable.</returns>
        public DataTable GetDataTable(string sql)
        {
            // Null stands for "no parameters" and is skipped by the overload below.
            return GetDataTable(sql, null);
        }

        /// <summary>
        /// 执行带参数的查询，返回结果表。
        /// </summary>
        /// <param name="sql">The SQL.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>DataTable.</returns>
        public DataTable GetDataTable(string sql, SqlParameter[] parameters)
        {
            using (var conn = new SqlConnection(connectionString))
            using (var cmd = new SqlCommand(sql, conn))
            {
                if (parameters != null) cmd.Parameters.AddRange(parameters);
                var dt = new DataTable();
                // Fill opens a closed connection itself and closes it again afterwards, which is
                // why no Open call comes first here.
                new SqlDataAdapter(cmd).Fill(dt);
                // Detaches the caller's SqlParameter objects from this command, so the same array
                // can be added to another command; a parameter still owned by a collection throws
                // when added to a second one.
                cmd.Parameters.Clear();
                return dt;
            }
        }

        /// <summary>
        /// 执行语句，返回影响的行数。
        /// </summary>
        /// <param name="sql">The SQL.</param>
        /// <returns>System.Int32.</returns>
        public int ExecuteNonQuery(string sql)
        {
            using (var conn = new SqlConnection(connectionString))
            using (var cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 在一个事务中执行全部语句，返回影响的总行数；任一语句失败则回滚并抛出异常。
        /// </summary>
        /// <param name="batchSqls">The batch SQLs.</param>
        /// <returns>System.Int32.</returns>
        public int BatchExecuteNonQuery4MSSQL(List<BatchSql4MSSQL> batchSqls)
        {
            using (var conn = new SqlConnection(connectionString))
            {
                conn.Open();
                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        // Sums the rows reported by each statement; statements affecting 2, 0 and
                        // 5 rows return 7, and an empty list commits nothing and returns 0.
                        int count = 0;
                        foreach (var batchSql in batchSqls)
                        {
                            // Every command must carry tran, because SqlClient rejects a command
                            // on a connection with a pending local transaction unless the command
                            // references that transaction.
                            using (var cmd = new SqlCommand(batchSql.SqlString, conn, tran))
                            {
                                if (batchSql.SqlParams != null) cmd.Parameters.AddRange(batchSql.SqlParams);
                                count += cmd.ExecuteNonQuery();
                                cmd.Parameters.Clear();
                            }
                        }
                        tran.Commit();
                        return count;
                    }
                    catch
                    {
                        // Undoes every statement already run in this batch, then rethrows the
                        // original exception unchanged to the caller.
                        tran.Rollback();
                        throw;
                    }
                }
            }
        }
    }
}
