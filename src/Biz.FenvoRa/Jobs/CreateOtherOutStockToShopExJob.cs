/*
 * Reads other-outbound stock lines for a date window, groups them by document code, and sends one
 * signed "transfer.add" request of type E per code, with each line carrying goods number, name and
 * quantity at zero price. The source warehouse is translated through a reference table that is
 * loaded once per run, and a code whose warehouse has no match is logged and skipped. A successful
 * response is turned into sync records that are saved in one batch. All exceptions are caught
 * inside DoJob, so the scheduler call always returns normally.
 */
using Biz.FenvoRa.APP.U8Entry;
using Biz.FenvoRa.BO;
using Biz.FenvoRa.BO.Common;
using Biz.FenvoRa.BO.InOutStock;
using Biz.FenvoRa.BO.U8Entry;
using Biz.FenvoRa.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Windows.TaskSchedule.Extends;

namespace Biz.FenvoRa.Jobs
{
    /// <summary>
    /// 用友其他出库生成商派出库单
    /// </summary>
    public class CreateOtherOutStockToShopExJob : DefaultLogger, IJob
    {
        #region 实现IJob接口
        public void Excute()
        {
            // The timing wraps DoJob, which swallows its own exceptions, so the elapsed seconds
            // are logged even for a failed run.
            DateTime beginRunDate = DateTime.Now;

            DoJob();

            DateTime endRunDate = DateTime.Now;
            Logger.Info(string.Format("【其他入库单】本次执行时间（秒）：{0}", (endRunDate - beginRunDate).TotalSeconds.ToString()));
        }
        #endregion

        /// <summary>
        /// 具体执行
        /// </summary>
        public void DoJob(BoShopExAccess shopExAccess = null)
        {
            try
            {
                Logger.Info("开始本次执行！");

                BoShopExAccess access = null;
                // Callers may pass a prepared access object to choose the window; otherwise a new
                // one with BizDate set to today supplies the start and end dates.
                if (shopExAccess == null)
                {
                    access = new BoShopExAccess();
                    access.BizDate = DateTime.Today;
                }
                else
                {
                    access = shopExAccess;
                }

                // Each returned row is one line item, and several rows can share a document code.
                IList<BoU8StockDoc> u8OtherOutStockDocs = new U8StockDocApp().SearchOtherOutStock(access.GetStartDate(), access.GetEndDate(), false);
                Logger.Info(string.Format("采购入库数据来源时间：[{0}]至[{1}]，总数：{2}", access.GetStartDate().ToString(), access.GetEndDate().ToString(), u8OtherOutStockDocs.Count));
                // With no rows, the reference table is not loaded and no request is sent.
                if (u8OtherOutStockDocs.Count> 0)
                {
                    // Fetched once and reused for every code; a row matches when its U8Code column
                    // equals the warehouse code.
                    DataTable dtShopExU8Data = new U8StockDocApp().GetU8ShopExReferenceData("仓库");
                    // Distinct document codes, each producing exactly one request; for example,
                    // rows with codes X, X, Y give two requests, the first with two items.
                    var codeGroups = u8OtherOutStockDocs.GroupBy(c => c.cCode).Select(a => a.Key);
                    foreach (var code in codeGroups)
                    {
                        #region 组块service
                        //重新设置入参
                        string name = string.Format("{0}其他出库单", DateTime.Now.ToString("yyyyMMddHHmmss"));
                        string memo = string.Format("生成从用友其他入库【{0}】", code);
                        // Rebuilt for every code so each request is stamped with its own current
                        // UTC time before being signed.
                        Dictionary<string, string> newParams = access.MakeUpSystemParamsWithJSON(MethodName: "transfer.add", Now: DateTime.UtcNow);
                        // Only the first row's warehouse is read, so every line of the document is
                        // sent under that one warehouse.
                        string U8WhCode=u8OtherOutStockDocs.FirstOrDefault(c => c.cCode.Equals(code)).cWhCode;
                        string WhCode = string.Empty;
                        // If several table rows share the same U8Code, the first one's ShopExCode
                        // is used.
                        if (dtShopExU8Data.Rows.Cast<DataRow>().Where(c => c["U8Code"].ToString().Equals(U8WhCode)).Count() > 0)
                        {
                            WhCode = dtShopExU8Data.Rows.Cast<DataRow>().Where(c => c["U8Code"].ToString().Equals(U8WhCode)).FirstOrDefault()["ShopExCode"].ToString();
                        }
                        else
                        {
                            Logger.Info(string.Format("未能对照仓库：{0}", U8WhCode));
                            // An unmatched warehouse skips only this document; later codes are
                            // still processed.
                            continue;
                        }
                        var serviceParam = new Dictionary<string, string>();
                        serviceParam.Add("name", name);//单据名称，如果为空系统自动生成
                        serviceParam.Add("vendor", "示例供应商");//来源，如采购入库的供应商，销售退货客户等
                        serviceParam.Add("branch_bn", WhCode);//仓库编码
                        serviceParam.Add("delivery_cost", 0.ToString());//物流费，一般1.2.3四种
                        // Type E is the only request field value that differs from the purchase
                        // job, which sends A.
                        serviceParam.Add("t_type", "E");//单据类型：I调拨单.E出库单.F损益单.S盘点单.O移仓单.A入库单
                        serviceParam.Add("memo", memo);
                        serviceParam.Add("confirm", "Y");//添加后直接确认，一般都填Y
                        serviceParam.Add("operator", "admin");//操作员operator_name对应的用户名

                        var serviceParamItems = new List<BoInOutStockItems>();
                        // The same rows are passed to the sync-record builder after a successful
                        // response.
                        var newModelInfos = u8OtherOutStockDocs.Where(c => c.cCode.Equals(code)).ToList();
                        foreach (var model in newModelInfos)
                        {
                            serviceParamItems.Add(new BoInOutStockItems
                            {
                                bn = model.ShopExGoodsBN,//商品货号
                                name = model.cInvName,
                                nums = model.iQuantity.ToString(),//数量
                                price = 0.00.ToString()//价格
                            });
                        }
                        // The whole item list travels as one JSON string under the "items" key.
                        var items = JsonConvert.SerializeObject(serviceParamItems);
                        serviceParam.Add("items", items);

                        Dictionary<string, string> serverDictionary = PublicFunctions.ConcatNewDictionary(newParams, serviceParam);

                        // The pairs are signed in key order, and "sign" is added afterwards, so
                        // the signature never covers itself.
                        var sortedParams = serverDictionary.OrderBy(c => c.Key).ToList();
                        string sign = PublicFunctions.getSign(access.PrivateKey, sortedParams);
                        serverDictionary.Add("sign", sign);

                        // A transport exception here ends the whole run through the outer catch,
                        // so the remaining codes are not sent.
                        HttpWebResponse httpResp = HttpRequestHelper.CreatePostHttpResponse(access.GetShopExUrl().AbsoluteUri, serverDictionary);
                        string respString = string.Empty;
                        using (Stream stream = httpResp.GetResponseStream())
                        {
                            //获取响应内容
                            StreamReader streamReader = new StreamReader(stream, Encoding.UTF8);
                            respString = streamReader.ReadToEnd();
                        }

                        // When error_response is present the failure is only logged, and no sync
                        // record is written for this code.
                        BoShopExSimpleResponseData respData = JsonConvert.DeserializeObject<BoShopExSimpleResponseData>(respString);
                        if (respData.error_response != null)
                        {
                            Logger.Info(string.Format("响应出现错误！错误代码：{0}\r\n错误消息：{1}", respData.error_response.code, respData.error_response.msg));
                        }
                        else
                        {
                            // The type code "09" is passed with the mapped warehouse, the
                            // document's rows and the response to build the records.
                            var syncDataInfos = U8SyncDataInfoApp.MakeUpSyncDataInfoLists("09", WhCode, newModelInfos, respData);

                            var isBatchedAdded = new U8SyncDataInfoApp().BatchAddSyncDataInfo(syncDataInfos);
                            if (isBatchedAdded)
                            {
                                Logger.Info(string.Format("生成商派单据并回写成功！\r\n商派单据编号：{0}|用友单据编号：{1}",
                                    (string.IsNullOrWhiteSpace(respData.response.data) ? "无" : respData.response.data)
                                    , code));
                            }
                            else
                            {
                                // A false result from the batch save is logged only; the remote
                                // document has already been created.
                                Logger.Info("生成商派单据且回写失败！");
                            }

                        }

                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // Codes handled before the exception keep their saved sync records.
                Logger.Error(ex, ex.Message);
            }
            finally
            {
                // Logged on both the success and the failure path.
                Logger.Info("结束本次执行！");
            }
        }
    }
}
