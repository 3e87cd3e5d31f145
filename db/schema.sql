-- Middle tables and views of Biz.FenvoRa in the U8 database (SQL Server, T-SQL).
-- The SM_MID_* tables hold what the jobs fetch from ShopEx, their columns named and typed
-- after the Bo classes' scalar properties; MID_DATA_SYNC_INFO logs U8 documents sent to ShopEx;
-- MID_BASIC_DATA_REF maps U8 codes to ShopEx codes (DocType '仓库': warehouse -> branch,
-- DocType '存货': inventory -> product bn). The views read the U8 tables RdRecord01/08/09,
-- rdrecords01/08/09, Vendor and Inventory.

CREATE TABLE SM_MID_GOOD_MAIN (
    goods_bn NVARCHAR(60), goods_name NVARCHAR(255), goods_type NVARCHAR(60), goods_brand NVARCHAR(60),
    unit NVARCHAR(20), lastmodify DATETIME)
GO
CREATE TABLE SM_MID_GOOD_PRODUCT_ITEM_1 (
    goods_bn NVARCHAR(60), product_bn NVARCHAR(60), spec_info NVARCHAR(255), store INT, store_freeze INT,
    weight FLOAT, cost FLOAT, price FLOAT, mktprice FLOAT, barcode NVARCHAR(60))
GO
CREATE TABLE SM_MID_INOUTSTOCK_DETAIL (
    iostock_id NVARCHAR(30), iostock_bn NVARCHAR(30), original_bn NVARCHAR(60), branch_bn NVARCHAR(30),
    branch_name NVARCHAR(60), bn NVARCHAR(60), name NVARCHAR(255), nums INT, memo NVARCHAR(255),
    iostock_price FLOAT, unit_cost FLOAT, iostock_time DATETIME, io_type INT, type NVARCHAR(10))
GO
CREATE TABLE SM_MID_SALEORDER_MAIN (
    system_id NVARCHAR(30), shop_code NVARCHAR(30), shop_name NVARCHAR(60), sale_no NVARCHAR(60),
    order_no NVARCHAR(60), member_name NVARCHAR(60), logi_name NVARCHAR(60), logi_no NVARCHAR(60),
    pay_method NVARCHAR(30), sale_amount FLOAT, pmt_amount FLOAT, goods_amount FLOAT, freight_amount FLOAT,
    additional_amount FLOAT, has_tax NVARCHAR(10), order_check_op NVARCHAR(60), sale_time DATETIME,
    order_create_time DATETIME, pay_time DATETIME, order_check_time DATETIME, delivery_no NVARCHAR(60),
    ship_time DATETIME, branch_name NVARCHAR(60), consignee NVARCHAR(60), consignee_area NVARCHAR(255),
    consignee_addr NVARCHAR(255), consignee_zip NVARCHAR(20), consignee_tel NVARCHAR(30),
    consignee_email NVARCHAR(60), consignee_mobile NVARCHAR(30), weight NVARCHAR(20),
    delivery_cost_actual FLOAT, order_memo NVARCHAR(1000), tax_title NVARCHAR(255))
GO
CREATE TABLE SM_MID_SALEORDER_ITEM_1 (
    system_id NVARCHAR(30), bn NVARCHAR(60), name NVARCHAR(255), spec_name NVARCHAR(255), price FLOAT,
    nums INT, pmt_price FLOAT, sale_price FLOAT, apportion_pmt FLOAT, sales_amount FLOAT,
    item_type NVARCHAR(30), item_id INT)
GO
CREATE TABLE SM_MID_AFTERSALE_MAIN (
    system_id NVARCHAR(30), shop_code NVARCHAR(30), shop_name NVARCHAR(60), order_no NVARCHAR(60),
    aftersale_no NVARCHAR(60), aftersale_apply_no NVARCHAR(60), return_change_no NVARCHAR(60),
    refund_apply_no NVARCHAR(60), aftersale_type NVARCHAR(30), pay_method NVARCHAR(30), refund_money FLOAT,
    member_name NVARCHAR(60), member_mobile NVARCHAR(30), check_op NVARCHAR(60),
    quality_inspection_op NVARCHAR(60), refund_op NVARCHAR(60), apply_time DATETIME, check_time DATETIME,
    quality_inspection_time DATETIME, refund_time DATETIME, aftersale_time DATETIME)
GO
CREATE TABLE SM_MID_AFTERSALE_ITEM_1 (
    system_id NVARCHAR(30), afteritem_id NVARCHAR(30), apply_money FLOAT, refund_money FLOAT,
    bn NVARCHAR(60), name NVARCHAR(255), nums INT, price FLOAT, amount FLOAT, branch_bn NVARCHAR(30),
    branch_name NVARCHAR(60))
GO
CREATE TABLE MID_DATA_SYNC_INFO (
    AutoID INT IDENTITY(1,1) NOT NULL PRIMARY KEY, cObjectType NVARCHAR(10), dDocDate DATETIME,
    ShopExStartDate DATETIME, ShopExEndDate DATETIME, ShopExBranchBn NVARCHAR(30),
    ShopExBranchName NVARCHAR(60), ShopExShopBn NVARCHAR(30), ShopExShopName NVARCHAR(60),
    U8RedEntryCode NVARCHAR(30), U8BlueEntryCode NVARCHAR(30), U8EntryBackFlag NVARCHAR(1), dCreate DATETIME,
    cCreate NVARCHAR(20), cMemo NVARCHAR(255), cRef1 NVARCHAR(30), cRef2 NVARCHAR(30),
    ShopExBackEntryCode NVARCHAR(60), ShopExBackFlag NVARCHAR(1), BackMsg NVARCHAR(1000))
GO
CREATE TABLE MID_BASIC_DATA_REF (
    DocType NVARCHAR(20), U8Code NVARCHAR(60), ShopExCode NVARCHAR(60))
GO

-- Columns that SQLBuilder inserts and updates: every column but identity ones.
CREATE VIEW V_FIELD_DICT AS
SELECT OBJECT_NAME(c.object_id) AS TableName, c.name AS ColumnName, TYPE_NAME(c.user_type_id) AS TypeName
FROM sys.columns c
WHERE c.is_identity = 0
GO

-- U8 purchase (01), other in-stock (08) and other out-stock (09) lines with their ShopEx goods.
CREATE VIEW V_U8_RDRECORDS AS
SELECT r.cType, r.ID, r.cCode, r.cWhCode, r.cVenCode, v.cVenName, r.dDate, r.AutoID, r.cInvCode, i.cInvName,
    r.iQuantity, ref.ShopExCode AS ShopExGoodsBN,
    (SELECT MAX(g.goods_name) FROM SM_MID_GOOD_PRODUCT_ITEM_1 p JOIN SM_MID_GOOD_MAIN g ON g.goods_bn = p.goods_bn
     WHERE p.product_bn = ref.ShopExCode) AS ShopExGoodsName,
    (SELECT MAX(g.goods_brand) FROM SM_MID_GOOD_PRODUCT_ITEM_1 p JOIN SM_MID_GOOD_MAIN g ON g.goods_bn = p.goods_bn
     WHERE p.product_bn = ref.ShopExCode) AS ShopExBrand,
    (SELECT MAX(p.barcode) FROM SM_MID_GOOD_PRODUCT_ITEM_1 p WHERE p.product_bn = ref.ShopExCode) AS ShopExBarcode
FROM (
    SELECT '01' AS cType, h.ID, h.cCode, h.cWhCode, h.cVenCode, h.dDate, b.AutoID, b.cInvCode, b.iQuantity
    FROM RdRecord01 h JOIN rdrecords01 b ON b.ID = h.ID
    UNION ALL
    SELECT '08', h.ID, h.cCode, h.cWhCode, h.cVenCode, h.dDate, b.AutoID, b.cInvCode, b.iQuantity
    FROM RdRecord08 h JOIN rdrecords08 b ON b.ID = h.ID
    UNION ALL
    SELECT '09', h.ID, h.cCode, h.cWhCode, h.cVenCode, h.dDate, b.AutoID, b.cInvCode, b.iQuantity
    FROM RdRecord09 h JOIN rdrecords09 b ON b.ID = h.ID
) r
LEFT JOIN Vendor v ON v.cVenCode = r.cVenCode
LEFT JOIN Inventory i ON i.cInvCode = r.cInvCode
LEFT JOIN MID_BASIC_DATA_REF ref ON ref.DocType = '存货' AND ref.U8Code = r.cInvCode
GO
CREATE VIEW V_RdRecords01 AS SELECT * FROM V_U8_RDRECORDS WHERE cType = '01'
GO
CREATE VIEW V_RdRecords08 AS SELECT * FROM V_U8_RDRECORDS WHERE cType = '08'
GO
CREATE VIEW V_RdRecords09 AS SELECT * FROM V_U8_RDRECORDS WHERE cType = '09'
GO

-- ShopEx sales out-stock lines and after-sales lines, dated for the U8 sales out-stock.
CREATE VIEW V_SM_MID_INOUTSTOCK_DETAIL AS
SELECT d.*, d.iostock_time AS iostock_date FROM SM_MID_INOUTSTOCK_DETAIL d
GO
CREATE VIEW V_SM_MID_SALEAFTER_ITEMS AS
SELECT m.system_id, m.aftersale_no, m.aftersale_type, m.aftersale_time AS aftersale_date, i.afteritem_id,
    i.branch_bn, i.branch_name, i.bn, i.name, i.nums, i.price, i.amount
FROM SM_MID_AFTERSALE_MAIN m JOIN SM_MID_AFTERSALE_ITEM_1 i ON i.system_id = m.system_id
GO
