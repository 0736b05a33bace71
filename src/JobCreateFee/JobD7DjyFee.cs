/*
 * Fetches a batch of freight bills from a remote HTTP endpoint, writes their charge lines into the
 * ch_fee table of a SQL Server database, and posts a per-bill result list back to a second
 * endpoint. Execute reads its settings from the Quartz JobDataMap, looks up each bill's business
 * number in op_seae through GETBSNO, and then either deletes earlier charges (cancellation path)
 * or inserts new ones (insert path). The insert path uses GETINVNOISUSE, GETFEENAME, GETUNIT and
 * GetUsdExrate, then calls DeductionFee. One SqlConnection is opened for the whole batch, and each
 * bill enlists it in its own TransactionScope.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quartz;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Transactions;

namespace JobCreateFee
{
    /// <summary>
    /// Quartz job class; the static helpers all take the open connection from Execute, so they run
    /// inside whichever bill transaction is current.
    /// </summary>
    public class JobD7DjyFee : IJob
    {
        #region Job执行接口
        /// <summary>
        /// Shared logger: progress, per-bill failures and HTTP payloads go to Debug, and only
        /// failures outside the batch block go to Error.
        /// </summary>
        private log4net.ILog log =
                 log4net.LogManager.GetLogger(typeof(JobD7DjyFee));

        /// <summary>
        /// All exceptions are caught and logged, so the job never faults the returned task. The
        /// method contains no await, so the whole batch finishes before that task is returned.
        /// </summary>
        public async Task Execute(IJobExecutionContext context)
        {
            log.Debug("Execute开始");
            try
            {
                // Every setting is read as a string; missing keys come back null and are passed on
                // as they are.
                string constring = context.JobDetail.JobDataMap.GetString("ConnectString");
                string DjyReqFeeUrl = context.JobDetail.JobDataMap.GetString("DjyReqFeeUrl");
                string ENTEROPERATOR = context.JobDetail.JobDataMap.GetString("ENTEROPERATOR");
                string DjyFeeCompanyCode = context.JobDetail.JobDataMap.GetString("DjyFeeCompanyCode");
                string DjyReturnFeeUrl = context.JobDetail.JobDataMap.GetString("DjyReturnFeeUrl");
                // Seconds; Convert.ToInt32 turns a null setting into 0, and a non-numeric one
                // throws into the outer catch before any request is made.
                int RequestTimeout = Convert.ToInt32(context.JobDetail.JobDataMap.GetString("RequestTimeout"));
                //扣费用户名
                string KFCUSTCODE = context.JobDetail.JobDataMap.GetString("KFCUSTCODE");
                //扣费用户APPKEY
                string KFCUSTKEY = context.JobDetail.JobDataMap.GetString("KFCUSTKEY");
                //操作人ID
                string KFUSERID = context.JobDetail.JobDataMap.GetString("KFUSERID");
                //接口扣除费用地址
                string KFURL = context.JobDetail.JobDataMap.GetString("KFURL");
                

                // The fetch request carries a single form field, the company code.
                Dictionary<string, string> feedic = new Dictionary<string, string>();
                feedic.Add("compid", DjyFeeCompanyCode);
                log.Debug("获取数据");
                // The timeout is converted from seconds to milliseconds, e.g. a setting of 30
                // gives 30000.
                string result = WebRequestHelper.DoPost(DjyReqFeeUrl, feedic, RequestTimeout * 1000);
                log.Debug("数据返回：" + result);
                
                // The response must be a JSON array of bills; an empty array or a JSON null ends
                // the run in the else branch below with nothing written or posted.
                List<JsonFeeResponse> Responselist = JsonConvert.DeserializeObject<List<JsonFeeResponse>>(result);
                if (Responselist != null && Responselist.Count > 0)
                {
                    // Collects one result per handled bill. Bills skipped by the duplicate check
                    // get no entry and are therefore not reported back.
                    List<feeback> feebackli = new List<feeback>();
                    // Declared outside the loops so both catch blocks can log the text of the last
                    // statement built.
                    String sql = "";
                    try
                    {
                        using (SqlConnection oCon = new SqlConnection(constring))
                        {
                            // The connection is opened before any TransactionScope exists, which
                            // is why each bill has to enlist it explicitly below.
                            oCon.Open();
                            foreach (JsonFeeResponse res in Responselist)
                            {
                                try
                                {
                                    // Each bill is written in one transaction: a bill that fails
                                    // keeps none of its rows and is reported as failed, and the
                                    // bills after it are still handled.
                                    using TransactionScope scope = new TransactionScope();
                                    // A connection that is already open does not join an ambient
                                    // transaction on its own; without this call, deletes and
                                    // inserts would commit immediately and a failing bill would
                                    // leave partial rows.
                                    oCon.EnlistTransaction(Transaction.Current);
                                    // When no op_seae row matches the MBLNO, BSNO stays null and
                                    // the bill falls to the else branch, which reports it with the
                                    // fee-locked reason.
                                    D7OPSEAE opseae = GETBSNO(res.MBLNO, oCon);
                                    if (!string.IsNullOrEmpty(opseae.BSNO) && opseae.FEESTATUS==false)
                                    {
                                      //是否是删除费用表
                                        if (!string.IsNullOrEmpty(res.CANCEL_NO))
                                        {
                                            //先判断该删除费用单号是否已经插入账单或账单审核 如果已申请，则过账单审核后删除费用操作
                                            if (GETFEEISUSE(res.CANCEL_NO, oCon))
                                            {
                                                feeback f = new feeback();
                                                f.ReceiveId = res.ReceiveId;
                                                f.Success = false;
                                                f.Reason = "费用已结算或申请";
                                                feebackli.Add(f);
                                            }
                                            else
                                            {
                                                // Selects every ch_fee row whose DELIVERYNO equals
                                                // CANCEL_NO, with no filter on BSNO. Single quotes
                                                // are doubled because GetFeeList appends the filter
                                                // text directly to its SQL.
                                                List<jffee> jffeeli = GetFeeList(" DELIVERYNO='" + res.CANCEL_NO.Replace("'", "''") + "'", oCon);
                                                // Charges are deleted one by one, inside the bill's
                                                // transaction.
                                                foreach (jffee xjf in jffeeli)
                                                {
                                                    sql = "DELETE FROM ch_fee where GID=@GID";
                                                    SqlCommand oda = new SqlCommand(sql, oCon);
                                                    oda.Parameters.AddWithValue("@GID", xjf.ch_id ?? "");
                                                    oda.ExecuteNonQuery();
                                                }
                                                // Reported as a success even when no matching rows
                                                // existed and nothing was deleted.
                                                feeback f = new feeback();
                                                f.ReceiveId = res.ReceiveId;
                                                f.Success = true;
                                                f.Reason = "";
                                                feebackli.Add(f);
                                            }
                                        }
                                        else
                                        {
                                            // Duplicate check: if this business number already has
                                            // rows with this INVOICE_NO, the bill writes nothing,
                                            // makes no deduction and adds no result entry, though
                                            // its scope still completes.
                                            if (!GETINVNOISUSE(opseae.BSNO, res.INVOICE_NO, oCon))
                                            {
                                                foreach (DJYFEE dj in res.DATA)
                                                {
                                                    // Zero or negative amounts are not written; a blank
                                                    // or non-numeric AMOUNT throws, so the bill is
                                                    // rolled back and reported as failed.
                                                    if (Convert.ToDecimal(dj.AMOUNT.Trim()) > 0)
                                                    {
                                                        // An empty RATE is stored as price 0; a null RATE
                                                        // stays null and fails at the Replace call below.
                                                        string Price = dj.RATE;
                                                        if (Price == "") Price = "0";
                                                        string currency = dj.CURRENCY;
                                                        // Incoming CNY is renamed RMB, the code that the RMB
                                                        // checks below and the exchange-rate lookups use.
                                                        if (currency == "CNY") currency = "RMB";
                                                        // Quotes, commas and dots are removed from the code
                                                        // before the name lookup, e.g. "O.F." becomes "OF";
                                                        // the description column below keeps the quotes.
                                                        string feename = GETFEENAME(dj.FEECODE.Replace("'","").Replace(",", "").Replace(".", ""), oCon,currency);
                                                        Decimal exrate = 1;
                                                        string Amount = dj.AMOUNT;
                                                        string Quantity = dj.COUNT;
                                                        // RMB lines keep exchange rate 1. USD lines take the
                                                        // rate from GetUsdExrate. Any other currency with a
                                                        // USD amount is rewritten as a single USD unit. For
                                                        // example, EUR with COUNT 2, RATE 50 and AMOUNT_USD
                                                        // 110 becomes quantity 1, price 110, amount 110 in
                                                        // USD.
                                                        if (currency != "RMB")
                                                        {
                                                            if (currency != "USD")
                                                            {
                                                                // Only the exact text "0" counts as having no USD
                                                                // amount; other zero forms such as "0.00" still
                                                                // switch the line to USD.
                                                                if (!string.IsNullOrEmpty(dj.AMOUNT_USD) && dj.AMOUNT_USD != "0")
                                                                {
                                                                    Amount = dj.AMOUNT_USD;
                                                                    currency = "USD";
                                                                    Quantity = "1";
                                                                    Price = Amount;
                                                                }
                                                            }
                                                            // For a currency that was not switched to USD,
                                                            // GetUsdExrate skips the dated lookup and uses that
                                                            // currency's DEFAULTRATE, or 0 if none is found.
                                                            exrate = GetUsdExrate(oCon, currency);
                                                        }
                                                        // Thousands separators are removed, e.g. "1,250.00"
                                                        // becomes "1250.00"; quantity and amount are
                                                        // stripped the same way when bound.
                                                        Price = Price.Replace(",", "");
                                                        //INSERT INTO ch_fee
                                                        sql = "INSERT INTO ch_fee(GID, BSNO, FEETYPE, FEENAME,CUSTOMERTYPE, CUSTOMERNAME, UNIT, UNITPRICE, QUANTITY, AMOUNT, CURRENCY,";
                                                        sql += "EXCHANGERATE, REASON, REMARK, COMMISSIONRATE,ENTEROPERATOR, ENTERDATE,ISOPEN, ISADVANCEDPAY, SORT, FEESTATUS, FEEFRT,CARGO_GID,";
                                                        sql += "TAXRATE,NOTAXAMOUNT,ACCTAXRATE,LINENUM,TAXUNITPRICE,MODIFIEDUSER,MODIFIEDTIME,WMSOUTBSNO,PREAMOUNT,ISINVOICE,INPUTMODE,LOCALCURR,MANAGER,ISACC,FEEDESCRIPTION,DELIVERYNO,SETTLEMENT,INVOICE,ORDERAMOUNT,ORDERINVOICE,ORDERSETTLEMENT,ORDERINVSETTLEMENT)";
                                                        sql += "VALUES ";
                                                        // The unit text is placed straight into the SQL
                                                        // string rather than bound; GETUNIT doubles single
                                                        // quotes so the literal stays closed.
                                                        sql += "(@GID,@BSNO,2,@FEENAME,'船公司','CMA','" + GETUNIT(dj.UNIT.Replace(",", ""), dj.CTNALL.Replace(",", "")) + "'";
                                                        sql += ",@UNITPRICE,@QUANTITY,@AMOUNT,@CURRENCY,@EXCHANGERATE,'','',0";
                                                        sql += ",@ENTEROPERATOR,GETDATE(),0,0,10,1,'',''";
                                                        sql += ",0,@AMOUNT,0,0,@UNITPRICE,@ENTEROPERATOR,GETDATE(),'',0,0,'大简云单票账单','RMB','',0,@FEEDESCRIPTION";
                                                        sql += ",@DELIVERYNO,0,0,0,0,0,0)";
                                                        SqlCommand oda = new SqlCommand(sql, oCon);
                                                        // A fresh GID for each row; this is the key the
                                                        // cancellation path later deletes by.
                                                        oda.Parameters.AddWithValue("@GID", Guid.NewGuid().ToString());
                                                        oda.Parameters.AddWithValue("@BSNO", opseae.BSNO ?? "");
                                                        oda.Parameters.AddWithValue("@FEENAME", feename.Replace(",", ""));
                                                        // Price, quantity and amount are bound as strings
                                                        // through AddWithValue, so conversion to the column
                                                        // types happens on the server, and bad text fails
                                                        // this bill's transaction.
                                                        oda.Parameters.AddWithValue("@UNITPRICE", Price);
                                                        oda.Parameters.AddWithValue("@QUANTITY", Quantity.Replace(",", ""));
                                                        oda.Parameters.AddWithValue("@AMOUNT", Amount.Replace(",", ""));
                                                        oda.Parameters.AddWithValue("@CURRENCY", currency ?? "");
                                                        oda.Parameters.AddWithValue("@EXCHANGERATE", exrate);
                                                        oda.Parameters.AddWithValue("@ENTEROPERATOR", ENTEROPERATOR ?? "");
                                                        oda.Parameters.AddWithValue("@FEEDESCRIPTION", dj.FEECODE.Replace(",", "").Replace(".", ""));
                                                        // DELIVERYNO stores the bill's INVOICE_NO. Both the
                                                        // duplicate check and later cancellations match on
                                                        // this column.
                                                        oda.Parameters.AddWithValue("@DELIVERYNO", res.INVOICE_NO ?? "");
                                                        oda.ExecuteNonQuery();

                                                    }
                                                }
                                                // Success is recorded before the deduction, so the
                                                // result reported back does not depend on whether
                                                // the deduction works.
                                                feeback f = new feeback();
                                                f.ReceiveId = res.ReceiveId;
                                                f.Success = true;
                                                f.Reason = "";
                                                feebackli.Add(f);
                                                //插入费用名细之后再进行扣费处理
                                                string _Guid = Guid.NewGuid().ToString();
                                                try
                                                {
                                                    //执行扣费
                                                    DeductionFee(_Guid, res.MBLNO, KFCUSTCODE, KFCUSTKEY, KFUSERID, KFURL,"7");
                                                }
                                                catch(Exception ex)
                                                {
                                                    log.Debug("提单号：" + res.MBLNO + ",大简云扣费出现错误" + ex.Message);
                                                }
                                                
                                            
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Reached both when the bill has no op_seae row and when
                                        // its FEESTATUS is true.
                                        feeback f = new feeback();
                                        f.ReceiveId = res.ReceiveId;
                                        f.Success = false;
                                        f.Reason = "费用状态已锁定 不允许插入费用！";                                       
                                        feebackli.Add(f);
                                        log.Debug(string.Format("提单号：{0},编号：{1},费用状态:{2} 未插入",res.MBLNO, opseae.BSNO,opseae.FEESTATUS));
                                    }
                                    // Marks the scope to commit; the commit itself happens when
                                    // the scope is disposed at the end of this try block. Any
                                    // exception before this point rolls the bill back.
                                    scope.Complete();
                                }
                                catch (Exception ex)
                                {
                                    // Any failure in one bill is reported with the exception text,
                                    // and the loop moves on to the next bill.
                                    feeback f = new feeback();
                                    f.ReceiveId = res.ReceiveId;
                                    f.Success = false;
                                    f.Reason = ex.Message;
                                    feebackli.Add(f);
                                    log.Debug("记录插入错误：" + ex.Message + sql);
                                }
                               
                            }
                            // The using block would also close the connection; this just releases
                            // it before the result post.
                            oCon.Close();
                        }
                        //传送反馈回CMA端 通知操作已完成
                        if (feebackli.Count != 0)
                        {
                            log.Debug("上传数据：" + JsonConvert.SerializeObject(feebackli));
                            string result2 = WebRequestHelper.DoPost(DjyReturnFeeUrl, JsonConvert.SerializeObject(feebackli), RequestTimeout * 1000);
                            log.Debug("数据返回2：" + result2);
                        }

                    }
                    catch (Exception err)
                    {
                        // Catches failures outside the per-bill handling, such as opening the
                        // connection or posting results. If opening fails, no results are posted.
                        log.Debug("记录插入错误：" + err.Message + sql);
                    }
                }
                else
                {
                    // Responselist here is either null or empty, so the log carries no bill data.
                    log.Debug(string.Format("数据返回错误：{0}", Responselist));
                }
            }
            catch (Exception ex)
            {
                // Catches failures before the batch starts, such as the fetch request or JSON that
                // cannot be parsed into the bill list.
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }
        }
        #endregion
        //获取操作编号以及解锁状态
        public static D7OPSEAE GETBSNO(String MBLNO, SqlConnection dbcon)
        {
            // Returned unchanged when nothing matches: BSNO null, both flags false.
            D7OPSEAE opseae = new D7OPSEAE();
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT BSNO,BSSTATUS,FEESTATUS from op_seae where MBLNO=@MBLNO");
            SqlDataAdapter oda = new SqlDataAdapter(sb.ToString(), dbcon);
            oda.SelectCommand.Parameters.AddWithValue("@MBLNO", MBLNO ?? "");
            DataTable dt = new DataTable();
            oda.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                // With several op_seae rows for the same MBLNO, the last row read wins; the query
                // has no ORDER BY, so that row is not fixed.
                foreach (DataRow row in dt.Rows)
                {
                    opseae.BSNO = row["BSNO"].ToString();
                    // FEESTATUS and BSSTATUS are parsed from their text form; a NULL column reads
                    // as false.
                    opseae.FEESTATUS = row["FEESTATUS"] != DBNull.Value && Convert.ToBoolean(row["FEESTATUS"].ToString());
                    opseae.BSSTATUS = row["BSSTATUS"] != DBNull.Value && Convert.ToBoolean(row["BSSTATUS"].ToString());
                }
            }
            return opseae;
        }

        //判断提单+废单号所产生的费用是否已插入费用 防重复
        public static Boolean GETINVNOISUSE(String BSNO, String INVNO, SqlConnection dbcon)
        {
            // COUNT always returns exactly one row, so the result is simply whether that count is
            // non-zero.
            Boolean t = false;
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT COUNT(1) CT from ch_fee where  BSNO=@BSNO AND DELIVERYNO=@INVNO");
            SqlDataAdapter oda = new SqlDataAdapter(sb.ToString(), dbcon);
            // Null arguments become empty strings, which match rows whose BSNO or DELIVERYNO is
            // empty.
            oda.SelectCommand.Parameters.AddWithValue("@BSNO", BSNO ?? "");
            oda.SelectCommand.Parameters.AddWithValue("@INVNO", INVNO ?? "");
            DataTable dt = new DataTable();
            oda.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    if (Convert.ToInt32(row["CT"].ToString()) != 0) t = true;
                }
            }
            return t;
        }


        //2019-03-12新逻辑，判断是否被锁定 SETTLEMENT INVOICE ORDERINVOICE ORDERAMOUNT
        public static Boolean GETFEEISUSE(String INVNO, SqlConnection dbcon)
        {
            // True when any charge with this delivery number has a non-zero settlement, invoice,
            // order-amount or order-invoice flag; ISNULL treats NULL flags as 0.
            Boolean t = false;
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT COUNT(1) CT from ch_fee where DELIVERYNO=@INVNO  ");
            sb.Append(" AND (ISNULL(SETTLEMENT,0)<>0 OR ISNULL(INVOICE,0)<>0 OR ISNULL(ORDERAMOUNT,0)<>0 OR ISNULL(ORDERINVOICE,0)<>0 ) ");
            SqlDataAdapter oda = new SqlDataAdapter(sb.ToString(), dbcon);
            oda.SelectCommand.Parameters.AddWithValue("@INVNO", INVNO ?? "");
            DataTable dt = new DataTable();
            oda.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // A count above 32767 makes Convert.ToInt16 throw, which fails the cancelling
                    // bill.
                    t = (Convert.ToInt16(row["CT"].ToString()) > 0);
                }
            }
            return t;
        }

        //根据编码获取费用单位名称
        public static string GETUNIT(string UNIT,string CTNALL)
        {
            // Maps unit codes: FIX becomes the fixed single-ticket label, UNI becomes the
            // container text, and any other code passes through unchanged. For example, ("UNI",
            // "2*40HC") gives "2*40HC".
            string retstr = UNIT;
            if (retstr == "FIX") retstr = "单票";
            if (retstr == "UNI") retstr = CTNALL;
          
            // Quotes are doubled because Execute places the result directly inside a SQL string
            // literal.
            return retstr.Replace("'","''");
        }

        //大简云编码翻译
        //根据编码获取费用类型名称
        public static string GETFEENAME(string FEECODE, SqlConnection dbcon,string curr)
        {
            // Looks up the code in the FEEENAME column and returns the FEENAME of the first match.
            // The curr argument is not used.
            StringBuilder sb = new StringBuilder();
            sb.Append("select top 1 [FEENAME] from code_fee_edi where [FEEENAME]=@FEECODE");
            SqlDataAdapter oda = new SqlDataAdapter(sb.ToString(), dbcon);
            oda.SelectCommand.Parameters.AddWithValue("@FEECODE", FEECODE ?? "");
            DataTable dt = new DataTable();
            oda.Fill(dt);
            String NAME = "";
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    NAME = row["FEENAME"].ToString();
                }
            }
            // With no match or an empty name, the code itself is stored as the fee name.
            if (string.IsNullOrEmpty(NAME))
            {
                NAME = FEECODE;
            }
            return NAME;
        }

        //2019-03-09 大简云编码为客户编码
        //根据编码获取客户公司名称
        public static string GETCUSTNAME(string CUSTCODE, SqlConnection dbcon, string curr)
        {
            // Same lookup-with-fallback pattern as GETFEENAME, against code_cust_edi: the first
            // CUST for the EDI code, or the code itself.
            StringBuilder sb = new StringBuilder();
            sb.Append("select top 1 [CUST] from code_cust_edi where [EDICODE]=@CUSTCODE");
            SqlDataAdapter oda = new SqlDataAdapter(sb.ToString(), dbcon);
            oda.SelectCommand.Parameters.AddWithValue("@CUSTCODE", CUSTCODE ?? "");
            DataTable dt = new DataTable();
            oda.Fill(dt);
            String CUSTNAME = "";
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    CUSTNAME = row["CUST"].ToString();
                }
            }
            if (string.IsNullOrEmpty(CUSTNAME))
            {
                CUSTNAME = CUSTCODE;
            }
            return CUSTNAME;
        }


        //获取费用清单
        public static List<jffee> GetFeeList(string constr,SqlConnection dbcon)
        {
            // The constr argument is raw WHERE-clause text appended as is, so callers must escape
            // any values they put in it. Returns GID/BSNO pairs, or an empty list when no rows
            // match.
            List<jffee> jlist=new List<jffee>();
            StringBuilder sb = new StringBuilder();
            sb.Append("select GID,BSNO from ch_fee where " + constr);
            SqlDataAdapter oda = new SqlDataAdapter(sb.ToString(), dbcon);
            DataTable dt = new DataTable();
            oda.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    jffee j = new jffee();
                    j.ch_id = row["GID"].ToString();
                    j.bsno = row["BSNO"].ToString();
                    jlist.Add(j);
                }
            }
            return jlist;
        }

        //获取美元汇率
        public static decimal GetUsdExrate(SqlConnection dbcon,string curr)
        {
            // USD first tries a rate whose STARTTIME..ENDTIME window covers the current time; if
            // several rows match, the last one read wins.
            decimal exrate = 0;
            if (curr == "USD")
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("select VALUE from currency_exchange where STARTTIME<=GETDATE() and ENDTIME>=GETDATE()");
                sb.Append(" and CURRENCYID in (select GID from code_currency where CODENAME=@CURR) ");
                SqlDataAdapter oda = new SqlDataAdapter(sb.ToString(), dbcon);
                oda.SelectCommand.Parameters.AddWithValue("@CURR", curr);
                DataTable dt = new DataTable();
                oda.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        exrate = Convert.ToDecimal(row["VALUE"].ToString());
                    }
                }
            }
            // A missing dated rate, any non-USD currency, or a stored rate of 0 falls back to
            // DEFAULTRATE. For example, USD with no current row and DEFAULTRATE 6.9 returns 6.9;
            // if neither source has a rate, the result is 0.
            if (exrate == 0)
            {
                SqlDataAdapter oda = new SqlDataAdapter("select DEFAULTRATE from code_currency where CODENAME=@CURR", dbcon);
                oda.SelectCommand.Parameters.AddWithValue("@CURR", curr ?? "");
                DataTable dt = new DataTable();
                oda.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        exrate = Convert.ToDecimal(row["DEFAULTRATE"].ToString());
                    }
                }
            }
            return exrate;
        }


        /// <summary>
        /// 扣费
        /// </summary>
        /// <param name="_Guid">业务单号</param>
        /// <param name="_MBLNO">提单号</param>
        /// <param name="custname">扣费用户</param>
        /// <returns></returns>
        public bool DeductionFee(string _Guid,string _MBLNO,string custname,string custkey,string userid,string djyurl,string bsType = "7")
        {
            // Timestamp and request id go into both the signature and the body, so each call gets
            // a different signature.
            long timestamp = DateTimeExtension.ToTimeStamp(DateTime.Now);
            string reqID = Guid.NewGuid().ToString();
            // The signed string joins reqId, customer code, the command text, type, the amount
            // "0", business number, MBLNO and timestamp, then appends the key. The key itself is
            // never sent; only the ToMd5 result of the whole string is.
            string signatures = string.Format("{0}{1}expend{2}0{3}{4}{5}{6}", reqID, custname, bsType, _Guid, _MBLNO, timestamp, custkey);
            var recordModel = new
            {
                reqId = reqID,
                custCode = custname,
                command = "expend",
                type = bsType,
                amount ="0",
                timestamp = timestamp,
                signatures = signatures.ToMd5(),
                data = new
                {
                    bsno = _Guid,
                    mblno = _MBLNO,
                    remark = "",
                    input_mode = 1,
                    pay_type = 1,
                    operater_code = userid,
                    operater_name = userid
                }
            };
            string strRecordJson = JsonConvert.SerializeObject(recordModel);
            log.Debug("扣费上传数据：" + strRecordJson);
            // Uses a fixed 10000 ms timeout, separate from the job's RequestTimeout setting.
            string str = WebRequestHelper.DoPost(djyurl, strRecordJson, 10000);
            // A response that is not a JSON object, or that lacks a "code" field, throws to the
            // caller instead of returning false.
            JObject jdata = JObject.Parse(str);
            int resCode = Convert.ToInt32(jdata.GetValue("code").ToString());
            // Codes 200 and 450 both count as success; any other code is logged and returns false.
            if (resCode == 200 || resCode == 450)
            {
                return true;
            }
            else
            {
                log.Debug("扣费失败提醒,执行扣费失败!");
                return false;
            }
        }



    }



    /// <summary>
    /// Holds the op_seae lookup result for one bill: BSNO and FEESTATUS decide whether Execute may
    /// touch its charges.
    /// </summary>
    public class D7OPSEAE
    {
        public String BSNO { get; set; }
        public Boolean FEESTATUS { get; set; }
        public Boolean BSSTATUS { get; set; }
    }
}
