CREATE TABLE op_seae (
    BSNO varchar(50) NOT NULL PRIMARY KEY,
    CUSTNO varchar(50) NULL,
    MBLNO varchar(50) NULL,
    BSSTATUS bit NULL,
    FEESTATUS bit NULL
);
