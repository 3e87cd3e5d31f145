/*
 * Runs three queries against the database, each over a start and end time window. One checks
 * inventory through the stored procedure U_PROC_CHECK_U8_INVENTORY. One creates a document through
 * U_PROC_CREATE_U8_SALES_OUT_STOCK and turns its status row into a result or an exception. One
 * lists the branch codes that had stock movements or returns in the window. Each method creates
 * its own SqlHelper and rethrows any exception, and the class keeps no state, so the methods can
 * be called in any order.
 */
using Biz.FenvoRa.Util;
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Biz.FenvoRa.APP.U8Entry
{
    /// <summary>
    /// Class U8EntryApp.
    /// </summary>
    public class U8EntryApp
    {
        /// <summary>
        /// Checks the shop ex inventory was created in u8.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <returns>DataTable.</returns>
        public DataTable CheckShopExInventoryWasCreatedInU8(DateTime start, DateTime end)
        {
            try
            {
                // Both bounds are written into the text as quoted "yyyy-MM-dd HH:mm:ss" strings,
                // for example '2016-08-10 00:00:00'. The procedure's result set is returned
                // unchanged.
                string sql = string.Format("EXEC U_PROC_CHECK_U8_INVENTORY '{0}', '{1}' ", start.ToString("yyyy-MM-dd HH:mm:ss"), end.ToString("yyyy-MM-dd HH:mm:ss"));
                var sqlHelper = new SqlHelper();
                var dt = sqlHelper.GetDataTable(sql);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Creates the u8 entry.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="bizDate">The biz date.</param>
        /// <param name="shopExBranchCode">The shop ex branch code.</param>
        /// <returns>System.String.</returns>
        public string CreateU8Entry(DateTime start, DateTime end, DateTime bizDate, string shopExBranchCode)
        {
            try
            {
                string sql = "EXEC U_PROC_CREATE_U8_SALES_OUT_STOCK @start, @end, @bizDate, @branchCode ";
                // Every value is sent as a string. bizDate keeps only its date part, for example
                // "2016-08-10", and a null branch code is sent as an empty string.
                var sparms = new SqlParameter[] {
                    new SqlParameter("@start", start.ToString("yyyy-MM-dd HH:mm:ss")),
                    new SqlParameter("@end", end.ToString("yyyy-MM-dd HH:mm:ss")),
                    new SqlParameter("@bizDate", bizDate.ToString("yyyy-MM-dd")),
                    new SqlParameter("@branchCode", shopExBranchCode ?? string.Empty) };
                var sqlHelper = new SqlHelper();
                var dt = sqlHelper.GetDataTable(sql, sparms);
                // Row 0 must hold a status in column 0 and a text in column 1. Status 0 returns
                // the text, and any other status throws it as the message. An empty result, or a
                // status that is not integer text, throws before either branch is reached.
                if (Convert.ToInt32(dt.Rows[0][0].ToString()) == 0)
                {
                    return dt.Rows[0][1].ToString();
                }
                else
                {
                    throw new Exception(dt.Rows[0][1].ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 取得本次出库单涉及到的仓库。
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <returns>List&lt;System.String&gt;.</returns>
        /// <remarks>
        /// 2016.08.10
        /// 增加该方法，用于生成XML文档的时候，IF语句判断使用。
        /// </remarks>
        public List<string> GetBranches(DateTime start, DateTime end)
        {
            try
            {
                // Branch code and name pairs are collected from stock movements and from
                // after-sale items of type '退货', both with inclusive bounds. The outer distinct
                // removes duplicates across the two sources, but only by the pair, so a code with
                // two names comes back twice.
                var sql = @"
select distinct hz.branch_bn, hz.branch_name from (
select distinct branch_bn, branch_name from V_SM_MID_INOUTSTOCK_DETAIL
where iostock_date >= @start and iostock_date <= @end 
union all
select distinct branch_bn, branch_name from V_SM_MID_SALEAFTER_ITEMS
where aftersale_date >= @start and aftersale_date <= @end and aftersale_type ='退货'
) hz
";
                // Here the bounds are passed as DateTime parameters, not as formatted text.
                var sparms = new SqlParameter[] { new SqlParameter("@start", start), new SqlParameter("@end", end) };
                var sqlHelper = new SqlHelper();
                var dt = sqlHelper.GetDataTable(sql, sparms);
                // With no rows an empty list is returned, never null.
                if (dt.Rows.Count > 0)
                {
                    return dt.Rows.Cast<DataRow>().Select(c => c["branch_bn"].ToString()).ToList();
                }
                return new List<string>();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
