/*
 * Pulls sales orders page by page from a remote JSON API ("sales.getList") for the date range
 * BoShopExAccess supplies, then saves them all through one SalesOrderApp.BatchInsert call. Each
 * request merges system parameters with date and paging parameters, signs the key-sorted set with
 * the private key and posts it. The first response's total count sets how many pages are fetched.
 * Orders and their items get their system_id filled in from the response dictionary keys before
 * being flattened into two lists. Nothing here catches exceptions, so a failed page aborts the run
 * before anything is inserted.
 */
using Biz.FenvoRa.APP.SaleOrder;
using Biz.FenvoRa.BO;
using Biz.FenvoRa.BO.Common;
using Biz.FenvoRa.BO.SaleOrder;
using Biz.FenvoRa.DAL;
using Biz.FenvoRa.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Windows.TaskSchedule.Extends;

namespace Biz.FenvoRa.Jobs
{
    /// <summary>
    /// 获取标记完成的销售订单
    /// </summary>
    public class GetSalesOrderJob : DefaultLogger, IJob
    {
        public void Excute()
        {
            Logger.Info("【商派销售订单】开始本次执行！");

            List<BoShopExResponseData<Dictionary<string, BoSaleOrder>>> list = new List<BoShopExResponseData<Dictionary<string, BoSaleOrder>>>();

            #region 接收数据
            int pageIndex = 1;
            int pageSize = 100;
            // Starting at 1 guarantees the first page is always requested; after page 1 it is
            // replaced by the real page count.
            int iMaxIndex = 1;
            while (true)
            {
                if (pageIndex > iMaxIndex) break;

                BoShopExAccess shopExAccess = new BoShopExAccess();
                Dictionary<string, string> systemParams = shopExAccess.MakeUpSystemParamsWithJSON("sales.getList", DateTime.UtcNow);
                Dictionary<string, string> bizParams = new Dictionary<string, string>();
                bizParams.Add("start_time", shopExAccess.GetStartDate().ToString("yyyy-MM-dd HH:mm:ss"));
                bizParams.Add("end_time", shopExAccess.GetEndDate().ToString("yyyy-MM-dd HH:mm:ss"));
                bizParams.Add("page_no", pageIndex.ToString());
                bizParams.Add("page_size", pageSize.ToString());
                Dictionary<string, string> allParams = PublicFunctions.ConcatNewDictionary(systemParams, bizParams);
                //计算签名
                string sign = PublicFunctions.getSign(shopExAccess.PrivateKey, allParams.OrderBy(c => c.Key).ToList());
                // The signature is computed before "sign" is added, so it covers every other
                // parameter but not itself.
                allParams.Add("sign", sign);
                // 网络请求
                System.Net.HttpWebResponse myResp = HttpRequestHelper.CreatePostHttpResponse(shopExAccess.GetShopExUrl().AbsoluteUri, allParams);
                #region 解析数据
                using (System.IO.Stream responseStream = myResp.GetResponseStream())
                {
                    System.IO.StreamReader sReader = new System.IO.StreamReader(responseStream, Encoding.UTF8);
                    string resultData = sReader.ReadToEnd();
                    if (string.IsNullOrWhiteSpace(resultData)) throw new Exception("empty response data");

                    var reader = new JsonTextReader(new System.IO.StringReader(resultData));
                    JObject jsonObj = (JObject)JToken.ReadFrom(reader);
                    var responseObj = jsonObj["response"];
                    var responseJObject = responseObj as JObject;
                    Logger.Info(string.Format("当前页：{0}|数据总量：{1}", pageIndex.ToString(), responseJObject["count"].ToString()));
                    // A zero count stops paging; if it happens on page 1, BatchInsert is still
                    // called with empty lists.
                    if (responseJObject["count"].ToString() == "0") //没有数据了
                    {
                        break;
                    }

                    var _obj = JsonConvert.DeserializeObject<BoShopExResponseData<Dictionary<string, BoSaleOrder>>>(responseObj.ToString());
                    if (_obj == null) throw new Exception("null object!");
                    if (pageIndex == 1)
                    {
                        // Ceiling division: a count of 250 with pageSize 100 gives 250 % 100 = 50,
                        // so 2 + 1 = 3 pages.
                        iMaxIndex = (_obj.count % pageSize == 0) ? (_obj.count / pageSize) : ((_obj.count / pageSize) + 1);
                    }

                    // Select is used for its side effect and ToList forces it to run, setting each
                    // order's system_id to its dictionary key.
                    _obj.lists.Select(c => c.Value.system_id = c.Key).ToList(); //1.补充主键值 
                    // Must run after the previous line, since it copies each order's freshly set
                    // system_id onto every one of its sale items.
                    _obj.lists.Select(c => c.Value.sale_items.Select(ci => ci.Value.system_id = c.Value.system_id).ToList()).ToList(); //1.补充系统id
                    list.Add(_obj);
                }
                #endregion
                pageIndex++;
            }
            #endregion
            Logger.Info(string.Format("获取数据完毕：页数{0}", list.Count));
            Logger.Info(string.Format("数据：{0}", list));

            List<Dictionary<string, BoSaleOrder>> res = list.Select(c => c.lists).ToList();

            List<BoSaleOrder> boSaleOrders = new List<BoSaleOrder>();
            List<BoSaleOrderItem> boSaleOrderItems = new List<BoSaleOrderItem>();
            // Flattens every page: all orders go to one list and all their items to another.
            foreach (var item in res)
            {
                boSaleOrders.AddRange(item.Values.ToList());

                List<List<BoSaleOrderItem>> _list = item.Values.Select(c => c.sale_items.Values.ToList()).ToList();
                foreach (var item1 in _list)
                {
                    boSaleOrderItems.AddRange(item1);
                }
            }

            // All pages are written in a single call, so the success or failure logged below
            // covers the whole run.
            bool flag = new SalesOrderApp().BatchInsert(boSaleOrders, boSaleOrderItems);
            if (flag)
            {
                Logger.Info(string.Format("销售订单-插入成功！【数据量】主：{0}|子：{1}", boSaleOrders.Count, boSaleOrderItems.Count));
            }
            else
            {
                Logger.Info("销售订单-插入失败！");
            }

            Logger.Info("结束本次执行！");
        }
    }
}
