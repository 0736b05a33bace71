CREATE TABLE op_seae (
    BSNO varchar(50) NOT NULL PRIMARY KEY,
    CUSTNO varchar(50) NULL,
    MBLNO varchar(50) NULL,
    BSSTATUS bit NULL,
    FEESTATUS bit NULL,
    CUSTOMERNAME varchar(100) NULL,
    CARRIER varchar(100) NULL,
    FORWARDER varchar(100) NULL,
    CUSTOMSER varchar(100) NULL,
    SHIPAGENCY varchar(100) NULL,
    YARD varchar(100) NULL,
    TRUCKER varchar(100) NULL,
    AGENTID varchar(100) NULL,
    SERVICECONTRACTNO varchar(50) NULL,
    HSCODE varchar(20) NULL,
    LANE varchar(50) NULL,
    REMARK varchar(500) NULL,
    VESSEL varchar(50) NULL,
    VOYNO varchar(20) NULL,
    PORTLOAD varchar(100) NULL,
    PORTDISCHARGE varchar(100) NULL,
    DESTINATION varchar(100) NULL,
    SERVICE varchar(20) NULL,
    BLFRT varchar(20) NULL,
    DESCRIPTION varchar(1000) NULL,
    MARKS varchar(1000) NULL,
    PKGS int NULL,
    KGS decimal(18,4) NULL,
    CBM decimal(18,4) NULL,
    KINDPKGS varchar(20) NULL,
    NOPKGS varchar(50) NULL,
    GROSSWEIGHT varchar(50) NULL,
    MEASUREMENT varchar(50) NULL,
    CNTRTOTAL varchar(200) NULL,
    PORTLOADID varchar(20) NULL,
    PORTDISCHARGEID varchar(20) NULL,
    DESTINATIONID varchar(20) NULL,
    SHIPPER varchar(1000) NULL,
    CONSIGNEE varchar(1000) NULL,
    NOTIFYPARTY varchar(1000) NULL,
    CNTR1 int NULL,
    CNTR2 int NULL,
    CNTR4 int NULL,
    CNTR5 int NULL,
    CNTR6 int NULL,
    CNTR7 int NULL,
    CNTR9 int NULL,
    TEU int NULL
);
CREATE TABLE op_seae_billmanage (
    BSNO varchar(50) NOT NULL PRIMARY KEY,
    REMARK varchar(500) NULL,
    VESSEL varchar(50) NULL,
    VOYNO varchar(20) NULL,
    PORTLOAD varchar(100) NULL,
    PORTDISCHARGE varchar(100) NULL,
    DESTINATION varchar(100) NULL,
    SERVICE varchar(20) NULL,
    BLFRT varchar(20) NULL,
    DESCRIPTION varchar(1000) NULL,
    MARKS varchar(1000) NULL,
    PKGS int NULL,
    KGS decimal(18,4) NULL,
    CBM decimal(18,4) NULL,
    KINDPKGS varchar(20) NULL,
    NOPKGS varchar(50) NULL,
    GROSSWEIGHT varchar(50) NULL,
    MEASUREMENT varchar(50) NULL,
    CNTRTOTAL varchar(200) NULL,
    PORTLOADID varchar(20) NULL,
    PORTDISCHARGEID varchar(20) NULL,
    DESTINATIONID varchar(20) NULL,
    SHIPPER varchar(1000) NULL,
    CONSIGNEE varchar(1000) NULL,
    NOTIFYPARTY varchar(1000) NULL,
    CNTR1 int NULL,
    CNTR2 int NULL,
    CNTR4 int NULL,
    CNTR5 int NULL,
    CNTR6 int NULL,
    CNTR7 int NULL,
    CNTR9 int NULL,
    TEU int NULL
);
CREATE TABLE op_ctn (
    CTN_ID varchar(50) NOT NULL PRIMARY KEY,
    BSNO varchar(50) NULL,
    CTNCODE varchar(20) NULL,
    SIZE varchar(10) NULL,
    CTN varchar(20) NULL,
    CTNNUM int NULL,
    TEU int NULL,
    CTNALL varchar(20) NULL,
    CNTRNO varchar(20) NULL,
    SEALNO varchar(20) NULL,
    PKGS int NULL,
    KINDPKGS varchar(20) NULL,
    KGS decimal(18,4) NULL,
    CBM decimal(18,4) NULL
);
CREATE TABLE op_status (
    ST_ID varchar(50) NOT NULL PRIMARY KEY,
    BSNO varchar(50) NULL,
    STATUS varchar(50) NULL,
    ISCOMP bit NULL,
    COMPTIME datetime NULL,
    COMPOP varchar(20) NULL,
    INPUTTIME datetime NULL,
    STTYPE varchar(10) NULL
);
CREATE TABLE ch_fee (
    GID varchar(50) NOT NULL PRIMARY KEY,
    BSNO varchar(50) NULL,
    FEETYPE int NULL,
    FEENAME varchar(60) NULL,
    CUSTOMERTYPE varchar(20) NULL,
    CUSTOMERNAME varchar(100) NULL,
    UNIT varchar(20) NULL,
    UNITPRICE decimal(18,4) NULL,
    QUANTITY decimal(18,4) NULL,
    AMOUNT decimal(18,2) NULL,
    CURRENCY varchar(10) NULL,
    EXCHANGERATE decimal(18,6) NULL,
    REASON varchar(100) NULL,
    REMARK varchar(200) NULL,
    COMMISSIONRATE decimal(18,4) NULL,
    ENTEROPERATOR varchar(20) NULL,
    ENTERDATE datetime NULL,
    ISOPEN bit NULL,
    ISADVANCEDPAY bit NULL,
    SORT int NULL,
    FEESTATUS int NULL,
    FEEFRT varchar(10) NULL,
    CARGO_GID varchar(50) NULL,
    TAXRATE decimal(18,4) NULL,
    NOTAXAMOUNT decimal(18,2) NULL,
    ACCTAXRATE decimal(18,4) NULL,
    LINENUM int NULL,
    TAXUNITPRICE decimal(18,4) NULL,
    MODIFIEDUSER varchar(20) NULL,
    MODIFIEDTIME datetime NULL,
    WMSOUTBSNO varchar(50) NULL,
    PREAMOUNT decimal(18,2) NULL,
    ISINVOICE bit NULL,
    INPUTMODE varchar(20) NULL,
    LOCALCURR varchar(10) NULL,
    MANAGER varchar(20) NULL,
    ISACC bit NULL,
    FEEDESCRIPTION varchar(100) NULL,
    DELIVERYNO varchar(50) NULL,
    SETTLEMENT decimal(18,2) NULL,
    INVOICE decimal(18,2) NULL,
    ORDERAMOUNT decimal(18,2) NULL,
    ORDERINVOICE decimal(18,2) NULL,
    ORDERSETTLEMENT decimal(18,2) NULL,
    ORDERINVSETTLEMENT decimal(18,2) NULL
);
CREATE TABLE code_fee_edi (
    FEEENAME varchar(60) NOT NULL PRIMARY KEY,
    FEENAME varchar(60) NULL
);
CREATE TABLE code_cust_edi (
    EDICODE varchar(60) NOT NULL PRIMARY KEY,
    CUST varchar(100) NULL
);
CREATE TABLE code_currency (
    GID varchar(50) NOT NULL PRIMARY KEY,
    CODENAME varchar(10) NULL,
    DEFAULTRATE decimal(18,6) NULL
);
CREATE TABLE currency_exchange (
    GID varchar(50) NOT NULL PRIMARY KEY,
    CURRENCYID varchar(50) NULL,
    VALUE decimal(18,6) NULL,
    CRVALUE decimal(18,6) NULL,
    STARTTIME datetime NULL,
    ENDTIME datetime NULL
);
CREATE TABLE code_ctn (
    CTNID varchar(50) NOT NULL PRIMARY KEY,
    CTNTYPE varchar(20) NULL,
    CTNSIZE varchar(10) NULL,
    CTN varchar(20) NULL
);
CREATE TABLE code_ctn_edi (
    CTNID varchar(50) NOT NULL,
    EDINAME varchar(20) NOT NULL,
    EDICODE varchar(20) NULL
);
CREATE TABLE code_service_edi (
    SERVICE varchar(20) NOT NULL,
    EDINAME varchar(20) NOT NULL,
    EDICODE varchar(20) NULL
);
CREATE TABLE code_frt (
    FRT varchar(20) NOT NULL PRIMARY KEY,
    MHEDI varchar(50) NULL
);
CREATE TABLE code_fee (
    FeeCode varchar(20) NOT NULL PRIMARY KEY,
    Name varchar(60) NULL,
    DEFAULTCURR varchar(10) NULL,
    DEFAULTDEBIT int NULL,
    DEFAULTCREDIT int NULL,
    feetype varchar(10) NULL,
    Description varchar(100) NULL,
    DefaultUnit varchar(20) NULL,
    FeeFRT varchar(10) NULL,
    ISADVANCEDPAY bit NULL,
    TAXRATE decimal(18,4) NULL
);
CREATE TABLE code_fee_template_auto (
    GID varchar(50) NOT NULL PRIMARY KEY,
    DESCRIPTION varchar(100) NULL,
    FEEGROUP varchar(50) NULL,
    FEETYPE varchar(10) NULL,
    OPTYPE varchar(20) NULL,
    ISDEF int NULL,
    CLASS int NULL,
    CREATEUSER varchar(20) NULL,
    BGNDATE datetime NULL,
    ENDDATE datetime NULL
);
CREATE TABLE code_fee_template_condition (
    GID varchar(50) NOT NULL PRIMARY KEY,
    TEMPLATEID varchar(50) NULL,
    FIELDNAME varchar(60) NULL,
    FIELDCONDIT varchar(20) NULL,
    FIELDVALUE varchar(200) NULL
);
CREATE TABLE code_fee_templatedetail_auto (
    GID varchar(50) NOT NULL PRIMARY KEY,
    TEMPLATEID varchar(50) NULL,
    FEENAME varchar(60) NULL,
    CUSTOMERNAME varchar(100) NULL,
    CLIENT varchar(20) NULL,
    UNIT varchar(20) NULL,
    CURRENCY varchar(10) NULL,
    UNITPRICE decimal(18,4) NULL,
    REMARK varchar(200) NULL,
    SORT int NULL,
    CREATEUSER varchar(20) NULL,
    CREATETIME datetime NULL,
    EXCHANGERATE decimal(18,6) NULL,
    ISCTN bit NULL,
    TAXRATE decimal(18,4) NULL,
    TAXUNITPRICE decimal(18,4) NULL,
    TAX decimal(18,2) NULL,
    ACCTAXRATE decimal(18,4) NULL,
    ISINVOICE bit NULL,
    ISADVANCEDPAY bit NULL,
    FEEFRT varchar(10) NULL,
    SALECORP varchar(50) NULL,
    FEEDESCRIPTION varchar(100) NULL,
    UNITPRICEDESCRPTION varchar(200) NULL
);
CREATE TABLE sys_queryfield_setting (
    FORMNAME varchar(60) NOT NULL,
    FIELDNAME varchar(60) NOT NULL,
    FIELDCNAME varchar(60) NULL,
    FIELDTYPE varchar(20) NULL
);
CREATE TABLE tSysEnumValue (
    LangId int NOT NULL,
    EnumTypeID int NOT NULL,
    EnumValueID varchar(20) NOT NULL,
    EnumValueName varchar(60) NULL
);
CREATE TABLE op_auto_fee_detail (
    GID varchar(50) NOT NULL PRIMARY KEY,
    TEMPLATEID varchar(50) NULL,
    BSNO varchar(50) NULL,
    FEEGROUP varchar(50) NULL,
    CREATETIME datetime NULL,
    FEETYPE varchar(10) NULL
);
CREATE TABLE opdate (
    bsno varchar(50) NOT NULL PRIMARY KEY,
    accdate varchar(7) NULL,
    opdate datetime NULL,
    createtime datetime NULL
);
CREATE TABLE sys_param_set (
    GID varchar(50) NOT NULL PRIMARY KEY,
    PARAMNAME varchar(50) NULL,
    PARAMTYPE varchar(20) NULL,
    PARAMDESCRIPTION varchar(100) NULL,
    PARAMVALUE varchar(100) NULL,
    MODIFIEDUSER varchar(20) NULL,
    MODIFIEDTIME datetime NULL,
    FIELDTYPE varchar(20) NULL
);
CREATE TABLE sys_parameter_value (
    PARAMNAME varchar(50) NOT NULL,
    PARAMVALUE varchar(100) NOT NULL,
    DISPVALUE varchar(100) NULL
);
CREATE TABLE cw_design_startusing (
    GID varchar(50) NOT NULL PRIMARY KEY,
    STARTNAME varchar(100) NULL
);
GO
CREATE VIEW v_op_bs AS
SELECT BSNO, MBLNO, CUSTOMERNAME, CARRIER, FORWARDER, CUSTOMSER, SHIPAGENCY, YARD, TRUCKER, AGENTID, FEESTATUS, KGS, CBM, PKGS FROM op_seae;
