/*
 * Pulls after-sales orders from a remote platform's paged "aftersales.getList" API and stores them
 * for one start/end time window. Excute times a run of DoJob. DoJob fetches one page per loop: it
 * builds system and business parameters, signs them with the private key, posts the request,
 * rewrites zero timestamps with SpecialDecode and parses the JSON. The first page's count decides
 * how many pages are fetched. The orders and their items are then flattened into two lists and
 * passed to AfterSalesOrderApp.BatchInsert. Any exception is logged and swallowed, and in that
 * case BatchInsert is never reached.
 */
using Biz.FenvoRa.BO;
using Biz.FenvoRa.BO.AfterSalesOrder;
using Biz.FenvoRa.BO.Common;
using Biz.FenvoRa.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Windows.TaskSchedule.Extends;
using Biz.FenvoRa.APP.AfterSalesOrder;

namespace Biz.FenvoRa.Jobs
{
    /// <summary>
    /// 平台接入任务
    /// </summary>
    public class GetAfterSalesOrderJob : DefaultLogger, IJob
    {
        /// <summary>
        /// Scheduler entry point. It logs the elapsed local wall-clock seconds of DoJob, which
        /// catches its own exceptions, so the duration is logged after failed runs too.
        /// </summary>
        public void Excute()
        {
            DateTime dtStart = DateTime.Now;
            DoJob();
            DateTime dtEnd = DateTime.Now;
            Logger.Info(string.Format("【ShopEx售后退货】本次执行时间（秒）：{0}", (dtEnd - dtStart).TotalSeconds));
        }

        /// <summary>
        /// When shopExAccess is null, each page and the final insert each build their own
        /// BoShopExAccess, so their start and end dates come from separate instances. A passed
        /// instance is used everywhere.
        /// </summary>
        public void DoJob(BoShopExAccess shopExAccess = null)
        {
            Logger.Info("【ShopEx售后退货】开始本次执行！");

            try
            {
                #region 同步售后

                // Used only for the start and end dates handed to BatchInsert after all pages are
                // read.
                BoShopExAccess shopExAccess_Exist = shopExAccess == null ? new BoShopExAccess() : shopExAccess;

                List<BoShopExResponseData<Dictionary<string, BoAfterSalesOrder>>> responseDatas = new List<BoShopExResponseData<Dictionary<string, BoAfterSalesOrder>>>();
                int pageNumber = 1;
                int pageSize = 100;
                // Starting pageCount at 1 guarantees the first request. The real page count is set
                // from that response.
                int pageCount = 1;
                Logger.Info("【ShopEx售后退货】开始获取第一页！");
                while (pageNumber <= pageCount)
                {
                    BoShopExAccess shopExAccess_Current = shopExAccess == null ? new BoShopExAccess() : shopExAccess;

                    //公共参数
                    Dictionary<string, string> commonParams = shopExAccess_Current.MakeUpSystemParamsWithJSON("aftersales.getList", DateTime.UtcNow);
                    //业务参数
                    Dictionary<string, string> bizParams = new Dictionary<string, string>();
                    // The time window and paging values are sent as strings. Dates use the
                    // "yyyy-MM-dd HH:mm:ss" format.
                    bizParams.Add("start_time", shopExAccess_Current.GetStartDate().ToString("yyyy-MM-dd HH:mm:ss"));
                    bizParams.Add("end_time", shopExAccess_Current.GetEndDate().ToString("yyyy-MM-dd HH:mm:ss"));
                    bizParams.Add("page_no", pageNumber.ToString());
                    bizParams.Add("page_size", pageSize.ToString());
                    //参数集
                    Dictionary<string, string> requestParams = PublicFunctions.ConcatNewDictionary(commonParams, bizParams);
                    //signature
                    string sign = PublicFunctions.getSign(shopExAccess_Current.PrivateKey, requestParams.OrderBy(c => c.Key).ToList());
                    // The signature is computed over the key-sorted parameters before "sign" is
                    // added, so the signature is not part of its own input.
                    requestParams.Add("sign", sign);//添加签名项

                    Logger.Info(string.Format("发送请求至商派平台！\r\n连接地址:{0}", shopExAccess_Current.GetShopExUrl().AbsoluteUri));
                    Logger.Info(string.Format("请求json：{0}", JsonConvert.SerializeObject(requestParams)));
                    //发送请求
                    var response = HttpRequestHelper.CreatePostHttpResponse(shopExAccess_Current.GetShopExUrl().AbsoluteUri, requestParams);
                    string content = string.Empty;
                    using (Stream stream = response.GetResponseStream())
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                        string innerContent = reader.ReadToEnd();
                        //响应特殊处理
                        content = SpecialDecode(innerContent);
                    }
                    // An empty body aborts the whole run through the catch block, so pages fetched
                    // earlier are discarded.
                    if (string.IsNullOrWhiteSpace(content)) throw new Exception("empty response data");

                    Logger.Info(string.Format("请求数据：{0}", content));

                    //根据返回的内容构建相应的类序列化反序列化
                    JsonTextReader jsonReader = new JsonTextReader(new StringReader(content));
                    // The cast throws if the top-level JSON is not an object. If "response" is
                    // missing or not an object, responseTokenCount is null and the next line
                    // throws.
                    JObject jsonObj = (JObject)JToken.ReadFrom(jsonReader);
                    JToken responseToken = jsonObj["response"];
                    JObject responseTokenCount = responseToken as JObject;

                    Logger.Info(string.Format("当前页：{0}|数据总量：{1}", pageNumber.ToString(), responseTokenCount["count"]));

                    // A count of "0" ends paging early. The code after the loop still runs with
                    // whatever pages were collected, possibly none.
                    if (responseTokenCount["count"].ToString() == "0")
                    {
                        break;
                    }
                    BoShopExResponseData<Dictionary<string, BoAfterSalesOrder>> serializeObject = JsonConvert.DeserializeObject<BoShopExResponseData<Dictionary<string, BoAfterSalesOrder>>>(responseToken.ToString());
                    if (serializeObject == null) throw new Exception("null object!");//期望结果反序列化后的对象

                    if (pageNumber == 1)
                    {
                        // Ceiling division. For example, count 250 with pageSize 100 gives 250 %
                        // 100 = 50, so 2 + 1 = 3 pages; count 200 gives exactly 2.
                        pageCount = (serializeObject.count % pageSize) == 0 ? serializeObject.count / pageSize : (serializeObject.count / pageSize) + 1;
                    }

                    //列表-字典键设置成列表ID  items-字典键设置成items_id
                    serializeObject.lists.Select(c => c.Value.system_id = c.Key).ToList();
                    // The ToList calls force the lazy Select so the assignments actually run. The
                    // previous line copies each order's dictionary key into system_id, and this
                    // one copies each item key into afteritem_id. The next line copies the
                    // parent's system_id into every item, so it must run after the first line.
                    serializeObject.lists.Select(c => c.Value.aftersale_items.Select(ci => ci.Value.afteritem_id = ci.Key).ToList()).ToList();
                    serializeObject.lists.Select(c => c.Value.aftersale_items.Select(ci => ci.Value.system_id = (c.Value.system_id)).ToList()).ToList();
                    //以页为记录集
                    responseDatas.Add(serializeObject);

                    pageNumber = pageNumber + 1;
                }
                Logger.Info(string.Format("获取数据完毕：页数{0}", responseDatas.Count));

                // Each page contributes its order dictionary. The dictionary keys are dropped here
                // because they were already copied into the objects.
                List<Dictionary<string, BoAfterSalesOrder>> serializeObject_aftersale_order = responseDatas.Select(c => c.lists).ToList();
                List<BoAfterSalesOrder> orderList = new List<BoAfterSalesOrder>();
                List<BoAfterSalesOrderItem> orderItemList = new List<BoAfterSalesOrderItem>();
                foreach (var dicWithOrder in serializeObject_aftersale_order)
                {
                    orderList.AddRange(dicWithOrder.Values.ToList());
                    // Each order's item dictionary becomes a list, and these lists are appended
                    // one by one to orderItemList.
                    var itemList = dicWithOrder.Values.Select(c => c.aftersale_items.Values.ToList()).ToList();
                    foreach (var item in itemList)
                    {
                        orderItemList.AddRange(item);
                    }
                }

                //取数完毕后，删除已存在的数据并插入，同一事务
                bool resultFlag = new AfterSalesOrderApp().BatchInsert(orderList, orderItemList, shopExAccess_Exist.GetStartDate(), shopExAccess_Exist.GetEndDate());//API自己转换
                // A false result is only logged. No exception is raised, so the run ends normally.
                if (resultFlag)
                {
                    Logger.Info(string.Format("售后数据-插入成功！【数据量】主：{0}|子：{1}", orderList.Count, orderItemList.Count));
                }
                else
                {
                    Logger.Info("售后数据-插入失败！");
                }

                #endregion

            }
            catch (Exception ex)
            {
                // Logs the error and returns. The finally block still writes the end-of-run
                // message.
                Logger.Error(ex, ex.Message);
                Logger.Error(ex.StackTrace);
                return;
            }
            finally
            {
                Logger.Info("结束本次执行！");
            }
        }

        #region 商派响应数据特殊解析

        /// <summary>
        /// Replaces the text value "0" of five time fields with "1970-01-01 00:00:00". A field is
        /// matched only when written as "name":"0" directly followed by a comma, so a field written
        /// last in its object or with whitespace is left unchanged.
        /// </summary>
        private string SpecialDecode(string content)
        {
            //时间为0时替换成1970-01-01 00:00:00
            string dateTime0 = new DateTime(1970, 1, 1, 0, 0, 0).ToString("yyyy-MM-dd HH:mm:ss");

            StringBuilder sb = new StringBuilder(content);
            sb.Replace("\"apply_time\":\"0\",", string.Format("\"apply_time\":\"{0}\",", dateTime0));
            sb.Replace("\"check_time\":\"0\",", string.Format("\"check_time\":\"{0}\",", dateTime0));
            sb.Replace("\"quality_inspection_time\":\"0\",", string.Format("\"quality_inspection_time\":\"{0}\",", dateTime0));
            sb.Replace("\"refund_time\":\"0\",", string.Format("\"refund_time\":\"{0}\",", dateTime0));
            sb.Replace("\"aftersale_time\":\"0\",", string.Format("\"aftersale_time\":\"{0}\",", dateTime0));

            return sb.ToString();
        }

        #endregion
    }
}
