namespace Biz.FenvoRa.BO.AfterSalesOrder
{
    /// <summary>
    /// Class BoAfterSalesOrderItem.
    /// </summary>
    public class BoAfterSalesOrderItem
    {
        /// <summary>
        /// This is a static table name, ignored by JSON serialization. Use it exactly as written,
        /// including the trailing _1.
        /// </summary>
        public static readonly string TABLE_NAME = "SM_MID_AFTERSALE_ITEM_1";
        /// <summary>
        /// Gets or sets the system_id.
        /// </summary>
        /// <value>The system_id.</value>
        public string system_id { get; set; }
        /// <summary>
        /// Gets or sets the afteritem_id.
        /// </summary>
        /// <value>The afteritem_id.</value>
        public string afteritem_id { get; set; }
        /// <summary>
        /// Gets or sets the apply_money.
        /// </summary>
        /// <value>The apply_money.</value>
        public double apply_money { get; set; }
        /// <summary>
        /// Gets or sets the refund_money.
        /// </summary>
        /// <value>The refund_money.</value>
        public double refund_money { get; set; }
        /// <summary>
        /// 产品编码
        /// </summary>
        public string bn { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int nums { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public double price { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public double amount { get; set; }
        /// <summary>
        /// 分店编码
        /// </summary>
        public string branch_bn { get; set; }

        /// <summary>
        /// This is paired with branch_bn. GetBranches reads the same two column names from
        /// V_SM_MID_SALEAFTER_ITEMS.
        /// </summary>
        public string branch_name { get; set; }
    }
}
