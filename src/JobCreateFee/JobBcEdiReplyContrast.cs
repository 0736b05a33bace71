/*
 * Reads every file in the folder named by the "BcPath" job setting as an EDIFACT-style booking
 * reply, splits it into segments, and collects the B/L reference, discharge and destination port
 * codes, temperature, container type and quantity pairs, and the BGM function code. For an "AP"
 * reply with a B/L number, GetOPSEAE loads the matching order and its container totals through
 * QuerySql, and the two sides are compared. Any differences become one mail row through
 * GetMailSmtp and SaveMail. Each file handled without an exception is then moved into BcTmp under
 * the application folder, replacing any file of the same name.
 */
using Newtonsoft.Json;
using Quartz;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace JobCreateFee
{
    /// <summary>
    /// 确认订舱定时器
    /// </summary>
    public class JobBcEdiReplyContrast : IJob
    {
        log4net.ILog log = log4net.LogManager.GetLogger(typeof(JobBcEdiReplyContrast));
        /// <summary>
        /// One try wraps the whole folder scan, so an exception on any file ends this run. Files
        /// not yet reached stay in BcPath and are read again on the next trigger, and the error is
        /// only logged.
        /// </summary>
        public async Task Execute(IJobExecutionContext context)
        {
            log.Debug("Execute开始");
            try
            {
                string CargosqlStr = context.JobDetail.JobDataMap.GetString("ConnectString");
                string path = context.JobDetail.JobDataMap.GetString("BcPath");

                // BcTmp is the archive for handled files; it is created on first use so the
                // File.Copy calls below have a target.
                string bcdirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BcTmp");
                if (!System.IO.Directory.Exists(bcdirectory))
                {
                    System.IO.Directory.CreateDirectory(bcdirectory);
                }

                // Only files directly inside BcPath are taken, not subfolders; an empty folder
                // ends the run with nothing done.
                string[] files = System.IO.Directory.GetFiles(path);
                if (files.Length > 0)
                {
                    foreach (var filestr in files)
                    {
                        FileInfo finfo = new FileInfo(filestr);
                        string file = File.ReadAllText(filestr);
                        // Segments are split on each apostrophe that is not released by "?"
                        // (an even run of "?" before it releases only itself).
                        string[] row = Regex.Split(file, @"(?<=(?:^|[^?])(?:\?\?)*)'");
                        // These values are reset for each file, so nothing carries over from one
                        // reply to the next; where RFF+BN, TMP or BGM repeats, the last one read
                        // wins.
                        string MBLNO = "";
                        string Dischargeportcode = "";
                        string Dischargeportname = "";
                        string Destinationcode = "";
                        string Destinationname = "";
                        string TMPstr = "";
                        string CTNTYPE = "";
                        // Despite its name, EQDNUM counts the LOC+11 segments seen so far; it
                        // decides whether a port is the first one (discharge) or a later one
                        // (destination).
                        int EQDNUM = 0;
                        string MessageFunctionCode = "";
                        log.Debug("文件名" + finfo.Name);
                        List<JsonCtn> Containerlist = new List<JsonCtn>();
                        foreach (var segment in row)
                        {
                            if (string.IsNullOrEmpty(segment))
                            {
                                continue;
                            }
                            string strtype = "";
                            // strtype is the segment tag; a segment shorter than three characters
                            // gets an empty tag and matches none of the cases below.
                            if (segment.Length >= 3)
                                strtype = segment.Substring(0, 3);
                            if (strtype == "RFF")
                            {
                                // Example: "RFF+BN:ABC123" gives rff "BN:ABC123", rff1 "BN" and
                                // rff2 "ABC123"; only the BN qualifier sets MBLNO.
                                string rff = GetPosStringplus(segment, 2);
                                string rff1 = GetPosString(rff, 1); //group No.3  B/L Reference No.
                                string rff2 = GetPosString(rff, 2);
                                if (rff1 == "BN")
                                {
                                    MBLNO = rff2;
                                }
                            }
                            if (strtype == "LOC")
                            {
                                // Example: "LOC+11+FRLEH:139:6:LE HAVRE" gives loc1 "11" and loc2
                                // "FRLEH:139:6:LE HAVRE", so the code is "FRLEH" and the name is
                                // the fourth component, "LE HAVRE". Qualifiers other than 11 are
                                // ignored.
                                string loc1 = GetPosStringplus(segment, 2); //group No.7. Place/Location Qualifier
                                string loc2 = GetPosStringplus(segment, 3);
                                switch (loc1)
                                {
                                    case "11":
                                        string Dischargeportcode_ = GetPosString(loc2, 1); //第三部分,港口代码:资料元3227,group No.8  Code list identification codes
                                        string Dischargeportname_ = GetPosString(loc2, 4); //资料元3228
                                        // With two LOC+11 segments, first A then B, the discharge
                                        // port stays A and the destination becomes B; with only
                                        // one, both hold the same port.
                                        if (EQDNUM == 0)
                                        {
                                            Dischargeportcode = Dischargeportcode_;
                                            Dischargeportname = Dischargeportname_;
                                            Destinationcode = Dischargeportcode_;
                                            Destinationname = Dischargeportname_;
                                        }
                                        else
                                        {
                                            Destinationcode = Dischargeportcode_;
                                            Destinationname = Dischargeportname_;
                                        }

                                        EQDNUM++;
                                        break;
                                }
                            }
                            if (strtype == "TMP")
                            {
                                // Example: "TMP+2+-18:CEL" takes the third element "-18:CEL" and
                                // keeps its first component "-18"; without a TMP segment the value
                                // stays empty.
                                TMPstr = GetPosString(GetPosStringplus(segment, 3), 1);
                            }
                            if (strtype == "EQD")
                            {
                                // Example: "EQD+CN++45G1" yields "45G1" from the fourth element;
                                // the type is held until the next EQD and applied to every EQN
                                // read in between.
                                CTNTYPE = GetPosStringplus(segment, 4); //group No.15  Container size and type identification
                            }
                            if (strtype == "EQN")
                            {
                                // Each EQN adds one entry paired with the latest EQD type and
                                // keeps the whole second element as text; an EQN before any EQD
                                // gets an empty type.
                                var Ctn_NUM = GetPosStringplus(segment, 2); //Equipment quantity资料元6350
                                JsonCtn newctn = new JsonCtn();
                                newctn.CTNTYPE = CTNTYPE;
                                newctn.CTNNUM = Ctn_NUM;
                                Containerlist.Add(newctn);
                            }
                            if (strtype == "BGM")
                            {
                                // The fifth element of BGM is the function code tested below; only
                                // "AP" leads to a comparison.
                                MessageFunctionCode = GetPosStringplus(segment, 5);
                            }
                        }

                        // Replies that are not "AP", or that carry no B/L number, skip the
                        // database entirely and are only archived in the else branch.
                        if (!string.IsNullOrEmpty(MBLNO) && MessageFunctionCode == "AP")
                        {
                            log.Debug("提单号：" + MBLNO);
                            // An empty BSNO means no order matched; in that case no mail is
                            // written, but the file is still archived.
                            var opseaejson = GetOPSEAE(CargosqlStr, MBLNO);//查出提单
                            if (opseaejson != null && !string.IsNullOrEmpty(opseaejson.BSNO))
                            {
                                bool ISBEUPDATE = false;//对比标识
                                //港口只对比代码
                                string bodystr = "";
                                //具体比较
                                if (opseaejson.CTNLIST != null && opseaejson.CTNLIST.Count > 0 && Containerlist != null && Containerlist.Count > 0)
                                {
                                    foreach (JsonCtn ctn in opseaejson.CTNLIST)
                                    {
                                        bool isfind = false;
                                        Containerlist.ForEach(i =>
                                        {
                                            if (i.CTNTYPE == ctn.CTNTYPE)
                                            {
                                                if (i.CTNNUM != ctn.CTNNUM)
                                                {
                                                    ISBEUPDATE = true;
                                                    bodystr += "\r\n" + "集装箱不一致:" + ctn.CTNTYPE + "*" + ctn.CTNNUM + "----" + i.CTNTYPE + "*" + i.CTNNUM;
                                                }
                                                isfind = true;
                                            }
                                        });
                                        // An order type with no EDI entry of that type is reported
                                        // with nothing after the dashes.
                                        if (!isfind)
                                        {
                                            bodystr += "\r\n" + "集装箱不一致:" + ctn.CTNTYPE + "*" + ctn.CTNNUM + "----";
                                            ISBEUPDATE = true;
                                        }
                                    }
                                }
                                else
                                {
                                    bodystr += "\r\n" + "集装箱不一致";
                                    ISBEUPDATE = true;
                                }

                                if (opseaejson.PORTDISCHARGID != Dischargeportcode)
                                {
                                    bodystr += "\r\n" + "卸货港代码不一致:" + opseaejson.PORTDISCHARGID + "----" + Dischargeportcode;
                                    ISBEUPDATE = true;
                                }
                                if (opseaejson.DESTINATIONID != Destinationcode)
                                {
                                    bodystr += "\r\n" + "目的地代码不一致:" + opseaejson.DESTINATIONID + "----" + Destinationcode;
                                    ISBEUPDATE = true;
                                }
                                // The order temperature is read with isnull(...,'') and TMPstr
                                // starts empty, so an order without a set temperature matches a
                                // reply without a TMP segment.
                                if (opseaejson.TMPSTR != TMPstr)
                                {
                                    bodystr += "\r\n" + "温度不一致:" + opseaejson.TMPSTR + "----" + TMPstr;
                                    ISBEUPDATE = true;
                                }

                                if (ISBEUPDATE)//发邮件
                                {
                                    // Without an SmtpID this takes the GID of whichever row of
                                    // Mail_Send_Smtp comes first, or an empty string if the table
                                    // is empty.
                                    string mailGId = GetMailSmtp(CargosqlStr);
                                    // The mail goes to the operator address looked up in
                                    // GetOPSEAE, which is an empty string when none was found, and
                                    // one body carries every difference line.
                                    SaveMail(CargosqlStr, opseaejson.EMAIL, "CMA订舱信息不一致:" + MBLNO, bodystr, mailGId);
                                }
                            }
                            // Deleting, copying and then deleting again acts as a move that
                            // overwrites an older archived file of the same name; File.Copy
                            // without overwrite would throw if the target were still there.
                            if (File.Exists(Path.Combine(bcdirectory, finfo.Name)))
                            {
                                File.Delete(Path.Combine(bcdirectory, finfo.Name));
                            }
                            File.Copy(filestr, Path.Combine(bcdirectory, finfo.Name));
                            File.Delete(filestr);
                        }
                        else
                        {
                            // Unmatched replies are archived the same way, so they are not read
                            // again on the next run.
                            if (File.Exists(Path.Combine(bcdirectory, finfo.Name)))
                            {
                                File.Delete(Path.Combine(bcdirectory, finfo.Name));
                            }
                            File.Copy(filestr, Path.Combine(bcdirectory, finfo.Name));
                            File.Delete(filestr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; Execute still completes normally for the scheduler.
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Holds one order header from t_op_seae plus its container totals; GetOPSEAE fills it and
        /// Execute compares it field by field.
        /// </summary>
        public class JsonOpSeae
        {
            public string BSNO { get; set; }

            public string MBLNO { get; set; }

            public string EMAIL { get; set; }

            public string PORTDISCHARGID { get; set; }//卸货港ID

            public string PORTDISCHARG { get; set; }//卸货港

            public string TMPSTR { get; set; }//温度

            public string DESTINATIONID { get; set; }//目的地ID

            public string DESTINATION { get; set; }//目的地
            public List<JsonCtn> CTNLIST { get; set; }
        }
        /// <summary>
        /// Holds one container line: an EDI size and type code with its count kept as text. It is
        /// built both from EQD/EQN segments and from grouped t_op_ctn rows.
        /// </summary>
        public class JsonCtn
        {
            public string CTNTYPE { get; set; }

            public string CTNNUM { get; set; }
        }

        /// <summary>
        /// Finds the order by its master B/L number. Returns an empty object when no row matches.
        /// </summary>
        public static JsonOpSeae GetOPSEAE(string connStr, string MBLNO)
        {
            JsonOpSeae opseae = new JsonOpSeae();
            // top 1 limits the result to at most one order per B/L number. The operator's email is
            // looked up by name in t_sys_employee and becomes '' when no employee matches.
            string sql = " select top 1 主提单号,编号,卸货港,卸货代码,目的地,目的地代码,isnull(设置温度,'') 设置温度,isnull((select top 1 邮箱 from t_sys_employee where 姓名=t_op_seae.操作员),'') 邮箱 from " +
                " t_op_seae where 主提单号=@MBLNO ";
            DataTable dt = QuerySql(connStr, sql, new SqlParameter("@MBLNO", MBLNO ?? ""));
            if (dt.Rows.Count >= 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    opseae.PORTDISCHARG = row["卸货港"].ToString();
                    opseae.PORTDISCHARGID = row["卸货代码"].ToString();
                    opseae.TMPSTR = row["设置温度"].ToString();
                    opseae.BSNO = row["编号"].ToString();
                    opseae.EMAIL = row["邮箱"].ToString();
                    opseae.DESTINATION = row["目的地"].ToString();
                    opseae.DESTINATIONID = row["目的地代码"].ToString();
                    // Quantities are summed per EDI code, so two order lines mapping to the same
                    // code, say with quantities 1 and 2, give one entry holding their sum; that
                    // sum is what the EDI count is compared against.
                    sql = " select t_code_ctn.EDI代码,sum(t_op_ctn.数量) 数量 from t_op_ctn INNER JOIN t_code_ctn ON t_op_ctn.代码 = t_code_ctn.代码 where t_op_ctn.编号=@BSNO GROUP BY t_code_ctn.EDI代码 ";
                    List<JsonCtn> ctnlist = new List<JsonCtn>();
                    DataTable ctntable = QuerySql(connStr, sql, new SqlParameter("@BSNO", opseae.BSNO));
                    if (ctntable.Rows.Count >= 0)
                    {
                        foreach (DataRow rowctn in ctntable.Rows)
                        {
                            JsonCtn newctn = new JsonCtn();
                            newctn.CTNTYPE = rowctn["EDI代码"].ToString();
                            newctn.CTNNUM = rowctn["数量"].ToString();
                            ctnlist.Add(newctn);
                        }
                    }
                    opseae.CTNLIST = ctnlist;
                }
            }
            return opseae;
        }

        /// <summary>
        /// SqlDataAdapter.Fill opens the connection when it is closed and closes it again
        /// afterwards, so only the connection string is needed here.
        /// </summary>
        public static DataTable QuerySql(string connStr, string condition)
        {
            SqlConnection con = new SqlConnection(connStr);

            SqlDataAdapter da = new SqlDataAdapter(condition, con);
            DataTable dt = new DataTable();
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Works like the other overload but also binds the given parameters to the select command.
        /// </summary>
        private static DataTable QuerySql(string connStr, string condition, params SqlParameter[] parameters)
        {
            SqlConnection con = new SqlConnection(connStr);

            SqlDataAdapter da = new SqlDataAdapter(condition, con);
            da.SelectCommand.Parameters.AddRange(parameters);
            DataTable dt = new DataTable();
            da.Fill(dt);
            return dt;
        }

        public static string GetMailSmtp(string connStr, string SmtpID = "")
        {
            string rstr = "";
            string sql = " select * from Mail_Send_Smtp ";
            if (SmtpID != "")
                sql += " WHERE GID=@GID";
            DataTable dttab = QuerySql(connStr, sql, new SqlParameter("@GID", SmtpID ?? ""));
            if (dttab.Rows.Count > 0)
            {
                rstr = dttab.Rows[0]["GID"].ToString();
            }
            return rstr;
        }

        /// <summary>
        /// Opens its own connection, runs one non-query and returns the affected row count.
        /// </summary>
        public static int ExecSql(string connStr, string SqlStr)
        {
            SqlConnection mySqlConnection = null;
            SqlCommand myCommand = new SqlCommand();
            mySqlConnection = new SqlConnection(connStr);
            mySqlConnection.Open();
            myCommand.CommandText = SqlStr;
            myCommand.Connection = mySqlConnection;
            myCommand.CommandType = CommandType.Text;
            int result = myCommand.ExecuteNonQuery();
            mySqlConnection.Close();
            return result;
        }

        /// <summary>
        /// This is the parameterised form used by SaveMail; the using block disposes the connection
        /// even if ExecuteNonQuery throws.
        /// </summary>
        private static int ExecSql(string connStr, string SqlStr, params SqlParameter[] parameters)
        {
            SqlConnection mySqlConnection = null;
            SqlCommand myCommand = new SqlCommand();
            using (mySqlConnection = new SqlConnection(connStr))
            {
                mySqlConnection.Open();
                myCommand.CommandText = SqlStr;
                myCommand.Connection = mySqlConnection;
                myCommand.CommandType = CommandType.Text;
                myCommand.Parameters.AddRange(parameters);
                int result = myCommand.ExecuteNonQuery();
                mySqlConnection.Close();
                return result;
            }
        }

        /// <summary>
        /// Inserts one Mail_Send row with a new GUID, status 'Create', TryCount 0, the current
        /// server time, and empty Sender and ShowName; null arguments are stored as empty strings.
        /// Returns the affected row count.
        /// </summary>
        public static int SaveMail(string connStr, string sendto, string title, string body, string smtpid)
        {
            string sql = @" INSERT INTO  [Mail_Send] ([GID],[SendTo],[Title],[Body],[SendStatus],[TryCount],[CreateTime],[SmtpConfig],[Sender],[ShowName]) " +
                   " select newid(),@SendTo,@Title,@Body,'Create',0,GETDATE(),@SmtpConfig,'','' ";
            return ExecSql(connStr, sql,
                new SqlParameter("@SendTo", sendto ?? ""),
                new SqlParameter("@Title", title ?? ""),
                new SqlParameter("@Body", body ?? ""),
                new SqlParameter("@SmtpConfig", smtpid ?? ""));
        }



        /// <summary>
        /// 截取str 以+  第pos段 的字符
        /// </summary>
        /// <param name="str"></param>
        /// <param name="pos">从1开始</param>
        /// <returns></returns>
        public static string GetPosStringplus(string str, int pos, bool isnum = false)
        {
            string rtr = "";
            if (isnum) rtr = "0";
            int idx = 0;
            if (str.IndexOf("+") == -1)
                return rtr;
            // Released characters are unescaped first, and a released '+' is parked as the
            // placeholder "し" so it is not taken as a separator; the final Replace turns it back
            // into '+'.
            str = str.Replace("??", "?").Replace("?'", "'").Replace("?+", "し");
            for (int i = 1; i < pos; i++)
            {
                if (str.IndexOf("+") == -1)
                    return rtr;
                if (str.IndexOf("+") != -1)
                {
                    idx = str.IndexOf("+");
                    str = str.Substring(idx + 1, str.Length - idx - 1);
                }
            }
            idx = str.IndexOf("+");
            if (idx != -1)
            {
                str = str.Substring(0, idx);
            }
            else
            {
                if (str.Length > 0)
                    str = str.Substring(0, str.Length);
            }
            rtr = str.Replace("し", "+");
            if (isnum)
            {
                if (rtr == "") rtr = "0";
            }
            return rtr;
        }


        /// <summary>
        /// 截取str 以：  第pos段 的字符
        /// </summary>
        /// <param name="str"></param>
        /// <param name="pos">从1开始</param>
        /// <returns></returns>
        public static string GetPosString(string str, int pos, bool isnum = false)
        {
            string rtr = "";
            if (isnum) rtr = "0";
            int idx = 0;
            if (str.IndexOf(":") == -1)
                return rtr;
            // A released ':' is parked as '^' while splitting and restored by the last Replace.
            str = str.Replace("??", "?").Replace("?:", "^").Replace("?'", "'");
            for (int i = 1; i < pos; i++)
            {
                if (str.IndexOf(":") == -1)
                    return rtr;
                if (str.IndexOf(":") != -1)
                {
                    idx = str.IndexOf(":");
                    str = str.Substring(idx + 1, str.Length - idx - 1);
                }
            }
            idx = str.IndexOf(":");
            if (idx != -1)
            {
                str = str.Substring(0, idx);
            }
            else
            {
                if (str.Length > 0)
                    str = str.Substring(0, str.Length);
            }
            rtr = str.Replace("^", ":");
            if (isnum)
            {
                if (rtr == "") rtr = "0";
            }
            return rtr;
        }
    }
}
