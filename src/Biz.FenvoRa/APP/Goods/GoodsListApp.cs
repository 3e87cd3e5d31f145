/*
 * Inserts goods and their product rows as one batch: one insert statement per good, then one per
 * product, all passed to a single SqlHelper call. Nothing is deleted first.
 */
using Biz.FenvoRa.BO.Goods;
using Biz.FenvoRa.DAL.Common;
using Biz.FenvoRa.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Biz.FenvoRa
{
    namespace APP.Goods
    {
        public class GoodsListApp
        {

            public bool BatchInsert(
                IList<BoGood> main,
                IList<BoProduct> line1)
            {
                List<BatchSql4MSSQL> batch_sqls = new List<BatchSql4MSSQL>();

               
                SQLBuilder sqlbuilder_main = new SQLBuilder(BoGood.TABLE_NAME, null);
                List<BatchSql4MSSQL> batch_sqls4main = main.Select(c =>
                   sqlbuilder_main.InsertBuilder<BoGood>(c)
                  ).ToList<BatchSql4MSSQL>();
                batch_sqls.AddRange(batch_sqls4main);



                SQLBuilder sqlbuilder_line1 = new SQLBuilder(BoProduct.TABLE_NAME, null);
                List<BatchSql4MSSQL> batch_sqls4line1 = line1.Select(c =>
                   sqlbuilder_line1.InsertBuilder<BoProduct>(c)
                  ).ToList<BatchSql4MSSQL>();
                batch_sqls.AddRange(batch_sqls4line1);


                SqlHelper db = new SqlHelper();
                int count = db.BatchExecuteNonQuery4MSSQL(batch_sqls);

                // True when the count reaches the total number of inserts. For example, 2 goods
                // with 10 products need at least 12, and two empty lists need 0.
                if (count >= (main.Count + line1.Count))
                    return true;
                else
                    return false;
            }

        }
    }
}
