/*
 * Runs the two bill-import jobs end to end against a seeded database and a local stub service,
 * then checks the fee rows they leave and the per-bill results they post back. Services writes a
 * company's bill list into a fresh stub data folder and creates the stub for a free loopback port.
 * FeeSettings turns the stub's base URL into the job's list and results endpoints.
 * JobTestHelper.Run fires the job once and waits for it, and then Results and the database queries
 * read what happened. Each stub is disposed only after its assertions, because Results reads what
 * that stub recorded.
 */
using System.Data;
using System.Security.Cryptography;
using System.Text;
using log4net.Appender;
using log4net.Config;
using Newtonsoft.Json.Linq;
using Services;

namespace JobCreateFee.Tests
{
    public class FeeJobTests
    {
        /// <summary>
        /// Each call gets its own temporary folder and port, so tests do not share bills or
        /// recordings. The bill file is named after the company code, which the job receives as
        /// DjyFeeCompanyCode.
        /// </summary>
        private static (StubServices services, string url) Services(string company, string bills)
        {
            string data = JobTestHelper.TempFolder();
            Directory.CreateDirectory(Path.Combine(data, "bills"));
            File.WriteAllText(Path.Combine(data, "bills", company + ".json"), bills);
            int port = JobTestHelper.FreePort();
            return (new StubServices(port, data), "http://127.0.0.1:" + port);
        }

        /// <summary>A bill whose second line has a blank amount.</summary>
        private static string FailingBill(string receiveId, string mblno) =>
            "{ ReceiveId: '" + receiveId + "', MBLNO: '" + mblno + "', INVOICE_NO: 'INV" + receiveId + "', DATA: [" +
            " { FEECODE: 'THC', AMOUNT: '10', CURRENCY: 'USD', COUNT: '1', UNIT: 'FIX', RATE: '10', CTNALL: '' }," +
            " { FEECODE: 'DOC', AMOUNT: '', CURRENCY: 'USD', COUNT: '1', UNIT: 'FIX', RATE: '', CTNALL: '' } ] },";

        /// <summary>
        /// These are the keys the fee job reads from its JobDataMap. Both endpoints are paths on
        /// the one stub, so bills are fetched from /bill/list and per-bill results are posted to
        /// /bill/results of the same server.
        /// </summary>
        private static Dictionary<string, object> FeeSettings(string db, string url, string company) => new Dictionary<string, object>
        {
            ["ConnectString"] = db,
            ["DjyReqFeeUrl"] = url + "/bill/list",
            ["DjyReturnFeeUrl"] = url + "/bill/results",
            ["DjyFeeCompanyCode"] = company,
            ["RequestTimeout"] = "10",
        };

        /// <summary>
        /// Flattens every recorded results post, each an array of per-bill results, into
        /// ReceiveId:Success:Reason items joined by ";". An assertion therefore checks both content
        /// and order, and a success with no reason renders as "R1:True:" with an empty last part.
        /// </summary>
        private static string Results(StubServices services) =>
            string.Join(";", services.Recorded("bill-results.jsonl").SelectMany(post => post).Select(r => r["ReceiveId"] + ":" + r["Success"] + ":" + r["Reason"]));

        /// <summary>The reason a bill with a blank amount is refused with.</summary>
        private static readonly string FormatMessage = Record.Exception(() => Convert.ToDecimal("")).Message;

        /// <summary>
        /// These are the code tables the cargo-schema fee job needs: a Chinese name for THC, a USD
        /// rate of 7.1 valid across a wide span, and per-currency rates of USD 7.0 and EUR 7.8. The
        /// first test shows which table wins: a line converted to USD is stored at 7.1, not 7.0,
        /// while EUR keeps 7.8.
        /// </summary>
        private const string CargoCodes =
            "insert into t_code_fee_mskedi (费用英文名称, 费用名称) values ('THC', '码头操作费');" +
            "insert into t_code_usdexrate (汇率, 开始日期, 结束日期) values (7.1, '2000-01-01', '2099-12-31');" +
            "insert into t_code_currency (币别, 汇率) values ('USD', 7.0), ('EUR', 7.8);";

        /// <summary>
        /// Seeds three orders and two existing fees on SE0002. One fee carries invoice INV0000,
        /// which bill R2 cancels, and the other carries INV9999, which must survive. R1 has four
        /// lines, R3 fails on its blank DOC amount, and R2 is a cancellation with no lines.
        /// </summary>
        [Fact]
        public async Task JobDjyFee_StoresBillsDeletesCancelledInvoicesAndReportsEach()
        {
            string db = JobTestHelper.Database("cargo", CargoCodes +
                "insert into t_op_seae (编号, 主提单号) values ('SE0001', 'MBL0001'), ('SE0002', 'MBL0002'), ('SE0003', 'MBL0003');" +
                "insert into t_ch_fee (类型, 费用状态, 编号, 费用名称, 结算单位, 金额, MSK发票号码, DE_ID) values ('付', '录入状态', 'SE0002', 'OLD', '船公司', 50, 'INV0000', '大简云帐单'), ('付', '录入状态', 'SE0002', 'KEEP', '船公司', 60, 'INV9999', '大简云帐单')");
            (StubServices services, string url) = Services("M&S", @"[
                { ReceiveId: 'R1', MBLNO: 'MBL0001', INVOICE_NO: 'INV0001', DATA: [
                    { FEECODE: 'THC', AMOUNT: '1,250.00', CURRENCY: 'CNY', COUNT: '1', UNIT: 'FIX', RATE: '1,250.00', CTNALL: '40HC' },
                    { FEECODE: 'B.A.F', AMOUNT: '300', AMOUNT_USD: '330', CURRENCY: 'EUR', COUNT: '3', UNIT: 'UNI', RATE: '100', CTNALL: '40HC' },
                    { FEECODE: 'DOC', AMOUNT: '50', AMOUNT_USD: '0', CURRENCY: 'EUR', COUNT: '1', UNIT: 'BL', RATE: '50', CTNALL: '' },
                    { FEECODE: 'FREE', AMOUNT: '0', CURRENCY: 'CNY', COUNT: '1', UNIT: 'FIX', RATE: '0', CTNALL: '' } ] }," +
                FailingBill("R3", "MBL0003") + @"
                { ReceiveId: 'R2', MBLNO: 'MBL0002', CANCEL_NO: 'INV0000', DATA: [] } ]");
            using (services)
            {
                await JobTestHelper.Run<JobDjyFee>(FeeSettings(db, url, "M&S"));

                DataTable fees = JobTestHelper.Query(db, "select 编号, 费用名称, 标准, 单价, 数量, 金额, 币别, 汇率, 费用英文名称, MSK发票号码 from t_ch_fee order by CH_ID");
                // There are four rows: the kept INV9999 fee, then three of R1's four lines. The
                // zero-amount FREE line adds nothing, the cancelled INV0000 fee is gone, and none
                // of R3's lines are stored even though its THC line is valid.
                Assert.Equal(4, fees.Rows.Count);
                Assert.Equal(new object[] { "SE0002", "KEEP", DBNull.Value, DBNull.Value, DBNull.Value, 60m, DBNull.Value, DBNull.Value, DBNull.Value, "INV9999" }, fees.Rows[0].ItemArray);
                // The FIX line maps to the unit 单票 and takes its Chinese fee name from the code
                // table. CNY is stored as RMB at rate 1, and the thousands separator in '1,250.00'
                // parses to 1250.
                Assert.Equal(new object[] { "SE0001", "码头操作费", "单票", 1250m, 1m, 1250m, "RMB", 1m, "THC", "INV0001" }, fees.Rows[1].ItemArray);
                // B.A.F loses its dots, and because AMOUNT_USD is 330 the line is stored in USD:
                // price 330, quantity 1 rather than COUNT 3, amount 330, and rate 7.1 from the USD
                // rate table. UNI takes the container text 40HC as its unit.
                Assert.Equal(new object[] { "SE0001", "BAF", "40HC", 330m, 1m, 330m, "USD", 7.1m, "BAF", "INV0001" }, fees.Rows[2].ItemArray);
                // With AMOUNT_USD '0', the line keeps its own EUR amount of 50 at EUR's rate of
                // 7.8. The unit BL passes through unchanged, and DOC, which is absent from the
                // code table, stays DOC.
                Assert.Equal(new object[] { "SE0001", "DOC", "BL", 50m, 1m, 50m, "EUR", 7.8m, "DOC", "INV0001" }, fees.Rows[3].ItemArray);
                // Results come back in bill order R1, R3, R2. R3's reason is the runtime's own
                // message for parsing a blank decimal, so the expected text follows whatever
                // culture the test runs under.
                Assert.Equal("R1:True:;R3:False:" + FormatMessage + ";R2:True:", Results(services));
            }
        }

        /// <summary>
        /// Each bill here is refused for its own reason, and the fee table keeps exactly its four
        /// seeded rows.
        /// </summary>
        [Fact]
        public async Task JobDjyFee_RefusesBlockedBillsWithTheirReasons()
        {
            // SE0001's 费用状态 and SE0002's 业务状态 block new fees. SE0003 already has a 船公司 fee in
            // status 已审核. SE0004's fees under INV0004 include one with 结算金额 10. SE0005 already
            // holds a fee under the invoice that R5 brings.
            string db = JobTestHelper.Database("cargo", CargoCodes +
                "insert into t_op_seae (编号, 主提单号, 费用状态, 业务状态) values ('SE0001', 'MBL0001', '提交财务', ''), ('SE0002', 'MBL0002', '录入状态', '应付完毕'), ('SE0003', 'MBL0003', '录入状态', ''), ('SE0004', 'MBL0004', '录入状态', ''), ('SE0005', 'MBL0005', '录入状态', '');" +
                "insert into t_ch_fee (类型, 费用状态, 编号, 费用名称, 结算单位, MSK发票号码, DE_ID) values ('付', '已审核', 'SE0003', '海运费', '船公司', 'X', 'Y');" +
                "insert into t_ch_fee (类型, 费用状态, 编号, 费用名称, 结算单位, 结算金额, MSK发票号码, DE_ID) values ('付', '录入状态', 'SE0004', 'THC', '船公司', 0, 'INV0004', '大简云帐单'), ('付', '录入状态', 'SE0004', 'BAF', '船公司', 10, 'INV0004', '大简云帐单');" +
                "insert into t_ch_fee (类型, 费用状态, 编号, 费用名称, 结算单位, MSK发票号码, DE_ID) values ('付', '录入状态', 'SE0005', 'THC', '船公司', 'INV0005', '大简云帐单')");
            // One valid THC line is shared by the non-cancelling bills, so each refusal can come
            // only from the order or its existing fees.
            string line = "DATA: [ { FEECODE: 'THC', AMOUNT: '10', CURRENCY: 'CNY', COUNT: '1', UNIT: 'FIX', RATE: '10', CTNALL: '' } ]";
            (StubServices services, string url) = Services("C001", "[" +
                "{ ReceiveId: 'R1', MBLNO: 'MBL0001', INVOICE_NO: 'I1', " + line + " }," +
                "{ ReceiveId: 'R2', MBLNO: 'MBL0002', INVOICE_NO: 'I2', " + line + " }," +
                "{ ReceiveId: 'R3', MBLNO: 'MBL0003', INVOICE_NO: 'I3', " + line + " }," +
                "{ ReceiveId: 'R4', MBLNO: 'MBL0004', CANCEL_NO: 'INV0004', DATA: [] }," +
                "{ ReceiveId: 'R5', MBLNO: 'MBL0005', INVOICE_NO: 'INV0005', " + line + " }," +
                "{ ReceiveId: 'R6', MBLNO: 'UNKNOWN', INVOICE_NO: 'I6', " + line + " } ]");
            using (services)
            {
                await JobTestHelper.Run<JobDjyFee>(FeeSettings(db, url, "C001"));

                // R5 does not appear at all, so a bill whose invoice already has fees on its order
                // gets no result. R6's unknown MBL number yields the status message with an empty
                // status. R4 is refused because one of its fees has a non-zero settled amount.
                Assert.Equal("R1:False:费用状态为:提交财务 不允许插入费用！;R2:False:业务状态为:应付完毕 不允许插入费用！;R3:False:船公司费用已提交;R4:False:费用已结算或申请;R6:False:费用状态为: 不允许插入费用！", Results(services));
                // Four is the seeded count, so R4's fees were not deleted and no bill inserted
                // any.
                Assert.Equal(4, Convert.ToInt32(JobTestHelper.Scalar(db, "select count(*) from t_ch_fee")));
            }
        }

        /// <summary>
        /// Both jobs must map units the same way. FIX becomes 单票, UNI becomes the container text,
        /// and anything else is returned as is with each single quote doubled, so "O'X" comes back
        /// as "O''X".
        /// </summary>
        [Theory]
        [InlineData("FIX", "40HC", "单票")]
        [InlineData("UNI", "40HC", "40HC")]
        [InlineData("BL", "40HC", "BL")]
        [InlineData("O'X", "", "O''X")]
        public void GETUNIT_MapsFixAndUni(string unit, string ctnall, string expected)
        {
            Assert.Equal(expected, JobDjyFee.GETUNIT(unit, ctnall));
            Assert.Equal(expected, JobD7DjyFee.GETUNIT(unit, ctnall));
        }

        /// <summary>
        /// The D7 job imports into the d7 schema, where FEESTATUS 1 locks an order. Its exchange
        /// rate comes from currency_exchange (7.1) rather than the currency's DEFAULTRATE of 7.0.
        /// </summary>
        [Fact]
        public async Task JobD7DjyFee_StoresAndReportsTheBillAndAsksForTheSignedDeduction()
        {
            // Attaches an in-memory appender to the log4net repository of the job's assembly, so
            // the job's log messages can be checked after the run.
            MemoryAppender log = new MemoryAppender();
            BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(JobD7DjyFee).Assembly), log);
            string db = JobTestHelper.Database("d7",
                "insert into op_seae (BSNO, MBLNO, BSSTATUS, FEESTATUS) values ('BS0001', 'MBL0001', 0, 0), ('BS0002', 'MBL0002', 0, 1), ('BS0004', 'MBL0004', 0, 0);" +
                "insert into code_fee_edi (FEEENAME, FEENAME) values ('THC', '码头操作费');" +
                "insert into code_currency (GID, CODENAME, DEFAULTRATE) values ('C1', 'USD', 7.0);" +
                "insert into currency_exchange (GID, CURRENCYID, VALUE, STARTTIME, ENDTIME) values ('E1', 'C1', 7.1, '2000-01-01', '2099-12-31')");
            (StubServices services, string url) = Services("C001", @"[
                { ReceiveId: 'R1', MBLNO: 'MBL0001', INVOICE_NO: 'INV0001', DATA: [
                    { FEECODE: 'THC', AMOUNT: '1,000', CURRENCY: 'USD', COUNT: '2', UNIT: 'UNI', RATE: '500', CTNALL: '40HC' } ] },
                " + FailingBill("R4", "MBL0004") + @"
                { ReceiveId: 'R2', MBLNO: 'MBL0002', INVOICE_NO: 'INV0002', DATA: [
                    { FEECODE: 'THC', AMOUNT: '10', CURRENCY: 'USD', COUNT: '1', UNIT: 'FIX', RATE: '10', CTNALL: '' } ] },
                { ReceiveId: 'R3', MBLNO: 'MBL9999', INVOICE_NO: 'INV0003', DATA: [
                    { FEECODE: 'THC', AMOUNT: '10', CURRENCY: 'USD', COUNT: '1', UNIT: 'FIX', RATE: '10', CTNALL: '' } ] } ]");
            using (services)
            {
                // The D7 job also reads an operator name and the charge-service credentials. KFURL
                // points at the same stub, which records each charge request in charges.jsonl.
                Dictionary<string, object> settings = FeeSettings(db, url, "C001");
                settings["ENTEROPERATOR"] = "DJY";
                settings["KFCUSTCODE"] = "CUST01";
                settings["KFCUSTKEY"] = "KEY01";
                settings["KFUSERID"] = "U01";
                settings["KFURL"] = url + "/charge";
                await JobTestHelper.Run<JobD7DjyFee>(settings);

                DataTable fees = JobTestHelper.Query(db, "select BSNO, FEENAME, UNIT, UNITPRICE, QUANTITY, AMOUNT, CURRENCY, EXCHANGERATE, ENTEROPERATOR, DELIVERYNO from ch_fee");
                Assert.Single(fees.Rows);
                // R1's UNI line keeps COUNT 2 and RATE 500 as quantity and unit price, with amount
                // 1000 parsed from '1,000' and unit 40HC. ENTEROPERATOR comes from the settings
                // and DELIVERYNO from the invoice number.
                Assert.Equal(new object[] { "BS0001", "码头操作费", "40HC", 500m, 2m, 1000m, "USD", 7.1m, "DJY", "INV0001" }, fees.Rows[0].ItemArray);
                // R2's order is locked, and R3's MBL number matches no order yet gets the same
                // locked message. R4 fails on its blank amount, like R3 in the cargo test.
                Assert.Equal("R1:True:;R4:False:" + FormatMessage + ";R2:False:费用状态已锁定 不允许插入费用！;R3:False:费用状态已锁定 不允许插入费用！", Results(services));

                // Exactly one charge request is recorded, for R1, the only stored bill.
                JObject charge = (JObject)services.Recorded("charges.jsonl").Single();
                // The expected signature is the lowercase hex MD5 of the UTF-8 concatenation, in
                // this order, of reqId, the customer code, "expend", "7", "0", the order number
                // sent as data.bsno, the MBL number, the timestamp and the customer key.
                string signed = string.Concat((string)charge["reqId"], "CUST01", "expend", "7", "0", (string)charge["data"]["bsno"], "MBL0001", (string)charge["timestamp"], "KEY01");
                Assert.Equal(Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(signed))), (string)charge["signatures"]);
                // The run must also log the deduction-failure message word for word.
                Assert.Contains(log.GetEvents(), e => e.RenderedMessage == "扣费失败提醒,执行扣费失败!");
            }
        }
    }
}
