/*
 * Polls a remote booking service for bookings assigned within a time window and stores each one as
 * rows in the order tables. Quartz calls Execute. It reads the window start from a text file
 * beside the application, posts the window to the configured URL, and deserializes the reply into
 * JsonHBData, JsonBook and JsonCtn. For each booking it inserts container rows, an order row and a
 * task row inside one transaction, then writes the window end back to the same file so the next
 * run starts where this one stopped. Error paths return before the file is written, so the same
 * window is requested again.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quartz;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data.SqlClient;
using log4net;
using System.Net.NetworkInformation;
using System.IO;

namespace JobCreateFee
{
    /// <summary>
    /// Each Quartz execution is one poll. The only state carried from one run to the next is the
    /// text in the time file; nothing is kept in fields between runs.
    /// </summary>
    public class JobSellelorBooking : IJob
    {
        private ILog log = LogManager.GetLogger(typeof(JobSellelorBooking));
        /// <summary>
        /// The static initializer can use CfgFileName even though it is declared later, because a
        /// const is a compile-time value. The path is resolved against the application base
        /// directory, not the working directory. The file must exist before the first run, or
        /// ReadAllText throws and the run ends in the outer catch.
        /// </summary>
        static string CfgFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CfgFileName);
        const string CfgFileName = "hairebookingstarttime.cfg";

        /// <summary>
        /// Every step runs inside the outer try. Any exception is logged and swallowed there, so
        /// the scheduler always sees the run complete normally.
        /// </summary>
        public async Task Execute(IJobExecutionContext context)
        {
            log.Debug("Execute开始");

            try
            {
                // All settings come from the job's data map as strings. The connection string,
                // URL, customer name and task employee are passed on unchanged.
                string connectString = context.JobDetail.JobDataMap.GetString("ConnectString");
                string reqUrl = context.JobDetail.JobDataMap.GetString("ReqUrl");
                string customerName = context.JobDetail.JobDataMap.GetString("CustomerName");
                string taskEmployee = context.JobDetail.JobDataMap.GetString("TaskEmployee");
                // A non-numeric value makes Convert.ToInt32 throw into the outer catch. A value of
                // 0 becomes 3 seconds, which is later multiplied to 3000 milliseconds for the
                // post.
                int requestTimeoutSeconds = Convert.ToInt32(context.JobDetail.JobDataMap.GetString("RequestTimeout"));
                if (requestTimeoutSeconds == 0) requestTimeoutSeconds = 3;

                long endTime = DataTableToJsonHelper.ConvertDateTimeToInt(System.DateTime.Now);
                JObject jParm = new JObject();
                //取得开始时间
                string timeStr = File.ReadAllText(CfgFilePath);
                Int64 beginTime = 0;
                // An empty file adds no assignBeginTime, so the request carries only an end time.
                if (!string.IsNullOrEmpty(timeStr))
                {
                    // The file holds the text written at the end of the last successful run, in
                    // the form yyyy-MM-dd HH:mm:ss. Convert.ToDateTime parses it with the current
                    // culture.
                    beginTime = DataTableToJsonHelper.ConvertDateTimeToInt(Convert.ToDateTime(timeStr));
                    jParm.Add("assignBeginTime", new JValue(beginTime * 1000));
                }
                // Formatting to whole seconds and parsing the text back drops the fractional
                // second. The end time sent here and the text saved for the next begin time
                // therefore name the same instant, and consecutive windows join with no gap or
                // overlap.
                string retTimeStr = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                Int64 retTime = DataTableToJsonHelper.ConvertDateTimeToInt(Convert.ToDateTime(retTimeStr));
                jParm.Add("assignEndTime", new JValue(retTime * 1000));

                Dictionary<string, string> dicParm = new Dictionary<string, string>();
                // notifyid reuses the window end value, so two runs in the same second send the
                // same id.
                dicParm.Add("notifyid", retTime.ToString());
                dicParm.Add("notifytime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                dicParm.Add("butype", "Json");
                dicParm.Add("source", "JF");
                // JObject.ToString produces indented multi-line JSON. Removing the CR-LF pairs
                // puts it on one line, but the indentation spaces stay inside the string.
                dicParm.Add("content", jParm.ToString().Replace("\r\n", ""));

                log.Debug(string.Format("数据上传：{0}", JsonConvert.SerializeObject(dicParm)));

                // The timeout is passed in milliseconds, so the configured seconds are multiplied
                // by 1000 (for example, 3 becomes 3000).
                string realRet = WebRequestHelper.DoPost(reqUrl, dicParm, requestTimeoutSeconds * 1000);

                log.Debug("数据返回：" + realRet);

                //反序列化JSON字符串
                var retObj = JsonConvert.DeserializeObject<JsonHBData>(realRet);
                // A reply with flag true and a data list is stored. With flag false the job logs
                // msg and returns. With flag true and null data it logs msg and still advances the
                // time file. A reply that cannot be parsed throws, or yields a null retObj whose
                // flag access throws; either way the run lands in the outer catch and the file
                // stays unchanged.
                if (retObj.flag == true && retObj.data != null)
                {
                    try
                    {
                        //写库
                        using (SqlConnection Conn = new SqlConnection(connectString))
                        {
                            Conn.Open();
                            // All inserts share one connection and one transaction. If one booking
                            // fails, nothing of the list is kept and the window is fetched again on
                            // the next run.
                            SqlTransaction tran = Conn.BeginTransaction();
                            // Bookings are processed in reply order. Each booking produces zero or
                            // more container rows, then exactly one order row and one task row,
                            // all on the same transaction.
                            foreach (JsonBook book in retObj.data)
                            {
                                // This GUID is the key that ties the rows together: it is ORDNO on
                                // the container rows, BSNO on the order row and the SEA number on
                                // the task row.
                                string tmpSeaId = System.Guid.NewGuid().ToString();

                                // A contains list that is present but empty is used as is;
                                // containerDTOS is only consulted when contains is null.
                                List<JsonCtn> tmpCntData=book.contains;
                                // The service sends containers under either name. If both are
                                // null, the booking has no container rows.
                                if(tmpCntData==null) tmpCntData=book.containerDTOS ?? new List<JsonCtn>();

                                // These three values are declared per booking, so one booking's
                                // reefer settings never carry into the next booking. They are
                                // filled by the container loop and read by the order insert.
                                string ventilate = "";
                                string temperature = "";

                                string temperatureUnit = "";
                                //必须给空字符串
                                if(string.IsNullOrEmpty(book.senderName)) book.senderName="";
                                if(string.IsNullOrEmpty(book.scope)) book.scope="";
                                if(string.IsNullOrEmpty(book.orderNo)) book.orderNo="";
                                if(string.IsNullOrEmpty(book.trustDate)) book.trustDate="";
                                if(string.IsNullOrEmpty(book.@operator)) book.@operator="";
                                if(string.IsNullOrEmpty(book.operatorPhone)) book.operatorPhone="";
                                if(string.IsNullOrEmpty(book.saleMan)) book.saleMan="";
                                if(string.IsNullOrEmpty(book.businessType)) book.businessType="";
                                if(string.IsNullOrEmpty(book.trustType)) book.trustType="";
                                if(string.IsNullOrEmpty(book.reqShipmentDate)) book.reqShipmentDate="";
                                if(string.IsNullOrEmpty(book.reqArrivalDate)) book.reqArrivalDate="";
                                if(string.IsNullOrEmpty(book.goodDeliveryDate)) book.goodDeliveryDate="";
                                if(string.IsNullOrEmpty(book.protocol)) book.protocol="";
                                if(string.IsNullOrEmpty(book.senderCode)) book.senderCode="";
                                if(string.IsNullOrEmpty(book.senderDesc)) book.senderDesc="";
                                if(string.IsNullOrEmpty(book.receiverCode)) book.receiverCode="";
                                if(string.IsNullOrEmpty(book.receiverName)) book.receiverName="";
                                if(string.IsNullOrEmpty(book.receiverDesc)) book.receiverDesc="";
                                if(string.IsNullOrEmpty(book.notifierCode)) book.notifierCode="";
                                if(string.IsNullOrEmpty(book.notifierName)) book.notifierName="";
                                if(string.IsNullOrEmpty(book.notifierDesc)) book.notifierDesc="";
                                if(string.IsNullOrEmpty(book.secondnotifierCode)) book.secondnotifierCode="";
                                if(string.IsNullOrEmpty(book.secondnotifierName)) book.secondnotifierName="";
                                if(string.IsNullOrEmpty(book.secondnotifierDesc)) book.secondnotifierDesc="";
                                if(string.IsNullOrEmpty(book.secondNotifierCode)) book.secondNotifierCode="";
                                if(string.IsNullOrEmpty(book.secondNotifierName)) book.secondNotifierName="";
                                if(string.IsNullOrEmpty(book.secondNotifierDesc)) book.secondNotifierDesc="";
                                if(string.IsNullOrEmpty(book.loadingPortCode)) book.loadingPortCode="";
                                if(string.IsNullOrEmpty(book.loadingPort)) book.loadingPort="";
                                if(string.IsNullOrEmpty(book.loadingPortWcode)) book.loadingPortWcode="";
                                if(string.IsNullOrEmpty(book.dischargePortCode)) book.dischargePortCode="";
                                if(string.IsNullOrEmpty(book.dischargePort)) book.dischargePort="";
                                if(string.IsNullOrEmpty(book.dischargePortWcode)) book.dischargePortWcode="";
                                if(string.IsNullOrEmpty(book.transPortCode)) book.transPortCode="";
                                if(string.IsNullOrEmpty(book.transPort)) book.transPort="";
                                if(string.IsNullOrEmpty(book.transPortWcode)) book.transPortWcode="";
                                if(string.IsNullOrEmpty(book.loadPlace)) book.loadPlace="";
                                if(string.IsNullOrEmpty(book.deliveryPlace)) book.deliveryPlace="";
                                if(string.IsNullOrEmpty(book.shipCompanyCode)) book.shipCompanyCode="";
                                if(string.IsNullOrEmpty(book.shipCompany)) book.shipCompany="";
                                if(string.IsNullOrEmpty(book.shipName)) book.shipName="";
                                if(string.IsNullOrEmpty(book.voyageNum)) book.voyageNum="";
                                if(string.IsNullOrEmpty(book.transClause)) book.transClause="";
                                if(string.IsNullOrEmpty(book.freightClause)) book.freightClause="";
                                if(string.IsNullOrEmpty(book.priceClause)) book.priceClause="";
                                if(string.IsNullOrEmpty(book.signType)) book.signType="";
                                if(string.IsNullOrEmpty(book.goodsNum)) book.goodsNum="";
                                if(string.IsNullOrEmpty(book.goodUnit)) book.goodUnit="";
                                // Weight and volume default to "0" rather than "". They feed the
                                // KGS and CBM parameters and the text forms, where a missing value
                                // becomes "0KGS" and "0CBM".
                                if(string.IsNullOrEmpty(book.grossWeight)) book.grossWeight="0";
                                if(string.IsNullOrEmpty(book.volume)) book.volume="0";
                                if(string.IsNullOrEmpty(book.productName)) book.productName="";
                                if(string.IsNullOrEmpty(book.goodsType)) book.goodsType="";
                                if(string.IsNullOrEmpty(book.shipMarks)) book.shipMarks="";
                                if(string.IsNullOrEmpty(book.goodsDesc)) book.goodsDesc="";
                                if(string.IsNullOrEmpty(book.bookingComment)) book.bookingComment="";
                                if(string.IsNullOrEmpty(book.airLine)) book.airLine="";

                                //保存子数据
                                foreach (JsonCtn ctn in tmpCntData)
                                {
                                    // Only CTN_ID, ORDNO, CTNALL, CTNNUM and KGS take parameter
                                    // values. Every other column receives a literal empty string
                                    // or 0.
                                    string ctnSql = "insert into op_seaeorderctn (CTN_ID,ORDNO,CTNALL,CTNNUM,REMARK,KINDPKGS,PKGS,KGS,CBM,GOODSNAME,HSCODE,CNTRNO,SEALNO)";
                                    string tmpGroWeight="0";
                                    // Only null becomes "0". An empty string is passed through as
                                    // "".
                                    if(ctn.grossWeight!=null) tmpGroWeight=ctn.grossWeight;
                                    string ctnSqlVal = " values (@ctnId,@ordNo,@ctnAll,@ctnNum,'','',0,@kgs,0,'','','','')";
                                    string realCtnSql = ctnSql + ctnSqlVal;
                                    SqlCommand ctnComm = new SqlCommand(realCtnSql, Conn);
                                    ctnComm.Transaction = tran;
                                    ctnComm.Parameters.AddWithValue("@ctnId", System.Guid.NewGuid().ToString());
                                    ctnComm.Parameters.AddWithValue("@ordNo", tmpSeaId);
                                    // A missing box type is stored as "" and a missing quantity as NULL.
                                    ctnComm.Parameters.AddWithValue("@ctnAll", ctn.boxType ?? "");
                                    ctnComm.Parameters.AddWithValue("@ctnNum", (object)ctn.boxQuantity ?? DBNull.Value);
                                    ctnComm.Parameters.AddWithValue("@kgs", tmpGroWeight);
                                    ctnComm.ExecuteNonQuery();

                                    // Every container overwrites ventilate and temperature. The
                                    // order row therefore gets the last container's values, and an
                                    // empty value on the last container resets them to "".
                                    ventilate = ctn.ventilate;
                                    if (string.IsNullOrEmpty(ventilate)) ventilate = "";

                                    temperature = ctn.temperature;
                                    if (string.IsNullOrEmpty(temperature)) temperature = "";

                                    // Any unit other than CEL or FAH leaves temperatureUnit unchanged. It
                                    // keeps the value from an earlier container, or stays "" if
                                    // none matched.
                                    if (ctn.temperatureUnit == "CEL") temperatureUnit = "C";
                                    if (ctn.temperatureUnit == "FAH") temperatureUnit = "F";
                                }
                                //保存主数据
                                string orderSql = "insert into op_seaeorder (BSNO,ORSTATUS,BSDATE,MBLNO,CUSTOMERNAME,SHIPPER,CONSIGNEE,NOTIFYPARTY,CARRIER,VESSEL,VOYNO,ETD,PlACERECEIPT,PORTLOADID,PORTLOAD,PORTDISCHARGEID,PORTDISCHARGE,PLACEDELIVERYID,PLACEDELIVERY,DESTINATIONID,DESTINATION,NOBILL,ISSUETYPE,ISSUEDATE,ISSUEPLACE,BLFRT,PREPARDAT,PAYABLEAT,SERVICE,MARKS,NOPKGS,DESCRIPTION,GOODSNAME,GROSSWEIGHT,MEASUREMENT,PKGS,KINDPKGS,KGS,CBM,TOTALNO,CNTRTOTAL,INPUTBY,INVNO,CARGOID,DCLASS,DUNNO,REEFERF,TEMPID,TEMPSET,TEMPMAX,TEMPMIN,CUSTOMSNUM,REMARK,DPAGE,DLABEL,LANE,SERVICECONTRACTNO,CUSTNO,CUSTATTN,CUSTTEL,BLTYPE)";
                                // goodsType "01" maps to R, "02" maps to D, and anything else,
                                // including the "" set above, maps to S.
                                string tmpType = "S";
                                if (book.goodsType == "01") tmpType = "R";
                                if (book.goodsType == "02") tmpType = "D";


                                string reqShipmentDate = "";
                                if (!string.IsNullOrEmpty(book.reqShipmentDate))
                                {
                                    // The date arrives as a number in text and is converted with
                                    // long.Parse and GetDateTime. Text that is not a number throws
                                    // FormatException inside the inner try, which discards the
                                    // whole batch and leaves the time file unchanged.
                                    reqShipmentDate = DataTableToJsonHelper.GetDateTime(long.Parse(book.reqShipmentDate)).ToString("yyyy-MM-dd");
                                }
                                string trustDate = "";
                                if (!string.IsNullOrEmpty(book.trustDate))
                                {
                                    trustDate = DataTableToJsonHelper.GetDateTime(long.Parse(book.trustDate)).ToString("yyyy-MM-dd");
                                }

                                // Values match the column list by position, with literals filling
                                // the columns this job does not supply. Adding or removing a
                                // column means editing both strings at the same position.
                                string orderSqlVal = " values (@bsno,@orStatus,@bsDate,'',@customerName,@shipper,@consignee,@notifyParty,@carrier,@vessel,@voyNo,@etd,@placeReceipt,@portLoadId,@portLoad,@portDischargeId,@portDischarge,'',@placeDelivery,@destinationId,@destination,'','','','',@blFrt,'','',@service,@marks,@noPkgs,@description,@goodsName,@grossWeightText,@measurement,@pkgs,@kindPkgs,@kgs,@cbm,'','','','',@cargoId,'','',@reeferF,@tempId,@tempSet,'','',0,@remark,'','',@lane,@serviceContractNo,@custNo,@custAttn,@custTel,'')";
                                string realOrderSql = orderSql + orderSqlVal;
                                SqlCommand orderComm = new SqlCommand(realOrderSql, Conn);
                                orderComm.Transaction = tran;
                                orderComm.Parameters.AddWithValue("@bsno", tmpSeaId);
                                orderComm.Parameters.AddWithValue("@orStatus", book.scope);
                                orderComm.Parameters.AddWithValue("@bsDate", trustDate);
                                orderComm.Parameters.AddWithValue("@customerName", customerName);
                                // Name and description are joined with Environment.NewLine. When
                                // both are empty, the stored value is just the newline.
                                orderComm.Parameters.AddWithValue("@shipper", book.senderName + System.Environment.NewLine + book.senderDesc);
                                orderComm.Parameters.AddWithValue("@consignee", book.receiverName + System.Environment.NewLine + book.receiverDesc);
                                orderComm.Parameters.AddWithValue("@notifyParty", book.notifierName + System.Environment.NewLine + book.notifierDesc);
                                orderComm.Parameters.AddWithValue("@carrier", book.shipCompany);
                                orderComm.Parameters.AddWithValue("@vessel", book.shipName);
                                orderComm.Parameters.AddWithValue("@voyNo", book.voyageNum);
                                orderComm.Parameters.AddWithValue("@etd", reqShipmentDate);
                                orderComm.Parameters.AddWithValue("@placeReceipt", book.loadPlace);
                                orderComm.Parameters.AddWithValue("@portLoadId", book.loadingPortWcode);
                                orderComm.Parameters.AddWithValue("@portLoad", book.loadingPort);
                                orderComm.Parameters.AddWithValue("@portDischargeId", book.dischargePortWcode);
                                orderComm.Parameters.AddWithValue("@portDischarge", book.dischargePort);
                                orderComm.Parameters.AddWithValue("@placeDelivery", book.deliveryPlace);
                                // Destination reuses the discharge port code and name already sent
                                // for PORTDISCHARGEID and PORTDISCHARGE.
                                orderComm.Parameters.AddWithValue("@destinationId", book.dischargePortWcode);
                                orderComm.Parameters.AddWithValue("@destination", book.dischargePort);
                                orderComm.Parameters.AddWithValue("@blFrt", book.freightClause);
                                orderComm.Parameters.AddWithValue("@service", book.transClause);
                                orderComm.Parameters.AddWithValue("@marks", book.shipMarks);
                                // Count and unit are joined with no separator: "10" and "CTNS"
                                // become "10CTNS".
                                orderComm.Parameters.AddWithValue("@noPkgs", book.goodsNum + book.goodUnit);
                                orderComm.Parameters.AddWithValue("@description", book.goodsDesc);
                                orderComm.Parameters.AddWithValue("@goodsName", book.productName);
                                // A weight of "1200" is stored as "1200KGS" here and as "1200" in
                                // KGS.
                                orderComm.Parameters.AddWithValue("@grossWeightText", book.grossWeight + "KGS");
                                orderComm.Parameters.AddWithValue("@measurement", book.volume + "CBM");
                                orderComm.Parameters.AddWithValue("@pkgs", book.goodsNum);
                                orderComm.Parameters.AddWithValue("@kindPkgs", book.goodUnit);
                                orderComm.Parameters.AddWithValue("@kgs", book.grossWeight);
                                orderComm.Parameters.AddWithValue("@cbm", book.volume);
                                orderComm.Parameters.AddWithValue("@cargoId", tmpType);
                                // These three values come from the last container processed above,
                                // or stay "" when the booking has no containers.
                                orderComm.Parameters.AddWithValue("@reeferF", ventilate);
                                orderComm.Parameters.AddWithValue("@tempId", temperatureUnit);
                                orderComm.Parameters.AddWithValue("@tempSet", temperature);
                                orderComm.Parameters.AddWithValue("@remark", book.bookingComment);
                                orderComm.Parameters.AddWithValue("@lane", book.airLine);
                                orderComm.Parameters.AddWithValue("@serviceContractNo", book.protocol);
                                orderComm.Parameters.AddWithValue("@custNo", book.orderNo);
                                orderComm.Parameters.AddWithValue("@custAttn", book.@operator);
                                orderComm.Parameters.AddWithValue("@custTel", book.operatorPhone);
                                orderComm.ExecuteNonQuery();

                                //记录任务
                                string taskSql = " INSERT INTO  [t_op_task] ([任务编号],[上级任务号],[任务类型],[任务来源],[任务状态],[任务说明],[发起人],[录入日期],[任务开始时间],[完成方式],[完成时间],[KPI值],[提单号],[文件编号],[邮件编号],[电子档案路径],[是否公共],[任务相关人员],[SEA编号]) select newid(),null,'EDI订舱','FTP','未开始',@taskDesc,'DEMO-SA',GETDATE(),GETDATE(),'手动',NULL,0,'',null,null,null,0,@taskEmployee,@seaId ";
                                SqlCommand taskComm = new SqlCommand(taskSql, Conn);
                                taskComm.Transaction = tran;
                                // The description is a fixed label followed by the discharge port
                                // name.
                                taskComm.Parameters.AddWithValue("@taskDesc", "客户订舱:" + book.dischargePort);
                                // A null TaskEmployee setting is stored as an empty string.
                                taskComm.Parameters.AddWithValue("@taskEmployee", taskEmployee ?? "");
                                taskComm.Parameters.AddWithValue("@seaId", tmpSeaId);
                                taskComm.ExecuteNonQuery();
                            }
                            // Commit runs only after every booking has been inserted. An exception
                            // anywhere earlier skips it, and disposing the connection discards the
                            // open transaction.
                            tran.Commit();
                            Conn.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        // Only the message is logged. The time file is left as it was, so the
                        // same window is fetched again.
                        log.Debug("记录插入错误：" + e.Message);
                        return;
                    }
                }
                else
                {
                    // With flag false the method returns here. With flag true and no data it
                    // continues and moves the window forward.
                    log.Debug("数据返回信息：" + retObj.msg);
                    // An error reply stores nothing, so the time file is left as it was.
                    if (!retObj.flag) return;
                }

                //写入时间，供下次取值
                File.WriteAllText(CfgFilePath, retTimeStr);
            }
            catch (Exception ex)
            {
                // This catch covers reading settings and the time file, the HTTP post,
                // deserialization and writing the file. It logs the message and stack trace and
                // does not rethrow. Because the file was not rewritten, the next run asks for the
                // same window again.
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }
        }
    }

    /// <summary>
    /// Top-level reply shape. Newtonsoft matches JSON names to these properties without regard to
    /// case. Execute reads flag, data and msg.
    /// </summary>
    public class JsonHBData
    {
        public bool flag { get; set; }
        public List<JsonBook> data { get; set; }
        public string msg { get; set; }
        public string code { get; set; }
    }
    /// <summary>
    /// Every booking field is a string, including dates sent as numbers and weights. Fields missing
    /// from the JSON stay null until Execute replaces them with "" or "0".
    /// </summary>
    public class JsonBook
    {
        public string scope { get; set; }
        public string orderNo { get; set; }
        public string trustDate { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword operator be used as a property name; the JSON name is
        /// "operator".
        /// </summary>
        public string @operator { get; set; }
        public string operatorPhone { get; set; }
        public string saleMan { get; set; }
        public string businessType { get; set; }
        public string trustType { get; set; }
        /// <summary>
        /// reqShipmentDate and trustDate hold numeric text that Execute passes through long.Parse
        /// before GetDateTime.
        /// </summary>
        public string reqShipmentDate { get; set; }
        public string reqArrivalDate { get; set; }
        public string goodDeliveryDate { get; set; }
        public string protocol { get; set; }
        public string senderCode { get; set; }
        public string senderName { get; set; }
        public string senderDesc { get; set; }
        public string receiverCode { get; set; }
        public string receiverName { get; set; }
        public string receiverDesc { get; set; }
        public string notifierCode { get; set; }
        public string notifierName { get; set; }
        public string notifierDesc { get; set; }
        public string secondnotifierCode { get; set; }
        public string secondnotifierName { get; set; }
        public string secondnotifierDesc { get; set; }
        public string secondNotifierCode { get; set; }
        public string secondNotifierName { get; set; }
        public string secondNotifierDesc { get; set; }
        public string loadingPortCode { get; set; }
        public string loadingPort { get; set; }
        public string loadingPortWcode { get; set; }
        public string dischargePortCode { get; set; }
        public string dischargePort { get; set; }
        public string dischargePortWcode { get; set; }
        public string transPortCode { get; set; }
        public string transPort { get; set; }
        public string transPortWcode { get; set; }
        public string loadPlace { get; set; }
        public string deliveryPlace { get; set; }
        public string country { get; set; }
        public string airLine { get; set; }
        public string shipCompanyCode { get; set; }
        public string shipCompany { get; set; }
        public string shipName { get; set; }
        public string voyageNum { get; set; }
        public string transClause { get; set; }
        public string freightClause { get; set; }
        public string priceClause { get; set; }
        public string signType { get; set; }
        public string goodsNum { get; set; }
        public string goodUnit { get; set; }
        public string grossWeight { get; set; }
        public string volume { get; set; }
        public string productName { get; set; }
        public string goodsType { get; set; }
        public string shipMarks { get; set; }
        public string goodsDesc { get; set; }
        public string bookingComment { get; set; }
        /// <summary>
        /// Container lists can arrive under contains or under containerDTOS. Execute prefers
        /// contains when it is not null.
        /// </summary>
        public List<JsonCtn> contains { get; set; }
        public List<JsonCtn> containerDTOS { get; set; }
    }

    /// <summary>
    /// One container entry inside a booking. All values are strings exactly as the service sends
    /// them.
    /// </summary>
    public class JsonCtn
    {
        public string itemNo { get; set; }
        public string boxType { get; set; }
        /// <summary>
        /// The quantity is stored in CTNNUM exactly as sent, or as NULL when absent.
        /// </summary>
        public string boxQuantity { get; set; }
        public string grossWeight { get; set; }
        public string grossWeightUnit { get; set; }
        public string temperature { get; set; }
        /// <summary>
        /// Only the exact values "CEL" and "FAH" are recognized; they become "C" and "F" on the
        /// order row.
        /// </summary>
        public string temperatureUnit { get; set; }
        public string ventilate { get; set; }
        public string ventilateUnit { get; set; }
        public string humidity { get; set; }
        public string humidityUnit { get; set; }
    }
}
