/*
 * A scheduled Quartz job that pulls pending carrier fee bills from a remote service, writes them
 * as payable fee rows in SQL Server and posts a result for each bill back. Execute reads its URLs,
 * company code, timeout and connection string from the job data map and fetches a JSON list of
 * bills. It then opens one connection and handles each bill inside its own TransactionScope. For
 * each bill it finds the business record by master bill number and checks the business and carrier
 * fee statuses, then either deletes the rows of a cancelled invoice or inserts the bill's fee
 * lines. The static helpers each run one query on that shared open connection, so they read and
 * write inside the current bill's transaction, and the collected results are posted as JSON once
 * the loop ends.
 */
using System;
using System.Collections.Generic;
using Quartz;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;
using System.Text;
using System.Transactions;
using System.Linq;
using Quartz.Util;

namespace JobCreateFee
{
    public class JobDjyFee : IJob
    {
        /// <summary>
        /// Errors are caught and logged rather than rethrown. The method awaits nothing, so it runs
        /// to completion before returning its task.
        /// </summary>
        public async Task Execute(IJobExecutionContext context)
        {
            log.Debug("Execute开始");
            try
            {
                string ConnectString = context.JobDetail.JobDataMap.GetString("ConnectString");
                string DjyReqFeeUrl = context.JobDetail.JobDataMap.GetString("DjyReqFeeUrl");
                string DjyFeeCompanyCode = context.JobDetail.JobDataMap.GetString("DjyFeeCompanyCode");
                string DjyReturnFeeUrl = context.JobDetail.JobDataMap.GetString("DjyReturnFeeUrl");
                // RequestTimeout is in seconds and is multiplied by 1000 for both POST calls, so
                // "30" gives 30000 ms. A non-numeric value throws and ends the run in the outer
                // catch.
                int timeoutsecond = Convert.ToInt32(context.JobDetail.JobDataMap.GetString("RequestTimeout"));
                Dictionary<string, string> CustomerReturnList = new Dictionary<string, string>();
                CustomerReturnList.Add("compid", DjyFeeCompanyCode);
                log.Debug("获取数据");
                // The fetch sends the company code as its single compid field.
                string ReturnData = WebRequestHelper.DoPost(DjyReqFeeUrl, CustomerReturnList, timeoutsecond * 1000);
                log.Debug("数据返回：" + ReturnData);
                // The reply must be a JSON array of bills; any other shape throws and is logged by
                // the outer catch.
                List<JsonFeeResponse> Fees = JsonConvert.DeserializeObject<List<JsonFeeResponse>>(ReturnData);
                // A null or empty list means there is nothing to import, and no result POST is
                // made.
                if (Fees != null && Fees.Count > 0)
                {
                    // Results from all bills are gathered here and sent in one POST at the end. A
                    // bill normally adds one entry carrying its ReceiveId.
                    List<feeback> fbklst = new List<feeback>();
                    // Declared outside the loop so that both catch blocks can log the last SQL
                    // text built, which may belong to an earlier bill.
                    string inssql = "";
                    // A record that fails is rolled back and reported as failed below; any other
                    // exception in this block, such as a failed connection, skips the result POST.
                    try
                    {
                        // One connection serves every bill and every helper query in this run.
                        using (SqlConnection dbcon = new SqlConnection(ConnectString))
                        {
                            //检索运输业务一票一号是否存在；存在后再判断财务状态是否录入，如果没有提交则判断是否需要插入
                            dbcon.Open();

                            foreach (JsonFeeResponse model in Fees)
                            {
                                try
                                {
                                    // Each bill is written in one transaction: a bill that fails
                                    // keeps none of its rows and is reported as failed, and the
                                    // bills after it are still handled.
                                    using TransactionScope scope = new TransactionScope();
                                    // The connection was opened before this scope existed, so it
                                    // does not join the transaction by itself. Without this call
                                    // its commands would commit at once, and a failing bill would
                                    // leave partial rows.
                                    dbcon.EnlistTransaction(Transaction.Current);
                                    //检测提单号
                                    OPSEAE opseae = GETBSNO(model.MBLNO, dbcon);//业务信息
                                    // Fees are accepted only for a known business whose fee status
                                    // is neither submitted-to-finance nor closed and whose
                                    // business status is not payables-complete.
                                    if (!string.IsNullOrEmpty(opseae.BSNO) && opseae.FEESTATUS != "提交财务" && opseae.FEESTATUS != "费用封帐" && opseae.BSSTATUS != "应付完毕")
                                    {
                                        // Any carrier payable fee on this business that is already
                                        // past entry status blocks the whole bill, whether it is a
                                        // cancellation or an insert.
                                        if (!GETCARRIERFEEISUSE(opseae.BSNO, dbcon))
                                        {
                                            #region MyRegion
                                            // A bill with a cancel number is a cancellation. Its
                                            // DATA lines are ignored, and only earlier imported
                                            // rows carrying that invoice number are removed.
                                            if (!string.IsNullOrEmpty(model.CANCEL_NO))
                                            {
                                                // Cancellation is refused once any imported row of
                                                // that invoice has a nonzero settled, invoiced,
                                                // offset, applied or invoice-request amount.
                                                if (GETFEEISUSE(model.CANCEL_NO, dbcon))//是否被使用
                                                {
                                                    feeback fbk = new feeback();
                                                    fbk.ReceiveId = model.ReceiveId;
                                                    fbk.Success = false;
                                                    fbk.Reason = "费用已结算或申请";
                                                    fbklst.Add(fbk);
                                                }
                                                else
                                                {
                                                    // This filter is raw SQL, so quotes in the cancel
                                                    // number are doubled. It matches by invoice number
                                                    // and import tag only, not by this business number,
                                                    // and success is reported even when no row matches.
                                                    List<jffee> fes = GetFeeList(" MSK发票号码='" + model.CANCEL_NO.Replace("'", "''") + "' and DE_ID='大简云帐单'", dbcon);

                                                    foreach (jffee item in fes)
                                                    {
                                                        // ch_id is the table's own CH_ID value as read back
                                                        // by GetFeeList.
                                                        inssql = "DELETE FROM t_ch_fee where CH_ID=" + item.ch_id;
                                                        SqlCommand command1 = new SqlCommand(inssql, dbcon);
                                                        command1.ExecuteNonQuery();
                                                    }

                                                    feeback fbk = new feeback();
                                                    fbk.ReceiveId = model.ReceiveId;
                                                    fbk.Success = true;
                                                    fbk.Reason = "";
                                                    fbklst.Add(fbk);
                                                }
                                            }
                                            else
                                            {
                                                // When this invoice number is already recorded on
                                                // this business, nothing is inserted and no feedback
                                                // entry is added for the bill.
                                                if (!GETINVNOISUSE(opseae.BSNO, model.INVOICE_NO, dbcon))
                                                {
                                                    // A null DATA throws here, which fails the bill.
                                                    foreach (DJYFEE fee in model.DATA)
                                                    {
                                                        // Zero or negative amounts are not inserted. A blank
                                                        // or non-numeric AMOUNT throws here, so the record
                                                        // is rolled back and reported as failed.
                                                        if (Convert.ToDecimal(fee.AMOUNT.Trim()) > 0)
                                                        {
                                                            //插入费用
                                                            string srate = fee.RATE;
                                                            // An empty RATE becomes a price of 0. A null RATE
                                                            // throws at the comma strip below.
                                                            if (srate == "") srate = "0";
                                                            string CURRENCY = fee.CURRENCY;
                                                            // Incoming CNY is stored under the code RMB, and RMB
                                                            // lines keep an exchange rate of 1.
                                                            if (CURRENCY == "CNY") CURRENCY = "RMB";
                                                            string feename = GETFEENAME(fee.FEECODE.Replace(",", "").Replace(".", "").Replace("'", ""), dbcon, CURRENCY);
                                                            decimal exrate = 1;
                                                            string amt = fee.AMOUNT;
                                                            string cnt = fee.COUNT;
                                                            // Lines in any currency other than RMB take a rate
                                                            // from GetUsdExrate, which returns 0 when it finds
                                                            // none; that 0 is then stored.
                                                            if (CURRENCY != "RMB")
                                                            {
                                                                if (CURRENCY != "USD")
                                                                {
                                                                    // Example: an EUR line with AMOUNT 100 and
                                                                    // AMOUNT_USD 110 is stored as USD with count 1,
                                                                    // price 110, amount 110 and the USD rate. When
                                                                    // AMOUNT_USD is empty or "0", the line stays in EUR
                                                                    // and takes the EUR rate.
                                                                    if (!string.IsNullOrEmpty(fee.AMOUNT_USD) && fee.AMOUNT_USD != "0")
                                                                    {
                                                                        amt = fee.AMOUNT_USD;
                                                                        CURRENCY = "USD";
                                                                        cnt = "1";
                                                                        srate = amt;
                                                                    }
                                                                }
                                                                exrate = GetUsdExrate(dbcon, CURRENCY);
                                                            }

                                                            // Thousands separators are stripped before parsing,
                                                            // so "1,234.50" becomes 1234.50.
                                                            srate = srate.Replace(",", "");

                                                            #region MyRegion
                                                            // The fixed values mark the row as a payable in
                                                            // entry status, settled to the carrier, entered by
                                                            // SA with today's date, sort order 10 and all
                                                            // settlement amounts 0. The invoice number and DE_ID
                                                            // tag written last are what GETFEEISUSE and
                                                            // GetFeeList search for on a later cancellation.
                                                            inssql = "INSERT INTO [t_ch_fee] ([类型],[费用状态],[编号],[费用名称],[结算单位],[客户名称],[标准]";
                                                            inssql += ",[单价],[数量],[金额],[币别],[汇率],[备注],[结算金额],[开票金额]";
                                                            inssql += ",[录入人],[录入日期],[是否对帐],[顺序],[冲抵金额]";
                                                            inssql += ",[机密],[是否垫付],[申请金额],[不开发票],[费用英文名称]";
                                                            inssql += ",[申请开票],[提交],[不含税价],[税率],[税额],MSK发票号码,DE_ID) VALUES ";
                                                            // The fee name and the unit from GETUNIT are spliced
                                                            // into the SQL text with their quotes doubled; all
                                                            // other variable values go in as parameters.
                                                            inssql += "('付','录入状态',@BSNO,'" + feename.Replace(",", "").Replace("'", "''") + "','船公司','CMA','" + GETUNIT(fee.UNIT.Replace(",", ""), fee.CTNALL.Replace(",", "")) + "'";
                                                            inssql += ",@PRICE,@COUNT,@AMOUNT,@CURRENCY,@EXRATE,'',0,0";
                                                            inssql += ",'SA',GETDATE(),0,10,0";
                                                            inssql += ",0,0,0,0,@FEECODE";
                                                            // The pre-tax price column also receives @PRICE,
                                                            // while tax rate and tax amount are written as 0.
                                                            inssql += ",0,0,@PRICE,0,0,@INVNO,'大简云帐单')";
                                                            #endregion
                                                            SqlCommand command = new SqlCommand(inssql, dbcon);
                                                            command.Parameters.AddWithValue("@BSNO", opseae.BSNO);
                                                            // InvariantCulture makes "." the decimal point
                                                            // whatever the server culture is. The
                                                            // positive-amount check above parses AMOUNT with the
                                                            // current culture instead.
                                                            command.Parameters.AddWithValue("@PRICE", Convert.ToDecimal(srate, CultureInfo.InvariantCulture));
                                                            command.Parameters.AddWithValue("@COUNT", Convert.ToDecimal(cnt.Replace(",", ""), CultureInfo.InvariantCulture));
                                                            command.Parameters.AddWithValue("@AMOUNT", Convert.ToDecimal(amt.Replace(",", ""), CultureInfo.InvariantCulture));
                                                            command.Parameters.AddWithValue("@CURRENCY", CURRENCY ?? "");
                                                            command.Parameters.AddWithValue("@EXRATE", exrate);
                                                            // The stored English fee code drops commas and dots
                                                            // but keeps quotes, because it goes in as a
                                                            // parameter. The name lookup above also strips
                                                            // quotes.
                                                            command.Parameters.AddWithValue("@FEECODE", fee.FEECODE.Replace(",", "").Replace(".", ""));
                                                            command.Parameters.AddWithValue("@INVNO", model.INVOICE_NO ?? "");
                                                            command.ExecuteNonQuery();
                                                        }
                                                    }

                                                    feeback fbk = new feeback();
                                                    fbk.ReceiveId = model.ReceiveId;
                                                    fbk.Success = true;
                                                    fbk.Reason = "";
                                                    fbklst.Add(fbk);
                                                }
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            feeback fbk = new feeback();
                                            fbk.ReceiveId = model.ReceiveId;
                                            fbk.Success = false;
                                            fbk.Reason = "船公司费用已提交";
                                            fbklst.Add(fbk);
                                        }

                                    }
                                    else
                                    {
                                        feeback fbk = new feeback();
                                        fbk.ReceiveId = model.ReceiveId;
                                        fbk.Success = false;
                                        // The reason names the business status only when that
                                        // status blocks the bill. Otherwise it names the fee
                                        // status, which is empty when no business was found.
                                        if (opseae.BSSTATUS == "应付完毕") fbk.Reason = "业务状态为:" + opseae.BSSTATUS + " 不允许插入费用！";
                                        else fbk.Reason = "费用状态为:" + opseae.FEESTATUS + " 不允许插入费用！";
                                        fbklst.Add(fbk);
                                        log.Debug("提单号：" + model.MBLNO + ",编号：" + opseae.BSNO + ",费用状态:" + opseae.FEESTATUS + " 未插入");
                                    }
                                    // This is reached only when no exception was thrown. The scope
                                    // then commits when it is disposed at the end of the try
                                    // block; otherwise it rolls back.
                                    scope.Complete();
                                }
                                catch (Exception ex)
                                {
                                    // The failure reason sent back is the exception message
                                    // itself.
                                    feeback fbk = new feeback();
                                    fbk.ReceiveId = model.ReceiveId;
                                    fbk.Success = false;
                                    fbk.Reason = ex.Message;
                                    fbklst.Add(fbk);
                                    log.Debug("记录插入错误：" + ex.Message + inssql);
                                }

                            }
                            dbcon.Close();
                        }

                        // Nothing is posted when no bill produced a result.
                        if (fbklst.Count != 0)
                        {
                            log.Debug("上传数据：" + JsonConvert.SerializeObject(fbklst));
                            // The body is a JSON array of ReceiveId, Success and Reason objects,
                            // and the reply is only logged.
                            string ReturnData1 = WebRequestHelper.DoPost(DjyReturnFeeUrl, JsonConvert.SerializeObject(fbklst), timeoutsecond * 1000);
                            log.Debug("数据返回2：" + ReturnData1);
                        }
                    }
                    catch (Exception ex)
                    {
                        // This catch is reached on a connection failure or a failed result POST.
                        // The collected results are then not sent for this run.
                        log.Debug("记录插入错误：" + ex.Message + inssql);
                    }
                }
                else
                {
                    log.Debug(string.Format("数据返回错误：{0}", Fees));

                }
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
            }
        }
        private ILog log = LogManager.GetLogger(typeof(JobDjyFee));

        #region Methods
        /// <summary>
        /// Looks up the business by master bill number; a null number is searched as an empty
        /// string. If several rows match, the last one read wins, and with none the fields stay
        /// null.
        /// </summary>
        static public OPSEAE GETBSNO(string MBLNO, SqlConnection dbcon)
        {
            OPSEAE item = new OPSEAE();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT 编号,费用状态,业务状态 from t_op_seae where 主提单号=@MBLNO");

            SqlDataAdapter sda = new SqlDataAdapter(strSql.ToString(), dbcon);
            sda.SelectCommand.Parameters.AddWithValue("@MBLNO", MBLNO ?? "");
            DataTable dt = new DataTable();
            sda.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    item.BSNO = dr["编号"].ToString();
                    item.FEESTATUS = dr["费用状态"].ToString();
                    item.BSSTATUS = dr["业务状态"].ToString();
                }
            }
            return item;
        }

        /// <summary>
        /// Returns true when the business has at least one payable carrier fee outside entry
        /// status, ignoring the one fee name excluded in the query. COUNT yields a single row, so
        /// the loop runs once.
        /// </summary>
        static public bool GETCARRIERFEEISUSE(string BSNO, SqlConnection dbcon)
        {
            bool returnValue = false;
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT COUNT(1) CT from t_ch_fee where 费用状态<>'录入状态' AND 类型='付' and  结算单位='船公司' and 费用名称<>'提箱小票费' and 编号=@BSNO");

            SqlDataAdapter sda = new SqlDataAdapter(strSql.ToString(), dbcon);
            sda.SelectCommand.Parameters.AddWithValue("@BSNO", BSNO ?? "");
            DataTable dt = new DataTable();
            sda.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (Convert.ToInt32(dr["CT"].ToString()) != 0) returnValue = true;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns true when any fee row of this business already carries this invoice number,
        /// which keeps the same bill from being imported twice.
        /// </summary>
        static public bool GETINVNOISUSE(string BSNO, string INVNO, SqlConnection dbcon)
        {
            bool returnValue = false;
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT COUNT(1) CT from t_ch_fee where  编号=@BSNO AND MSK发票号码=@INVNO");

            SqlDataAdapter sda = new SqlDataAdapter(strSql.ToString(), dbcon);
            sda.SelectCommand.Parameters.AddWithValue("@BSNO", BSNO ?? "");
            sda.SelectCommand.Parameters.AddWithValue("@INVNO", INVNO ?? "");
            DataTable dt = new DataTable();
            sda.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (Convert.ToInt32(dr["CT"].ToString()) != 0) returnValue = true;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns true when an imported row for this invoice has any nonzero settlement-related
        /// amount. A count above 32767 overflows Int16 and throws, which fails the bill.
        /// </summary>
        static public bool GETFEEISUSE(string INVNO, SqlConnection dbcon)
        {
            bool returnValue = false;
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT COUNT(1) CT from t_ch_fee where MSK发票号码=@INVNO and DE_ID='大简云帐单' ");
            strSql.Append(" AND (ISNULL(结算金额,0)<>0 OR ISNULL(开票金额,0)<>0 OR ISNULL(冲抵金额,0)<>0 OR ISNULL(申请金额,0)<>0 OR ISNULL(申请开票,0)<>0) ");
            

            SqlDataAdapter sda = new SqlDataAdapter(strSql.ToString(), dbcon);
            sda.SelectCommand.Parameters.AddWithValue("@INVNO", INVNO ?? "");
            DataTable dt = new DataTable();
            sda.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    returnValue = Convert.ToInt16(dr["CT"].ToString()) > 0;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Maps the carrier's unit code: FIX becomes the per-shipment label, UNI is replaced by the
        /// container summary CTNALL, and any other code passes through. Quotes are doubled because
        /// the result is spliced into SQL.
        /// </summary>
        static public string GETUNIT(string UNIT, string CTNALL)
        {
            string returnValue = UNIT;
            if (returnValue == "FIX") returnValue = "单票";
            if (returnValue == "UNI") returnValue = CTNALL;
            return returnValue.Replace("'", "''");
        }

        /// <summary>
        /// Translates a fee code to its local name through the mapping table. When no name is found
        /// it falls back to the code, so an unmapped code is stored as its own name.
        /// </summary>
        static public string GETFEENAME(string FEECODE, SqlConnection dbcon, string curr)
        {
            
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select top 1 [费用名称] from t_code_fee_mskedi where [费用英文名称]=@FEECODE");

            SqlDataAdapter sda = new SqlDataAdapter(strSql.ToString(), dbcon);
            sda.SelectCommand.Parameters.AddWithValue("@FEECODE", FEECODE ?? "");
            DataTable dt = new DataTable();
            sda.Fill(dt);
            string NAME = "";
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    NAME = dr["费用名称"].ToString();
                }
            }
            if (string.IsNullOrEmpty(NAME))
            {
                NAME = FEECODE;
            }
            return NAME;
        }

        /// <summary>
        /// constr is appended as raw SQL, so callers must escape any values inside it. Returns the
        /// id and business number of each matching fee row, or an empty list when none match.
        /// </summary>
        public static List<jffee> GetFeeList(string constr, SqlConnection dbcon)
        {
            List<jffee> itemlist = new List<jffee>();
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select CH_ID,编号 from t_ch_fee where " + constr);

            SqlDataAdapter sda = new SqlDataAdapter(strSql.ToString(), dbcon);
            DataTable dt = new DataTable();
            sda.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    jffee item = new jffee();
                    item.ch_id = dr["CH_ID"].ToString();
                    item.bsno = dr["编号"].ToString();
                    itemlist.Add(item);
                }
            }
            return itemlist;
        }

        /// <summary>
        /// For USD it first takes the rate whose date range covers today, and the last row wins if
        /// ranges overlap. It falls back to the currency table when the currency is not USD or that
        /// lookup gave 0, and it returns 0 when both find nothing.
        /// </summary>
        public static decimal GetUsdExrate(SqlConnection dbcon, string curr)
        {
            decimal dzexrate = 0;
            if (curr == "USD")
            {
                StringBuilder strSql1 = new StringBuilder();
                strSql1.Append("select 汇率 from t_code_usdexrate where 开始日期<=GETDATE() and 结束日期>=GETDATE()");

                SqlDataAdapter sda1 = new SqlDataAdapter(strSql1.ToString(), dbcon);
                DataTable dt1 = new DataTable();
                sda1.Fill(dt1);
                if (dt1.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt1.Rows)
                    {
                        dzexrate = Convert.ToDecimal(dr["汇率"].ToString());
                    }
                }
            }
            // A stored rate of 0 in the dated table also triggers this fallback. For example, EUR
            // skips the dated table and reads its rate here.
            if (dzexrate == 0)
            {
                SqlDataAdapter sda2 = new SqlDataAdapter("select 汇率 from t_code_currency where 币别=@CURR", dbcon);
                sda2.SelectCommand.Parameters.AddWithValue("@CURR", curr ?? "");
                DataTable dt2 = new DataTable();
                sda2.Fill(dt2);
                if (dt2.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt2.Rows)
                    {
                        dzexrate = Convert.ToDecimal(dr["汇率"].ToString());
                    }
                }
            }

            return dzexrate;
        }
        #endregion
    }
}
