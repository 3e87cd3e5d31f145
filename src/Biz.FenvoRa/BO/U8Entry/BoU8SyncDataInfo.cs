using System;

namespace Biz.FenvoRa.BO.U8Entry
{
    /// <summary>
    /// Class BoU8SyncDataInfo.
    /// </summary>
    public class BoU8SyncDataInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BoU8SyncDataInfo" /> class.
        /// </summary>
        /// <param name="objecttype">The objecttype.</param>
        public BoU8SyncDataInfo(string objecttype)
        {
            // Both constructors apply the same defaults, so a new default must be added to both.
            // dCreate is the local time at construction, not at insert. AutoID stays 0 until the
            // key is read back from the database. Dates not set here stay DateTime.MinValue.
            this.cObjectType = objecttype;
            // This is local server time, since DateTime.Now is used rather than UTC.
            this.dCreate = DateTime.Now;
            // Both back flags start as "N". No other flag value is set anywhere in this class.
            this.ShopExBackFlag = "N";
            this.U8EntryBackFlag = "N";
            // "Admin" is the default creator on every new record unless the caller overwrites
            // cCreate.
            this.cCreate = "Admin";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BoU8SyncDataInfo" /> class.
        /// </summary>
        public BoU8SyncDataInfo()
        {
            // This constructor leaves cObjectType null, so callers must set it before saving.
            this.dCreate = DateTime.Now;
            this.ShopExBackFlag = "N";
            this.U8EntryBackFlag = "N";
            this.cCreate = "Admin";
        }
        /// <summary>
        /// 数据同步日志的表名
        /// </summary>
        /// <remarks>
        ///  2016.08.18
        ///  增加该表名称的静态属性，通过该属性对外暴露表名称及主键信息。
        /// </remarks>
        public static readonly string TABLE_NAME = "MID_DATA_SYNC_INFO";

        /// <summary>
        /// 数据同步日志记录表的主键
        /// </summary>
        public static readonly string PRIMARY_KEY_COLUMN = "AutoID";

        /// <summary>
        /// Gets or sets the automatic identifier.
        /// </summary>
        /// <value>The automatic identifier.</value>
        public int AutoID { get; set; }
        /// <summary>
        /// Gets or sets the c object type.
        /// </summary>
        /// <value>The c object type.</value>
        public string cObjectType { get; set; }
        /// <summary>
        /// Gets or sets the d doc date.
        /// </summary>
        /// <value>The d doc date.</value>
        public DateTime dDocDate { get; set; }
        /// <summary>
        /// Gets or sets the shop ex start date.
        /// </summary>
        /// <value>The shop ex start date.</value>
        public DateTime ShopExStartDate { get; set; }
        /// <summary>
        /// Gets or sets the shop ex end date.
        /// </summary>
        /// <value>The shop ex end date.</value>
        public DateTime ShopExEndDate { get; set; }
        /// <summary>
        /// Gets or sets the shop ex branch bn.
        /// </summary>
        /// <value>The shop ex branch bn.</value>
        public string ShopExBranchBn { get; set; }
        /// <summary>
        /// Gets or sets the name of the shop ex branch.
        /// </summary>
        /// <value>The name of the shop ex branch.</value>
        public string ShopExBranchName { get; set; }
        /// <summary>
        /// Gets or sets the shop ex shop bn.
        /// </summary>
        /// <value>The shop ex shop bn.</value>
        public string ShopExShopBn { get; set; }
        /// <summary>
        /// Gets or sets the name of the shop ex shop.
        /// </summary>
        /// <value>The name of the shop ex shop.</value>
        public string ShopExShopName { get; set; }
        /// <summary>
        /// Gets or sets the u8 red entry code.
        /// </summary>
        /// <value>The u8 red entry code.</value>
        public string U8RedEntryCode { get; set; }
        /// <summary>
        /// Gets or sets the u8 blue entry code.
        /// </summary>
        /// <value>The u8 blue entry code.</value>
        public string U8BlueEntryCode { get; set; }
        /// <summary>
        /// Gets or sets the u8 entry back flag.
        /// </summary>
        /// <value>The u8 entry back flag.</value>
        public string U8EntryBackFlag { get; set; }
        /// <summary>
        /// Gets or sets the d create.
        /// </summary>
        /// <value>The d create.</value>
        public DateTime dCreate { get; set; }
        /// <summary>
        /// Gets or sets the c create.
        /// </summary>
        /// <value>The c create.</value>
        public string cCreate { get; set; }
        /// <summary>
        /// Gets or sets the c memo.
        /// </summary>
        /// <value>The c memo.</value>
        public string cMemo { get; set; }
        /// <summary>
        /// Gets or sets the c reference1.
        /// </summary>
        /// <value>The c reference1.</value>
        public string cRef1 { get; set; }
        /// <summary>
        /// Gets or sets the c reference2.
        /// </summary>
        /// <value>The c reference2.</value>
        public string cRef2 { get; set; }
        /// <summary>
        /// Gets or sets the ShopEx back entry code.
        /// </summary>
        /// <value>The ShopEx back entry code.</value>
        public string ShopExBackEntryCode { get; set; }
        /// <summary>
        /// Gets or sets the ShopEx back flag.
        /// </summary>
        /// <value>The ShopEx back flag.</value>
        public string ShopExBackFlag { get; set; }
        /// <summary>
        /// Gets or sets the ShopEx back msg.
        /// </summary>
        /// <value>The ShopEx back msg.</value>
        public string BackMsg { get; set; }
    }
}
