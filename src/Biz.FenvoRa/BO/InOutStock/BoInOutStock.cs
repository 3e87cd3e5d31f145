using System;

namespace Biz.FenvoRa.BO.InOutStock
{
    /// <summary>
    /// Class BoInOutStock.
    /// </summary>
    /// <remarks>
    /// 其他出入库单
    /// 2016.05.19
    /// 新增iostock_bn,unit_cost,type属性
    /// iostock_bn: 出入库单号:
    /// (出库): CK开头+16位流水号（年月日+8位流水号）
    /// (入库):IK开头
    /// unit_cost: 不含税成本单价
    /// type:单据类型
    ///　8 期初入库-批发出库
    ///　9 期初入库无-批发入库
    ///　10 期初出库-调拨出库
    ///　11 期初出库-采购退出
    ///　12 期初出库无-批发出库
    ///　13 期初出库无-批发入库
    ///　14 期初出库-报损出库
    ///　15 期初出库-赠与出库
    ///　16 期初出库无-其他出库
    ///　17 采购入库-采购入库
    ///　18 批发出库-厂商代发
    ///　19 调拨入库-调拨入库
    ///　20 调拨出库-调拨出库
    ///　21 批发退入-批发退回
    ///　22 采购退出-采购退出
    ///　23 采购入库无-采购入库
    ///　24 批发出库无-批发出库
    ///　25 采购入库-采购入库无关联
    ///　26 批发退入-批发退回无关联
    ///　27 采购退出-采购退出无关联
    ///　28 批发出库-批发出库无关联
    ///　29 其他入库-其它入库
    ///　30 其他入库-库存调整
    ///　31 其他入库-其他付款返还
    ///　32 其他入库无-其它入库
    ///　33 其他入库无-库存调整
    ///　34 其他出库-其它出库
    ///　35 其他出库-库存调整
    ///　36 销售赠送-报损出库
    ///　37 销售赠送-赠送出库
    ///　38 其他出库无-其他出库
    ///　39 其他出库无-库存调整
    ///　40 调拨出库无-调拨出库
    ///　41 浏览过属性记录-调拨出库无关联
    ///　42 销售赠送-其它出货
    ///　43 其他出库-赠送费用
    ///　44 门店出库-配送快递
    ///　45 门店出库-购物袋
    ///　46 门店出库-其他费用
    ///　47 调拨入库无-调拨入库
    ///　48 调拨入库无-调拨入库
    ///　49 调拨出库无-调拨出库
    /// </remarks>
    public class BoInOutStock
    {
        /// <summary>
        /// type holds the document type codes listed in the remarks, but as text, so compare
        /// against "17" and not 17. io_type is a separate integer. unit_cost is the pre-tax unit
        /// cost per the remarks, distinct from iostock_price. BoInOutStockItems carries nums and
        /// price as strings, so mapping into this class's int and double needs parsing, and
        /// non-numeric text fails.
        /// </summary>
        public static readonly string TABLE_NAME = "SM_MID_INOUTSTOCK_DETAIL";
        /// <summary>
        /// Gets or sets the iostock_id.
        /// </summary>
        /// <value>The iostock_id.</value>
        public string iostock_id { get; set; }
        /// <summary>
        /// Gets or sets the iostock_bn.
        /// </summary>
        /// <value>The iostock_bn.</value>
        public string iostock_bn { get; set; }
        /// <summary>
        /// Gets or sets the original_bn.
        /// </summary>
        /// <value>The original_bn.</value>
        public string original_bn { get; set; }
        /// <summary>
        /// Gets or sets the branch_bn.
        /// </summary>
        /// <value>The branch_bn.</value>
        public string branch_bn { get; set; }
        /// <summary>
        /// Gets or sets the name of the branch.
        /// </summary>
        /// <value>The name of the branch.</value>
        public string branch_name { get; set; }
        /// <summary>
        /// Gets or sets the bn.
        /// </summary>
        /// <value>The bn.</value>
        public string bn { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string name { get; set; }
        /// <summary>
        /// Gets or sets the nums.
        /// </summary>
        /// <value>The nums.</value>
        public int nums { get; set; }
        /// <summary>
        /// Gets or sets the memo.
        /// </summary>
        /// <value>The memo.</value>
        public string memo { get; set; }
        /// <summary>
        /// Gets or sets the iostock_price.
        /// </summary>
        /// <value>The iostock_price.</value>
        public double iostock_price { get; set; }
        /// <summary>
        /// Gets or sets the unit_cost.
        /// </summary>
        /// <value>The unit_cost.</value>
        public double unit_cost { get; set; }
        /// <summary>
        /// Gets or sets the iostock_time.
        /// </summary>
        /// <value>The iostock_time.</value>
        public DateTime iostock_time { get; set; }
        /// <summary>
        /// Gets or sets the io_type.
        /// </summary>
        /// <value>The io_type.</value>
        public int io_type { get; set; }
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public string type { get; set; }
    }
}
