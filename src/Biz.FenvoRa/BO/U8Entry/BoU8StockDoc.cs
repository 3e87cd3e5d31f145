using System;

namespace Biz.FenvoRa.BO.U8Entry
{
    /// <summary>
    /// iQuantity is decimal, unlike the double quantities and amounts in the ShopEx classes. ID and
    /// AutoID are strings here. dDate stays DateTime.MinValue unless set.
    /// </summary>
    public class BoU8StockDoc
    {
        /// <summary>
        /// 入库单主表ID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 入库单号
        /// </summary>
        public string cCode { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        public string cWhCode { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        public string cVenCode { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        public string cVenName { get; set; }

        /// <summary>
        /// 入库日期
        /// </summary>
        public DateTime dDate { get; set; } 

        /// <summary>
        /// 入库单子表ID
        /// </summary>
        public string AutoID { get; set; }

        /// <summary>
        /// 存货编码
        /// </summary>
        public string cInvCode { get; set; }

        /// <summary>
        /// 存货名称
        /// </summary>
        public string cInvName { get; set; }

        /// <summary>
        /// 入库数量
        /// </summary>
        public decimal iQuantity { get; set; }

        /// <summary>
        /// ShopEx产品编码
        /// </summary>
        public string ShopExGoodsBN { get; set; }

        /// <summary>
        /// ShopEx产品名称
        /// </summary>
        public string ShopExGoodsName { get; set; }

        /// <summary>
        /// ShopEx品牌
        /// </summary>
        public string ShopExBrand { get; set; }

        /// <summary>
        /// 商品条码
        /// </summary>
        public string ShopExBarcode { get; set; }
    }
}
