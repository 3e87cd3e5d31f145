/*
 * Holds one goods record together with its product entries, and names the table SM_MID_GOOD_MAIN.
 * Setting products to null stores an empty list instead, so after any assignment the list is
 * non-null. Before any assignment, the backing field is still null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Biz.FenvoRa.BO.Goods
{
    public class BoGood
    {
        public static readonly string TABLE_NAME = "SM_MID_GOOD_MAIN";

        public string goods_bn { get; set; }
        public string goods_name { get; set; }
        public string goods_type { get; set; }
        public string goods_brand { get; set; }
        public string unit { get; set; }
        public DateTime lastmodify { get; set; }

        private List<BoProduct> _products;
        public List<BoProduct> products
        {
            get
            {
                return _products;
            }
            set
            {
                // A null value becomes a new empty list, so callers that assign can then add or
                // iterate without a null check.
                if (value == null)
                {
                    _products = new List<BoProduct>();
                }
                else
                {
                    _products = value;
                }
            }
        }
    }
}
