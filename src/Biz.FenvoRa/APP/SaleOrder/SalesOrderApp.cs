/*
 * Inserts sales orders and their item rows as one batch: one insert statement per order, then one
 * per item, sent through a single SqlHelper call. Existing rows are not removed first.
 */
using Biz.FenvoRa.BO.SaleOrder;
using Biz.FenvoRa.DAL.Common;
using Biz.FenvoRa.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Biz.FenvoRa
{
    namespace APP.SaleOrder
    {
        public class SalesOrderApp
        {

            public bool BatchInsert(
                IList<BoSaleOrder> main,
                IList<BoSaleOrderItem> line1)
            {
                List<BatchSql4MSSQL> batch_sqls = new List<BatchSql4MSSQL>();

               
                SQLBuilder sqlbuilder_main = new SQLBuilder(BoSaleOrder.TABLE_NAME, null);
                List<BatchSql4MSSQL> batch_sqls4main = main.Select(c =>
                   sqlbuilder_main.InsertBuilder<BoSaleOrder>(c)
                  ).ToList<BatchSql4MSSQL>();
                batch_sqls.AddRange(batch_sqls4main);



                SQLBuilder sqlbuilder_line1 = new SQLBuilder(BoSaleOrderItem.TABLE_NAME, null);
                List<BatchSql4MSSQL> batch_sqls4line1 = line1.Select(c =>
                   sqlbuilder_line1.InsertBuilder<BoSaleOrderItem>(c)
                  ).ToList<BatchSql4MSSQL>();
                batch_sqls.AddRange(batch_sqls4line1);


                SqlHelper db = new SqlHelper();
                int count = db.BatchExecuteNonQuery4MSSQL(batch_sqls);

                // Success needs at least one counted row per insert. For example, 5 orders with 7
                // items need 12, and empty lists need 0.
                if (count >= (main.Count + line1.Count))
                    return true;
                else
                    return false;
            }

        }
    }
}
