CREATE TABLE t_op_seae (
    编号 varchar(30) NOT NULL PRIMARY KEY,
    业务编号 varchar(30) NULL,
    主提单号 varchar(50) NULL,
    业务类型 varchar(20) NULL,
    订舱状态 varchar(20) NULL,
    确认状态 varchar(20) NULL,
    VGM状态 varchar(20) NULL,
    操作员 varchar(20) NULL,
    卸货代码 varchar(20) NULL,
    目的地代码 varchar(20) NULL,
    设置温度 varchar(20) NULL,
    费用状态 varchar(20) NULL,
    业务状态 varchar(20) NULL,
    运费协议号 varchar(50) NULL,
    备注 varchar(500) NULL,
    船名 varchar(50) NULL,
    航次 varchar(20) NULL,
    装货港 varchar(100) NULL,
    卸货港 varchar(100) NULL,
    目的地 varchar(100) NULL,
    运输条款 varchar(20) NULL,
    付费方式 varchar(20) NULL,
    货物描述 varchar(1000) NULL,
    唛头 varchar(1000) NULL,
    件数 int NULL,
    重量 decimal(18,4) NULL,
    尺码 decimal(18,4) NULL,
    运输方式 varchar(20) NULL,
    包装 varchar(20) NULL,
    件数包装 varchar(50) NULL,
    货物重量 varchar(50) NULL,
    货物尺码 varchar(50) NULL,
    集装箱 varchar(200) NULL,
    发货人代码 varchar(1000) NULL,
    收货人代码 varchar(1000) NULL,
    通知人代码 varchar(1000) NULL,
    开船日期 datetime NULL,
    船公司航线 varchar(50) NULL,
    订舱单号 varchar(50) NULL,
    箱型1 int NULL,
    箱型2 int NULL,
    箱型3 int NULL,
    箱型4 int NULL,
    箱型5 int NULL,
    箱型6 int NULL,
    箱型7 int NULL,
    箱型8 int NULL,
    箱型9 int NULL,
    箱TEU int NULL,
    合计20 int NULL,
    合计40 int NULL,
    合计40H int NULL,
    合计45 int NULL
);
CREATE TABLE t_op_seae_assistant (
    AS_ID varchar(30) NOT NULL PRIMARY KEY,
    编号 varchar(30) NULL,
    主提单号 varchar(50) NULL,
    运费协议号 varchar(50) NULL,
    备注 varchar(500) NULL,
    船名 varchar(50) NULL,
    航次 varchar(20) NULL,
    装货港 varchar(100) NULL,
    卸货港 varchar(100) NULL,
    目的地 varchar(100) NULL,
    运输条款 varchar(20) NULL,
    付费方式 varchar(20) NULL,
    货物描述 varchar(1000) NULL,
    唛头 varchar(1000) NULL,
    件数 int NULL,
    重量 decimal(18,4) NULL,
    尺码 decimal(18,4) NULL,
    运输方式 varchar(20) NULL,
    包装 varchar(20) NULL,
    件数包装 varchar(50) NULL,
    货物重量 varchar(50) NULL,
    货物尺码 varchar(50) NULL,
    集装箱 varchar(200) NULL,
    发货人代码 varchar(1000) NULL,
    收货人代码 varchar(1000) NULL,
    通知人代码 varchar(1000) NULL,
    开船日期 datetime NULL,
    船公司航线 varchar(50) NULL,
    订舱单号 varchar(50) NULL
);
CREATE TABLE t_op_ctn (
    CTN_ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    编号 varchar(30) NULL,
    代码 varchar(20) NULL,
    尺寸 varchar(10) NULL,
    箱型 varchar(10) NULL,
    数量 int NULL,
    TEU int NULL,
    表现形式 varchar(20) NULL,
    箱号 varchar(20) NULL,
    封号 varchar(20) NULL,
    件数 int NULL,
    包装 varchar(20) NULL,
    重量 decimal(18,4) NULL,
    尺码 decimal(18,4) NULL,
    VGM状态 varchar(20) NULL
);
CREATE TABLE t_op_ctn_fendan (
    CTN_ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    AS_ID varchar(30) NULL,
    代码 varchar(20) NULL,
    尺寸 varchar(10) NULL,
    箱型 varchar(10) NULL,
    数量 int NULL,
    TEU int NULL,
    表现形式 varchar(20) NULL,
    箱号 varchar(20) NULL,
    封号 varchar(20) NULL,
    件数 int NULL,
    包装 varchar(20) NULL,
    重量 decimal(18,4) NULL,
    尺码 decimal(18,4) NULL
);
CREATE TABLE t_code_ctn (
    代码 varchar(20) NOT NULL PRIMARY KEY,
    箱型 varchar(10) NULL,
    尺寸 varchar(10) NULL,
    表现形式 varchar(20) NULL,
    EDI代码 varchar(20) NULL,
    MHEDI代码 varchar(20) NULL
);
CREATE TABLE t_code_vessel (
    VS_ID int NOT NULL PRIMARY KEY,
    英文船名 varchar(50) NULL
);
CREATE TABLE t_code_voyage (
    VS_ID int NOT NULL,
    航次 varchar(20) NOT NULL,
    开船日期 datetime NULL
);
CREATE TABLE t_code_items (
    运输条款 varchar(20) NOT NULL PRIMARY KEY,
    MHEDI代码 varchar(20) NULL
);
CREATE TABLE t_code_free (
    付费方式 varchar(20) NOT NULL PRIMARY KEY,
    MHEDI代码 varchar(50) NULL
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
CREATE TABLE t_sys_parameters_value (
    VL_ID int NOT NULL PRIMARY KEY,
    参数值 varchar(200) NULL
);
CREATE TABLE t_op_file (
    FID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    编号 varchar(30) NULL,
    文件类型 varchar(50) NULL,
    备注 varchar(10) NULL,
    大小 int NULL
);
