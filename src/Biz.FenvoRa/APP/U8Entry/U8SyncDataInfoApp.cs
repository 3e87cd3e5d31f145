/*
 * Stores records of document sync results in one SQL Server table. AddOrUpdateSyncDataInfo queries
 * for an existing row with the same object type, document date and branch. It then either updates
 * that row or inserts a new one. BatchAddSyncDataInfo inserts every record without checking for
 * existing rows. MakeUpSyncDataInfoLists builds those records from stock documents and a remote
 * response, marking them as succeeded or failed.
 */
using Biz.FenvoRa.BO.Common;
using Biz.FenvoRa.BO.U8Entry;
using Biz.FenvoRa.DAL.Common;
using Biz.FenvoRa.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Biz.FenvoRa
{
    namespace APP.U8Entry
    {
        public class U8SyncDataInfoApp
        {

            public Boolean AddOrUpdateSyncDataInfo(BoU8SyncDataInfo data)
            {
                List<BatchSql4MSSQL> datas = new List<BatchSql4MSSQL>();
                SqlHelper db = new SqlHelper();
                SQLBuilder sqlbuilder =
                    new SQLBuilder(BoU8SyncDataInfo.TABLE_NAME, BoU8SyncDataInfo.PRIMARY_KEY_COLUMN);

                // The three lookup values are passed as SQL parameters, not formatted into the
                // text.
                string check_sql =
                    string.Format("select * from [{0}] where cObjectType = @cObjectType " +
                    " and [dDocDate] = @dDocDate and [ShopExBranchBn] = @ShopExBranchBn  " 
                    , BoU8SyncDataInfo.TABLE_NAME);
                List<SqlParameter> pm4Check = new List<SqlParameter>();
                pm4Check.Add(new SqlParameter("@cObjectType", data.cObjectType));
                pm4Check.Add(new SqlParameter("@dDocDate", data.dDocDate));
                pm4Check.Add(new SqlParameter("@ShopExBranchBn", data.ShopExBranchBn));
                DataTable check_dt = db.GetDataTable(check_sql, pm4Check.ToArray());
                List<BoU8SyncDataInfo> check_list = new DataSetConvertor<BoU8SyncDataInfo>().
                    ConvertToModel(check_dt);

               

                if (check_list.Count > 0)
                {
                    // Copying the found AutoID onto the incoming record points the update at the
                    // existing row. If several rows match, only the first returned one is used.
                    data.AutoID = check_list.FirstOrDefault().AutoID;
                    BatchSql4MSSQL batchsql4mssql = sqlbuilder.UpdateBuilder<BoU8SyncDataInfo>(data,null,null);
               
                    datas.Add(batchsql4mssql);
                }

                else
                {
                    BatchSql4MSSQL batchsql4mssql = sqlbuilder.InsertBuilder<BoU8SyncDataInfo>(data);
                    datas.Add(batchsql4mssql);
                }

          

                // One statement is sent, so a count of 1 or more means the insert or update took
                // effect.
                int SuccessCount = db.BatchExecuteNonQuery4MSSQL(datas);
                if (SuccessCount >= 1)
                    return true;
                else
                    return false;


            }

            /// <summary>
            /// Inserts only. Records that match existing rows are added again rather than updated.
            /// </summary>
            public Boolean BatchAddSyncDataInfo(IList<BoU8SyncDataInfo> datas)
            {
                List<BatchSql4MSSQL> sql_datas = new List<BatchSql4MSSQL>();
                SqlHelper db = new SqlHelper();
                SQLBuilder sqlbuilder =
                    new SQLBuilder(BoU8SyncDataInfo.TABLE_NAME, BoU8SyncDataInfo.PRIMARY_KEY_COLUMN);

                foreach (BoU8SyncDataInfo data in datas)
                {
                    BatchSql4MSSQL batchsql4mssql = sqlbuilder.InsertBuilder<BoU8SyncDataInfo>(data);
                    sql_datas.Add(batchsql4mssql);
                }

                int SuccessCount = db.BatchExecuteNonQuery4MSSQL(sql_datas);
                // Needs at least one counted row per record. An empty list needs 0.
                if (SuccessCount >= datas.Count)
                    return true;
                else
                    return false;


            }

            //组装成中间表可以插入的数据信息
            //需要根据两个情况在U8EntryBackFlag 和  ShopExBackFlag  上区分状态 ， ShopExBackFlag 为 'Y'表示都 已经 推送成功了
            public static List<BoU8SyncDataInfo> MakeUpSyncDataInfoLists(
                string ObjectType,
                string ShopExWhCode,
                List<BoU8StockDoc> u8Items,
                BoShopExSimpleResponseData responseBo)
            {
                List<BoU8SyncDataInfo> sync_datas = new List<BoU8SyncDataInfo>();
                // Only "succ" and "fail" are handled. Any other rsp value returns an empty list.
                if (responseBo.response.rsp == "succ")
                {
                    // The single code returned in the response's data is stored as
                    // ShopExBackEntryCode on every document's record.
                    string return_code = responseBo.response.data;
                    foreach (BoU8StockDoc U8doc in u8Items)
                    {
                        BoU8SyncDataInfo data = new BoU8SyncDataInfo()
                        {
                            cObjectType = ObjectType,
                            dDocDate = U8doc.dDate,
                            cRef1 = U8doc.ID,
                            cRef2 = U8doc.AutoID,
                            cMemo = "",
                            ShopExStartDate = U8doc.dDate,
                            ShopExEndDate = U8doc.dDate,
                            ShopExBranchBn = ShopExWhCode,
                            U8BlueEntryCode = U8doc.cCode,
                            U8EntryBackFlag = "Y",
                            ShopExBackEntryCode = return_code,
                            ShopExBackFlag = "Y"

                        };
                        sync_datas.Add(data);
                    }


                }
                else if (responseBo.response.rsp == "fail")
                {
                    // Failed records keep the response's msg in BackMsg with U8EntryBackFlag "N".
                    // They set neither U8BlueEntryCode nor ShopExBackFlag, which stay at whatever
                    // BoU8SyncDataInfo initializes them to.
                    string return_msg = responseBo.response.msg;
                    foreach (BoU8StockDoc U8doc in u8Items)
                    {
                        BoU8SyncDataInfo data = new BoU8SyncDataInfo()
                        {
                            cObjectType = ObjectType,
                            dDocDate = U8doc.dDate,
                            cRef1 = U8doc.ID,
                            cRef2 = U8doc.AutoID,
                            cMemo = "",
                            ShopExStartDate = U8doc.dDate,
                            ShopExEndDate = U8doc.dDate,
                            ShopExBranchBn = ShopExWhCode,
                            U8EntryBackFlag = "N",
                            ShopExBackEntryCode = "",
                            BackMsg = return_msg

                        };
                        sync_datas.Add(data);
                    }

                }

                return sync_datas;
            }

        }
    }
}
