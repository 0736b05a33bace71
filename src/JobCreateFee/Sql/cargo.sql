CREATE TABLE t_op_seae (
    编号 varchar(30) NOT NULL PRIMARY KEY,
    业务编号 varchar(30) NULL,
    主提单号 varchar(50) NULL,
    订舱状态 varchar(20) NULL,
    确认状态 varchar(20) NULL,
    VGM状态 varchar(20) NULL,
    操作员 varchar(20) NULL,
    卸货港 varchar(60) NULL,
    卸货代码 varchar(20) NULL,
    目的地 varchar(60) NULL,
    目的地代码 varchar(20) NULL,
    设置温度 varchar(20) NULL,
    费用状态 varchar(20) NULL,
    业务状态 varchar(20) NULL
);
CREATE TABLE t_op_ctn (
    CTN_ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    编号 varchar(30) NULL,
    代码 varchar(20) NULL,
    数量 int NULL,
    箱号 varchar(20) NULL,
    VGM状态 varchar(20) NULL
);
CREATE TABLE t_code_ctn (
    代码 varchar(20) NOT NULL PRIMARY KEY,
    EDI代码 varchar(20) NULL
);
CREATE TABLE t_sys_employee (
    姓名 varchar(20) NOT NULL PRIMARY KEY,
    邮箱 varchar(100) NULL
);
CREATE TABLE Mail_Send_Smtp (
    GID varchar(50) NOT NULL PRIMARY KEY
);
CREATE TABLE Mail_Send (
    GID varchar(50) NOT NULL PRIMARY KEY,
    SendTo varchar(200) NULL,
    Title varchar(200) NULL,
    Body varchar(4000) NULL,
    SendStatus varchar(20) NULL,
    TryCount int NULL,
    CreateTime datetime NULL,
    SmtpConfig varchar(50) NULL,
    Sender varchar(100) NULL,
    ShowName varchar(100) NULL
);
CREATE TABLE t_ch_fee (
    CH_ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    类型 varchar(10) NULL,
    费用状态 varchar(20) NULL,
    编号 varchar(30) NULL,
    费用名称 varchar(60) NULL,
    结算单位 varchar(100) NULL,
    客户名称 varchar(100) NULL,
    标准 varchar(30) NULL,
    单价 decimal(18,4) NULL,
    数量 decimal(18,4) NULL,
    金额 decimal(18,2) NULL,
    币别 varchar(10) NULL,
    汇率 decimal(18,6) NULL,
    备注 varchar(200) NULL,
    结算金额 decimal(18,2) NULL,
    开票金额 decimal(18,2) NULL,
    录入人 varchar(20) NULL,
    录入日期 datetime NULL,
    是否对帐 bit NULL,
    顺序 int NULL,
    冲抵金额 decimal(18,2) NULL,
    机密 bit NULL,
    是否垫付 bit NULL,
    申请金额 decimal(18,2) NULL,
    不开发票 bit NULL,
    费用英文名称 varchar(60) NULL,
    申请开票 decimal(18,2) NULL,
    提交 bit NULL,
    不含税价 decimal(18,4) NULL,
    税率 decimal(18,4) NULL,
    税额 decimal(18,2) NULL,
    MSK发票号码 varchar(50) NULL,
    DE_ID varchar(50) NULL
);
CREATE TABLE t_code_fee_mskedi (
    费用英文名称 varchar(60) NOT NULL PRIMARY KEY,
    费用名称 varchar(60) NULL
);
CREATE TABLE t_code_usdexrate (
    汇率 decimal(18,6) NULL,
    开始日期 datetime NULL,
    结束日期 datetime NULL
);
CREATE TABLE t_code_currency (
    币别 varchar(10) NOT NULL PRIMARY KEY,
    汇率 decimal(18,6) NULL
);
