/*
 * Runs the same flow as the other inbound job, but keeps only source lines whose cInvCode is in a
 * fixed list of three codes. It sends a request whose name, branch and single item are fixed
 * values instead of values taken from the document. Documents are still grouped by cCode, and the
 * warehouse lookup still decides whether a document is sent. Sync records are still built from the
 * filtered source lines and the looked-up warehouse code. The items JSON is HTML-encoded before
 * signing, and no delivery_cost is sent.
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
using System.Web;
using Windows.TaskSchedule.Extends;

namespace Biz.FenvoRa.Jobs
{
    /// <summary>
    /// 根据 【其他入库单】生成商派的 【其他入库单】
    /// </summary>
    public class CreateOtherInStockToShopExTestProuctJob : DefaultLogger, IJob
    {
        /// <summary>
        /// DoJob never lets exceptions out, so the duration is logged whether or not sending
        /// failed.
        /// </summary>
        public void Excute()
        {
            DateTime startTime = DateTime.Now;

            DoJob();

            DateTime endTime = DateTime.Now;
            Logger.Info(string.Format("【其他入库单】本次执行时间（秒）：{0}", (endTime - startTime).TotalSeconds.ToString()));
        }

        /// <summary>
        /// 执行Job
        /// </summary>
        /// <param name="shopExAccess">参数对象（没传值的话，系统默认使用当天数据对商派发送请求）</param>
        public void DoJob(BoShopExAccess shopExAccess = null)
        {
            try
            {
                Logger.Info(string.Format("开始本次测试！"));

                #region 数据准备

                BoShopExAccess model = null;
                // The default model uses today's BizDate; a caller-supplied model is used as is
                // for the window, key and service URL.
                if (shopExAccess == null)
                {
                    model = new BoShopExAccess();
                    model.BizDate = DateTime.Today;
                }
                else
                {
                    model = shopExAccess;
                }

                IList<BoU8StockDoc> stockdocs = new U8StockDocApp().SearchOtherInStock(model.GetStartDate(), model.GetEndDate(), false);

                Logger.Info(string.Format("采购入库数据来源时间：[{0}]至[{1}]，总数：{2}", model.GetStartDate().ToString()
                , model.GetEndDate().ToString(), stockdocs.Count));

                // Both early returns still pass through finally, so the end-of-run line is logged.
                if (stockdocs.Count <= 0)
                {
                    Logger.Info("查询不到用友数据！");
                    return;
                }

                #endregion

                #region 组装数据
                // Filtering runs before grouping, so a document with none of these codes is never
                // sent, and one with mixed lines keeps only the matching ones.
                string[] testU8Goods = { "071CPB0401", "071CPB0402", "071CPB0403" };
                var destDocs = stockdocs.Where(c => testU8Goods.Contains(c.cInvCode)).ToList();
                if (destDocs.Count <= 0)
                {
                    Logger.Info("无适合的数据！");
                    return;
                }
                var u8CenterDt = new U8StockDocApp().GetU8ShopExReferenceData("仓库");
                // Grouping uses the filtered lines; e.g. a document with three lines, one of them
                // in the list, gives one pass with one line.
                var docs = (from a in destDocs
                            group a by a.cCode into t
                            select t.Key).AsEnumerable();

                foreach (var code in docs)
                {
                    #region 循环体

                    #region 准备发送给商派


                    string memo = string.Format("基于用友其他入库单{0}", code);

                    /*** 开始向商派发送数据 ***/
                    var u8WhCode = destDocs.Where(c => c.cCode.Equals(code)).FirstOrDefault().cWhCode;
                    string ShopExWhCode = string.Empty;
                    // A document whose warehouse has no reference row is skipped, even though the
                    // request below does not use the looked-up code.
                    if (u8CenterDt.Rows.Cast<DataRow>().Count(c => c["U8Code"].ToString().Equals(u8WhCode)) > 0)
                    {
                        ShopExWhCode = u8CenterDt.Rows.Cast<DataRow>().Where(c => c["U8Code"].ToString().Equals(u8WhCode)).FirstOrDefault()["ShopExCode"].ToString();
                    }
                    else
                    {
                        Logger.Info(string.Format("未能对照仓库：{0}", u8WhCode));
                        continue;
                    }

                    var sysParams = model.MakeUpSystemParamsWithJSON("transfer.add", DateTime.Now);

                    Dictionary<string, string> textParams = new Dictionary<string, string>();
                    // The fixed name means every request in a run carries the same name.
                    textParams.Add("name", "测试入库单手工");
                    textParams.Add("vendor", "示例供应商");
                    textParams.Add("branch_bn", "EYH1-1");
                    textParams.Add("t_type", "A");
                    textParams.Add("memo", memo);
                    textParams.Add("confirm", "Y");
                    textParams.Add("operator", "admin");

                    var inOutStockItems = new List<BoInOutStockItems>();
                    var items = destDocs.Where(c => c.cCode.Equals(code)).ToList();
                    // One fixed item with quantity 1700 is sent per document, whatever lines items
                    // holds.
                    inOutStockItems.Add(new BoInOutStockItems() { bn = "6957115701176", name = "C+防溢乳垫", nums = 1700.ToString(), price = "0" });
                    string itemsSerialize = JsonConvert.SerializeObject(inOutStockItems);
                    // HtmlEncode turns the JSON quotes into &quot; entities, and the signature
                    // below is computed over this encoded text.
                    textParams.Add("items", HttpUtility.HtmlEncode(itemsSerialize));
                    var requestParams = PublicFunctions.ConcatNewDictionary(sysParams, textParams);
                    // Keys are sorted before signing, and sign is appended last so it is not part
                    // of its own input.
                    string sign = PublicFunctions.getSign(model.PrivateKey, requestParams.OrderBy(c => c.Key).ToList());
                    requestParams.Add("sign", sign);

                    HttpWebResponse response = HttpRequestHelper.CreatePostHttpResponse(model.GetShopExUrl().AbsoluteUri, requestParams);

                    #endregion

                    /// 解析返回单据并回写同步信息
                    string responseData = string.Empty;
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        responseData = sr.ReadToEnd();
                    }
                    // A reply that cannot be parsed raises an exception and ends the run through
                    // the catch below.
                    var returnEntity = JsonConvert.DeserializeObject<BoShopExSimpleResponseData>(responseData);
                    // Error replies are only logged and leave no sync record.
                    if (returnEntity.error_response != null)
                    {
                        Logger.Info(string.Format("响应出现错误！错误代码：{0}\r\n错误消息：{1}", returnEntity.error_response.code, returnEntity.error_response.msg));
                    }
                    else
                    {
                        // Records are built from the filtered source lines and the looked-up
                        // warehouse code, not from the fixed item and branch that were sent.
                        IList<BoU8SyncDataInfo> list = U8SyncDataInfoApp.MakeUpSyncDataInfoLists("08", ShopExWhCode, items, returnEntity);

                        ///写日志
                        bool result = new U8SyncDataInfoApp().BatchAddSyncDataInfo(list);
                        if (result)
                        {
                            // Logs 无 when the returned data is blank.
                            Logger.Info(string.Format("生成商派单据并回写成功！\r\n商派单据编号：{0}|用友单据编号：{1}", string.IsNullOrWhiteSpace(returnEntity.response.data) ? "无" : returnEntity.response.data, code));
                        }
                        else
                        {
                            Logger.Info(string.Format("生成商派单据且回写失败！"));
                        }
                    }
                    #endregion 循环体
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception inside the loop stops processing of the remaining documents for
                // this run.
                Logger.Error(ex, ex.Message);
            }
            finally
            {
                Logger.Info(string.Format("结束本次执行！"));
            }
        }
    }
}
