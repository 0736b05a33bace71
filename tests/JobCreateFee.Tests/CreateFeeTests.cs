/*
 * Covers JobD7CreateFee, which reads fee templates from code_fee_template_auto and its detail
 * rows, writes priced fees into ch_fee and records each order and template pair in
 * op_auto_fee_detail. Each test builds a d7 database holding orders, containers, currencies and
 * templates, runs the job with Settings and compares the fee rows. The last test calls CreateSql
 * directly. It checks the SQL condition text built from code_fee_template_condition rows, with
 * each field's type read from sys_queryfield_setting for the template edit form.
 */
using System.Data;
using System.Data.SqlClient;

namespace JobCreateFee.Tests
{
    public class CreateFeeTests
    {
        /// <summary>
        /// All query and remote settings stay empty; ENTEROPERATOR is the only value set besides
        /// the connection string.
        /// </summary>
        private static Dictionary<string, object> Settings(string db) => new Dictionary<string, object>
        {
            ["ConnectString"] = db,
            ["QuerySql"] = "",
            ["projectquerySql"] = "",
            ["ENTEROPERATOR"] = "AUTO",
            ["ReqUrl"] = "",
            ["CompanyCode"] = "",
            ["CompanySecret"] = "",
        };

        /// <summary>
        /// Defines one template, T1, with no conditions and no end date, so it applies to every
        /// order. The detail insert stops at values, and each test appends its own rows.
        /// </summary>
        private const string Template =
            "insert into code_fee_template_auto (GID, DESCRIPTION, FEETYPE, OPTYPE, ISDEF, CLASS, BGNDATE) values ('T1', 'ALL', '1', 'op_seae', 0, 1, '2000-01-01');" +
            "insert into code_fee_templatedetail_auto (GID, TEMPLATEID, FEENAME, CLIENT, UNIT, CURRENCY, UNITPRICE, SORT, EXCHANGERATE, ISCTN, TAXRATE, UNITPRICEDESCRPTION) values ";
        [Fact]
        public async Task JobD7CreateFee_CreatesTheTemplateFeesOnMatchingOrdersOnce()
        {
            // BS0002 has a different carrier, so T1's carrier condition excludes it. T0 is ruled
            // out by the ENDDATE set just below.
            string db = JobTestHelper.Database("d7",
                "insert into op_seae (BSNO, MBLNO, CARRIER, FEESTATUS, PKGS, KGS, CBM) values ('BS0001', 'MBL0001', 'COSCO', 0, 10, 5000, 20), ('BS0002', 'MBL0002', 'MSK', 0, 10, 5000, 20);" +
                "insert into op_ctn (CTN_ID, BSNO, SIZE, CTN, CTNNUM, TEU, CTNALL) values ('C1', 'BS0001', '40', 'HC', 1, 2, '40HC'), ('C2', 'BS0001', '40', 'HC', 1, 2, '40HC'), ('C3', 'BS0002', '40', 'HC', 1, 2, '40HC');" +
                "insert into code_currency (GID, CODENAME, DEFAULTRATE) values ('CUR1', 'USD', 7.0);" +
                "insert into currency_exchange (GID, CURRENCYID, VALUE, STARTTIME, ENDTIME) values ('EX1', 'CUR1', 7.1, '2000-01-01', '2099-12-31');" +
                "insert into code_fee_template_auto (GID, DESCRIPTION, FEETYPE, OPTYPE, ISDEF, CLASS, BGNDATE) values ('T1', 'COSCO', '1', 'op_seae', 0, 1, '2000-01-01'), ('T0', 'expired', '1', 'op_seae', 0, 1, '2000-01-01');" +
                "update code_fee_template_auto set ENDDATE = '2001-01-01' where GID = 'T0';" +
                "insert into sys_queryfield_setting (FORMNAME, FIELDNAME, FIELDTYPE) values ('MsCodeFeeTemplateAutoEdit', 'B.CARRIER', 'STR');" +
                "insert into code_fee_template_condition (GID, TEMPLATEID, FIELDNAME, FIELDCONDIT, FIELDVALUE) values ('Q1', 'T1', 'B.CARRIER', '等于', 'COSCO');" +
                "insert into code_fee_templatedetail_auto (GID, TEMPLATEID, FEENAME, CLIENT, UNIT, CURRENCY, UNITPRICE, SORT, EXCHANGERATE, ISCTN, TAXRATE, UNITPRICEDESCRPTION) values " +
                "('D1', 'T1', '文件费', 'CARRIER', '单票', 'RMB', 100, 1, 1, 0, 6, NULL), ('D2', 'T1', '码头费', 'CARRIER', '40HC', 'USD', 0, 2, 0, 1, 0, '[40HC]*50'), ('D0', 'T0', '过期费', 'CARRIER', '单票', 'RMB', 1, 1, 1, 0, 0, NULL)");
            Dictionary<string, object> settings = Settings(db);

            await JobTestHelper.Run<JobD7CreateFee>(settings);
            // The second run checks that an order already recorded in op_auto_fee_detail is not
            // charged again: two fee rows remain, not four.
            await JobTestHelper.Run<JobD7CreateFee>(settings);

            DataTable fees = JobTestHelper.Query(db, "select BSNO, FEENAME, CUSTOMERTYPE, CUSTOMERNAME, UNIT, UNITPRICE, QUANTITY, AMOUNT, CURRENCY, EXCHANGERATE, TAXRATE, NOTAXAMOUNT, TAXUNITPRICE, DELIVERYNO from ch_fee order by SORT");
            Assert.Equal(2, fees.Rows.Count);
            // The 6 percent tax makes AMOUNT and TAXUNITPRICE 100 × 1.06 = 106, while NOTAXAMOUNT
            // stays 100. CUSTOMERTYPE is derived from CLIENT CARRIER.
            Assert.Equal(new object[] { "BS0001", "文件费", "船公司", "COSCO", "单票", 100m, 1m, 106m, "RMB", 1m, 6m, 100m, 106m, "T1" }, fees.Rows[0].ItemArray);
            // [40HC]*50 with two 40HC containers gives a unit price of 100, ISCTN makes the
            // quantity 2, and so the amount is 200. Because the detail's rate is 0, the rate is
            // 7.1 from the dated exchange row rather than the 7.0 default.
            Assert.Equal(new object[] { "BS0001", "码头费", "船公司", "COSCO", "40HC", 100m, 2m, 200m, "USD", 7.1m, 0m, 200m, 100m, "T1" }, fees.Rows[1].ItemArray);
            Assert.Equal("BS0001:T1", JobTestHelper.Scalar(db, "select group_concat(BSNO || ':' || TEMPLATEID) from op_auto_fee_detail"));
        }

        [Fact]
        public async Task JobD7CreateFee_PricesEachOrderFromItsOwnFiguresAndParties()
        {
            // BS0001 has a null PKGS and one 40HC container; BS0002 has no containers. Only USD
            // has a dated exchange row, so EUR must fall back to its default rate.
            string db = JobTestHelper.Database("d7",
                "insert into op_seae (BSNO, MBLNO, CARRIER, TRUCKER, FEESTATUS, PKGS, KGS, CBM) values ('BS0001', 'MBL0001', 'COSCO', 'TRUCK A', 0, NULL, 5000, 20), ('BS0002', 'MBL0002', 'COSCO', 'TRUCK B', 0, 10, 3000, 10);" +
                "insert into op_ctn (CTN_ID, BSNO, SIZE, CTN, CTNNUM, TEU, CTNALL) values ('C1', 'BS0001', '40', 'HC', 1, 2, '40HC');" +
                "insert into code_currency (GID, CODENAME, DEFAULTRATE) values ('CUR1', 'USD', 7.0), ('CUR2', 'EUR', 7.8);" +
                "insert into currency_exchange (GID, CURRENCYID, VALUE, STARTTIME, ENDTIME) values ('EX1', 'CUR1', 7.1, '2000-01-01', '2099-12-31');" +
                Template + "('D1', 'T1', '拖车费', 'TRUCKER', '重量', 'RMB', 1, 1, 1, 0, 0, NULL), ('D2', 'T1', '码头费', 'CARRIER', '单票', 'RMB', 30, 2, 1, 0, 0, '[40HC]*50'), " +
                "('D3', 'T1', '查验费', 'CARRIER', '车', 'RMB', 10, 3, 1, 0, 0, '[尺码]*2'), ('D4', 'T1', '欧元费', 'CARRIER', '单票', 'EUR', 10, 4, 0, 0, 0, NULL)");

            await JobTestHelper.Run<JobD7CreateFee>(Settings(db));

            DataTable fees = JobTestHelper.Query(db, "select BSNO, FEENAME, CUSTOMERTYPE, CUSTOMERNAME, UNITPRICE, QUANTITY, AMOUNT, EXCHANGERATE from ch_fee order by BSNO, SORT");
            // A weight-priced fee takes KGS as its quantity (5000 and 3000). [40HC]*50 gives 50
            // for BS0001, while BS0002 has no 40HC and keeps the listed 30. [尺码]*2 doubles CBM to
            // 40 and 20. The EUR fee gets the 7.8 default, and TRUCKER becomes 车队 with each
            // order's own trucker.
            Assert.Equal(new[]
            {
                new object[] { "BS0001", "拖车费", "车队", "TRUCK A", 1m, 5000m, 5000m, 1m },
                new object[] { "BS0001", "码头费", "船公司", "COSCO", 50m, 1m, 50m, 1m },
                new object[] { "BS0001", "查验费", "船公司", "COSCO", 40m, 1m, 40m, 1m },
                new object[] { "BS0001", "欧元费", "船公司", "COSCO", 10m, 1m, 10m, 7.8m },
                new object[] { "BS0002", "拖车费", "车队", "TRUCK B", 1m, 3000m, 3000m, 1m },
                new object[] { "BS0002", "码头费", "船公司", "COSCO", 30m, 1m, 30m, 1m },
                new object[] { "BS0002", "查验费", "船公司", "COSCO", 20m, 1m, 20m, 1m },
                new object[] { "BS0002", "欧元费", "船公司", "COSCO", 10m, 1m, 10m, 7.8m },
            }, fees.Rows.Cast<DataRow>().Select(r => r.ItemArray));
        }

        [Fact]
        public async Task JobD7CreateFee_WritesNothingForAnOrderThatCannotBePriced()
        {
            string db = JobTestHelper.Database("d7",
                "insert into op_seae (BSNO, MBLNO, CARRIER, FEESTATUS, PKGS, KGS, CBM) values ('BS0001', 'MBL0001', 'COSCO', 0, 10, 5000, 20);" +
                "insert into code_currency (GID, CODENAME, DEFAULTRATE) values ('CUR1', 'USD', 7.0);" +
                Template + "('D1', 'T1', '文件费', 'CARRIER', '单票', 'RMB', 100, 1, 1, 0, 0, NULL), ('D2', 'T1', '日元费', 'CARRIER', '单票', 'JPY', 10, 2, 0, 0, 0, NULL)");

            await JobTestHelper.Run<JobD7CreateFee>(Settings(db));

            // JPY is missing from code_currency, so the order cannot be priced. The zero total
            // shows that the valid 文件费 detail is dropped too and that no op_auto_fee_detail row
            // marks the order as done.
            Assert.Equal(0, Convert.ToInt32(JobTestHelper.Scalar(db, "select (select count(*) from ch_fee) + (select count(*) from op_auto_fee_detail)")));
        }

        [Fact]
        public void CreateSql_BuildsEachConditionByFieldType()
        {
            // B.REMARK has a type only for another form, and T2's condition must not appear in
            // T1's text.
            string db = JobTestHelper.Database("d7",
                "insert into sys_queryfield_setting (FORMNAME, FIELDNAME, FIELDTYPE) values ('MsCodeFeeTemplateAutoEdit', 'B.ISXX', 'BOOLEAN'), ('MsCodeFeeTemplateAutoEdit', 'B.CARRIER', 'STR'), ('MsCodeFeeTemplateAutoEdit', 'B.KGS', 'NUM'), ('MsCodeFeeTemplateAutoEdit', 'B.ETD', 'DATE'), ('OtherForm', 'B.REMARK', 'STR');" +
                "insert into code_fee_template_condition (GID, TEMPLATEID, FIELDNAME, FIELDCONDIT, FIELDVALUE) values " +
                "('Q1', 'T1', 'B.ISXX', '不等于', '1'), ('Q2', 'T1', 'B.CARRIER', '模糊', 'CO''S'), ('Q3', 'T1', 'B.KGS', '大于', '1,000'), ('Q4', 'T1', 'B.KGS', '等于', 'abc'), ('Q5', 'T1', 'B.ETD', '小于', '2026-01-01'), ('Q6', 'T1', '[B].[REMARK]', '不包含', 'x'), ('Q7', 'T2', 'B.CARRIER', '等于', 'MSK')");

            string where = JobD7CreateFee.CreateSql("T1", new SqlConnection(db));

            // Each field comes out bracketed. BOOLEAN is wrapped in ISNULL(...,0), and the STR
            // like keeps the doubled quote of CO'S. NUM drops the comma from 1,000 and renders 大于
            // as >=, but a non-numeric NUM value is quoted. DATE with 小于 gives <=. A field with no
            // type for this form still gets not like.
            Assert.Equal(" and 1=1  AND ISNULL([B].[ISXX],0)<>1 AND [B].[CARRIER]like '%CO''S%' AND [B].[KGS]>=1000 AND [B].[KGS]='abc' AND [B].[ETD]<='2026-01-01' AND [B].[REMARK] not like '%x%'", where);
            // A template with no conditions yields only the leading and 1=1 clause.
            Assert.Equal(" and 1=1 ", JobD7CreateFee.CreateSql("T9", new SqlConnection(db)));
        }
    }
}
