/*
 * Builds parameterized SQL Server INSERT and UPDATE statements for one table, using the column
 * list read from the V_FIELD_DICT view. The constructor queries that view once and keeps column
 * name/type pairs. InsertBuilder and UpdateBuilder then match each column to a same-named public
 * property of the passed object through reflection. Each returns a BatchSql4MSSQL holding the SQL
 * text and its parameter array. Columns with no matching property, or whose property value is
 * null, are sent as DBNull.Value. The stored type names play no part in building either statement.
 */
using Biz.FenvoRa.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Biz.FenvoRa.DAL.Common
{
    /// <summary>
    /// 生成sql
    /// </summary>
    public class SQLBuilder
    {
        /// <summary>
        /// 表名
        /// </summary>
        public string TableName { get; private set; }

        /// <summary>
        /// 表主键
        /// </summary>
        public string PrimaryKeyColumnName { get; private set; }

        /// <summary>
        /// 数据表字段 Key 字段名，Value 字段类型
        /// </summary>
        public List<KeyValuePair<String, String>> DataBaseColumns { get; private set; }

        /// <summary>
        /// The primary key is kept only when it is not blank; otherwise PrimaryKeyColumnName stays
        /// null and UpdateBuilder adds no key condition. Because the column lookup runs here,
        /// constructing a builder queries the database and throws when the table has no entries in
        /// the view.
        /// </summary>
        public SQLBuilder(string TableName,string PrimaryKeyColumn = null)
        {
            this.TableName = TableName;
            if (!string.IsNullOrWhiteSpace(PrimaryKeyColumn))
            {
                this.PrimaryKeyColumnName = PrimaryKeyColumn;

            }
            GetDBColumns();
        }

        /// <summary>
        /// 获取表字段信息
        /// </summary>
        private void GetDBColumns()
        {
            string sqlCmd = "select * from [V_FIELD_DICT] where TableName = @TableName ";
            SqlHelper sqlHelper = new SqlHelper();
            SqlParameter tableNameParam = new SqlParameter("@TableName", (object)TableName ?? DBNull.Value);
            DataTable table = sqlHelper.GetDataTable(sqlCmd, new SqlParameter[] { tableNameParam });
            // Throwing on zero rows guarantees DataBaseColumns is non-empty afterwards, which the
            // seedless Aggregate calls in both builders rely on, since Aggregate without a seed
            // throws on an empty sequence.
            if (table.Rows.Count > 0)
            {
                this.DataBaseColumns = table.Rows.Cast<DataRow>().Select(c => new KeyValuePair<string, string>(c["ColumnName"].ToString(), c["TypeName"].ToString())).ToList();
            }
            else
                throw new Exception(string.Format("找不到表[{0}]的结构！", TableName));
        }

        /// <summary>
        /// 生成插入sql
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public BatchSql4MSSQL InsertBuilder<T>(T t)
        {
            BatchSql4MSSQL batchSql = new BatchSql4MSSQL();

            // For columns Id and Name this becomes "INSERT INTO [Orders](Id,Name)
            // VALUES(@Id,@Name);", with one parameter per column in the same order.
            string sqlStr = @"INSERT INTO [{0}]({1}) VALUES({2});";

            string sqlColumns = DataBaseColumns.Select(c => c.Key).Aggregate((joined, current) => joined + "," + current); //数据字段

            var _paramColumns = DataBaseColumns.Select(c => "@" + c.Key); //参数形式数据字段

            string paramColumns = _paramColumns.Aggregate((joined, current) => joined + "," + current);

            List<SqlParameter> sqlParams = new List<SqlParameter>();
            // The joined column string is split back apart, so parameters are created in the same
            // order as the column list.
            string[] colstr = sqlColumns.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < colstr.Length; i++)
            {
                string col = colstr[i];
                SqlParameter sqlParam = new SqlParameter();
                sqlParam.ParameterName = _paramColumns.Where(c => c == "@" + col).FirstOrDefault();
                // Properties are taken from the runtime type of t, not from T, and names must
                // match exactly including case; a null t throws here.
                if (t.GetType().GetProperties().Where(c => c.Name.Equals(col)).Count() > 0)
                {
                    var val = t.GetType().GetProperties().Where(c => c.Name.Equals(col)).FirstOrDefault().GetValue(t, null);

                    if (val == null)
                    {
                        sqlParam.Value = DBNull.Value;
                    }
                    else
                        sqlParam.Value = val;
                }
                else
                    sqlParam.Value = DBNull.Value;

                sqlParams.Add(sqlParam);
            }


            batchSql.SqlString = string.Format(sqlStr, TableName, sqlColumns, paramColumns);
            batchSql.SqlParams = sqlParams.ToArray();

            return batchSql;
        }
        /// <summary>
        /// 生成更新sql
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="SecondPrimaryKeyColumn"></param>
        /// <returns></returns>
        public BatchSql4MSSQL UpdateBuilder<T>(T t, string SecondPrimaryKeyColumn = null, object SecondPrimaryKeyColumnValue = null)
        {
            BatchSql4MSSQL batch = new BatchSql4MSSQL();

            // "WHERE 1 = 1" lets each key condition be appended as " AND ..." without checking
            // whether it is the first; with no primary key and no second key column the statement
            // updates every row of the table.
            string sqlStr = @"UPDATE [{0}] SET {1} WHERE 1 = 1 {2};";

            // Every column, the primary key included, goes into the SET clause, e.g. "Id = @Id ,
            // Name = @Name".
            var _paramColumns = DataBaseColumns.Select(c => c.Key + " = " + "@" + c.Key).ToList(); //参数形式数据字段
            string paramColumns = _paramColumns.Aggregate((a, c) => a + " , " + c);

            var _colstr = DataBaseColumns.Select(c => c.Key).ToList(); //字符串形式数据字段
            IEnumerable<string> _paramcolumns = _colstr.Select(c => "@" + c);
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            foreach (string col in _colstr)
            {
                SqlParameter sqlParam = new SqlParameter();
                sqlParam.ParameterName = _paramcolumns.Where(c => c == "@" + col).FirstOrDefault();
                if (t.GetType().GetProperties().Where(c => c.Name.Equals(col)).Count() > 0)
                {
                    var val = t.GetType().GetProperties().Where(c => c.Name.Equals(col)).FirstOrDefault().GetValue(t, null);

                    if (val == null)
                    {
                        sqlParam.Value = DBNull.Value;
                    }
                    else
                        sqlParam.Value = val;
                }
                else
                    sqlParam.Value = DBNull.Value;

                sqlParams.Add(sqlParam);
            }
            
            StringBuilder sb = new StringBuilder("");

            #region 处理过程
            if (!string.IsNullOrWhiteSpace(PrimaryKeyColumnName))
            {
                sb.Append(" AND ");
                // The key value is read from the property with the key column's name; if T has no
                // such property, FirstOrDefault yields null and GetValue throws.
                sb.Append(string.Format(" {0} = @{0} ", PrimaryKeyColumnName));

                //添加参数
                var val = t.GetType().GetProperties().Where(c => c.Name.Equals(PrimaryKeyColumnName)).FirstOrDefault().GetValue(t, null);
                SqlParameter sqlParam = new SqlParameter();
                sqlParam.ParameterName = "@" + PrimaryKeyColumnName;
                if (val == null)
                {
                    sqlParam.Value = DBNull.Value;
                }
                else
                    sqlParam.Value = val;

                //主键已在字段中时，参数已添加
                if (!sqlParams.Any(c => c.ParameterName == sqlParam.ParameterName))
                    sqlParams.Add(sqlParam);
            }

            if (!string.IsNullOrEmpty(SecondPrimaryKeyColumn))
            {
                // The "@old_" prefix keeps this parameter distinct from the same column's SET
                // parameter, so a row can be matched on its previous value while that column is
                // set to a new one; column Code gives " Code = @old_Code ".
                string prefix = "@old_";

                sb.Append(" AND ");
                sb.Append(string.Format(" {0} = {1}{0} ", SecondPrimaryKeyColumn, prefix));

                SqlParameter sqlParam = new SqlParameter();
                sqlParam.ParameterName = prefix + SecondPrimaryKeyColumn;
                if (SecondPrimaryKeyColumnValue == null)
                {
                    sqlParam.Value = DBNull.Value;
                }
                else
                    sqlParam.Value = SecondPrimaryKeyColumnValue;

                // This parameter is added without a duplicate check, unlike the primary key
                // parameter above.
                sqlParams.Add(sqlParam);
            }

            #endregion

            batch.SqlString = string.Format(sqlStr, TableName, paramColumns, sb.ToString());
            batch.SqlParams = sqlParams.ToArray();
            return batch;
        }

    }
}
