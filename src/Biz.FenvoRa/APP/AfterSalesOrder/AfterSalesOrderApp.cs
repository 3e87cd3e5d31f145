/*
 * Writes after-sales orders and their item rows to two SQL Server tables as one batch of
 * statements, and can first clear rows whose aftersale_time falls in a date range. BatchInsert
 * builds the statement list in a fixed order: the optional range delete first, then one insert per
 * order, then one insert per item. It sends the whole list through a single SqlHelper call.
 * DeleteDatasByDate runs the same two deletes on their own. Both methods write the dates into the
 * SQL text as "yyyy-MM-dd HH:mm:ss".
 */
using Biz.FenvoRa.BO.AfterSalesOrder;
using Biz.FenvoRa.DAL.Common;
using Biz.FenvoRa.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Biz.FenvoRa
{
    namespace APP.AfterSalesOrder
    {
        public class AfterSalesOrderApp
        {
            /// <summary>
            /// Takes {0} as the order table, {1} and {2} as inclusive time bounds and {3} as the
            /// item table. It deletes items whose system_id belongs to an order in range, so it
            /// must run before the order delete: if the orders were gone first, the subquery would
            /// match nothing and the items would stay.
            /// </summary>
            private const string DELETE_SQL4MAIN_BY_DATE = "DELETE FROM [{3}] WHERE [system_id] in (SELECT [system_id] from [{0}] WHERE [aftersale_time] >= '{1}' AND [aftersale_time] <= '{2}' ); ";
            /// <summary>
            /// Despite its name, this deletes from the order table ({0}), because it is formatted
            /// in the same string.Format call as the statement above and shares its placeholder
            /// numbers.
            /// </summary>
            private const string DELETE_SQL4LINE1_BY_DATE = "DELETE FROM [{0}] WHERE [aftersale_time] >= '{1}' AND [aftersale_time] <= '{2}'; ";

            /// <summary>
            /// 插入数据；给出时间段时，先在同一事务中删除该时间段内已存在的数据
            /// </summary>
            public bool BatchInsert(
                IList<BoAfterSalesOrder> main,
                IList<BoAfterSalesOrderItem> line1, DateTime? start = null, DateTime? end = null)
            {
                List<BatchSql4MSSQL> batch_sqls = new List<BatchSql4MSSQL>();
                // Both bounds are required. With only one given, no delete runs and the rows are
                // simply appended.
                if (start.HasValue && end.HasValue)
                    batch_sqls.Add(new BatchSql4MSSQL { SqlString = string.Format(DELETE_SQL4MAIN_BY_DATE + "\r\n" + DELETE_SQL4LINE1_BY_DATE, BoAfterSalesOrder.TABLE_NAME,
                        start.Value.ToString("yyyy-MM-dd HH:mm:ss"), end.Value.ToString("yyyy-MM-dd HH:mm:ss"), BoAfterSalesOrderItem.TABLE_NAME) });
               
                SQLBuilder sqlbuilder_main = new SQLBuilder(BoAfterSalesOrder.TABLE_NAME, null);
                // The inserts follow the delete in the list, so newly inserted rows in the range
                // are not removed by it.
                List<BatchSql4MSSQL> batch_sqls4main = main.Select(c =>
                   sqlbuilder_main.InsertBuilder<BoAfterSalesOrder>(c)
                  ).ToList<BatchSql4MSSQL>();
                batch_sqls.AddRange(batch_sqls4main);



                SQLBuilder sqlbuilder_line1 = new SQLBuilder(BoAfterSalesOrderItem.TABLE_NAME, null);
                List<BatchSql4MSSQL> batch_sqls4line1 = line1.Select(c =>
                   sqlbuilder_line1.InsertBuilder<BoAfterSalesOrderItem>(c)
                  ).ToList<BatchSql4MSSQL>();
                batch_sqls.AddRange(batch_sqls4line1);


                SqlHelper db = new SqlHelper();
                int count = db.BatchExecuteNonQuery4MSSQL(batch_sqls);

                // Success needs a count of at least one per insert: for example, 3 orders and 5
                // items need 8. With both lists empty the threshold is 0.
                if (count >= (main.Count + line1.Count))
                    return true;
                else
                    return false;
            }

            public Boolean DeleteDatasByDate(DateTime start, DateTime end)
            {
                string sql4delete = string.Format(DELETE_SQL4MAIN_BY_DATE + "\r\n" + DELETE_SQL4LINE1_BY_DATE,
                    BoAfterSalesOrder.TABLE_NAME,
                    start.ToString("yyyy-MM-dd HH:mm:ss"),
                    end.ToString("yyyy-MM-dd HH:mm:ss"),
                    BoAfterSalesOrderItem.TABLE_NAME
                    );

                SqlHelper db = new SqlHelper();
                int count = db.ExecuteNonQuery(sql4delete);

                // Any non-negative count means success, including 0 when nothing matched the
                // range.
                if (count >= 0)
                    return true;
                else
                    return false;

            }

        }
    }
}
