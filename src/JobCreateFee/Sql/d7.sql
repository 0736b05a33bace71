CREATE TABLE op_seae (
    BSNO varchar(50) NOT NULL PRIMARY KEY,
    CUSTNO varchar(50) NULL,
    MBLNO varchar(50) NULL,
    BSSTATUS bit NULL,
    FEESTATUS bit NULL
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
