/*
 * Holds one product entry of a goods record, linked to it by goods_bn, and names the table
 * SM_MID_GOOD_PRODUCT_ITEM_1. Weight and the price fields are nullable, so absent values stay
 * null, while store and store_freeze default to 0.
 */
namespace Biz.FenvoRa.BO.Goods
{
    public class BoProduct
    {
        public static readonly string TABLE_NAME = "SM_MID_GOOD_PRODUCT_ITEM_1";

        public string goods_bn { get; set; }
        public string product_bn { get; set; }
        public string spec_info { get; set; }
        public int store { get; set; }
        public int store_freeze { get; set; }
        public double? weight { get; set; }
        public double? cost { get; set; }
        public double? price { get; set; }
        public double? mktprice { get; set; }
        public string barcode { get; set; }
    }
}
