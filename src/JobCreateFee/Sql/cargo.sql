CREATE TABLE t_op_seae (
    编号 varchar(30) NOT NULL PRIMARY KEY,
    业务编号 varchar(30) NULL,
    主提单号 varchar(50) NULL,
    订舱状态 varchar(20) NULL,
    确认状态 varchar(20) NULL,
    VGM状态 varchar(20) NULL
);
