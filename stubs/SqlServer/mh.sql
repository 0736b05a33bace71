-- Stand-in for the carrier (MH) booking database, which is outside code: the tables the two
-- booking jobs read and the two procedures they call. The SQL Server stand-in keeps a procedure as a
-- row of stub_procedures: "exec NAME a, b" runs its body, a SELECT whose parameters (listed in
-- params, in order) take the arguments of the exec. The procedures compute their rows from the tables.
CREATE TABLE uService (
    ServiceId int NOT NULL PRIMARY KEY,
    Service varchar(50) NULL
);
CREATE TABLE uLocation (
    Location varchar(100) NOT NULL PRIMARY KEY,
    LocationCode varchar(20) NULL
);
CREATE TABLE uBooking (
    BookingId int NOT NULL PRIMARY KEY,
    OceanBLNo varchar(50) NULL,
    ServiceId int NULL,
    IsNonOperReefer int NULL,
    ServiceContract varchar(50) NULL,
    Comment varchar(500) NULL,
    Vessel varchar(50) NULL,
    Voyage varchar(20) NULL,
    POL varchar(100) NULL,
    POD varchar(100) NULL,
    TermsCode varchar(20) NULL,
    FinalDest varchar(100) NULL,
    FinalDestCountry varchar(50) NULL,
    FinalDestCountryStateCode varchar(10) NULL,
    PaymentTypeDescription varchar(50) NULL,
    ShipperDescription varchar(1000) NULL,
    MarksNumbers varchar(1000) NULL,
    HarmonizedCode varchar(20) NULL,
    PackageType varchar(20) NULL,
    BLShipper varchar(200) NULL,
    BLShipperAddress varchar(500) NULL,
    BLShipperContact varchar(200) NULL,
    BLConsignee varchar(200) NULL,
    BLConsigneeAddress varchar(500) NULL,
    BLConsigneeContact varchar(200) NULL,
    BLNotify1 varchar(200) NULL,
    BLNotify1Address varchar(500) NULL,
    BLNotify1Contact varchar(200) NULL
);
CREATE TABLE uContainer (
    ContainerId int NOT NULL PRIMARY KEY,
    BookingId int NOT NULL,
    ContainerNumber varchar(20) NULL,
    SealNumber varchar(20) NULL,
    ContainerTypeCode varchar(10) NULL
);
CREATE TABLE uBookingLine (
    LineId int NOT NULL PRIMARY KEY,
    BookingId int NOT NULL,
    ContainerId int NULL,
    Quantity int NULL,
    Measurement decimal(18,4) NULL,
    Weight decimal(18,4) NULL
);
CREATE TABLE stub_procedures (
    name varchar(100) NOT NULL PRIMARY KEY,
    params varchar(200) NOT NULL,
    body varchar(4000) NOT NULL
);
INSERT INTO stub_procedures (name, params, body) VALUES ('spGetBookingId', '@BlNo',
    'SELECT BookingId FROM uBooking WHERE OceanBLNo = @BlNo');
INSERT INTO stub_procedures (name, params, body) VALUES ('sp_Rpt_GetBooking', '@BookingId',
    'SELECT b.*, l.LineId, l.Quantity, l.Measurement, l.Weight, c.ContainerId, c.ContainerNumber, c.SealNumber, c.ContainerTypeCode,
        (SELECT COUNT(*) FROM uContainer n WHERE n.BookingId = b.BookingId) AS CtnsCount
     FROM uBooking b JOIN uBookingLine l ON l.BookingId = b.BookingId LEFT JOIN uContainer c ON c.ContainerId = l.ContainerId
     WHERE b.BookingId = @BookingId ORDER BY l.LineId');
