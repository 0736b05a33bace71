CREATE TABLE t_op_file_items (
    FID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    编号 varchar(30) NULL,
    名称 varchar(200) NULL,
    大小 int NULL,
    上传日期 datetime NULL,
    所有者 varchar(50) NULL,
    类型 varchar(20) NULL,
    文件类型 varchar(50) NULL,
    Pid int NULL,
    文件存储 int NULL
);
