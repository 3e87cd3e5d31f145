/*
 * Writes stock in/out records to one SQL Server table as a single batch, and can first remove rows
 * whose iostock_time lies in a date range. BatchInsert puts the optional range delete ahead of one
 * insert per record and sends the list through one SqlHelper call. DeleteDatasByDate runs only the
 * delete. Dates go into the SQL text as "yyyy-MM-dd HH:mm:ss".
 */
using Biz.FenvoRa.BO.InOutStock;
using Biz.FenvoRa.DAL.Common;
using Biz.FenvoRa.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Biz.FenvoRa
{
    namespace APP.InOutStock
    {
        public class InOutStockApp
        {
            /// <summary>
            /// {0} is the table, {1} and {2} are the inclusive start and end times.
            /// </summary>
            private const string DELETE_SQL_BY_DATE = "DELETE FROM [{0}] WHERE [iostock_time] >= '{1}' AND [iostock_time] <= '{2}' ";

            /// <summary>
            /// 插入数据；给出时间段时，先在同一事务中删除该时间段内已存在的数据
            /// </summary>
            public bool BatchInsert(
                IList<BoInOutStock> main, DateTime? start = null, DateTime? end = null)
            {
                List<BatchSql4MSSQL> batch_sqls = new List<BatchSql4MSSQL>();
                // The delete runs only when both bounds are given. Because it comes first in the
                // list, the new rows are not removed by it.
                if (start.HasValue && end.HasValue)
                    batch_sqls.Add(new BatchSql4MSSQL { SqlString = string.Format(DELETE_SQL_BY_DATE, BoInOutStock.TABLE_NAME,
                        start.Value.ToString("yyyy-MM-dd HH:mm:ss"), end.Value.ToString("yyyy-MM-dd HH:mm:ss")) });

                SQLBuilder sqlbuilder_main = new SQLBuilder(BoInOutStock.TABLE_NAME, null);
                List<BatchSql4MSSQL> batch_sqls4main = main.Select(c =>
                   sqlbuilder_main.InsertBuilder<BoInOutStock>(c)
                  ).ToList<BatchSql4MSSQL>();
                batch_sqls.AddRange(batch_sqls4main);

              


                SqlHelper db = new SqlHelper();
                int count = db.BatchExecuteNonQuery4MSSQL(batch_sqls);

                // The threshold counts only the inserts. For example, 4 records need a count of at
                // least 4.
                if (count >= (main.Count))
                    return true;
                else
                    return false;
            }


            public Boolean DeleteDatasByDate(DateTime start, DateTime end)
            {
                string sql4delete = string.Format(DELETE_SQL_BY_DATE,
                    BoInOutStock.TABLE_NAME,
                    start.ToString("yyyy-MM-dd HH:mm:ss"),
                    end.ToString("yyyy-MM-dd HH:mm:ss")
                 
                    );

                SqlHelper db = new SqlHelper();
                int count = db.ExecuteNonQuery(sql4delete);

                // A count of 0, meaning nothing in range, is still reported as success.
                if (count >= 0)
                    return true;
                else
                    return false;

            }

        }
    }
}
