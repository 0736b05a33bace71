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
    设置温度 varchar(20) NULL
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
