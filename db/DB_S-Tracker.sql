-- Schema of DB_S-Tracker: the tables and columns that MainWindow reads and writes.
-- Run once on the site's SQL Server, e.g.: sqlcmd -S localhost -i db\DB_S-Tracker.sql
CREATE DATABASE [DB_S-Tracker];
GO
USE [DB_S-Tracker];
GO

-- One job order per lot and line (GetJobOrderFromDB).
CREATE TABLE JobOrder (
    JobOrder_Lot_No     NVARCHAR(20)  NOT NULL,
    JobOrder_Line_No    NVARCHAR(10)  NOT NULL,
    JobOrder_SKU        NVARCHAR(50)  NULL,
    JobOrder_Quantity   INT           NULL,
    JobOrder_ColorNo    NVARCHAR(10)  NULL,
    JobOrder_Type       NVARCHAR(50)  NULL,
    JobOrder_CSV_File   NVARCHAR(260) NULL
);

-- One row per packed unit (InsertUnitLabelToDB); read back per lot, serial and Quavilor S/N.
CREATE TABLE Packing2 (
    Packing2_Maker           NVARCHAR(50)  NULL,
    Packing2_Operator        NVARCHAR(20)  NULL,
    Packing2_Production_Date NVARCHAR(30)  NULL,
    Packing2_Line_No         NVARCHAR(10)  NULL,
    Packing2_Lot_No          NVARCHAR(20)  NULL,
    Packing2_Quantity        NVARCHAR(10)  NULL,
    Packing2_Type            NVARCHAR(50)  NULL,
    Packing2_SKU             NVARCHAR(50)  NULL,
    Packing2_Serial_No       NVARCHAR(50)  NULL,
    Packing2_MNID            NVARCHAR(50)  NULL,
    Packing2_Color_No        NVARCHAR(10)  NULL,
    Packing2_Qrcode          NVARCHAR(400) NULL,
    Packing2_Model           NVARCHAR(50)  NULL,
    Packing2_QUAVILOR_SN     NVARCHAR(20)  NULL,
    Packing2_CSV_File        NVARCHAR(260) NULL,
    Packing2_Scan            NVARCHAR(10)  NULL,
    Packing2_Result          NVARCHAR(10)  NULL,
    Packing2_Product_Label   NVARCHAR(400) NULL
);

-- Test results; the row with *_Last_Flag = '1' is a serial's latest (CheckResult).
CREATE TABLE EOL (
    EOL_Serial_No          NVARCHAR(50)  NOT NULL,
    EOL_Result             NVARCHAR(10)  NULL,
    EOL_Last_Flag          CHAR(1)       NULL,
    EOL_NVC_Manufacture_ID NVARCHAR(50)  NULL,
    EOL_NVC_Model_Name     NVARCHAR(50)  NULL,
    EOL_NVC_Setup_ID       NVARCHAR(10)  NULL
);

CREATE TABLE BLE_TEST (
    BLE_Serial_No            NVARCHAR(50)  NOT NULL,
    BLE_Result               NVARCHAR(10)  NULL,
    BLE_Last_Flag            CHAR(1)       NULL,
    BLE_ED25519_PublicKey_64 NVARCHAR(100) NULL
);

CREATE TABLE UWB_TEST (
    UWB_Serial_No NVARCHAR(50) NOT NULL,
    UWB_Result    NVARCHAR(10) NULL,
    UWB_Last_Flag CHAR(1)      NULL
);
GO
