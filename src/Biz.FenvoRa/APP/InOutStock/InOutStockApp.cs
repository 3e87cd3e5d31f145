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

            public bool BatchInsert(
                IList<BoInOutStock> main)
            {
                List<BatchSql4MSSQL> batch_sqls = new List<BatchSql4MSSQL>();


                SQLBuilder sqlbuilder_main = new SQLBuilder(BoInOutStock.TABLE_NAME, null);
                List<BatchSql4MSSQL> batch_sqls4main = main.Select(c =>
                   sqlbuilder_main.InsertBuilder<BoInOutStock>(c)
                  ).ToList<BatchSql4MSSQL>();
                batch_sqls.AddRange(batch_sqls4main);

              


                SqlHelper db = new SqlHelper();
                int count = db.BatchExecuteNonQuery4MSSQL(batch_sqls);

                if (count >= (main.Count))
                    return true;
                else
                    return false;
            }


            public Boolean DeleteDatasByDate(DateTime start, DateTime end)
            {
                string __base_sql = "DELETE FROM [{0}] WHERE [iostock_time] >= '{1}' AND [iostock_time] <= '{2}' ";
                string sql4delete = string.Format(__base_sql,
                    BoInOutStock.TABLE_NAME,
                    start.ToString("yyyy-MM-dd HH:mm:ss"),
                    end.ToString("yyyy-MM-dd HH:mm:ss")
                 
                    );

                SqlHelper db = new SqlHelper();
                int count = db.ExecuteNonQuery(sql4delete);

                if (count >= 0)
                    return true;
                else
                    return false;

            }

        }
    }
}
