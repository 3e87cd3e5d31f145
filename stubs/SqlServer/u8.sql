-- Stand-in for Microsoft SQL Server, used to run the project here: the U8 tables that the jobs and
-- the views of db/schema.sql read (only the columns they use). Batches are separated by GO lines.

CREATE TABLE Inventory (cInvCode NVARCHAR(60) NOT NULL PRIMARY KEY, cInvName NVARCHAR(255))
GO
CREATE TABLE Vendor (cVenCode NVARCHAR(20) NOT NULL PRIMARY KEY, cVenName NVARCHAR(98))
GO
-- purchase in-stock (01), other in-stock (08), other out-stock (09): heads and lines
CREATE TABLE RdRecord01 (ID INT NOT NULL PRIMARY KEY, cCode NVARCHAR(30), cWhCode NVARCHAR(10), cVenCode NVARCHAR(20), dDate DATETIME)
GO
CREATE TABLE rdrecords01 (AutoID INT NOT NULL PRIMARY KEY, ID INT, cInvCode NVARCHAR(60), iQuantity DECIMAL(20,6))
GO
CREATE TABLE RdRecord08 (ID INT NOT NULL PRIMARY KEY, cCode NVARCHAR(30), cWhCode NVARCHAR(10), cVenCode NVARCHAR(20), dDate DATETIME)
GO
CREATE TABLE rdrecords08 (AutoID INT NOT NULL PRIMARY KEY, ID INT, cInvCode NVARCHAR(60), iQuantity DECIMAL(20,6))
GO
CREATE TABLE RdRecord09 (ID INT NOT NULL PRIMARY KEY, cCode NVARCHAR(30), cWhCode NVARCHAR(10), cVenCode NVARCHAR(20), dDate DATETIME)
GO
CREATE TABLE rdrecords09 (AutoID INT NOT NULL PRIMARY KEY, ID INT, cInvCode NVARCHAR(60), iQuantity DECIMAL(20,6))
GO
-- sales out-stock (32), written by U_PROC_CREATE_U8_SALES_OUT_STOCK
CREATE TABLE RdRecord32 (ID INT NOT NULL PRIMARY KEY, cCode NVARCHAR(30), cWhCode NVARCHAR(10), dDate DATETIME, cMemo NVARCHAR(255))
GO
CREATE TABLE rdrecords32 (AutoID INT NOT NULL PRIMARY KEY, ID INT, cInvCode NVARCHAR(60), iQuantity DECIMAL(20,6))
GO
