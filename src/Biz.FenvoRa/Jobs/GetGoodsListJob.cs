/*
 * Pulls goods records page by page from the ShopEx goods.getList API through a signed HTTP POST.
 * It gathers every page's goods and their products into two flat lists and hands both to
 * GoodsListApp.BatchInsert in a single call. The page count is learned from the first response's
 * count, and later requests reuse it. Exceptions are not caught here, so a failed request or parse
 * ends the run before anything is inserted.
 */
using Biz.FenvoRa.APP.Goods;
using Biz.FenvoRa.BO;
using Biz.FenvoRa.BO.Common;
using Biz.FenvoRa.BO.Goods;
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

namespace Biz.FenvoRa.Jobs
{
    /// <summary>
    /// 同步商派商品基础数据任务类
    /// </summary>
    public class GetGoodsListJob : DefaultLogger, IJob
    {
        public void Excute()
        {
            Logger.Info("【商派商品基础数据】开始本次执行！");
            List<BoShopExResponseData<List<BoGood>>> resultList = new List<BoShopExResponseData<List<BoGood>>>();
            // pageCount starts at 1 so the loop runs at least once; the first response then
            // replaces it with the real number of pages.
            int pageIndex = 1; int pageSize = 100; int pageCount = 1;
            while (pageIndex <= pageCount)
            {
                //构造商派平台POST传送业务数据和系统数据参数
                var shopExAccess = new BoShopExAccess();
                Dictionary<string, string> sysParams = shopExAccess.MakeUpSystemParamsWithJSON("goods.getList", DateTime.UtcNow);

                Dictionary<string, string> bizParams = new Dictionary<string, string>();//业务数据
                // The modification window is read from a BoShopExAccess created fresh for each
                // page.
                bizParams.Add("start_lastmodify", shopExAccess.GetStartDate().ToString("yyyy-MM-dd HH:mm:ss"));
                bizParams.Add("end_lastmodify", shopExAccess.GetEndDate().ToString("yyyy-MM-dd HH:mm:ss"));
                bizParams.Add("page_no", pageIndex.ToString());
                bizParams.Add("page_size", pageSize.ToString());

                //组织HTTP-POST参数
                var dicParas = PublicFunctions.ConcatNewDictionary(sysParams, bizParams);
                // The signature covers all system and business parameters sorted by key, and is
                // computed before the sign entry itself is added.
                var sign = PublicFunctions.getSign(shopExAccess.PrivateKey, dicParas.OrderBy(c => c.Key).ToList());
                dicParas.Add("sign", sign);

                HttpWebResponse response = HttpRequestHelper.CreatePostHttpResponse(shopExAccess.GetShopExUrl().AbsoluteUri, dicParas);
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    string str = reader.ReadToEnd();
                    if (string.IsNullOrWhiteSpace(str)) throw new Exception("empty response data");

                    JsonReader readerOfJson = new JsonTextReader(new StringReader(str));
                    JObject jsonObj = (JObject)JToken.ReadFrom(readerOfJson);

                    JToken responseData = jsonObj["response"];
                    JObject responseObj = responseData as JObject;
                    Logger.Info(string.Format("当前页：{0}|数据总量：{1}", pageIndex.ToString(), responseObj["count"].ToString()));
                    // A total of zero stops paging at once; resultList then stays empty, and
                    // BatchInsert still runs with empty lists.
                    if (responseObj["count"].ToString() == "0")
                    {
                        break;
                    }

                    var respDataObject = JsonConvert.DeserializeObject<BoShopExResponseData<List<BoGood>>>(responseData.ToString());
                    if (respDataObject == null) throw new Exception("null object!");

                    if (pageIndex == 1)
                    {
                        // Ceiling division: a count of 250 with pageSize 100 gives 250/100 = 2,
                        // plus 1 for the remainder, so 3 pages.
                        pageCount = respDataObject.count % pageSize == 0 ? respDataObject.count / pageSize : respDataObject.count / pageSize + 1;
                    }

                    // Copies each good's goods_bn onto every one of its products; the ToList calls
                    // force the lazy Selects so the assignments actually run.
                    respDataObject.list.Select(c => c.products.Select(p => p.goods_bn = c.goods_bn).ToList()).ToList();
                    resultList.Add(respDataObject);
                };

                pageIndex++;
            }

            Logger.Info(string.Format("获取数据完毕：页数{0}", resultList.Count));

            #region 解析并组织数据
            Logger.Info(string.Format("数据：{0}", resultList));
            // bo_good bo_product
            var GoodClassList = resultList.Select(c => c.list).ToList();
            var GoodList = new List<BoGood>();
            var ProductList = new List<BoProduct>();
            // Flattens page by page: goods go into GoodList and each good's products into
            // ProductList, both in page order.
            foreach (var data in GoodClassList)
            {
                GoodList.AddRange(data);
                var Productinfos = data.Select(c => c.products.ToList()).ToList();
                foreach (var products in Productinfos)
                {
                    ProductList.AddRange(products);
                }
            }
            #endregion


            var goodsListApp = new GoodsListApp();
            var flag = goodsListApp.BatchInsert(GoodList, ProductList);

            if (flag)
            {
                Logger.Info("插入成功！");
            }
            else
            {
                Logger.Info("插入失败！");
            }
            Logger.Info(string.Format("结束本次执行！", DateTime.Now));
        }
    }
}
