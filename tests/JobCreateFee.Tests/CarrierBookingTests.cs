/*
 * Seeds a carrier booking database through CarrierDatabase and a receiving database, runs
 * JobGetMhData or JobGetMhD7Data through Run, and checks the container rows and order fields the
 * job derives. The query setting chooses which local orders are looked up. Each row it returns
 * gives an order number, a master bill number and a BSTYPE, and a BSTYPE of 分单 sends the result to
 * the split-order tables. Local code tables map the carrier's codes to local ones, so the expected
 * values are the mapped forms. The totals in the assertions come from the three booking lines:
 * 10+20+5 packages, 1000+2000+800 weight and 5.5+4.5+2.25 measurement.
 */
using System.Data;

namespace JobCreateFee.Tests
{
    public class CarrierBookingTests
    {
        /// <summary>One booking of three lines on two containers (the first split over two lines), bound for the United States.</summary>
        private static string CarrierDatabase() => JobTestHelper.Database("mh",
            "insert into uService (ServiceId, Service) values (1, 'AEX1');" +
            "insert into uLocation (Location, LocationCode) values ('Shanghai', 'CNSHA'), ('Los Angeles', 'USLAX'), ('Chicago,IL', 'USCHI');" +
            "insert into uBooking (BookingId, OceanBLNo, ServiceId, IsNonOperReefer, ServiceContract, Comment, Vessel, Voyage, POL, POD, TermsCode, FinalDest, FinalDestCountry, FinalDestCountryStateCode, PaymentTypeDescription, ShipperDescription, MarksNumbers, HarmonizedCode, PackageType, BLShipper, BLShipperAddress, BLShipperContact, BLConsignee, BLConsigneeAddress, BLConsigneeContact, BLNotify1, BLNotify1Address, BLNotify1Contact) values " +
            "(100, 'MBL0001', 1, 1, 'SC001', 'NOTE', 'EVER GIVEN', '001E', 'Shanghai', 'Los Angeles', 'CYCY', 'Chicago', 'United States', 'IL', 'Prepaid', 'TOYS', 'N/M', '9503', 'CTNS', 'SHIPPER CO', 'SHANGHAI', '', 'CONSIGNEE INC', 'CHICAGO', 'TEL 1', 'SAME AS CONSIGNEE', '', '');" +
            "insert into uContainer (ContainerId, BookingId, ContainerNumber, SealNumber, ContainerTypeCode) values (1, 100, 'TGHU1000001', 'S1', '40HQ'), (2, 100, 'TGHU2000002', 'S2', '22G1');" +
            "insert into uBookingLine (LineId, BookingId, ContainerId, Quantity, Measurement, Weight) values (1, 100, 1, 10, 5.5, 1000), (2, 100, 1, 20, 4.5, 2000), (3, 100, 2, 5, 2.25, 800)");

        /// <summary>
        /// Maps the carrier's 40HQ and 22G1 to 40HC and 20GP, CYCY to CY-CY and Prepaid to 预付. The
        /// vessel and voyage rows supply the sailing date that the first test expects in 开船日期.
        /// </summary>
        private const string CargoCodes =
            "insert into t_code_ctn (代码, 箱型, 尺寸, 表现形式, MHEDI代码) values ('40HC', 'HC', '40', '40HC', '40HQ'), ('20GP', 'GP', '20', '20GP', '22G1');" +
            "insert into t_code_items (运输条款, MHEDI代码) values ('CY-CY', 'CYCY');" +
            "insert into t_code_free (付费方式, MHEDI代码) values ('预付', 'Prepaid');" +
            "insert into t_code_vessel (VS_ID, 英文船名) values (1, 'EVER GIVEN');" +
            "insert into t_code_voyage (VS_ID, 航次, 开船日期) values (1, '001E', '2026-12-20');";

        /// <summary>
        /// Both jobs take the same three settings; only the query text changes between tests.
        /// </summary>
        private static Task Run<TJob>(string db, string mh, string query) where TJob : Quartz.IJob =>
            JobTestHelper.Run<TJob>(new Dictionary<string, object> { ["ConnectString"] = db, ["MhConnectString"] = mh, ["D6QuerySql"] = query });

        [Fact]
        public async Task JobGetMhData_WritesTheCarrierBookingIntoTheOrder()
        {
            // The OLD container row is stale data. The row count of two afterwards shows the job
            // replaces an order's containers instead of adding to them.
            string db = JobTestHelper.Database("cargo", CargoCodes +
                "insert into t_op_seae (编号, 主提单号) values ('SE26000001', 'MBL0001');" +
                "insert into t_op_ctn (编号, 代码, 数量) values ('SE26000001', 'OLD', 9)");

            await Run<JobGetMhData>(db, CarrierDatabase(), "select 编号, 主提单号, '' BSTYPE from t_op_seae");

            DataTable ctn = JobTestHelper.Query(db, "select 代码, 尺寸, 箱型, 数量, TEU, 表现形式, 箱号, 封号, 件数, 包装, 重量, 尺码 from t_op_ctn where 编号='SE26000001' order by CTN_ID");
            Assert.Equal(2, ctn.Rows.Count);
            // Container 1 carries lines of 10 and 20 packages, so its row sums them to 30, 3000
            // and 10. TEU is 2 for the 40-foot row and 1 for the 20-foot row, and 包装 comes from
            // PackageType.
            Assert.Equal(new object[] { "40HC", "40", "HC", 1, 2, "40HC", "TGHU1000001", "S1", 30, "CTNS", 3000m, 10m }, ctn.Rows[0].ItemArray);
            Assert.Equal(new object[] { "20GP", "20", "GP", 1, 1, "20GP", "TGHU2000002", "S2", 5, "CTNS", 800m, 2.25m }, ctn.Rows[1].ItemArray);
            DataRow seae = JobTestHelper.Query(db, "select * from t_op_seae").Rows[0];
            // 目的地 is FinalDest and the state code joined by a comma. Terms and payment appear in
            // their mapped local forms, and 船公司航线 is the service name looked up by ServiceId.
            Assert.Equal(new object[] { "SC001", "NOTE", "EVER GIVEN", "001E", "Shanghai", "Los Angeles", "Chicago,IL", "CY-CY", "预付", "TOYS", "N/M", "9503", "CTNS", "AEX1" },
                new[] { "运费协议号", "备注", "船名", "航次", "装货港", "卸货港", "目的地", "运输条款", "付费方式", "货物描述", "唛头", "运输方式", "包装", "船公司航线" }.Select(c => seae[c]));
            Assert.Equal(new object[] { 35, 3800m, 12.25m, "35CTNS", "3800KGS", "12.25CBM", "40HC*1 20GP*1" },
                new[] { "件数", "重量", "尺码", "件数包装", "货物重量", "货物尺码", "集装箱" }.Select(c => seae[c]));
            // Party blocks join name, address and contact with newlines and leave out empty parts,
            // which is why the notify party is just its name.
            Assert.Equal("SHIPPER CO" + Environment.NewLine + "SHANGHAI", seae["发货人代码"]);
            Assert.Equal("CONSIGNEE INC" + Environment.NewLine + "CHICAGO" + Environment.NewLine + "TEL 1", seae["收货人代码"]);
            Assert.Equal("SAME AS CONSIGNEE", seae["通知人代码"]);
            Assert.Equal(new DateTime(2026, 12, 20), seae["开船日期"]);
            // TEU sums to 2+1=3. The 40HC container counts under 合计40H rather than 合计40. The 合计
            // counts for absent sizes are 0, while 箱型3 stays null.
            Assert.Equal(new object[] { 1, 1, 3, 1, 0, 1, 0, DBNull.Value },
                new[] { "箱型1", "箱型7", "箱TEU", "合计20", "合计40", "合计40H", "合计45", "箱型3" }.Select(c => seae[c]));
        }

        [Fact]
        public async Task JobGetMhData_LeavesUnknownBillsAloneAndWritesSplitOrdersToTheSplitTables()
        {
            // The main order's bill, MBL9999, is absent from the carrier data, while the split row
            // points at MBL0001.
            string db = JobTestHelper.Database("cargo", CargoCodes +
                "insert into t_op_seae (编号, 主提单号) values ('SE26000002', 'MBL9999');" +
                "insert into t_op_seae_assistant (AS_ID, 编号, 主提单号) values ('AS26000001', 'SE26000002', 'MBL0001');" +
                "insert into t_op_ctn (编号, 代码, 数量) values ('SE26000002', 'OLD', 9)");

            // The second half of the union tags the split rows with 分单, which routes their results
            // to t_op_ctn_fendan and t_op_seae_assistant.
            await Run<JobGetMhData>(db, CarrierDatabase(), "select 编号, 主提单号, '' BSTYPE from t_op_seae union all select AS_ID, 主提单号, '分单' from t_op_seae_assistant");

            // An unmatched bill keeps its old container row and its empty fields.
            Assert.Equal("SE26000002:OLD:9", JobTestHelper.Scalar(db, "select group_concat(编号 || ':' || 代码 || ':' || 数量) from t_op_ctn"));
            Assert.Equal(DBNull.Value, JobTestHelper.Scalar(db, "select 船名 from t_op_seae"));
            Assert.Equal("AS26000001:40HC,AS26000001:20GP", JobTestHelper.Scalar(db, "select group_concat(AS_ID || ':' || 表现形式) from t_op_ctn_fendan"));
            Assert.Equal("EVER GIVEN:40HC*1 20GP*1", JobTestHelper.Scalar(db, "select 船名 || ':' || 集装箱 from t_op_seae_assistant"));
        }

        [Fact]
        public async Task JobGetMhD7Data_WritesTheCarrierBookingIntoTheD7Order()
        {
            // The D7 schema maps codes through code_ctn_edi and code_service_edi rows named MHEDI
            // and through code_frt's MHEDI column, in place of the cargo code tables.
            string db = JobTestHelper.Database("d7",
                "insert into op_seae (BSNO, MBLNO) values ('BS26000001', 'MBL0001');" +
                "insert into code_ctn (CTNID, CTNTYPE, CTNSIZE, CTN) values ('C40HC', 'HC', '40', '40HC'), ('C20GP', 'GP', '20', '20GP');" +
                "insert into code_ctn_edi (CTNID, EDINAME, EDICODE) values ('C40HC', 'MHEDI', '40HQ'), ('C20GP', 'MHEDI', '22G1');" +
                "insert into code_service_edi (SERVICE, EDINAME, EDICODE) values ('CY-CY', 'MHEDI', 'CYCY');" +
                "insert into code_frt (FRT, MHEDI) values ('预付', 'Prepaid')");

            await Run<JobGetMhD7Data>(db, CarrierDatabase(), "select BSNO, MBLNO, '' BSTYPE from op_seae");

            // CTNCODE holds the code_ctn CTNID. Ordering by CTNALL descending lists 40HC before
            // 20GP.
            DataTable ctn = JobTestHelper.Query(db, "select CTNCODE, SIZE, CTN, CTNNUM, TEU, CTNALL, CNTRNO, SEALNO, PKGS, KINDPKGS, KGS, CBM from op_ctn where BSNO='BS26000001' order by CTNALL desc");
            Assert.Equal(2, ctn.Rows.Count);
            Assert.Equal(new object[] { "C40HC", "40", "HC", 1, 2, "40HC", "TGHU1000001", "S1", 30, "CTNS", 3000m, 10m }, ctn.Rows[0].ItemArray);
            Assert.Equal(new object[] { "C20GP", "20", "GP", 1, 1, "20GP", "TGHU2000002", "S2", 5, "CTNS", 800m, 2.25m }, ctn.Rows[1].ItemArray);
            DataRow seae = JobTestHelper.Query(db, "select * from op_seae").Rows[0];
            Assert.Equal(new object[] { "SC001", "EVER GIVEN", "001E", "Chicago,IL", "CY-CY", "预付", "9503", "AEX1", 35, 3800m, 12.25m, "35CTNS", "40HC*1 20GP*1" },
                new[] { "SERVICECONTRACTNO", "VESSEL", "VOYNO", "DESTINATION", "SERVICE", "BLFRT", "HSCODE", "LANE", "PKGS", "KGS", "CBM", "NOPKGS", "CNTRTOTAL" }.Select(c => seae[c]));
            // The port IDs come from uLocation: Shanghai becomes CNSHA, Los Angeles becomes USLAX,
            // and the combined Chicago,IL becomes USCHI.
            Assert.Equal(new object[] { "CNSHA", "USLAX", "USCHI", 1, 1, 3 }, new[] { "PORTLOADID", "PORTDISCHARGEID", "DESTINATIONID", "CNTR4", "CNTR1", "TEU" }.Select(c => seae[c]));
        }
    }
}
