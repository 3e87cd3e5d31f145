/*
 * Creates U8 sales outbound entries for a configured date range, one call per branch. Excute only
 * times DoJob and logs the elapsed seconds. DoJob first asks U8EntryApp for shop inventory items
 * not yet created in U8. If any exist, it logs them and stops without creating entries; otherwise
 * it fetches the branches and creates an entry for each.
 */
using Biz.FenvoRa.APP;
using Biz.FenvoRa.APP.U8Entry;
using Biz.FenvoRa.BO;
using System;
using System.Collections.Generic;
using System.Text;
using Windows.TaskSchedule.Extends;

namespace Biz.FenvoRa.Jobs
{
    /// <summary>
    /// 预制销售出库单
    /// </summary>
    public class MakeUpU8EntryJob : DefaultLogger, IJob
    {
        public void Excute()
        {
            DateTime startTime = DateTime.Now;

            // DoJob catches all exceptions itself, so the elapsed time is logged even when a run
            // fails.
            DoJob();

            DateTime endTime = DateTime.Now;

            Logger.Info(string.Format("【生成用友销售出库单】本次执行时间（秒）：{0}", (endTime - startTime).TotalSeconds));
        }

        public void DoJob(BoShopExAccess ShopExAccess = null)
        {
            Logger.Info("【生成用友销售出库单】开始本次执行！"); 

            try
            {
                // The optional argument lets a caller supply its own date range; otherwise the
                // configured one is used.
                BoShopExAccess shopExAccess = (ShopExAccess == null) ? new BoShopExAccess() : ShopExAccess; //获取配置文件中需要执行的日期数据

                #region 是否存在存货维护
                U8EntryApp app = new U8EntryApp();
                var dtNotContain = app.CheckShopExInventoryWasCreatedInU8(shopExAccess.GetStartDate(), shopExAccess.GetEndDate());
                Logger.Info(string.Format("数据日期[{0}]至[{1}],数量：{2}", shopExAccess.GetStartDate().ToString(), shopExAccess.GetEndDate().ToString(), dtNotContain.Rows.Count.ToString()));
                if (dtNotContain.Rows.Count > 0)
                {
                    Logger.Info(string.Format("在业务日期【{0}】的商派数据中，存在未能维护的存货！", shopExAccess.GetStartDate().ToShortDateString()));

                    StringBuilder sb = new StringBuilder();
                    foreach (System.Data.DataRow item in dtNotContain.Rows)
                    {
                        sb.AppendLine(string.Format("货号：{0}，名称：{1}",item["shopex_bn"].ToString(), item["shopex_name"].ToString()));
                    }
  
                    Logger.Info(sb.ToString());
                    // Returning here still runs the finally block, so the end-of-run message is
                    // logged.
                    return;
                }
                #endregion

                List<string> branches = app.GetBranches(shopExAccess.GetStartDate(), shopExAccess.GetEndDate());

                foreach (string branch in branches)
                { 
                    // The start date is also passed as the third argument. An exception for one
                    // branch skips all remaining branches and goes straight to the catch block.
                    app.CreateU8Entry(shopExAccess.GetStartDate(), shopExAccess.GetEndDate(), shopExAccess.GetStartDate(), branch);
                }



            }
            catch (Exception ex)
            {
                Logger.Error(ex, "出现异常！消息：{0}",ex.Message);
                Logger.Error(ex.StackTrace);
            }
            finally
            {
                Logger.Info("结束本次执行！");
            }
        }

    }
}
