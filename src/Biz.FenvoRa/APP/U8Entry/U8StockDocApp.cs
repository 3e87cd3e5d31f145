/*
 * Reads U8 and ShopEx reference rows by document type, and lists U8 stock document lines within a
 * date window. Each line is split into synced and not-yet-synced, judged against the sync log
 * table MID_DATA_SYNC_INFO. The three search methods share one query shape and differ only in the
 * source view (V_RdRecords01, 08 or 09) and the cObjectType code used in the join ('01', '08',
 * '09'). Each search builds SQL text, runs it through a new SqlHelper and converts the table into
 * BoU8StockDoc objects. New log entries are written by UpdateU8Enttry through U8SyncDataInfoApp.
 */
using Biz.FenvoRa.BO.U8Entry;
using Biz.FenvoRa.JsonNetExtend;
using Biz.FenvoRa.Util;
using NLog;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Biz.FenvoRa.APP.U8Entry
{
    public class U8StockDocApp
    {
        /// <summary>
        /// 获取ShopEx品牌参照表数据，用于在U8中根据此数据查询库存量，再根据ShopEx中的库存量，进行削减。
        /// 在进行ShopEx的删减库存量的同步的时候，必须排除成品的入库（成品第一次批发入库（手工单据）是不必删减RDS的）。
        /// </summary>
        /// <returns>DataTable.</returns>
        /// <remarks>
        /// 2016.08.18
        /// 增加入库单据类型cObjectType，取数据的时候，也对单据类型进行细分，以便于更好的识别单据在U8中存储记录的表是哪个。
        /// 数据入库过程：U8 -->  Windows Server Manager(自动同步任务投送)   --> kettle（数据转换） --> Shopex[ERP] 
        /// </remarks>
        public DataTable GetU8ShopExReferenceData(string DocType)
        {
            // A null DocType becomes an empty string. Each single quote is doubled so the value
            // stays inside the literal, for example a'b becomes a''b. "1 = 1" has no effect on the
            // filter.
            string sql = string.Format("select * from [MID_BASIC_DATA_REF] where 1 = 1 AND DocType = '{0}' ", (DocType ?? string.Empty).Replace("'", "''"));
            var sqlHelper = new SqlHelper();
            var dt = sqlHelper.GetDataTable(sql);
            return dt;
        }

        /// <summary>
        /// 取指定时间范围内，已经同步过和未同步过的采购单。
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="SyncFinished">if set to <c>true</c> [sync finished].</param>
        /// <returns>DataTable.</returns>
        /// <remarks>
        /// 2016.08.19
        /// 根据未同步和已经同步两种情况下，进行不同的查询；
        /// </remarks>
        public IList<BoU8StockDoc> SearchPurchase(DateTime start, DateTime end, bool SyncFinished)
        {
            try
            {
                // Both branches below assign this, so the empty default is never used.
                string stockDocSql = string.Empty;
                // A stock line is matched to a log row by ID, AutoID and cCode plus the type '01'.
                // "Synced" means that log row has ShopExBackFlag 'Y'.
                if (!SyncFinished)
                {/*//////////   未同步的情况下，语句                   */
                    // The left join keeps lines with no log row, or with a flag other than 'Y'. A
                    // matched row whose flag is NULL fails both `<> 'Y'` and `= 'Y'`, so that line
                    // appears in neither query. Grouping by every selected column sums iQuantity
                    // per line; for example, rows of 3 and 2 for one AutoID give 5.
                    stockDocSql = @"select r.ID, r.cCode, cWhCode, cVenCode, cVenName, r.dDate, r.AutoID, cInvCode,	cInvName, SUM(iQuantity) as iQuantity, 
r.ShopExGoodsBN, r.ShopExGoodsName, r.ShopExBrand, r.ShopExBarcode from V_RdRecords01 r
left join MID_DATA_SYNC_INFO sync on sync.cRef1 = r.ID AND sync.cRef2 = r.AutoID AND sync.U8BlueEntryCode = r.cCode AND sync.cObjectType = '01'
where((sync.cRef1 is null AND sync.cRef2 is null AND sync.U8BlueEntryCode is null) OR sync.ShopExBackFlag <> 'Y' )
AND (r.dDate >= '{0}' AND  r.dDate <= '{1}')
group by r.ID, r.cCode, cWhCode, cVenCode, cVenName, r.dDate, r.AutoID, cInvCode, cInvName, r.ShopExGoodsBN, r.ShopExGoodsName, r.ShopExBrand, r.ShopExBarcode";
                }
                else
                {
                    // 已经同步的语句
                    stockDocSql = @"select r.ID, r.cCode, cWhCode, cVenCode, cVenName, r.dDate, r.AutoID, cInvCode,	cInvName, SUM(iQuantity) as iQuantity ,
r.ShopExGoodsBN, r.ShopExGoodsName, r.ShopExBrand, r.ShopExBarcode from V_RdRecords01 r
left join MID_DATA_SYNC_INFO sync on sync.cRef1 = r.ID AND sync.cRef2 = r.AutoID AND sync.U8BlueEntryCode = r.cCode AND sync.cObjectType = '01'
where sync.ShopExBackFlag = 'Y' 
AND (r.dDate >= '{0}' AND  r.dDate <= '{1}')
group by r.ID, r.cCode, cWhCode, cVenCode, cVenName, r.dDate, r.AutoID, cInvCode, cInvName, r.ShopExGoodsBN, r.ShopExGoodsName, r.ShopExBrand, r.ShopExBarcode";

                }
                
                // Fills {0} and {1} with "yyyy-MM-dd HH:mm:ss" text. Both bounds are inclusive on
                // dDate.
                string sql = string.Format(stockDocSql, start.ToString("yyyy-MM-dd HH:mm:ss"), end.ToString("yyyy-MM-dd HH:mm:ss"));
                var sqlHelper = new SqlHelper();
                var dt = sqlHelper.GetDataTable(sql);
                // Turns the result rows into BoU8StockDoc objects with the generic
                // DataSetConvertor.
                return new DataSetConvertor<BoU8StockDoc>().ConvertToModel(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 取指定时间范围内，已经同步过和未同步过的其他入库单-批发退回
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="SyncFinished">if set to <c>true</c> [sync finished].</param>
        /// <returns>DataTable.</returns>
        /// <remarks>
        /// 2016.08.19
        /// 根据未同步和已经同步两种情况下，进行不同的查询；
        /// </remarks>
        public IList<BoU8StockDoc> SearchOtherInStock(DateTime start, DateTime end, bool SyncFinished)
        {
            try
            {
                string stockDocSql = string.Empty;
                // Same split as SearchPurchase, but the rows come from V_RdRecords08 and are
                // matched to log type '08'.
                if (!SyncFinished)
                {/*//////////   未同步的情况下，语句                   */
                    stockDocSql = @"select r.ID, r.cCode, cWhCode, cVenCode, cVenName, r.dDate, r.AutoID, cInvCode,	cInvName, SUM(iQuantity) as iQuantity, 
r.ShopExGoodsBN, r.ShopExGoodsName, r.ShopExBrand, r.ShopExBarcode from V_RdRecords08 r
left join MID_DATA_SYNC_INFO sync on sync.cRef1 = r.ID AND sync.cRef2 = r.AutoID AND sync.U8BlueEntryCode = r.cCode AND sync.cObjectType = '08'
where((sync.cRef1 is null AND sync.cRef2 is null AND sync.U8BlueEntryCode is null) OR sync.ShopExBackFlag <> 'Y' )
AND (r.dDate >= '{0}' AND  r.dDate <= '{1}')
group by r.ID, r.cCode, cWhCode, cVenCode, cVenName, r.dDate, r.AutoID, cInvCode, cInvName, r.ShopExGoodsBN, r.ShopExGoodsName, r.ShopExBrand, r.ShopExBarcode";
                }
                else
                {
                    // 已经同步的语句
                    stockDocSql = @"select r.ID, r.cCode, cWhCode, cVenCode, cVenName, r.dDate, r.AutoID, cInvCode,	cInvName, SUM(iQuantity) as iQuantity ,
r.ShopExGoodsBN, r.ShopExGoodsName, r.ShopExBrand, r.ShopExBarcode from V_RdRecords08 r
left join MID_DATA_SYNC_INFO sync on sync.cRef1 = r.ID AND sync.cRef2 = r.AutoID AND sync.U8BlueEntryCode = r.cCode AND sync.cObjectType = '08'
where sync.ShopExBackFlag = 'Y' 
AND (r.dDate >= '{0}' AND  r.dDate <= '{1}')
group by r.ID, r.cCode, cWhCode, cVenCode, cVenName, r.dDate, r.AutoID, cInvCode, cInvName, r.ShopExGoodsBN, r.ShopExGoodsName, r.ShopExBrand, r.ShopExBarcode";
                }
                
                // Fills the same two inclusive date placeholders as in SearchPurchase.
                string sql = string.Format(stockDocSql, start.ToString("yyyy-MM-dd HH:mm:ss"), end.ToString("yyyy-MM-dd HH:mm:ss"));
                var sqlHelper = new SqlHelper();
                var dt = sqlHelper.GetDataTable(sql);
                return new DataSetConvertor<BoU8StockDoc>().ConvertToModel(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 取指定时间范围内，已经同步过和未同步过的其他出库单-其他出库
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="SyncFinished">if set to <c>true</c> [sync finished].</param>
        /// <returns>DataTable.</returns>
        /// <remarks>
        /// 2016.08.19
        /// 根据未同步和已经同步两种情况下，进行不同的查询；
        /// </remarks>
        public IList<BoU8StockDoc> SearchOtherOutStock(DateTime start, DateTime end, bool SyncFinished)
        {
            try
            {
                string stockDocSql = string.Empty;
                // Same split as SearchPurchase, but the rows come from V_RdRecords09 and are
                // matched to log type '09'.
                if (!SyncFinished)
                {/*//////////   未同步的情况下，语句                   */
                    stockDocSql = @"select r.ID, r.cCode, cWhCode, cVenCode, cVenName, r.dDate, r.AutoID, cInvCode,	cInvName, SUM(iQuantity) as iQuantity, 
r.ShopExGoodsBN, r.ShopExGoodsName, r.ShopExBrand, r.ShopExBarcode from V_RdRecords09 r
left join MID_DATA_SYNC_INFO sync on sync.cRef1 = r.ID AND sync.cRef2 = r.AutoID AND sync.U8BlueEntryCode = r.cCode AND sync.cObjectType = '09'
where((sync.cRef1 is null AND sync.cRef2 is null AND sync.U8BlueEntryCode is null) OR sync.ShopExBackFlag <> 'Y' )
AND (r.dDate >= '{0}' AND  r.dDate <= '{1}')
group by r.ID, r.cCode, cWhCode, cVenCode, cVenName, r.dDate, r.AutoID, cInvCode, cInvName, r.ShopExGoodsBN, r.ShopExGoodsName, r.ShopExBrand, r.ShopExBarcode";
                }
                else
                {
                    // 已经同步的语句
                    stockDocSql = @"select r.ID, r.cCode, cWhCode, cVenCode, cVenName, r.dDate, r.AutoID, cInvCode,	cInvName, SUM(iQuantity) as iQuantity ,
r.ShopExGoodsBN, r.ShopExGoodsName, r.ShopExBrand, r.ShopExBarcode from V_RdRecords09 r
left join MID_DATA_SYNC_INFO sync on sync.cRef1 = r.ID AND sync.cRef2 = r.AutoID AND sync.U8BlueEntryCode = r.cCode AND sync.cObjectType = '09'
where sync.ShopExBackFlag = 'Y' 
AND (r.dDate >= '{0}' AND  r.dDate <= '{1}')
group by r.ID, r.cCode, cWhCode, cVenCode, cVenName, r.dDate, r.AutoID, cInvCode, cInvName, r.ShopExGoodsBN, r.ShopExGoodsName, r.ShopExBrand, r.ShopExBarcode";
                }
                
                // Fills the same two inclusive date placeholders as in SearchPurchase.
                string sql = string.Format(stockDocSql, start.ToString("yyyy-MM-dd HH:mm:ss"), end.ToString("yyyy-MM-dd HH:mm:ss"));
                var sqlHelper = new SqlHelper();
                var dt = sqlHelper.GetDataTable(sql);
                return new DataSetConvertor<BoU8StockDoc>().ConvertToModel(dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 更新数据同步的日志，对数据接口进行正常返回的更新。
        /// </summary>
        /// <param name="datas">The datas.</param>
        /// <returns>System.Int32.</returns>
        public bool UpdateU8Enttry(List<BoU8SyncDataInfo> datas)
        {
            try
            {
                // Hands the whole list to BatchAddSyncDataInfo, which adds the rows, and returns
                // its boolean unchanged. Any exception from it propagates to the caller.
                var bRet = new U8SyncDataInfoApp().BatchAddSyncDataInfo(datas);
                if (bRet) { return true; }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
