/*
 * Runs JobSellelorBooking against a StubServices endpoint on a free loopback port and a fresh
 * cargo database, then checks what lands in op_seaeorder, op_seaeorderctn and t_op_task and what
 * the job writes to the start-time file. Each test calls NewRun first, because both tests share
 * that file in the base directory and the job reads its saved time from it. Settings then picks
 * the port that StubServices must listen on. Booking fixtures are JSON files placed in the
 * bookings folder before the stub is created, with assignTime one hour back so that a run starting
 * from an empty start-time file picks them up.
 */
using System.Data;
using Newtonsoft.Json.Linq;
using Services;

namespace JobCreateFee.Tests
{
    public class BookingTests
    {
        /// <summary>Milliseconds in the booking service's units (UTC+8 wall time), as the job sends them.</summary>
        private static long Millis(DateTime time) => DataTableToJsonHelper.ConvertDateTimeToInt(time) * 1000;

        /// <summary>
        /// Read back by both tests after the run. After a successful run it holds a parseable time;
        /// after a failed run it must still be the empty text NewRun wrote.
        /// </summary>
        private static readonly string CfgPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hairebookingstarttime.cfg");

        private static Dictionary<string, object> Settings(string db, string data, out int port)
        {
            // The caller passes the same port to StubServices, so ReqUrl and the stub meet on one
            // loopback port chosen per test.
            port = JobTestHelper.FreePort();
            return new Dictionary<string, object>
            {
                ["ConnectString"] = db,
                ["ReqUrl"] = "http://127.0.0.1:" + port + "/booking",
                ["CustomerName"] = "CUSTOMER A",
                ["TaskEmployee"] = "张三",
                ["RequestTimeout"] = "10",
            };
        }

        /// <summary>An empty time file, a cargo database and the booking service's data folder.</summary>
        private static string NewRun(out string db)
        {
            // Blanking the file gives the job no saved window end, so state left by the other test
            // cannot push the window past the fixtures.
            File.WriteAllText(CfgPath, "");
            db = JobTestHelper.Database("cargo");
            string data = JobTestHelper.TempFolder();
            Directory.CreateDirectory(Path.Combine(data, "bookings"));
            return data;
        }

        [Fact]
        public async Task JobSellelorBooking_InsertsNewBookingsAndSavesTheWindowEnd()
        {
            string data = NewRun(out string db);
            // One hour back puts every fixture inside the window that ends when the job runs.
            long assigned = Millis(DateTime.Now.AddHours(-1));
            File.WriteAllText(Path.Combine(data, "bookings", "1.json"), new JObject
            {
                ["assignTime"] = assigned, ["orderNo"] = "ORD001", ["scope"] = "新建", ["goodsType"] = "01",
                ["trustDate"] = Millis(new DateTime(2026, 12, 1)).ToString(), ["reqShipmentDate"] = Millis(new DateTime(2026, 12, 20)).ToString(),
                ["senderName"] = "SHIPPER CO", ["senderDesc"] = "SHANGHAI", ["dischargePort"] = "ROTTERDAM", ["dischargePortWcode"] = "NLRTM",
                ["goodsNum"] = "100", ["goodUnit"] = "CTNS", ["grossWeight"] = "30000", ["volume"] = "60",
                ["contains"] = new JArray(
                    new JObject { ["boxType"] = "40RH", ["boxQuantity"] = "1", ["grossWeight"] = "20000", ["temperature"] = "-18", ["temperatureUnit"] = "CEL", ["ventilate"] = "25" },
                    new JObject { ["boxType"] = "20RF", ["boxQuantity"] = "1", ["grossWeight"] = "10000", ["temperature"] = "-20", ["temperatureUnit"] = "FAH", ["ventilate"] = "10" }),
            }.ToString());
            // Lists its boxes under containerDTOS rather than contains; the later check expecting
            // 20GP:2 shows the job reads either key.
            File.WriteAllText(Path.Combine(data, "bookings", "2.json"), new JObject
            {
                ["assignTime"] = assigned, ["orderNo"] = "ORD002", ["dischargePort"] = "HAMBURG",
                ["containerDTOS"] = new JArray(new JObject { ["boxType"] = "20GP", ["boxQuantity"] = "2" }),
            }.ToString());
            // Has no container list at all, so it must produce no op_seaeorderctn rows.
            File.WriteAllText(Path.Combine(data, "bookings", "3.json"), new JObject { ["assignTime"] = assigned, ["orderNo"] = "ORD003", ["dischargePort"] = "SINGAPORE" }.ToString());
            // A container that has only a weight still yields a row, with an empty CTNALL and a
            // null CTNNUM.
            File.WriteAllText(Path.Combine(data, "bookings", "4.json"), new JObject
            {
                ["assignTime"] = assigned, ["orderNo"] = "ORD004", ["dischargePort"] = "TOKYO", ["contains"] = new JArray(new JObject { ["grossWeight"] = "500" }),
            }.ToString());
            Dictionary<string, object> settings = Settings(db, data, out int port);
            // Disposing the stub after both runs closes the endpoint; the database checks run
            // after that.
            using (new StubServices(port, data))
            {
                await JobTestHelper.Run<JobSellelorBooking>(settings);
                // The saved value must parse as a DateTime from the last minute, so the window end
                // is the run time and not the assignTime an hour back.
                DateTime saved = DateTime.Parse(File.ReadAllText(CfgPath));
                Assert.InRange(saved, DateTime.Now.AddMinutes(-1), DateTime.Now);
                // A second run over the same bookings; the CUSTNO list must still hold exactly
                // four entries, so this run inserts no duplicates.
                await JobTestHelper.Run<JobSellelorBooking>(settings);
            }

            DataTable orders = JobTestHelper.Query(db, "select BSNO, CUSTNO, ORSTATUS, BSDATE, ETD, CUSTOMERNAME, SHIPPER, DESTINATIONID, NOPKGS, KGS, CARGOID, REEFERF, TEMPID, TEMPSET from op_seaeorder order by CUSTNO");
            Assert.Equal(new object[] { "ORD001", "ORD002", "ORD003", "ORD004" }, orders.Rows.Cast<DataRow>().Select(r => r["CUSTNO"]));
            DataRow reefer = orders.Rows[0];
            // Skip(1) drops the generated BSNO. The reefer values R, 10, F and -20 match the
            // second container (20RF, FAH, ventilate 10), not the first one. NOPKGS joins goodsNum
            // and goodUnit as 100CTNS, and SHIPPER joins senderName and senderDesc with a newline.
            Assert.Equal(new object[] { "ORD001", "新建", new DateTime(2026, 12, 1), new DateTime(2026, 12, 20), "CUSTOMER A", "SHIPPER CO" + Environment.NewLine + "SHANGHAI", "NLRTM", "100CTNS", 30000m, "R", "10", "F", "-20" }, reefer.ItemArray.Skip(1));
            // ORD002 has no temperature, so it gets S and empty strings instead of reefer values.
            Assert.Equal(new object[] { "S", "", "", "" }, new[] { "CARGOID", "REEFERF", "TEMPID", "TEMPSET" }.Select(c => orders.Rows[1][c]));
            // Ordering by CTNALL descending puts 40RH before 20RF, which fixes the order of the
            // concatenated text.
            Assert.Equal("40RH:1:20000,20RF:1:10000", JobTestHelper.Scalar(db, "select group_concat(CTNALL || ':' || CTNNUM || ':' || KGS) from (select * from op_seaeorderctn where ORDNO = '" + reefer["BSNO"] + "' order by CTNALL desc)"));
            Assert.Equal("20GP:2", JobTestHelper.Scalar(db, "select group_concat(CTNALL || ':' || CTNNUM) from op_seaeorderctn where ORDNO = '" + orders.Rows[1]["BSNO"] + "'"));
            Assert.Equal(0, Convert.ToInt32(JobTestHelper.Scalar(db, "select count(*) from op_seaeorderctn where ORDNO = '" + orders.Rows[2]["BSNO"] + "'")));
            Assert.Equal(new object[] { "", DBNull.Value, 500m }, JobTestHelper.Query(db, "select CTNALL, CTNNUM, KGS from op_seaeorderctn where ORDNO = '" + orders.Rows[3]["BSNO"] + "'").Rows[0].ItemArray);
            // The description is a fixed prefix followed by dischargePort, so sorting by it puts
            // HAMBURG (ORD002) before ROTTERDAM (ORD001). Only those two rows are checked, and the
            // person comes from the TaskEmployee setting.
            DataTable tasks = JobTestHelper.Query(db, "select SEA编号, 任务说明, 任务相关人员, 任务类型 from t_op_task order by 任务说明");
            Assert.Equal(new object[] { orders.Rows[1]["BSNO"], "客户订舱:HAMBURG", "张三", "EDI订舱" }, tasks.Rows[0].ItemArray);
            Assert.Equal(new object[] { reefer["BSNO"], "客户订舱:ROTTERDAM", "张三", "EDI订舱" }, tasks.Rows[1].ItemArray);
        }

        [Fact]
        public async Task JobSellelorBooking_KeepsNothingAndTheWindowWhenABookingFails()
        {
            string data = NewRun(out string db);
            long assigned = Millis(DateTime.Now.AddHours(-1));
            File.WriteAllText(Path.Combine(data, "bookings", "1.json"), new JObject
            {
                ["assignTime"] = assigned, ["orderNo"] = "ORD001", ["contains"] = new JArray(new JObject { ["boxType"] = "20GP", ["boxQuantity"] = "1" }),
            }.ToString());
            // ORD002's trustDate is a date string instead of milliseconds. ORD001 on its own would
            // be valid.
            File.WriteAllText(Path.Combine(data, "bookings", "2.json"), new JObject
            {
                ["assignTime"] = assigned, ["orderNo"] = "ORD002", ["trustDate"] = "2026-12-01", ["contains"] = new JArray(new JObject { ["boxType"] = "40HC", ["boxQuantity"] = "1" }),
            }.ToString());
            Dictionary<string, object> settings = Settings(db, data, out int port);
            using (new StubServices(port, data))
            {
                await JobTestHelper.Run<JobSellelorBooking>(settings);
            }

            // The start-time file is left empty after the failure, so the window is not advanced.
            Assert.Equal("", File.ReadAllText(CfgPath));
            // A summed count of zero across all three tables shows that the valid ORD001 was not
            // kept either: one failing booking discards the whole batch.
            Assert.Equal(0, Convert.ToInt32(JobTestHelper.Scalar(db, "select (select count(*) from op_seaeorder) + (select count(*) from op_seaeorderctn) + (select count(*) from t_op_task)")));
        }
    }
}
