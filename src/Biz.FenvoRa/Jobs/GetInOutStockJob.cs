/*
 * Fetches sale-type stock movements from the ShopEx iostock.getList API in pages of 100, collects
 * them into one list, and passes them with the date window to InOutStockApp.BatchInsert. Excute
 * wraps one DoJob run and logs its duration in seconds. DoJob can take a caller-supplied
 * BoShopExAccess; when none is given, it builds one instance for the insert window and a new one
 * for each page request. Exceptions inside DoJob are caught and logged, so a failed fetch or
 * insert does not propagate out to Excute.
 */
using Biz.FenvoRa.APP.InOutStock;
using Biz.FenvoRa.BO;
using Biz.FenvoRa.BO.Common;
using Biz.FenvoRa.BO.InOutStock;
using Biz.FenvoRa.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Windows.TaskSchedule.Extends;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Data;

namespace Biz.FenvoRa.Jobs
{
    /// <summary>
    /// 同步商派销售出库数据任务类
    /// </summary> 
    public class GetInOutStockJob : DefaultLogger, IJob
    {
        /// <summary>
        /// 销售出库的入口
        /// </summary>
        public void Excute()
        {
            // Wall-clock times from DateTime.Now, so the reported duration includes all of DoJob's
            // requests, logging and database work.
            DateTime start = DateTime.Now;
            this.DoJob();
            DateTime end = DateTime.Now;
            Logger.Info($"【ShopEx销售出库】本次执行时长：{(end - start).TotalSeconds}秒");
        }

        /// <summary>
        /// 销售出库的本体业务逻辑
        /// </summary>
        public void DoJob(BoShopExAccess shopExAccess = null)
        {
            Logger.Info($"【ShopEx销售出库】开始本次执行！");
            try
            {
                var inOutStockApp = new InOutStockApp();
                // accessInfo supplies the window passed to BatchInsert; when shopExAccess is null,
                // it is a separate instance from the ones built per page below.
                var accessInfo = shopExAccess == null ? new BoShopExAccess() : shopExAccess;

                List<BoShopExResponseData<List<BoInOutStock>>> resultList = new List<BoShopExResponseData<List<BoInOutStock>>>();
                int pageIndex = 1; int pageSize = 100; int pageCount = 1;
                Logger.Info("【ShopEx销售出库】开始获取第一页！");
                while (pageIndex <= pageCount)
                {
                    //构造商派平台POST传送业务数据和系统数据参数
                    var shopExAccessInfo = shopExAccess == null ? new BoShopExAccess() : shopExAccess;
                    Dictionary<string, string> sysParams = shopExAccessInfo.MakeUpSystemParamsWithJSON("iostock.getList", DateTime.UtcNow);

                    Dictionary<string, string> bizParams = new Dictionary<string, string>();//业务数据
                    bizParams.Add("start_time", shopExAccessInfo.GetStartDate().ToString("yyyy-MM-dd HH:mm:ss"));
                    bizParams.Add("end_time", shopExAccessInfo.GetEndDate().ToString("yyyy-MM-dd HH:mm:ss"));
                    bizParams.Add("page_no", pageIndex.ToString());
                    bizParams.Add("page_size", pageSize.ToString());
                    bizParams.Add("io_type", "3"); //sale(3)-销售出库

                    var dicParas = PublicFunctions.ConcatNewDictionary(sysParams, bizParams);
                    // The signature covers every parameter sorted by key, including io_type, and
                    // is computed before the sign entry is added.
                    var sign = PublicFunctions.getSign(shopExAccessInfo.PrivateKey, dicParas.OrderBy(c => c.Key).ToList());
                    dicParas.Add("sign", sign);

                    Logger.Info($"发送请求至商派平台！\r\n连接地址:{shopExAccessInfo.GetShopExUrl().AbsoluteUri}");
                    // The logged request shows every posted parameter together with the sign.
                    Logger.Info($"请求json：{JsonConvert.SerializeObject(dicParas)}");

                    HttpWebResponse response = HttpRequestHelper.CreatePostHttpResponse(shopExAccessInfo.GetShopExUrl().AbsoluteUri, dicParas);
                    using (Stream stream = response.GetResponseStream())
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        string str = reader.ReadToEnd();
                        if (string.IsNullOrWhiteSpace(str)) throw new Exception("empty response data");
                        Logger.Info(string.Format("请求数据：{0}", str));

                        JsonReader readerOfJson = new JsonTextReader(new StringReader(str));
                        JObject jsonObj = (JObject)JToken.ReadFrom(readerOfJson);

                        JToken responseData = jsonObj["response"];
                        JObject responseObj = responseData as JObject;
                        Logger.Info(string.Format("当前页：{0}|数据总量：{1}", pageIndex.ToString(), responseObj["count"].ToString()));
                        // A total of zero ends paging; if this happens on the first page,
                        // BatchInsert receives an empty list.
                        if (responseObj["count"].ToString() == "0")
                        {
                            break;
                        }

                        var respDataObject = JsonConvert.DeserializeObject<BoShopExResponseData<List<BoInOutStock>>>(responseData.ToString());
                        if (respDataObject == null) throw new Exception("null object!");

                        if (pageIndex == 1)
                        {
                            // Ceiling division: a count of 100 gives exactly 1 page, while 101
                            // gives 100/100 = 1, plus 1 for the remainder, so 2.
                            pageCount = respDataObject.count % pageSize == 0 ? respDataObject.count / pageSize : respDataObject.count / pageSize + 1;
                        }

                        resultList.Add(respDataObject);
                    };

                    pageIndex++;
                }

                Logger.Info(string.Format("获取数据完毕：页数{0}", resultList.Count));

                // Each page's lists collection is appended in turn, so the final list keeps page
                // order.
                var objList = resultList.Select(c => c.lists).ToList();
                var boInOutStockList = new List<BoInOutStock>();
                foreach (var objs in objList)
                {
                    boInOutStockList.AddRange(objs.ToList());
                }

                //取数完毕后，删除时间段内已存在的数据并插入，同一事务
                var flag = inOutStockApp.BatchInsert(boInOutStockList, accessInfo.GetStartDate(), accessInfo.GetEndDate());
                // The result is only logged; a false result is not retried and raises no error.
                if (flag)
                {
                    Logger.Info($"销售出库-插入成功！数据量：{flag}");
                }
                else
                {
                    Logger.Info($"销售出库-插入失败！");
                }
            }
            catch (Exception ex)
            {
                // Any network, JSON or insert failure ends up here with its message and stack
                // trace logged, after which the method returns normally and the finally block
                // writes the end marker.
                Logger.Error(ex, ex.Message);
                Logger.Error(ex.StackTrace);
            }
            finally
            {
                Logger.Info($"结束本次执行！");
            }
        }
    }
}
