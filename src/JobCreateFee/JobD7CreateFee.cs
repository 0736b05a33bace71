/*
 * Runs as a scheduled job that turns active automatic fee templates into fee rows on business
 * orders. Execute loads the templates and, for each one, selects orders through a fixed filter, a
 * not-yet-processed check and the template's stored conditions (CreateSql). For every matching
 * order, insertFee works out each template line's quantity, price, tax and exchange rate from the
 * order's units (GetFeeUnit) and rates (GetFeeDateCurrList). It then writes the ch_fee rows and
 * one op_auto_fee_detail marker in a single transaction, and that marker keeps the order from
 * being charged by the same template or fee group again. All methods share one SqlConnection that
 * stays closed between statements: adapters open and close it themselves, and insertFee opens it
 * around each insert.
 */
using JobAutoCreateFee.Model;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quartz;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Transactions;

namespace JobCreateFee
{
    /// <summary>
    /// Holds no run state beyond the logger; every value a run needs comes from the job's data map
    /// or from the database.
    /// </summary>
    public class JobD7CreateFee : IJob
    {
        ILog log = LogManager.GetLogger(typeof(JobD7CreateFee));

        public JobD7CreateFee() 
        { }

        /// <summary>
        /// Reads its settings from the JobDetail data map: ConnectString, two optional raw SQL
        /// fragments, and ENTEROPERATOR, the name stamped on every fee row. projectquerySql is
        /// appended to the template query and QuerySql to the order query.
        /// </summary>
        public async Task Execute(IJobExecutionContext context)
        {
            String ConnectString = context.JobDetail.JobDataMap.GetString("ConnectString");
            String ReqUrl = context.JobDetail.JobDataMap.GetString("ReqUrl");
            String CompanyCode = context.JobDetail.JobDataMap.GetString("CompanyCode");
            String CompanySecret = context.JobDetail.JobDataMap.GetString("CompanySecret");
            String QuerySql = context.JobDetail.JobDataMap.GetString("QuerySql");
            String projectquerySql = context.JobDetail.JobDataMap.GetString("projectquerySql");
            string ENTEROPERATOR = context.JobDetail.JobDataMap.GetString("ENTEROPERATOR");

            using (SqlConnection dbcon = new SqlConnection(ConnectString))
            {
                StringBuilder strSql = new StringBuilder();
                // Only templates whose BGNDATE has passed and whose ENDDATE is later or empty are
                // taken. The sort is ISDEF ascending, then CLASS descending, so templates with
                // ISDEF 1 run after the others.
                strSql.Append("select * from code_fee_template_auto where BGNDATE<=GETDATE() AND (ENDDATE>=GETDATE() or isnull(ENDDATE,'')='') " + projectquerySql + " order by ISDEF,CLASS desc ");
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = strSql.ToString();
                // CommandTimeout is in seconds: the query is abandoned after two minutes.
                cmd.CommandTimeout = 120;
                cmd.Connection = dbcon;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                // Fill opens the closed connection for the query and closes it afterwards; every
                // adapter in this class uses dbcon this way. An error in this query or in the
                // dictionary load is not caught here and ends the run.
                adapter.Fill(dt);

                // With no active template nothing else runs, not even the fee dictionary load.
                if (dt.Rows.Count > 0)
                {
                    // The fee dictionary is loaded once per run and shared by all templates;
                    // insertFee uses it only to look up a fee line's description by fee name.
                    List<FeeTypeRefModel> FeeCodeList = GetFeeTypeRefList(dbcon);
                    List<MsFeeProject> list = CreateFeeProjectList(dt);

                    if (list != null)
                    {
                        // Templates are handled one after another on the same connection. The
                        // orders for a template are fixed by its query before any of its fees are
                        // inserted.
                        foreach (MsFeeProject temp in list)
                        {
                            log.Debug("开始费用方案:" + temp.FADESCRIP + "--" + DateTime.Now.ToString());
                            // The condition fragment goes last, after the fixed filter, the
                            // de-duplication check and QuerySql.
                            string sfeeTemplateAuto = CreateSql(temp.FA_ID, dbcon);
                            StringBuilder strCustSql = new StringBuilder();
                            // These columns are exactly the ones CreateOpSeaList reads; dropping
                            // one here makes that method throw on the missing column.
                            strCustSql.Append("select B.BSNO,B.MBLNO,B.CUSTOMERNAME,B.CARRIER,B.FORWARDER,B.CUSTOMSER,B.SHIPAGENCY,B.YARD,B.TRUCKER,B.AGENTID ");
                            // Only orders whose FEESTATUS is 0 or NULL are candidates.
                            strCustSql.Append(" from v_op_bs B where ISNULL(FEESTATUS,0)=0   ");
                            // A template with a fee group (PROJECTTYPE) is de-duplicated by group
                            // and fee type: an order already marked for that pair by any template
                            // is skipped. A template without a group is de-duplicated by its own
                            // id. Both checks read the markers that insertFee writes after an
                            // order's fees.
                            if (!string.IsNullOrEmpty(temp.PROJECTTYPE))
                            {//按费用组
                                strCustSql.Append(" AND not EXISTS (SELECT 1 FROM op_auto_fee_detail D WHERE D.BSNO=B.BSNO AND D.FEEGROUP=@FEEGROUP AND D.FEETYPE=@FEETYPE) ");
                            }
                            else {//按方案
                                strCustSql.Append(" AND not EXISTS (SELECT 1 FROM op_auto_fee_detail D WHERE D.BSNO=B.BSNO and TEMPLATEID=@TEMPLATEID) ");
                            }

                            // QuerySql is appended as raw SQL text, so it has to continue the
                            // WHERE clause, for example starting with AND.
                            if (QuerySql != "") strCustSql.Append(QuerySql);
                            strCustSql.Append(sfeeTemplateAuto);
                            log.Debug("费用方案语句:" + strCustSql.ToString());

                            SqlCommand strSeaeCmd = new SqlCommand();
                            strSeaeCmd.CommandText = strCustSql.ToString();
                            strSeaeCmd.CommandTimeout = 120;
                            strSeaeCmd.Connection = dbcon;
                            // All three parameters are added every time, although each query text
                            // refers to only some of them; null values become empty strings.
                            strSeaeCmd.Parameters.AddWithValue("@FEEGROUP", temp.PROJECTTYPE ?? "");
                            strSeaeCmd.Parameters.AddWithValue("@FEETYPE", temp.FEETYPE ?? "");
                            strSeaeCmd.Parameters.AddWithValue("@TEMPLATEID", temp.FA_ID ?? "");
                            SqlDataAdapter seaeAdapter = new SqlDataAdapter(strSeaeCmd);
                            DataTable dtSea = new DataTable();
                            seaeAdapter.Fill(dtSea);
                            // dbcon must be closed at this point because insertFee calls Open
                            // before each insert, and Open on an already open connection throws.
                            dbcon.Close();
                            // When no order matches, the template's lines are never loaded.
                            if (dtSea.Rows.Count > 0)
                            {
                                // The template lines are loaded once, in SORT order, and the same
                                // list is applied to every order selected for this template.
                                List<MsOpSeae> MsOpSeaeList = CreateOpSeaList(dtSea);
                                List<CodeFeeTemplateDetailAuto> MsChFeeList = GetFeeTemplate(temp.FA_ID, dbcon);

                                // insertFee catches errors per order; anything that still escapes
                                // is logged here, and the loop moves on to the next template.
                                try
                                {
                                    //开始生成费用
                                    insertFee(MsOpSeaeList, MsChFeeList, temp, FeeCodeList, dbcon, ENTEROPERATOR);
                                }
                                catch (Exception ex)
                                {
                                    log.Debug(temp.FADESCRIP + " " + temp.PROJECTTYPE + "生成费用错误：" + ex.Message);
                                }
                            }
                        }
                    }
                }
                dbcon.Close();
            }
        }

        /// <summary>
        /// 获取出运委托
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static List<MsOpSeae> CreateOpSeaList(DataTable table)
        {
            // An empty table gives an empty list, never null.
            List<MsOpSeae> list = new List<MsOpSeae>();
            if (table.Rows.Count > 0)
            {
                // Each view row becomes one MsOpSeae. A DBNull column turns into an empty string
                // through ToString, so GetClient later sees "" rather than null for a missing
                // party.
                foreach (DataRow dr in table.Rows)
                {
                    MsOpSeae model = new MsOpSeae();
                    model.BSNO = dr["BSNO"].ToString();
                    model.MBLNO = dr["MBLNO"].ToString();
                    model.CUSTOMERNAME = dr["CUSTOMERNAME"].ToString();
                    model.CARRIER = dr["CARRIER"].ToString();
                    model.FORWARDER = dr["FORWARDER"].ToString();
                    model.CUSTOMSER = dr["CUSTOMSER"].ToString();
                    model.SHIPAGENCY = dr["SHIPAGENCY"].ToString();
                    model.YARD = dr["YARD"].ToString();
                    model.TRUCKER = dr["TRUCKER"].ToString();
                    model.AGENTID = dr["AGENTID"].ToString();
                    list.Add(model);
                }
            }

            return list;
        }

        /// <summary>
        /// 获取抓费方案
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static List<MsFeeProject> CreateFeeProjectList(DataTable table)
        {
            // GID becomes the template id FA_ID and FEEGROUP becomes PROJECTTYPE; an empty group
            // selects per-template de-duplication in Execute. FEETYPE is kept as text, and the
            // value "2" later selects the CR exchange rate. OPTYPE names the order table whose
            // units GetFeeUnit reads.
            List<MsFeeProject> list = new List<MsFeeProject>();
            if (table.Rows.Count > 0)
            {
                foreach (DataRow dr in table.Rows)
                {
                    MsFeeProject model = new MsFeeProject();
                    model.FA_ID = dr["GID"].ToString();
                    model.FADESCRIP = dr["DESCRIPTION"].ToString();
                    model.PROJECTTYPE = dr["FEEGROUP"].ToString();
                    // ISDEFAUT is set only for a non-null ISDEF whose text is exactly "1"; any
                    // other value leaves the model's default.
                    if (dr["ISDEF"] != System.DBNull.Value && dr["ISDEF"].ToString() == "1") model.ISDEFAUT = true;
                    model.FEETYPE = dr["FEETYPE"].ToString();
                    model.INPUTBY = dr["CREATEUSER"].ToString();
                    model.OPTYPE = Convert.ToString(dr["OPTYPE"]);
                    list.Add(model);
                }
            }

            return list;
        }

        /// <summary>
        /// 生成费用
        /// </summary>
        /// <param name="MsOpSeaeList"></param>
        /// <param name="MsChFeeList"></param>
        /// <param name="feeProject"></param>
        /// <param name="FeeCodeList"></param>
        /// <param name="dbcon"></param>
        /// <param name="ENTEROPERATOR"></param>
        /// <returns></returns>
        private string insertFee(List<MsOpSeae> MsOpSeaeList, List<CodeFeeTemplateDetailAuto> MsChFeeList, MsFeeProject feeProject, List<FeeTypeRefModel> FeeCodeList, SqlConnection dbcon, string ENTEROPERATOR)
        {
            // Each order is handled on its own: a failure is caught at the bottom of the loop,
            // logged, and the next order goes ahead. A run can therefore end with some orders
            // charged and others not.
            if (MsOpSeaeList != null)
            {
                foreach (MsOpSeae MsOpSeaeModel in MsOpSeaeList)
                {
                    // Units and rates are read once per order, before the transaction starts, and
                    // shared by all template lines of that order.
                    List<MsFeeUnitD7> UnitD7List = GetFeeUnit(MsOpSeaeModel.BSNO, feeProject.OPTYPE,dbcon);

                    //获取当前委托的费用日期和币制
                    List<MsFeeCurr> MsFeeCurrList = GetFeeDateCurrList(feeProject.OPTYPE, MsOpSeaeModel.BSNO, dbcon);

                    try
                    {
                        // The order's fees and its marker are written in one transaction, so an
                        // order that fails keeps no fees and is tried again on the next run.
                        using TransactionScope scope = new TransactionScope();
                        // Lines arrive in SORT order, and each line that qualifies becomes one
                        // ch_fee row.
                        foreach (CodeFeeTemplateDetailAuto FeeTempDetail in MsChFeeList)
                        {
                            // Find returns the first unit with this name, or null when there is
                            // none. If the unit list holds two entries with the same UNIT, only
                            // the first is used here.
                            MsFeeUnitD7 FeeUnit = UnitD7List.Find(e => e.UNIT == FeeTempDetail.UNIT);//计费单位
                                                                                                      //组合费用的数量计算
                            if ((FeeTempDetail.ISCTN && FeeUnit != null) || FeeTempDetail.ISCTN == false)
                            {
                                // A line whose unit is not in the order's list is charged once. A
                                // line flagged ISCTN is dropped entirely when its unit is missing,
                                // so a container-type line on an order without that container type
                                // produces no fee.
                                decimal TaxUnitPrice;//含税单价
                                decimal UnitPrice = FeeTempDetail.UNITPRICE;//单价
                                decimal quantity = 1;//数量
                                if (FeeUnit != null)
                                {
                                    quantity = FeeUnit.QUANTITY;
                                }

                                //含税单价
                                decimal TAXRATE = FeeTempDetail.TAXRATE;
                                decimal ACCTAXRATE = 0;
                                // taxrateb is the gross-up factor 1 + TAXRATE/100, rounded to 4
                                // places. TAXRATE 6 gives 1.06 and TAXRATE 0 gives 1, so an
                                // untaxed line has equal net and gross amounts.
                                decimal taxrateb = Math.Round((1 + TAXRATE / 100), 4, MidpointRounding.AwayFromZero);
                                TaxUnitPrice = 0;

                                // A stored TAXUNITPRICE of 0 is treated as unset, and the
                                // tax-inclusive price is derived from UNITPRICE: 100 at 6% gives
                                // 106.0000. A non-zero stored value is used as it is, and
                                // UNITPRICE is not adjusted to match it.
                                if (FeeTempDetail.TAXUNITPRICE==0)
                                  TaxUnitPrice = Math.Round(FeeTempDetail.UNITPRICE * taxrateb, 4, MidpointRounding.AwayFromZero);//单价=单价*税率
                                else
                                  TaxUnitPrice = FeeTempDetail.TAXUNITPRICE;

                                //按公式重算单价和数量
                                if (!string.IsNullOrEmpty(FeeTempDetail.UNITPRICEDESCRPTION))
                                {
                                    string formulastr = FeeTempDetail.UNITPRICEDESCRPTION;             //公式
                                    // Every [UNIT] token is replaced by that unit's quantity, so
                                    // "[重量]*0.05" on an order with 重量 4000 becomes "4000*0.05".
                                    // Tokens for units the order lacks stay in the text.
                                    UnitD7List.ForEach(i => formulastr = formulastr.Replace("[" + i.UNIT + "]", i.QUANTITY.ToString()));

                                    try
                                    {
                                        DataTable dt = new DataTable();
                                        // DataTable.Compute evaluates the text as a DataColumn
                                        // expression, so "4000*0.05" gives 200. A DBNull result
                                        // leaves the template's prices and quantity as they were;
                                        // an exception has the same effect and is logged below.
                                        if (dt.Compute(formulastr, "false") != System.DBNull.Value)
                                        {
                                            // The formula result is this order's unit price; the
                                            // template line itself keeps its stored price.
                                            UnitPrice = Convert.ToDecimal(dt.Compute(formulastr, "false").ToString());
                                            // After a formula, the quantity is 1 unless the line's
                                            // own unit is in the list, and the tax-inclusive price
                                            // is recomputed from the formula price.
                                            quantity = 1;
                                            UnitD7List.ForEach(i =>
                                            {
                                                if (i.UNIT == FeeTempDetail.UNIT)
                                                {
                                                    quantity = i.QUANTITY;
                                                }
                                            });
                                            // The formula price replaces any stored TAXUNITPRICE:
                                            // a formula result of 200 at 6% gives 212.0000.
                                            TaxUnitPrice = Math.Round(UnitPrice * taxrateb, 4, MidpointRounding.AwayFromZero);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Only the order's MBLNO and the message are logged, and
                                        // the fee row is still written with the values from before
                                        // the formula.
                                        log.Debug(MsOpSeaeModel.MBLNO+"公式错误：" + ex.Message);
                                    }
                                }

                                // With a tax-inclusive price of 106.0000 and quantity 2, Amount is
                                // 212.00, NotaxAmount is 212 / 1.06 = 200.00 and TaxAmount is
                                // 12.00. The gross amount is rounded first and the other two are
                                // derived from it, so net plus tax equals the gross exactly.
                                decimal Amount = Math.Round(TaxUnitPrice *quantity,2, MidpointRounding.AwayFromZero);//含税金额=含税单价*数量
                                //计算不含税金额              
                                decimal NotaxAmount = 0;
                                // A negative amount is divided by its magnitude and the sign is
                                // put back, so -212.00 gives -200.00. An Amount of 0 takes the
                                // else branch and gives 0.
                                if (Amount > 0)
                                {
                                    NotaxAmount = Math.Round(Amount / taxrateb, 2, MidpointRounding.AwayFromZero);
                                }
                                else
                                {
                                    NotaxAmount = -Math.Round(Math.Abs(Amount) / taxrateb, 2, MidpointRounding.AwayFromZero);
                                }

                                decimal TaxAmount = Amount - NotaxAmount;//税金

                                ACCTAXRATE = FeeTempDetail.ACCTAXRATE; //进项税
                                // Exchange rates are chosen in this order. RMB is 1. Otherwise a
                                // non-zero rate on the template line is used. A zero rate is
                                // looked up, first in this order's period rates and then in the
                                // currency master.
                                decimal EXCHANGERATE = FeeTempDetail.EXCHANGERATE;
                                if (FeeTempDetail.CURRENCY == "RMB")
                                    EXCHANGERATE = 1;

                                //汇率
                                if (EXCHANGERATE == 0)
                                {
                                    MsFeeCurr curr = MsFeeCurrList.Find(x => x.CURR == FeeTempDetail.CURRENCY);
                                    if (curr != null)
                                    {
                                        // FEETYPE "2" takes the CR rate and every other value
                                        // takes the normal rate. GetFeeDateCurrList already fills
                                        // CRDEFRATE with DEFRATE when no CR rate is set.
                                        if (feeProject.FEETYPE == "2")
                                            EXCHANGERATE = curr.CRDEFRATE;
                                        else
                                            EXCHANGERATE = curr.DEFRATE;
                                    }
                                    else
                                    {
                                        // A currency without a period rate takes its default rate
                                        // from code_currency.
                                        MsFeeCurr Curr = GetFeeCurrList(dbcon).Find(x => x.CURR == FeeTempDetail.CURRENCY);
                                        if (feeProject.FEETYPE == "2")
                                            EXCHANGERATE = Curr.CRDEFRATE;
                                        else
                                            EXCHANGERATE = Curr.DEFRATE;
                                    }
                                }
                                // Customer and customer type come from the template line when it
                                // names a customer. When the name is empty, CLIENT picks which
                                // party of the order pays, and CLIENTREF is replaced by that
                                // role's fixed label.
                                string CUSTOMERNAME = FeeTempDetail.CUSTOMERNAME;
                                string CLIENTREF = FeeTempDetail.CLIENTREF;
                                if (string.IsNullOrEmpty(FeeTempDetail.CUSTOMERNAME))
                                {
                                    // GetClient returns the matching party field of the order;
                                    // CLIENT "CARRIER", for example, gives the order's CARRIER
                                    // value.
                                    CUSTOMERNAME = GetClient(FeeTempDetail.CLIENT, MsOpSeaeModel, FeeTempDetail.CUSTOMERNAME);
                                    if (FeeTempDetail.CLIENT == "CARRIER")
                                    {
                                        CLIENTREF = "船公司";
                                    }
                                    else if (FeeTempDetail.CLIENT == "FORWARDER")
                                    {
                                        CLIENTREF = "订舱代理";
                                    }
                                    else if (FeeTempDetail.CLIENT == "YARD")
                                    {
                                        CLIENTREF = "场站";
                                    }
                                    else if (FeeTempDetail.CLIENT == "TRUCKER")
                                    {
                                        CLIENTREF = "车队";
                                    }
                                    else if (FeeTempDetail.CLIENT == "CUSTOMERNAME")
                                    {
                                        CLIENTREF = "委托单位";
                                    }
                                    else if (FeeTempDetail.CLIENT == "CUSTOMSER")
                                    {
                                        CLIENTREF = "报关行";
                                    }
                                    else if (FeeTempDetail.CLIENT == "SHIPAGENCY")
                                    {
                                        CLIENTREF = "船代";
                                    }
                                    else
                                    {
                                        // A CLIENT outside the seven roles keeps both values as
                                        // the template had them: the customer name stays empty and
                                        // CLIENTREF keeps its looked-up text.
                                        CUSTOMERNAME = FeeTempDetail.CUSTOMERNAME;
                                        CLIENTREF = FeeTempDetail.CLIENTREF;
                                    }
                                }

                                string FEEDESCRIPTION = "";
                                // The match is by fee name. A name missing from code_fee leaves
                                // the description empty.
                                FeeTypeRefModel feeTypeModel = FeeCodeList.Find(x => x.Name == FeeTempDetail.FEENAME);
                                if (feeTypeModel != null)
                                    FEEDESCRIPTION = feeTypeModel.Description;

                                // Text values are passed as parameters, while GID and every number
                                // (prices, quantity, amounts, rates, SORT) go into the SQL text
                                // through their ToString output.
                                string strInsertSql = "INSERT INTO ch_fee(GID, BSNO, FEETYPE, FEENAME,CUSTOMERTYPE, CUSTOMERNAME, UNIT, UNITPRICE, QUANTITY, AMOUNT, CURRENCY,";
                                strInsertSql += "EXCHANGERATE, REASON, REMARK, COMMISSIONRATE,ENTEROPERATOR, ENTERDATE,ISOPEN, ISADVANCEDPAY, SORT, FEESTATUS, FEEFRT,CARGO_GID,";
                                strInsertSql += "TAXRATE,NOTAXAMOUNT,ACCTAXRATE,LINENUM,TAXUNITPRICE,MODIFIEDUSER,MODIFIEDTIME,WMSOUTBSNO,PREAMOUNT,ISINVOICE,INPUTMODE,LOCALCURR,MANAGER,ISACC,FEEDESCRIPTION,DELIVERYNO)";
                                strInsertSql += "VALUES ";
                                strInsertSql += "('" + Guid.NewGuid().ToString() + "',@BSNO,@FEETYPE,@FEENAME,@CUSTOMERTYPE,@CUSTOMERNAME,@UNIT";
                                strInsertSql += "," + UnitPrice + "," + quantity + "," + Amount + ",@CURRENCY," + EXCHANGERATE.ToString() + ",'','',0";
                                // ENTERDATE is the server's GETDATE(). COMMISSIONRATE, ISOPEN and
                                // ISADVANCEDPAY are written as 0, FEESTATUS as 1, and REASON,
                                // REMARK, FEEFRT and CARGO_GID as empty text.
                                strInsertSql += ",@ENTEROPERATOR,GETDATE(),0,0," + FeeTempDetail.SORT.ToString() + ",1,'',''";
                                // LINENUM, PREAMOUNT, ISINVOICE and ISACC are written as 0, and
                                // LOCALCURR is fixed to RMB. INPUTMODE marks the row as coming
                                // from an automatic template, and MODIFIEDUSER and MODIFIEDTIME
                                // reuse the entering operator and GETDATE().
                                strInsertSql += "," + TAXRATE.ToString() + "," + NotaxAmount.ToString() + "," + ACCTAXRATE.ToString() + ",0," + TaxUnitPrice.ToString() + ",@ENTEROPERATOR,GETDATE(),'',0,0,'自动方案','RMB','',0,@FEEDESCRIPTION";
                                strInsertSql += ",@DELIVERYNO)";
                                log.Debug(MsOpSeaeModel.MBLNO + ",方案:" + feeProject.FADESCRIP + "-费用语句-" + strInsertSql);
                                // The connection is opened inside the TransactionScope, so the
                                // insert enlists in the ambient transaction. It is closed again
                                // right after the insert so that the next Open does not throw.
                                dbcon.Open();
                                SqlCommand feecmd = new SqlCommand(strInsertSql, dbcon);
                                feecmd.Parameters.AddWithValue("@BSNO", MsOpSeaeModel.BSNO ?? "");
                                feecmd.Parameters.AddWithValue("@FEETYPE", feeProject.FEETYPE ?? "");
                                // Commas are removed from the fee name before it is stored.
                                feecmd.Parameters.AddWithValue("@FEENAME", (FeeTempDetail.FEENAME ?? "").Replace(",", ""));
                                feecmd.Parameters.AddWithValue("@CUSTOMERTYPE", CLIENTREF ?? "");
                                feecmd.Parameters.AddWithValue("@CUSTOMERNAME", CUSTOMERNAME ?? "");
                                feecmd.Parameters.AddWithValue("@UNIT", FeeTempDetail.UNIT ?? "");
                                feecmd.Parameters.AddWithValue("@CURRENCY", FeeTempDetail.CURRENCY ?? "");
                                feecmd.Parameters.AddWithValue("@ENTEROPERATOR", ENTEROPERATOR ?? "");
                                feecmd.Parameters.AddWithValue("@FEEDESCRIPTION", FEEDESCRIPTION ?? "");
                                // DELIVERYNO carries the template id, which ties each fee row to
                                // the template that produced it.
                                feecmd.Parameters.AddWithValue("@DELIVERYNO", feeProject.FA_ID ?? "");
                                feecmd.ExecuteNonQuery();
                                dbcon.Close();
                            }
                        }
                        //把方案执行状态写到委托审  
                        string strInsertIsbsnoSql = "INSERT INTO [op_auto_fee_detail] ([GID],[TEMPLATEID],[BSNO],[FEEGROUP],[CREATETIME],[FEETYPE])";
                        strInsertIsbsnoSql += "VALUES";
                        strInsertIsbsnoSql += "(NEWID(),@TEMPLATEID,@BSNO,@FEEGROUP,GETDATE(),@FEETYPE)";
                        log.Debug(MsOpSeaeModel.MBLNO+",方案:"+feeProject.FADESCRIP + "-执行语句-" + strInsertIsbsnoSql);
                        dbcon.Open();
                        SqlCommand insertBSNOcmd = new SqlCommand(strInsertIsbsnoSql, dbcon);
                        insertBSNOcmd.Parameters.AddWithValue("@TEMPLATEID", feeProject.FA_ID ?? "");
                        insertBSNOcmd.Parameters.AddWithValue("@BSNO", MsOpSeaeModel.BSNO ?? "");
                        insertBSNOcmd.Parameters.AddWithValue("@FEEGROUP", feeProject.PROJECTTYPE ?? "");
                        insertBSNOcmd.Parameters.AddWithValue("@FEETYPE", feeProject.FEETYPE ?? "");
                        insertBSNOcmd.ExecuteNonQuery();
                        dbcon.Close();
                        // Complete is reached only after every insert for this order has
                        // succeeded. Leaving the scope without it rolls back all of them,
                        // including the marker.
                        scope.Complete();

                        MsOpSeaeModel.ISBSNO = MsOpSeaeModel.BSNO;
                        log.Debug(MsOpSeaeModel.MBLNO + ",方案 " + feeProject.FADESCRIP + "已生成费用");
                    }
                    catch (Exception ex)
                    {
                        // A failed insert can leave dbcon open; closing it here lets the next
                        // order's Open succeed.
                        dbcon.Close();
                        log.Debug(MsOpSeaeModel.MBLNO + ",方案:" + feeProject.FADESCRIP + "-生成费用出错！-" + ex.Message);
                    }
                }

            }

            // The method returns an empty string in every case, so failures show up only in the
            // log.
            return "";
        }


        /// <summary>
        /// 生成sql
        /// </summary>
        /// <param name="FA_ID"></param>
        /// <param name="dbcon"></param>
        /// <returns></returns>
        public static string CreateSql(string FA_ID, SqlConnection dbcon)
        {
            // Starting with " and 1=1 " gives callers a fragment they can append even when the
            // template has no conditions.
            string sqlwhere = " and 1=1 ";
            StringBuilder strChSql = new StringBuilder();
            strChSql.Append("SELECT C.*");
            strChSql.Append(",q.FIELDCNAME,q.FIELDTYPE");
            strChSql.Append(" from code_fee_template_condition c ");
            // The left join takes each condition field's FIELDTYPE from the query-field settings
            // of the template edit form. A field with no setting gets an empty type and falls into
            // the generic text branch at the end.
            strChSql.Append(" left join sys_queryfield_setting q on (q.FORMNAME='MsCodeFeeTemplateAutoEdit' and q.FIELDNAME=c.FIELDNAME)  ");
            strChSql.Append(" where C.TEMPLATEID=@TEMPLATEID");
            SqlDataAdapter adapter = new SqlDataAdapter(strChSql.ToString(), dbcon);
            adapter.SelectCommand.Parameters.AddWithValue("@TEMPLATEID", FA_ID ?? "");
            DataTable dt = new DataTable();
            adapter.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // SqlName brackets the field name, and SqlText or SqlNumber turns the value
                    // into a literal in the generated SQL. FIELDCONDIT holds the operator as a
                    // Chinese label: 等于 equal, 不等于 not equal, 模糊 contains, 不包含 does not contain,
                    // 大于 and 小于 the two bounds.
                    string fieldName = SqlName(dr["FIELDNAME"].ToString());
                    string fieldValue = dr["FIELDVALUE"].ToString();
                    if (dr["FIELDTYPE"].ToString() == "BOOLEAN")
                    {
                        // BOOLEAN fields are wrapped in ISNULL(...,0), so a NULL flag compares as
                        // 0: 等于 0 matches both false and NULL rows.
                        sqlwhere += " AND ISNULL(" + fieldName + ",0)";
                        if (dr["FIELDCONDIT"].ToString() == "等于") sqlwhere += "=" + SqlNumber(fieldValue) + "";
                        if (dr["FIELDCONDIT"].ToString() == "不等于") sqlwhere += "<>" + SqlNumber(fieldValue) + "";
                    }
                    else if (dr["FIELDTYPE"].ToString() == "STR")
                    {
                        sqlwhere += " AND " + fieldName;
                        // Field B.CARRIER with 等于 and the value ab'c gives " AND
                        // [B].[CARRIER]='ab''c'".
                        if (dr["FIELDCONDIT"].ToString() == "等于") sqlwhere += "='" + SqlText(fieldValue) + "'";
                        if (dr["FIELDCONDIT"].ToString() == "不等于") sqlwhere += "<>'" + SqlText(fieldValue) + "'";
                        if (dr["FIELDCONDIT"].ToString() == "模糊") sqlwhere += "like '%" + SqlText(fieldValue) + "%'";
                    }
                    else if (dr["FIELDTYPE"].ToString() == "NUM")
                    {
                        sqlwhere += " AND " + fieldName;
                        if (dr["FIELDCONDIT"].ToString() == "等于") sqlwhere += "=" + SqlNumber(fieldValue) + "";
                        if (dr["FIELDCONDIT"].ToString() == "不等于") sqlwhere += "<>" + SqlNumber(fieldValue) + "";
                        // Numeric values go through SqlNumber, so "1,000" is written as 1000,
                        // while a value that does not parse falls back to a quoted string.
                        if (dr["FIELDCONDIT"].ToString() == "大于") sqlwhere += ">=" + SqlNumber(fieldValue) + "";
                        if (dr["FIELDCONDIT"].ToString() == "小于") sqlwhere += "<=" + SqlNumber(fieldValue) + "";
                    }
                    else if (dr["FIELDTYPE"].ToString() == "DATE" || dr["FIELDTYPE"].ToString() == "ACCDATE" || dr["FIELDTYPE"].ToString() == "DATETIME")
                    {
                        sqlwhere += " AND " + fieldName;
                        // Date types compare as quoted text, and SQL Server converts that text to
                        // a date.
                        if (dr["FIELDCONDIT"].ToString() == "等于") sqlwhere += "='" + SqlText(fieldValue) + "'";
                        if (dr["FIELDCONDIT"].ToString() == "不等于") sqlwhere += "<>'" + SqlText(fieldValue) + "'";
                        if (dr["FIELDCONDIT"].ToString() == "大于") sqlwhere += ">='" + SqlText(fieldValue) + "'";
                        if (dr["FIELDCONDIT"].ToString() == "小于") sqlwhere += "<='" + SqlText(fieldValue) + "'";
                    }
                    else
                    {
                        // Only this generic branch offers 不包含 (not like). STR has no 不包含, and NUM
                        // and the date types have no 模糊.
                        sqlwhere += " AND " + fieldName;
                        if (dr["FIELDCONDIT"].ToString() == "等于") sqlwhere += "='" + SqlText(fieldValue) + "'";
                        if (dr["FIELDCONDIT"].ToString() == "不等于") sqlwhere += "<>'" + SqlText(fieldValue) + "'";
                        if (dr["FIELDCONDIT"].ToString() == "模糊") sqlwhere += " like '%" + SqlText(fieldValue) + "%'";
                        if (dr["FIELDCONDIT"].ToString() == "不包含") sqlwhere += " not like '%" + SqlText(fieldValue) + "%'";
                        if (dr["FIELDCONDIT"].ToString() == "大于") sqlwhere += ">='" + SqlText(fieldValue) + "'";
                        if (dr["FIELDCONDIT"].ToString() == "小于") sqlwhere += "<='" + SqlText(fieldValue) + "'";
                    }
                }
            }

            return sqlwhere;
        }

        /// <summary>
        /// Single quotes are doubled so the value stays inside its quotes: ab'c becomes ab''c. A
        /// null value becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// The value is parsed with the invariant culture and NumberStyles.Number, which allows a
        /// sign, a decimal point, thousands separators and surrounding spaces, and is printed back
        /// invariantly: " 1,250.50 " becomes 1250.50. Anything that does not parse comes back
        /// quoted through SqlText.
        /// </summary>
        private static string SqlNumber(string value)
        {
            decimal number;
            if (decimal.TryParse((value ?? "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out number))
                return number.ToString(CultureInfo.InvariantCulture);
            return "'" + SqlText(value) + "'";
        }

        /// <summary>
        /// Each dot-separated part is trimmed and bracketed. One existing pair of brackets is
        /// removed first, with ]] unescaped, so names are not wrapped twice: "b.bsno" becomes
        /// [b].[bsno], "[b].[bsno]" stays as it is, and a ] inside a part is doubled.
        /// </summary>
        private static string SqlName(string name)
        {
            return string.Join(".", (name ?? "").Split('.').Select(p =>
            {
                string part = p.Trim();
                if (part.Length >= 2 && part.StartsWith("[") && part.EndsWith("]"))
                    part = part.Substring(1, part.Length - 2).Replace("]]", "]");
                return "[" + part.Replace("]", "]]") + "]";
            }));
        }

        /// <summary>
        /// 获取费用模版
        /// </summary>
        /// <param name="FA_ID"></param>
        /// <param name="dbcon"></param>
        /// <returns></returns>
        public static List<CodeFeeTemplateDetailAuto> GetFeeTemplate(string FA_ID, SqlConnection dbcon)
        {
            // 获取该模版所有的信息
            List<CodeFeeTemplateDetailAuto> list = new List<CodeFeeTemplateDetailAuto>();
            // Returns every line of the template in SORT order. CLIENTREF is the client type's
            // display name from tSysEnumValue, and UNITPRICEDESCRPTION carries the optional price
            // formula that insertFee evaluates.
            StringBuilder strTemplateSql = new StringBuilder();
            strTemplateSql.Append("SELECT GID,TEMPLATEID,FEENAME,CUSTOMERNAME,CLIENT,UNIT");
            strTemplateSql.Append(",CURRENCY,UNITPRICE,REMARK,SORT,CREATEUSER,CREATETIME,EXCHANGERATE,ISCTN,TAXRATE,TAXUNITPRICE,TAX,ACCTAXRATE");
            strTemplateSql.Append(",(select EnumValueName from tSysEnumValue where LangId=0 and EnumTypeID=96201 and EnumValueID=code_fee_templatedetail_auto.CLIENT) as CLIENTREF");
            strTemplateSql.Append(",(case ISCTN when 1 then '是' else '否' end) as ISCTNREF,ISINVOICE,ISADVANCEDPAY,FEEFRT,SALECORP,FEEDESCRIPTION,UNITPRICEDESCRPTION ");
            strTemplateSql.Append(" from code_fee_templatedetail_auto  WHERE TEMPLATEID=@TEMPLATEID");
            strTemplateSql.Append(" order by SORT ");

            SqlDataAdapter adapter = new SqlDataAdapter(strTemplateSql.ToString(), dbcon);
            adapter.SelectCommand.Parameters.AddWithValue("@TEMPLATEID", FA_ID ?? "");
            DataTable dt = new DataTable();
            adapter.Fill(dt);

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    CodeFeeTemplateDetailAuto Model = new CodeFeeTemplateDetailAuto();
                    Model.GID = Convert.ToString(dr["GID"]);
                    Model.TEMPLATEID = Convert.ToString(dr["TEMPLATEID"]);
                    // Nullable numeric and flag columns are copied only when present, so a NULL
                    // price, rate or flag keeps whatever the model initializes. insertFee treats a
                    // zero EXCHANGERATE or TAXUNITPRICE as unset.
                    if (dr["UNITPRICE"] != System.DBNull.Value) Model.UNITPRICE = Convert.ToDecimal(dr["UNITPRICE"]);
                    if (dr["EXCHANGERATE"] != System.DBNull.Value) Model.EXCHANGERATE = Convert.ToDecimal(dr["EXCHANGERATE"]);
                    if (dr["TAXRATE"] != System.DBNull.Value) Model.TAXRATE = Convert.ToDecimal(dr["TAXRATE"]);
                    if (dr["TAX"] != System.DBNull.Value) Model.TAX = Convert.ToDecimal(dr["TAX"]);
                    Model.FEENAME = Convert.ToString(dr["FEENAME"]);
                    Model.FEEDESCRIPTION = Convert.ToString(dr["FEEDESCRIPTION"]);
                    Model.CUSTOMERNAME = Convert.ToString(dr["CUSTOMERNAME"]);
                    if (dr["CLIENT"] != System.DBNull.Value) Model.CLIENT = Convert.ToString(dr["CLIENT"]);
                    Model.CLIENTREF = Convert.ToString(dr["CLIENTREF"]);
                    Model.UNIT = Convert.ToString(dr["UNIT"]);
                    Model.CURRENCY = Convert.ToString(dr["CURRENCY"]);
                    Model.REMARK = Convert.ToString(dr["REMARK"]);
                    // SORT goes through Convert.ToInt16, so its value has to fit in a short.
                    if (dr["SORT"] != System.DBNull.Value) Model.SORT = Convert.ToInt16(dr["SORT"]);
                    Model.FEEFRT = Convert.ToString(dr["FEEFRT"]);
                    Model.CREATEUSER = Convert.ToString(dr["CREATEUSER"]);
                    Model.CREATETIME = Convert.ToString(dr["CREATETIME"]);
                    if (dr["ISCTN"] != System.DBNull.Value) Model.ISCTN = Convert.ToBoolean(dr["ISCTN"]);
                    Model.ISCTNREF = Convert.ToString(dr["ISCTNREF"]);
                    if (dr["ISINVOICE"] != System.DBNull.Value) Model.ISINVOICE = Convert.ToBoolean(dr["ISINVOICE"]);
                    if (dr["ISADVANCEDPAY"] != System.DBNull.Value) Model.ISADVANCEDPAY = Convert.ToBoolean(dr["ISADVANCEDPAY"]);
                    Model.SALECORP = Convert.ToString(dr["SALECORP"]);
                    if (dr["TAXUNITPRICE"] != System.DBNull.Value) Model.TAXUNITPRICE = Convert.ToDecimal(dr["TAXUNITPRICE"]);
                    if (dr["ACCTAXRATE"] != System.DBNull.Value) Model.ACCTAXRATE = Convert.ToDecimal(dr["ACCTAXRATE"]);
                    Model.UNITPRICEDESCRPTION = Convert.ToString(dr["UNITPRICEDESCRPTION"]);
                    list.Add(Model);
                }
            }
            return list;
        }

        
        /// <summary>
        /// 获取费用单位
        /// </summary>
        /// <param name="bsno"></param>
        /// <param name="bstype"></param>
        /// <param name="dbcon"></param>
        /// <returns></returns>
        public static List<MsFeeUnitD7> GetFeeUnit(string bsno, string bstype, SqlConnection dbcon)
        {
            // The OPTYPE of the template (bstype) decides which order table is read. Each branch
            // builds a query whose first row carries the order's totals, followed by container
            // rows where the table has them, and hands it to a reader that turns the rows into
            // units.
            StringBuilder strSql = new StringBuilder();


            // For sea export, the first SELECT gives the order's weights and the UNION adds one
            // row per container size and type, with summed counts and TEU.
            if (bstype == "op_seae")
            {
                // Without a BSNO the query returns one dummy totals row with PKGS 1 and a
                // zero-count row for every container type found anywhere, so the unit names are
                // listed without real quantities.
                if (!string.IsNullOrEmpty(bsno))
                {
                    strSql.Append("SELECT PKGS,KGS,CBM,KGS AS NETWEIGHT,");
                    strSql.Append("'' as SIZE,'' AS CTN,0 AS CTNNUM,0 AS TEU,'' AS CTNALL");
                    strSql.Append(" from op_seae ");
                    strSql.Append(" where bsno=@BSNO");
                    strSql.Append(" union ");
                    strSql.Append("SELECT 0 AS PKGS,0 AS KGS,0 AS CBM,0 AS NETWEIGHT,");
                    strSql.Append("P.SIZE,P.CTN,SUM(P.CTNNUM) AS CTNNUM,SUM(P.TEU) AS TEU,P.CTNALL");
                    strSql.Append(" from OP_CTN P ");
                    strSql.Append(" where p.bsno=@BSNO");
                    // Only the first row is read as totals. Its CTNALL is empty, so sorting on
                    // CTNALL puts it ahead of the container rows whatever its piece count.
                    strSql.Append(" GROUP BY P.SIZE,P.CTN,P.CTNALL  order by CTNALL,PKGS desc");
                }
                else {
                    strSql.Append("SELECT top 1 1 PKGS,0 KGS,0 CBM,0 AS NETWEIGHT,");
                    strSql.Append("'' as SIZE,'' AS CTN,0 AS CTNNUM,0 AS TEU,'' AS CTNALL");
                    strSql.Append(" from op_seae ");
                    strSql.Append(" union ");
                    strSql.Append("SELECT distinct 0 AS PKGS,0 AS KGS,0 AS CBM,0 AS NETWEIGHT,");
                    strSql.Append("P.SIZE,P.CTN,0 AS CTNNUM,0 AS TEU,P.CTNALL");
                    strSql.Append(" from OP_CTN P ");
                }
                return SetSeaeCtnUnitData(strSql, bstype, bsno, dbcon);
            }
            else if (bstype == "op_seai")
            {
                // Sea import follows sea export but reads NETWEIGHT from op_seai instead of
                // reusing KGS.
                strSql.Append("SELECT PKGS,KGS,CBM,NETWEIGHT,");
                strSql.Append("'' as SIZE,'' AS CTN,0 AS CTNNUM,0 AS TEU,'' AS CTNALL");
                strSql.Append(" from op_seai ");
                strSql.Append(" where bsno=@BSNO");
                strSql.Append(" union ");
                strSql.Append("SELECT 0 AS PKGS,0 AS KGS,0 AS CBM,0 AS NETWEIGHT,");
                strSql.Append("P.SIZE,P.CTN,SUM(P.CTNNUM) AS CTNNUM,SUM(P.TEU) AS TEU,P.CTNALL");
                strSql.Append(" from OP_CTN P ");
                strSql.Append(" where p.bsno=@BSNO");
                strSql.Append(" GROUP BY P.SIZE,P.CTN,P.CTNALL  order by CTNALL,PKGS desc");
                return SetSeaeCtnUnitData(strSql, bstype, bsno, dbcon);
            }
            else if (bstype == "op_apply")
            {
                // This is a single-row query with no containers, so only the totals-based units
                // and the trailing fixed units appear.
                strSql.Append("SELECT PKGS,KGS,CBM,NETWEIGHT,");
                strSql.Append("'' as SIZE,'' AS CTN,0 AS CTNNUM,0 AS TEU,'' AS CTNALL");
                strSql.Append(" from op_apply ");
                strSql.Append(" where bsno=@BSNO");
                return SetSeaeCtnUnitData(strSql, bstype, bsno, dbcon);
            }
            else if (bstype == "op_seaeorder")
            {
                // Bookings in crm_seaeorder are keyed by ORDNO and group their containers by
                // CTNALL only, with TEU written as 0, so the summed TEU unit stays 0.
                strSql.Append("SELECT PKGS,KGS,CBM,0 AS NETWEIGHT,");
                strSql.Append("'' as SIZE,'' AS CTN,0 AS CTNNUM,0 AS TEU,'' AS CTNALL");
                strSql.Append(" from crm_seaeorder ");
                strSql.Append(" where ORDNO=@BSNO");
                strSql.Append(" union ");
                strSql.Append("SELECT 0 AS PKGS,0 AS KGS,0 AS CBM,0 AS NETWEIGHT,");
                strSql.Append("'' as SIZE,'' as CTN,SUM(P.CTNNUM) AS CTNNUM,0 AS TEU,P.CTNALL");
                strSql.Append(" from crm_seaeorderctn P ");
                strSql.Append(" where p.ordno=@BSNO");
                strSql.Append(" GROUP BY P.CTNALL  order by CTNALL,PKGS desc ");
                return SetSeaeCtnUnitData(strSql, bstype, bsno, dbcon);
            }
            else if (bstype == "op_other")
            {
                // op_other carries its container type and count on the order row itself, so that
                // one row gives both the totals and a single container unit.
                strSql.Append("SELECT PKGS,KGS,CBM,NETWEIGHT,");
                strSql.Append("'' as SIZE,CTNALL AS CTN,CTNNUM,0 AS TEU,CTNALL");
                strSql.Append(" from op_other ");
                strSql.Append(" where bsno=@BSNO");
                return SetSeaeCtnUnitData(strSql, bstype, bsno, dbcon);
            }
            else if (bstype == "op_railway")
            {
                // Railway orders use their own reader, which adds wagon units instead of the
                // trailing fixed units.
                strSql.Append("SELECT PKGS,KGS,CBM,KGS as NETWEIGHT,");
                strSql.Append("'' as SIZE,'' AS CTN,CTNNUM,0 AS TEU,CTNALL");
                strSql.Append(" from op_railway ");
                strSql.Append(" where bsno=@BSNO");
                strSql.Append(" union ");
                strSql.Append("SELECT 0 AS PKGS,0 AS KGS,0 AS CBM,0 AS NETWEIGHT,");
                strSql.Append("P.SIZE,P.CTN,SUM(P.CTNNUM) AS CTNNUM,SUM(P.TEU) AS TEU,P.CTNALL");
                strSql.Append(" from OP_CTN P ");
                strSql.Append(" where p.bsno=@BSNO");
                // The totals row's CTN is empty, so it sorts first.
                strSql.Append(" GROUP BY P.SIZE,P.CTN,P.CTNALL  order by CTN,PKGS desc");
                return SetRailwayCtnUnitData(strSql, bsno, dbcon);
            }
            else if (bstype == "op_aire")
            {
                // Air shipments read FEEKGS into both KGS and NETWEIGHT; SetSeaeCtnUnitData lists
                // NETWEIGHT as 计费重量 for the two air types.
                strSql.Append("SELECT PKGS,FEEKGS KGS,CBM,FEEKGS NETWEIGHT,");
                strSql.Append("'' as SIZE,'' AS CTN,0 CTNNUM,0 AS TEU,'' CTNALL");
                strSql.Append(" from op_aire ");
                strSql.Append(" where bsno=@BSNO");
                return SetSeaeCtnUnitData(strSql, bstype, bsno, dbcon);
            }
            else if (bstype == "op_airi")
            {
                strSql.Append("SELECT PKGS,FEEKGS KGS,CBM,FEEKGS NETWEIGHT,");
                strSql.Append("'' as SIZE,'' AS CTN,0 CTNNUM,0 AS TEU,'' CTNALL");
                strSql.Append(" from op_airi");
                strSql.Append(" where bsno=@BSNO");
                return SetSeaeCtnUnitData(strSql, bstype, bsno, dbcon);
            }
            else
            {
                // Any other OPTYPE gets a fixed list from code_ctn plus constant units, with no
                // quantities taken from the order.
                return SetCtnUnitData(strSql, dbcon);
            }

        }

		/// <summary>
		/// Every container code from code_ctn gets quantity 1, 单票 gets 1, and every other unit is
		/// 0. A template line priced in one of the zero units therefore produces a zero amount,
		/// while a line whose unit is absent here is charged once.
		/// </summary>
		private static List<MsFeeUnitD7> SetCtnUnitData(StringBuilder strSql, SqlConnection dbcon)
        {
            List<MsFeeUnitD7> list = new List<MsFeeUnitD7>();

            StringBuilder Unitsql = new StringBuilder();
            Unitsql.Append("SELECT CTN from code_ctn");
            SqlDataAdapter ctnadapter = new SqlDataAdapter(Unitsql.ToString(), dbcon);
            DataTable ctndt = new DataTable();
            ctnadapter.Fill(ctndt);
            if (ctndt.Rows.Count > 0)
            {
                foreach (DataRow dr1 in ctndt.Rows)
                {
                    MsFeeUnitD7 feeUnitModel = new MsFeeUnitD7();
                    feeUnitModel.SUNIT = Convert.ToString(dr1["CTN"]);
                    feeUnitModel.UNIT = Convert.ToString(dr1["CTN"]);
                    feeUnitModel.QUANTITY = 1;
                    list.Add(feeUnitModel);
                }
            }

            //计算件数、体积、重量
            MsFeeUnitD7 Pmodel = new MsFeeUnitD7();
            Pmodel.SUNIT = "P-单票";
            Pmodel.UNIT = "单票";
            Pmodel.QUANTITY = 1;
            list.Add(Pmodel);

            MsFeeUnitD7 Jmodel = new MsFeeUnitD7();
            Jmodel.SUNIT = "J-件";
            Jmodel.UNIT = "件数";
            Jmodel.QUANTITY = 0;
            list.Add(Jmodel);

            MsFeeUnitD7 Zmodel = new MsFeeUnitD7();
            Zmodel.SUNIT = "Z-重量";
            Zmodel.UNIT = "重量";
            Zmodel.QUANTITY = 0;
            list.Add(Zmodel);

            MsFeeUnitD7 Tmodel = new MsFeeUnitD7();
            Tmodel.SUNIT = "T-TEU";
            Tmodel.UNIT = "TEU";
            Tmodel.QUANTITY = 0;
            list.Add(Tmodel);

            MsFeeUnitD7 Cmodel = new MsFeeUnitD7();
            Cmodel.SUNIT = "C-CBM";
            Cmodel.UNIT = "CBM";
            Cmodel.QUANTITY = 0;
            list.Add(Cmodel);

            MsFeeUnitD7 Xmodel = new MsFeeUnitD7();
            Xmodel.SUNIT = "X-箱型";
            Xmodel.UNIT = "箱型";
            Xmodel.QUANTITY = 0;
            list.Add(Xmodel);


            MsFeeUnitD7 BModel = new MsFeeUnitD7();
            BModel.SUNIT = "B-BILL";
            BModel.UNIT = "BILL";
            BModel.QUANTITY = 0;
            list.Add(BModel);


            MsFeeUnitD7 VModel = new MsFeeUnitD7();
            VModel.SUNIT = "V-车";
            VModel.UNIT = "车";
            VModel.QUANTITY = 0;
            list.Add(VModel);

            MsFeeUnitD7 TModel = new MsFeeUnitD7();
            TModel.SUNIT = "T-天";
            TModel.UNIT = "天";
            TModel.QUANTITY = 0;
            list.Add(TModel);

            MsFeeUnitD7 GModel = new MsFeeUnitD7();
            GModel.SUNIT = "G-个";
            GModel.UNIT = "个";
            GModel.QUANTITY = 0;
            list.Add(GModel);

            MsFeeUnitD7 SModel = new MsFeeUnitD7();
            SModel.SUNIT = "S-小时";
            SModel.UNIT = "小时";
            SModel.QUANTITY = 0;
            list.Add(SModel);

            return list;
        }


        private static List<MsFeeUnitD7> SetSeaeCtnUnitData(StringBuilder strSql, string bstype, string bsno, SqlConnection dbcon)
        {
            // The first row yields 单票 1, 重量, 尺码, 件数, 净重 (or 计费重量 for air), BILL 1, 计费吨 and 净重吨,
            // and every row with a non-empty CTNALL adds a container unit. After the loop come
            // TEU, 自然箱 and zero-valued 天, 个, 小时, 票 and 吨. An empty result returns an empty list,
            // so ISCTN lines are skipped and other lines get quantity 1.
            List<MsFeeUnitD7> list = new List<MsFeeUnitD7>();

            decimal teu = 0;
            decimal pkgs = 0;
            decimal kgs = 0;
            decimal cbm = 0;
            decimal netweight = 0;
            decimal totalctnall = 0;
            // counter only marks the first row. The totals row has to come first, and the callers'
            // ORDER BY arranges that.
            int counter = 0;

            SqlDataAdapter adapter = new SqlDataAdapter(strSql.ToString(), dbcon);
            adapter.SelectCommand.Parameters.AddWithValue("@BSNO", bsno ?? "");
            DataTable dt = new DataTable();
            adapter.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    //计算件数、体积、重量
                    if (counter == 0)
                    {
                        MsFeeUnitD7 Pmodel = new MsFeeUnitD7();
                        Pmodel.SUNIT = "P-单票";
                        Pmodel.UNIT = "单票";
                        Pmodel.QUANTITY = 1;
                        list.Add(Pmodel);

                        if (dr["PKGS"] != System.DBNull.Value) pkgs = Convert.ToDecimal(dr["PKGS"]);
                        if (dr["KGS"] != System.DBNull.Value) kgs = Convert.ToDecimal(dr["KGS"]);
                        if (dr["CBM"] != System.DBNull.Value) cbm = Convert.ToDecimal(dr["CBM"]);
                        if (dr["NETWEIGHT"] != System.DBNull.Value) netweight = Convert.ToDecimal(dr["NETWEIGHT"]);

                        MsFeeUnitD7 Zmodel = new MsFeeUnitD7();
                        Zmodel.SUNIT = "Z-重量";
                        Zmodel.UNIT = "重量";
                        Zmodel.QUANTITY = kgs;
                        list.Add(Zmodel);

                        MsFeeUnitD7 Cmodel = new MsFeeUnitD7();
                        Cmodel.SUNIT = "C-尺码";
                        Cmodel.UNIT = "尺码";
                        Cmodel.QUANTITY = cbm;
                        list.Add(Cmodel);

                        MsFeeUnitD7 Jmodel = new MsFeeUnitD7();
                        Jmodel.SUNIT = "J-件数";
                        Jmodel.UNIT = "件数";
                        Jmodel.QUANTITY = pkgs;
                        list.Add(Jmodel);

                        if (bstype == "op_aire" || bstype == "op_airi")
                        {
                            MsFeeUnitD7 JFZLmodel = new MsFeeUnitD7();
                            JFZLmodel.SUNIT = "JFZL-计费重量";
                            JFZLmodel.UNIT = "计费重量";
                            JFZLmodel.QUANTITY = netweight;
                            list.Add(JFZLmodel);
                        }
                        else
                        {
                            MsFeeUnitD7 Nmodel = new MsFeeUnitD7();
                            Nmodel.SUNIT = "N-净重";
                            Nmodel.UNIT = "净重";
                            Nmodel.QUANTITY = netweight;
                            list.Add(Nmodel);
                        }

                        MsFeeUnitD7 BModel = new MsFeeUnitD7();
                        BModel.SUNIT = "B-BILL";
                        BModel.UNIT = "BILL";
                        BModel.QUANTITY = 1;
                        list.Add(BModel);

                        // Billing tons are the larger of the weight in tonnes and the CBM, with a
                        // minimum of 1. 3000 kg with 2 CBM gives 3.000; 500 kg with 0.4 CBM gives
                        // 0.5, raised to 1; 800 kg with 1.5 CBM gives 1.5. When the two are equal,
                        // the CBM branch is used.
                        decimal vol = kgs / 1000;
                        if (vol > cbm)
                        {
                            //按毛重计算计费吨
                            decimal jfd = Math.Round((kgs / 1000), 3, MidpointRounding.AwayFromZero);
                            //最小计费吨为1吨
                            if (jfd < 1)
                                jfd = 1;

                            MsFeeUnitD7 JFDmodel = new MsFeeUnitD7();
                            JFDmodel.SUNIT = "JF-计费吨";
                            JFDmodel.UNIT = "计费吨";
                            JFDmodel.QUANTITY = jfd;
                            list.Add(JFDmodel);
                        }
                        else
                        {
                            //按尺码计算计费吨
                            decimal jfd = cbm;

                            //最小计费吨为1吨
                            if (jfd < 1)
                                jfd = 1;

                            MsFeeUnitD7 JFDmodel = new MsFeeUnitD7();
                            JFDmodel.SUNIT = "JF-计费吨";
                            JFDmodel.UNIT = "计费吨";
                            JFDmodel.QUANTITY = jfd;
                            list.Add(JFDmodel);
                        }
                        //按净重计算净重吨
                        decimal jzd = Math.Round((netweight / 1000), 3, MidpointRounding.AwayFromZero);

                        // Net-weight tons are netweight/1000 rounded to 3 places, with no minimum:
                        // 1234 kg gives 1.234.
                        MsFeeUnitD7 JZDmodel = new MsFeeUnitD7();
                        JZDmodel.SUNIT = "JZD-净重吨";
                        JZDmodel.UNIT = "净重吨";
                        JZDmodel.QUANTITY = jzd;
                        list.Add(JZDmodel);
                    }
                    // A row with an empty CTNALL, such as the totals row, adds no container unit;
                    // for op_other the single row can add both the totals and a container unit.
                    if (Convert.ToString(dr["CTNALL"]) != "")
                    {
                        MsFeeUnitD7 Dmodel = new MsFeeUnitD7();
                        Dmodel.SUNIT = Convert.ToString(dr["CTNALL"]);
                        Dmodel.UNIT = Convert.ToString(dr["CTNALL"]);
                        if (dr["CTNNUM"] != System.DBNull.Value) Dmodel.QUANTITY = Convert.ToDecimal(dr["CTNNUM"]);

                        // 自然箱 sums CTNNUM over all container rows, so 2 of one type and 3 of
                        // another give 5. TEU is summed from the TEU column in the same way.
                        totalctnall = totalctnall + Dmodel.QUANTITY;

                        if (dr["TEU"] != System.DBNull.Value) teu = teu + Convert.ToDecimal(dr["TEU"]);
                        list.Add(Dmodel);
                    }
                    counter++;
                }
                // These trailing units are added only when the query returned at least one row.
                MsFeeUnitD7 unitd7TEUModel = new MsFeeUnitD7();
                unitd7TEUModel.SUNIT = "TEU";
                unitd7TEUModel.UNIT = "TEU";
                unitd7TEUModel.QUANTITY = teu;
                list.Add(unitd7TEUModel);

                MsFeeUnitD7 unitd7ZRXModel = new MsFeeUnitD7();
                unitd7ZRXModel.SUNIT = "自然箱";
                unitd7ZRXModel.UNIT = "自然箱";
                unitd7ZRXModel.QUANTITY = totalctnall;
                list.Add(unitd7ZRXModel);

                MsFeeUnitD7 unitd7TModel = new MsFeeUnitD7();
                unitd7TModel.SUNIT = "T-天";
                unitd7TModel.UNIT = "天";
                unitd7TModel.QUANTITY = 0;
                list.Add(unitd7TModel);

                MsFeeUnitD7 unitd7GModel = new MsFeeUnitD7();
                unitd7GModel.SUNIT = "G-个";
                unitd7GModel.UNIT = "个";
                unitd7GModel.QUANTITY = 0;
                list.Add(unitd7GModel);

                MsFeeUnitD7 unitd7SModel = new MsFeeUnitD7();
                unitd7SModel.SUNIT = "S-小时";
                unitd7SModel.UNIT = "小时";
                unitd7SModel.QUANTITY = 0;
                list.Add(unitd7SModel);

                MsFeeUnitD7 unitd7BModel = new MsFeeUnitD7();
                unitd7BModel.SUNIT = "S-票";
                unitd7BModel.UNIT = "票";
                unitd7BModel.QUANTITY = 0;
                list.Add(unitd7BModel);


                MsFeeUnitD7 unitd7DModel = new MsFeeUnitD7();
                unitd7DModel.SUNIT = "D-吨";
                unitd7DModel.UNIT = "吨";
                unitd7DModel.QUANTITY = 0;
                list.Add(unitd7DModel);
            }

            return list;
        }


        /// <summary>
        /// 获取铁路费用单位
        /// </summary>
        /// <param name="strSql"></param>
        /// <param name="bsno"></param>
        /// <param name="dbcon"></param>
        /// <returns></returns>
        private static List<MsFeeUnitD7> SetRailwayCtnUnitData(StringBuilder strSql, string bsno, SqlConnection dbcon)
        {
            // This reader follows the same first-row and container-row pattern as
            // SetSeaeCtnUnitData. It adds wagon units (棚车, 敞車 敞车, 罐车, 平车, LCR, 散货车) fixed at 1 and
            // has no 净重吨, 自然箱 or trailing zero units.
            List<MsFeeUnitD7> list = new List<MsFeeUnitD7>();

            decimal teu = 0;
            decimal pkgs = 0;
            decimal kgs = 0;
            decimal cbm = 0;
            decimal netweight = 0;
            int counter = 0;

            SqlDataAdapter adapter = new SqlDataAdapter(strSql.ToString(), dbcon);
            adapter.SelectCommand.Parameters.AddWithValue("@BSNO", bsno ?? "");
            DataTable dt = new DataTable();
            adapter.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    //计算件数、体积、重量
                    if (counter == 0)
                    {
                        MsFeeUnitD7 Pmodel = new MsFeeUnitD7();
                        Pmodel.SUNIT = "P-单票";
                        Pmodel.UNIT = "单票";
                        Pmodel.QUANTITY = 1;
                        list.Add(Pmodel);

                        if (dr["PKGS"] != System.DBNull.Value) pkgs = Convert.ToDecimal(dr["PKGS"]);
                        if (dr["KGS"] != System.DBNull.Value) kgs = Convert.ToDecimal(dr["KGS"]);
                        if (dr["CBM"] != System.DBNull.Value) cbm = Convert.ToDecimal(dr["CBM"]);
                        if (dr["NETWEIGHT"] != System.DBNull.Value) netweight = Convert.ToDecimal(dr["NETWEIGHT"]);

                        MsFeeUnitD7 Zmodel = new MsFeeUnitD7();
                        Zmodel.SUNIT = "Z-重量";
                        Zmodel.UNIT = "重量";
                        Zmodel.QUANTITY = kgs;
                        list.Add(Zmodel);

                        MsFeeUnitD7 Cmodel = new MsFeeUnitD7();
                        Cmodel.SUNIT = "C-尺码";
                        Cmodel.UNIT = "尺码";
                        Cmodel.QUANTITY = cbm;
                        list.Add(Cmodel);

                        MsFeeUnitD7 Jmodel = new MsFeeUnitD7();
                        Jmodel.SUNIT = "J-件数";
                        Jmodel.UNIT = "件数";
                        Jmodel.QUANTITY = pkgs;
                        list.Add(Jmodel);

                        MsFeeUnitD7 Nmodel = new MsFeeUnitD7();
                        Nmodel.SUNIT = "N-净重";
                        Nmodel.UNIT = "净重";
                        Nmodel.QUANTITY = netweight;
                        list.Add(Nmodel);

                        MsFeeUnitD7 Pamodel = new MsFeeUnitD7();
                        Pamodel.SUNIT = "P-棚车";
                        Pamodel.UNIT = "棚车";
                        Pamodel.QUANTITY = 1;
                        list.Add(Pamodel);

                        MsFeeUnitD7 PCmodel = new MsFeeUnitD7();
                        PCmodel.SUNIT = "P-敞车";
                        PCmodel.UNIT = "敞车";
                        PCmodel.QUANTITY = 1;
                        list.Add(PCmodel);

                        MsFeeUnitD7 Gmodel = new MsFeeUnitD7();
                        Gmodel.SUNIT = "G-罐车";
                        Gmodel.UNIT = "罐车";
                        Gmodel.QUANTITY = 1;
                        list.Add(Gmodel);

                        MsFeeUnitD7 PPmodel = new MsFeeUnitD7();
                        PPmodel.SUNIT = "P-平车";
                        PPmodel.UNIT = "平车";
                        PPmodel.QUANTITY = 1;
                        list.Add(PPmodel);

                        MsFeeUnitD7 LCRmodel = new MsFeeUnitD7();
                        LCRmodel.SUNIT = "LCR";
                        LCRmodel.UNIT = "LCR";
                        LCRmodel.QUANTITY = 1;
                        list.Add(LCRmodel);

                        MsFeeUnitD7 SHmodel = new MsFeeUnitD7();
                        SHmodel.SUNIT = "SH-散货车";
                        SHmodel.UNIT = "散货车";
                        SHmodel.QUANTITY = 1;
                        list.Add(SHmodel);

                        // The weight side is rounded to 2 places, and neither side has a 1-ton
                        // minimum: 500 kg with 0.3 CBM gives 0.50, and 0 kg with 0 CBM gives 0.
                        decimal vol = kgs / 1000;
                        if (vol > cbm)
                        {
                            MsFeeUnitD7 JFDmodel = new MsFeeUnitD7();
                            JFDmodel.SUNIT = "JF-计费吨";
                            JFDmodel.UNIT = "计费吨";
                            JFDmodel.QUANTITY = Math.Round((kgs / 1000), 2, MidpointRounding.AwayFromZero);
                            list.Add(JFDmodel);
                        }
                        else
                        {
                            MsFeeUnitD7 JFDmodel = new MsFeeUnitD7();
                            JFDmodel.SUNIT = "JF-计费吨";
                            JFDmodel.UNIT = "计费吨";
                            JFDmodel.QUANTITY = cbm;
                            list.Add(JFDmodel);
                        }

                    }
                    if (Convert.ToString(dr["CTNALL"]) != "")
                    {
                        MsFeeUnitD7 Dmodel = new MsFeeUnitD7();
                        Dmodel.SUNIT = Convert.ToString(dr["CTNALL"]);
                        Dmodel.UNIT = Convert.ToString(dr["CTNALL"]);
                        if (dr["CTNNUM"] != System.DBNull.Value) Dmodel.QUANTITY = Convert.ToDecimal(dr["CTNNUM"]);
                        // Container rows here add to TEU but not to a total container count.
                        if (dr["TEU"] != System.DBNull.Value) teu += Convert.ToDecimal(dr["TEU"]);
                        list.Add(Dmodel);
                    }
                    counter++;
                }
                MsFeeUnitD7 unitd7TEUModel = new MsFeeUnitD7();
                unitd7TEUModel.SUNIT = "TEU";
                unitd7TEUModel.UNIT = "TEU";
                unitd7TEUModel.QUANTITY = teu;
                list.Add(unitd7TEUModel);
            }

            return list;
        }

        /// <summary>
        /// 获取结算对象
        /// </summary>
        /// <param name="custtype"></param>
        /// <param name="opSeae"></param>
        /// <param name="cust"></param>
        /// <returns></returns>
        public static string GetClient(string custtype, MsOpSeae opSeae, string cust)
        {
            // Any cust other than exactly "" is returned unchanged, including null. insertFee
            // calls this method only when the template's customer name is empty.
            if (cust != "") return cust;
            string gid = "";
            // Each known role copies the order's party field; an unknown role returns an empty
            // string.
            if (custtype == "CARRIER") gid = opSeae.CARRIER;
            if (custtype == "FORWARDER") gid = opSeae.FORWARDER;
            if (custtype == "YARD") gid = opSeae.YARD;
            if (custtype == "TRUCKER") gid = opSeae.TRUCKER;
            if (custtype == "CUSTOMERNAME") gid = opSeae.CUSTOMERNAME;
            if (custtype == "CUSTOMSER") gid = opSeae.CUSTOMSER;
            if (custtype == "SHIPAGENCY") gid = opSeae.SHIPAGENCY;
            return gid;
        }

        /// <summary>
        /// 获取客户付汇汇率
        /// </summary>
        /// <param name="type">费用日期类型</param>
        /// <param name="bsno">委托号</param>
        /// <param name="dbcon"></param>
        /// <returns></returns>
        public static List<MsFeeCurr> GetFeeDateCurrList(string type, string bsno, SqlConnection dbcon)
        {
            // FEEEXRATEDEF decides which order date selects the rate period. BSDATE uses opdate,
            // ACCDATE the first day of the accounting month and CREATETIME the creation time. Any
            // other value, including a missing parameter, which reads as empty, uses the current
            // time.
            string feedatetype = GetSysParamValue("FEEEXRATEDEF", dbcon);
            DateTime FEEDATE = DateTime.Now;
            if (feedatetype == "BSDATE" || feedatetype == "ACCDATE" || feedatetype == "CREATETIME")
            {
                string datetype = "shipping";
                if (feedatetype == "BSDATE")
                    datetype = "shipping";
                else if (feedatetype == "ACCDATE")
                    datetype = "account";
                else if (feedatetype == "CREATETIME")
                    datetype = "common";

                FEEDATE = GetopDate(datetype, bsno, dbcon);
            }
            List<MsFeeCurr> FeeCurrList = new List<MsFeeCurr>();

            // GetopDate returns DateTime.MinValue when the order has no date row or the chosen
            // column is NULL. In that case no period is looked up and the currency master is used
            // instead.
            if (FEEDATE != DateTime.MinValue)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("Select CURRENCYID,VALUE,CRVALUE,");
                strSql.Append("(select CodeName from code_currency where GID=currency_exchange.CURRENCYID) as CODENAME");
                strSql.Append(" from currency_exchange ");
                // The fee date is passed at midnight through FEEDATE.Date. CODENAME is looked up
                // from code_currency by the rate row's CURRENCYID, and insertFee matches rates by
                // that name.
                strSql.Append(" where STARTTIME<=@FEEDATE and ENDTIME>=@FEEDATE");

                SqlDataAdapter adapter = new SqlDataAdapter(strSql.ToString(), dbcon);
                adapter.SelectCommand.Parameters.AddWithValue("@FEEDATE", FEEDATE.Date);
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        MsFeeCurr temp = new MsFeeCurr();
                        temp.CURR = Convert.ToString(dr["CODENAME"]);
                        temp.DEFRATE = Convert.ToDecimal(dr["VALUE"]);
                        // A NULL or zero CRVALUE falls back to VALUE, so insertFee can read
                        // CRDEFRATE from any row.
                        if (dr["CRVALUE"] != System.DBNull.Value) temp.CRDEFRATE = Convert.ToDecimal(dr["CRVALUE"]);
                        if (temp.CRDEFRATE == 0) temp.CRDEFRATE = temp.DEFRATE;
                        FeeCurrList.Add(temp);
                    }
                }
            }
            // An empty period list, whether from a missing date or from no period covering it, is
            // replaced by the currency master list, which uses DEFAULTRATE for both kinds of rate.
            if (FeeCurrList.Count == 0) return GetFeeCurrList(dbcon);
            else return FeeCurrList;
        }

        /// <summary>
        /// 获取费用日期
        /// </summary>
        /// <param name="datetype"></param>
        /// <param name="bsno"></param>
        /// <param name="dbcon"></param>
        /// <returns></returns>
        public static DateTime GetopDate(string datetype, string bsno, SqlConnection dbcon)
        {
            // If several opdate rows share the BSNO, the last non-NULL value of the chosen column
            // wins. An unknown datetype returns MinValue.
            DateTime date = DateTime.MinValue;
            StringBuilder strSql = new StringBuilder();
            strSql.Append("Select accdate,opdate,createtime ");
            strSql.Append(" from opdate ");
            strSql.Append(" where bsno=@BSNO");

            SqlDataAdapter adapter = new SqlDataAdapter(strSql.ToString(), dbcon);
            adapter.SelectCommand.Parameters.AddWithValue("@BSNO", bsno ?? "");
            DataTable dt = new DataTable();
            adapter.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (datetype == "shipping")
                    {
                        if (dr["opdate"] != System.DBNull.Value) date = Convert.ToDateTime(dr["opdate"]);
                    }
                    else if (datetype == "account")
                    {
                        // accdate is read as text with "-01" appended and parsed with the current
                        // culture, so it is expected to hold a year and month; the result is the
                        // first day of that month.
                        if (dr["accdate"] != System.DBNull.Value) date = Convert.ToDateTime(Convert.ToString(dr["accdate"]) + "-01");
                    }
                    else if (datetype == "common")
                    {
                        if (dr["createtime"] != System.DBNull.Value) date = Convert.ToDateTime(dr["createtime"]);
                    }

                }
            }
            return date;
        }


        /// <summary>
        /// 获得币种列表
        /// </summary>
        /// <returns></returns>
        public static List<MsFeeCurr> GetFeeCurrList(SqlConnection dbcon)
        {
            // Lists every currency in code_currency by CODENAME, with DEFAULTRATE as both the
            // normal and the CR rate. insertFee calls this for each line that needs the fallback,
            // so the table is queried each time.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("Select GID,CODENAME,DEFAULTRATE ");
            strSql.Append(" from code_currency ");
            strSql.Append(" order by CODENAME");

            List<MsFeeCurr> FeeCurrList = new List<MsFeeCurr>();
            SqlDataAdapter adapter = new SqlDataAdapter(strSql.ToString(), dbcon);
            DataTable dt = new DataTable();
            adapter.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    MsFeeCurr temp = new MsFeeCurr();
                    temp.GID = Convert.ToString(dr["GID"]);
                    temp.CURR = Convert.ToString(dr["CODENAME"]);
                    temp.DEFRATE = Convert.ToDecimal(dr["DEFAULTRATE"]);
                    temp.CRDEFRATE = Convert.ToDecimal(dr["DEFAULTRATE"]);
                    FeeCurrList.Add(temp);
                }
            }
            return FeeCurrList;
        }


        /// <summary>
        /// 获得费用字典
        /// </summary>
        /// <returns></returns>
        public static List<FeeTypeRefModel> GetFeeTypeRefList(SqlConnection dbcon)
        {
            // Loads the whole code_fee dictionary. DEFAULTDEBIT and DEFAULTCREDIT codes 0 to 12
            // are turned into role labels in SQL, and any other code gives an empty label.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("Select FeeCode,Name,FEECODE + '-' + NAME AS CodeAndName,DEFAULTCURR,DEFAULTDEBIT,DEFAULTCREDIT,feetype,Description,DefaultUnit,FeeFRT,ISADVANCEDPAY,TAXRATE ");
            strSql.Append(",isnull(CASE DEFAULTDEBIT when 1 then '船公司' when 2 then '订舱代理' when 3 then '场站' when 4 then '车队' when 5 then '委托单位' when 6 then '报关行' when 7 then '代理' when 8 then '航空公司' when 9 then '发货人' when 10 then '收货人' when 11 then '通知人' when 12 then '船代' when 0 then '其他' end ,'')  DEFAULTDEBITREF ");
            strSql.Append(",isnull(CASE DEFAULTCREDIT when 1 then '船公司' when 2 then '订舱代理' when 3 then '场站' when 4 then '车队' when 5 then '委托单位' when 6 then '报关行' when 7 then '代理' when 8 then '航空公司' when 9 then '发货人' when 10 then '收货人' when 11 then '通知人' when 12 then '船代' when 0 then '其他' end ,'')  DEFAULTCREDITREF ");
            strSql.Append(" from code_fee ");
            strSql.Append(" order by FeeCode");

            List<FeeTypeRefModel> FeeCodeList = new List<FeeTypeRefModel>();

            SqlDataAdapter adapter = new SqlDataAdapter(strSql.ToString(), dbcon);
            DataTable dt = new DataTable();
            adapter.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    FeeTypeRefModel model = new FeeTypeRefModel();
                    model.FeeCode = Convert.ToString(dr["FeeCode"]);
                    model.Name = Convert.ToString(dr["Name"]);
                    model.DefaultCurr = Convert.ToString(dr["DEFAULTCURR"]);
                    model.Description = Convert.ToString(dr["Description"]);
                    model.CodeAndName = Convert.ToString(dr["CodeAndName"]);
                    model.DefaultDebit = Convert.ToString(dr["DEFAULTDEBIT"]);
                    model.DefaultCredit = Convert.ToString(dr["DEFAULTCREDIT"]);
                    model.DefaultDebitRef = Convert.ToString(dr["DEFAULTDEBITREF"]);
                    model.DefaultCreditRef = Convert.ToString(dr["DEFAULTCREDITREF"]);
                    model.DefaultUnit = Convert.ToString(dr["DefaultUnit"]);
                    model.FEETYPE = Convert.ToString(dr["FEETYPE"]);
                    model.FEEFRT = Convert.ToString(dr["FEEFRT"]);
                    // ISADVANCEDPAY becomes the text "1" only when it is true; false or NULL
                    // leaves the model's value.
                    if (dr["ISADVANCEDPAY"] != System.DBNull.Value)
                    {
                        if (Convert.ToBoolean(dr["ISADVANCEDPAY"])) model.ISADVANCEDPAY = "1";
                    }
                    if (dr["TAXRATE"] != System.DBNull.Value) model.TAXRATE = Convert.ToDecimal(dr["TAXRATE"]);
                    FeeCodeList.Add(model);
                }
            }

            return FeeCodeList;
        }


        /// <summary>
        /// 获得系统参数
        /// </summary>
        /// <param name="PARAMNAME"></param>
        /// <returns></returns>
        public static string GetSysParamValue(string PARAMNAME, SqlConnection dbcon)
        {
            // Returns the PARAMVALUE of the named setting, or an empty string when it is absent.
            // If several rows share the name, the last one in PARAMTYPE order wins.
            string PARAMVALUE = "";
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT ");
            strSql.Append("GID,PARAMNAME,PARAMTYPE,PARAMDESCRIPTION,PARAMVALUE,MODIFIEDUSER,MODIFIEDTIME,FIELDTYPE");
            strSql.Append(",(CASE WHEN PARAMNAME='CWSTARTUSING' THEN (SELECT TOP 1 STARTNAME FROM cw_design_startusing WHERE GID=sys_param_set.PARAMVALUE) ELSE  ");
            strSql.Append("(select top 1 DISPVALUE from sys_parameter_value where PARAMNAME=sys_param_set.PARAMNAME and PARAMVALUE=sys_param_set.PARAMVALUE) END) DISPVALUE");
            strSql.Append(" from sys_param_set  ");
            strSql.Append(" where PARAMNAME = @PARAMNAME");
            strSql.Append(" order by PARAMTYPE,PARAMNAME");

            SqlDataAdapter adapter = new SqlDataAdapter(strSql.ToString(), dbcon);
            adapter.SelectCommand.Parameters.AddWithValue("@PARAMNAME", PARAMNAME ?? "");
            DataTable dt = new DataTable();
            adapter.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    PARAMVALUE = Convert.ToString(dr["PARAMVALUE"]);
                }
            }
            return PARAMVALUE;
        }

    }
}
