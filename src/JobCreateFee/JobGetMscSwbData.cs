/*
 * Finds records with the configured query and posts them as JSON of type "search" to a web
 * service. When the reply code is "200", each successful item with a file URL is handled in turn:
 * the file is downloaded into TempPath, and its booking number is resolved to a business number
 * (编号). Guadan then copies the file into a month, booking and file-type folder under a share root
 * read from the database. It also records the file in t_op_file_items on the second connection and
 * refreshes the file count in t_op_file. Two connections are used: conn for the main database and
 * conn_nass for file records. Each helper opens its connection if it is closed and closes it in
 * its own finally, so the helpers can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quartz;
using System.Threading.Tasks;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.IO;
using System.Diagnostics;
using log4net;
using JobAutoCreateFee.Model;

namespace JobCreateFee
{
    public class JobGetMscSwbData : IJob
    {
        private readonly ILog log = LogManager.GetLogger(typeof(JobGetMscSwbData));

        /// <summary>
        /// Reads the settings ConnectString, ConnectStringFile, QuerySql, ReqUrl and RequestTimeout
        /// from the job data. Every exception reaches the outer catch or an inner one and is only
        /// logged, so Quartz always sees the run finish normally.
        /// </summary>
        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                string connStr = context.JobDetail.JobDataMap.GetString("ConnectString");
                
                string connStrFile = context.JobDetail.JobDataMap.GetString("ConnectStringFile");

                string sql = context.JobDetail.JobDataMap.GetString("QuerySql");

                string reqUrl = context.JobDetail.JobDataMap.GetString("ReqUrl");

                // RequestTimeout is in seconds and is turned into milliseconds for DoPost; for
                // example "30" becomes 30000. A missing value converts to 0, and a non-numeric
                // value throws into the outer catch.
                int timeout = Convert.ToInt32(context.JobDetail.JobDataMap.GetString("RequestTimeout"));
                log.Debug("连接字符串：" + connStr);
                
                log.Debug("查询SQL：" + sql);
                log.Debug("请求URL：" + reqUrl);
                log.Debug(string.Format("请求超时：{0}", timeout));

                // Downloads land in a TempPath folder under the application base directory, which
                // is created first so DownloadFile has a target.
                string TempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TempPath");
                if (!Directory.Exists(TempPath))
                {
                    Directory.CreateDirectory(TempPath);
                }

                // conn_nass is not opened here; ExecuteNassDbCommand and GetNassPath open it when
                // needed and close it again.
                SqlConnection conn_nass = new SqlConnection(connStrFile);

                SqlConnection conn = new SqlConnection(connStr);
                SqlDataAdapter myda = new SqlDataAdapter(sql, conn);
                DataTable dt = new DataTable();
                // Fill opens the closed connection itself and closes it again, so conn is closed
                // before GetBsNo uses it.
                myda.Fill(dt);
                // With no rows the job ends before any HTTP request is made.
                if (dt.Rows.Count == 0)
                {
                    log.Debug("没有要发送的数据！");
                    return;
                }
                conn.Close();
                JArray _JsonArray = DataTableToJsonHelper.ConvertToJson(dt);
                log.Debug("jsonStr：" + _JsonArray.ToString(Formatting.None));

                // The request body has the form {"type":"search","data":[one object per row]}.
                JObject reqObj = new JObject();
                reqObj.Add("type", new JValue("search"));
                reqObj.Add("data", _JsonArray);
                log.Debug("reqObj：" + reqObj.ToString(Formatting.None));

                string resp = WebRequestHelper.DoPost(reqUrl, reqObj.ToString(Formatting.None), timeout * 1000);
                // Only code and msg are read here, as strings, to decide whether the full reply is
                // worth parsing.
                var respObj = JsonConvert.DeserializeAnonymousType(resp, new { code = "", msg = "" });
                log.Debug("返回jsonStr：" + resp);
                log.Debug("爬取服务返回：" + respObj.msg + "(Code:" + respObj.code + ")");
                // Any code other than "200" ends the run with the reply only logged and nothing
                // downloaded.
                if (respObj.code == "200")
                {
                    // The same reply text is parsed a second time into the typed response to reach
                    // the per-item data list.
                    var jsonResp = JsonConvert.DeserializeObject<JsonMscSwBResponse>(resp);
                    //下载文件到本地，更名传到NASS，挂单
                    foreach(var jsonData in jsonResp.data )
                    {
                        //code：0 请求失败； 1：请求成功
                        if (jsonData.code == 1)
                        {
                            // Items whose code is not 1 or that lack a file_url are skipped
                            // without a log entry.
                            if (!string.IsNullOrEmpty(jsonData.details.file_url))
                            {
                                //下载文件
                                string MBLNO = jsonData.mbn;
                                // GetBsNo returns "" when the booking number matches no row, and
                                // Guadan is still called with that empty value.
                                string bsno = GetBsNo(MBLNO,conn);
                                string localGPath = "";
                                // file_name comes from the service; Path.Combine returns file_name
                                // unchanged when it is an absolute path.
                                string fileDir = Path.Combine(TempPath, jsonData.details.file_name);
                                // Names that resolve outside TempPath are skipped, for example
                                // "..\a.pdf" or a rooted path.
                                if (!IsInsideFolder(TempPath, fileDir))
                                {
                                    log.Debug("文件名无效：" + jsonData.details.file_name);
                                    continue;
                                }
                                // A download failure is not caught inside the loop, so it reaches
                                // the outer catch and the items after it are not processed in this
                                // run.
                                WebClient myWebClient = new WebClient();
                                myWebClient.DownloadFile(jsonData.details.file_url, fileDir);
                                log.Debug("下载swb" + fileDir);
                                log.Debug("mblno" + MBLNO + " "+bsno);
                                bool isOK = true;
                                try
                                {
                                    // Passing true for isAddMblNoAsFilePre makes the stored name
                                    // start with the booking number and a timestamp. Errors from
                                    // Guadan are caught here, so the loop goes on with the next
                                    // item.
                                    isOK = Guadan(MBLNO, bsno, "Seaway挂单", fileDir, conn, conn_nass, out localGPath, true);
                                }
                                catch (Exception ex)
                                {
                                   log.Debug("上传NASS出错：" + ex.Message);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }
        }


        /// <summary>
        /// Looks up 编号 in t_op_seae for 业务类型 '普通货' and the given 订舱单号. Only when that finds nothing
        /// does it look in t_op_seae_assistant. When several rows match, the loop leaves the last
        /// row's value. A null number is sent as '', and the connection is closed in finally
        /// whatever its state was on entry.
        /// </summary>
        public static string GetBsNo(string MBLNO, SqlConnection dbcon)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT 编号 from t_op_seae where 业务类型='普通货' and 订舱单号=@mblno");
            string retstr = "";
            if (dbcon.State != ConnectionState.Open) dbcon.Open();
            try
            {
                SqlDataAdapter adapterop = new SqlDataAdapter(strSql.ToString(), dbcon);
                adapterop.SelectCommand.Parameters.AddWithValue("@mblno", MBLNO ?? "");
                DataTable dtop = new DataTable();
                adapterop.Fill(dtop);
                if (dtop.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtop.Rows)
                    {
                        retstr = dr["编号"].ToString();
                    }
                }
                else
                {
                    
                    StringBuilder strSqlast = new StringBuilder();
                    strSqlast.Append("SELECT 编号 from t_op_seae_assistant where 订舱单号=@mblno");
                    adapterop = new SqlDataAdapter(strSqlast.ToString(), dbcon);
                    adapterop.SelectCommand.Parameters.AddWithValue("@mblno", MBLNO ?? "");
                    dtop = new DataTable();
                    adapterop.Fill(dtop);
                    if (dtop.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtop.Rows)
                        {
                            retstr = dr["编号"].ToString();
                        }
                    }
                }
            }
            finally
            {
                dbcon.Close();
            }
        
            return retstr;
        }

        /// <summary>
        /// Runs the given SQL text and returns the first result table, or null if the DataSet has
        /// none. A SqlException is rethrown as a plain Exception that carries only its message. The
        /// connection is closed on both paths.
        /// </summary>
        public static DataTable QueryTable(string SQLString, SqlConnection dbcon)
        {
            DataSet ds = new DataSet();
            try
            {
                if (dbcon.State != ConnectionState.Open) dbcon.Open();
                SqlDataAdapter command = new SqlDataAdapter(SQLString, dbcon);
                command.Fill(ds, "ds");
            }
            catch (SqlException ex)
            {
                throw new Exception(ex.Message);
            }
            finally { dbcon.Close(); }   //关闭连接
            DataTable res = null;
            if (ds != null && ds.Tables.Count > 0)
            {
                res = ds.Tables[0];
            }
            return res;
        }

        /// <summary>
        /// Runs the whole SQL text, which may hold several statements, in one transaction with a
        /// 120-second timeout. It returns the total rows affected; for the 13-insert seed batch in
        /// Guadan that total is 13. On a SqlException the transaction is rolled back, the
        /// connection is closed and the message is rethrown.
        /// </summary>
        public static int ExecuteSql(string SQLString, SqlConnection dbcon)
        {
            using (SqlCommand cmd = new SqlCommand(SQLString, dbcon))
            {
                try
                {
                    if (dbcon.State != ConnectionState.Open) dbcon.Open();
                    cmd.CommandTimeout = 120;
                    cmd.Transaction = dbcon.BeginTransaction();
                    int rows = cmd.ExecuteNonQuery();
                    cmd.Transaction.Commit();
                    return rows;
                }
                catch (SqlException ex)
                {
                    if (cmd.Transaction != null && dbcon.State == ConnectionState.Open)
                    {
                        cmd.Transaction.Rollback();
                    }
                    dbcon.Close();
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads the share root from t_sys_parameters_value with VL_ID 175. The built-in default is
        /// kept when no row exists, and the last row wins when there are several.
        /// </summary>
        public static string GetNassServerPath(SqlConnection dbcon)
        {
            Int32 parameterId = 175;
            string retStr = "\\\\203.0.113.10\\data";
            string strSql = "select 参数值 from t_sys_parameters_value where VL_ID=" + parameterId;
            if (dbcon.State != ConnectionState.Open) dbcon.Open();
            try
            {
                SqlDataAdapter adapterop = new SqlDataAdapter(strSql, dbcon);
                DataTable dtop = new DataTable();
                adapterop.Fill(dtop);
                if (dtop.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtop.Rows)
                    {
                        retStr = dr["参数值"].ToString();
                    }
                }
            }
            finally
            {
                dbcon.Close();
            }
           
            return retStr;
        }

        /// <summary>
        /// Runs the SQL in its own transaction on the file database. Any error is logged with the
        /// SQL text and turned into a return value of 0. The connection is closed whether the call
        /// succeeds or fails.
        /// </summary>
        public int ExecuteSql_NassDb(string SQLString, SqlConnection connStrFile)
        {
            using (SqlCommand cmd = new SqlCommand(SQLString, connStrFile))
            {
                try
                {
                    if (connStrFile.State != ConnectionState.Open)
                        connStrFile.Open();
                    cmd.Transaction = connStrFile.BeginTransaction();
                    int rows = cmd.ExecuteNonQuery();
                    cmd.Transaction.Commit();
                    return rows;
                }
                catch (Exception ex)
                {
                    log.Debug(SQLString + ex.Message);
                    if (cmd.Transaction != null && connStrFile.State == ConnectionState.Open)
                    {
                        cmd.Transaction.Rollback();
                    }
                    connStrFile.Close();
                    return 0;
                }
                finally
                {
                    cmd.Dispose();
                    connStrFile.Close();
                }

            }
        }

        /// <summary>
        /// Returns the first column of the first row as text. It returns "" for null SQL, no rows,
        /// or a DBNull value. updateGuadanFilecount uses it to read a count.
        /// </summary>
        public static string GetNassPath(string SQLString, SqlConnection connStrFile)
        {
            if (SQLString == null)
            {
                return "";
            }

            using (SqlCommand cmd = new SqlCommand(SQLString, connStrFile))
            {
                try
                {
                    if (connStrFile.State != ConnectionState.Open)
                        connStrFile.Open();
                    object obj = cmd.ExecuteScalar();
                    if (object.Equals(obj, null) || object.Equals(obj, DBNull.Value))
                    {
                        return "";
                    }
                    return obj.ToString();
                }
                catch (SqlException ex)
                {
                    connStrFile.Close();
                    throw new Exception(ex.Message);
                }
                finally
                {
                    cmd.Dispose();
                    connStrFile.Close();
                }
            }
        }

        public static bool TaskFileToNass(string realfilepath, string newreportid, int fromway)
        {
            bool bl_flag = true;
            return bl_flag;
        }

        /// <summary>
        /// 添加或者修改挂单，多个文件
        /// </summary>
        public bool Guadan(string mainNo, string bsno, string filetype,string filename_src, SqlConnection dbcon, SqlConnection connStrFile,out string  guadanPath, bool isAddMblNoAsFilePre = false)
        {
            // The out value must be set before any return, including the early false returns
            // below.
            guadanPath = ""; 
            // Forward slashes in the local path become the platform separator before File.Exists
            // is checked.
            filename_src = filename_src.Replace('/', Path.DirectorySeparatorChar);
            bool isSuccess = true;
            try
            {
                isSuccess = true;
                DataTable dt;
                int nFID;
                
                string NassPath = GetNassServerPath(dbcon);
                //初始化挂单类型
                string sqlpd = string.Format("select * from [t_op_file] where 编号='{0}'", bsno);
                // If this business number has no t_op_file rows yet, the 13 default file-type rows
                // are seeded in one batch.
                dt = QueryTable(sqlpd, dbcon);
                if (dt.Rows.Count <= 0)
                {
                    string sqlinit = string.Format(@"INSERT INTO [t_op_file] ([编号],[文件类型],[备注]) VALUES('{0}','托书','是');
                                INSERT INTO [t_op_file] ([编号],[文件类型],[备注]) VALUES('{0}','入货通知','否');
                                INSERT INTO [t_op_file] ([编号],[文件类型],[备注]) VALUES('{0}','提单OK件','是');
                                INSERT INTO [t_op_file] ([编号],[文件类型],[备注]) VALUES('{0}','费用确认','是');
                                INSERT INTO [t_op_file] ([编号],[文件类型],[备注]) VALUES('{0}','提单留底','否');
                                INSERT INTO [t_op_file] ([编号],[文件类型],[备注]) VALUES('{0}','提单确认','否');
                                INSERT INTO [t_op_file] ([编号],[文件类型],[备注]) VALUES('{0}','舱单','否');
                                INSERT INTO [t_op_file] ([编号],[文件类型],[备注]) VALUES('{0}','报关资料','否');
                                INSERT INTO [t_op_file] ([编号],[文件类型],[备注]) VALUES('{0}','提单COPY','否');
                                INSERT INTO [t_op_file] ([编号],[文件类型],[备注]) VALUES('{0}','船公司账单','否');
                                INSERT INTO [t_op_file] ([编号],[文件类型],[备注]) VALUES('{0}','正本提单交回回执条','否');
                                INSERT INTO [t_op_file] ([编号],[文件类型],[备注]) VALUES('{0}','保函','否');
                                INSERT INTO [t_op_file] ([编号],[文件类型],[备注]) VALUES('{0}','船公司挂单','否');", bsno);
                    // A batch that inserts nothing is only logged; the method goes on and checks
                    // the wanted type next.
                    int jg = ExecuteSql(sqlinit, dbcon);
                    if (jg < 1)
                    {
                        log.Debug("初始化挂单类型出错(GuadanTool):" + sqlinit);
                    }
                }
                // The requested type gets its own row with 备注 '否' if it is missing. "Seaway挂单" is
                // not among the seeded types, so for a new business number both inserts run and 14
                // rows result.
                sqlpd = string.Format("select * from [t_op_file] where 编号='{0}' and 文件类型='{1}'", bsno, filetype);
                dt = QueryTable(sqlpd, dbcon);
                if (dt.Rows.Count < 1)
                {
                    string sqlinit = string.Format(@"INSERT INTO [t_op_file] ([编号],[文件类型],[备注]) VALUES('{0}','{1}','否');", bsno, filetype);
                    int jg = ExecuteSql(sqlinit, dbcon);
                    if (jg < 1)
                    {
                        log.Debug("初始化挂单类型出错(GuadanTool):" + sqlinit);
                    }
                }

                // The query is run again so that dt holds the row that was just inserted,
                // including its FID. If the row is still missing, the method returns false.
                dt = QueryTable(sqlpd, dbcon);
                if (dt.Rows.Count < 1)
                {
                    log.Debug("初始化挂单类型出错(GuadanTool):" );
                    return false;
                }

                if (File.Exists(filename_src))
                {
                    // The FID of the first matching row becomes the Pid of the stored file item
                    // and the key for the count update.
                    nFID = int.Parse(dt.Rows[0]["FID"].ToString());

                    try
                    {
                        log.Debug("开始上传NASS");
                        // The count in t_op_file is refreshed only when both the copy and the item
                        // insert succeed.
                        if (UpLoadProFile(filename_src, NassPath, "user", "user", mainNo, bsno, nFID, filetype, dbcon, connStrFile, out guadanPath, isAddMblNoAsFilePre))
                        {
                            //修改相应表的大小
                            updateGuadanFilecount(nFID, bsno, dbcon,connStrFile);
                        }
                        else
                        {
                            isSuccess = false;
                        }
                    }
                    finally
                    {
                    }

                }
                else
                {
                    log.Debug("文件不存在或者不能访问 ！" + filename_src);
                    isSuccess = false;
                    return isSuccess;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including those from QueryTable and ExecuteSql, ends in false.
                // guadanPath keeps whatever value UpLoadProFile had already set before the
                // failure.
                isSuccess = false;
                log.Debug("文件不存在或者不能访问 ！" + filename_src + ex.Message);
            }
            return isSuccess;
        }


        /// <summary>
        /// Builds root\yyyyMM\booking number\file type and checks that each part stays under the
        /// root. It creates the folders level by level, copies the file with Transport, then
        /// inserts one t_op_file_items row on the file connection and returns whether that insert
        /// changed a row.
        /// </summary>
        public bool UpLoadProFile(string filename_src, string RemotePathName, string Users, string pw, string mblNo,string bsno, int fid, string filetype, SqlConnection dbcon, SqlConnection connStrFile,out string newpath, bool isAddMblNoAsFilePre = false)
        {

            newpath = "";
            string fileName = Path.GetFileName(filename_src);
   
            string extension = Path.GetExtension(fileName);
            bool isSuccess = true;
            if (isSuccess)
            {
                DirectoryInfo dir = new DirectoryInfo(RemotePathName);
                // The month folder uses today's year and month as six digits in yyyyMM form.
                string mm = DateTime.Today.ToString("yyyyMM");

                // checkMblDir uses the untrimmed number and checkDir the trimmed one, matching how
                // the folders are created below. A number such as "..\..\x" resolves above the
                // root and is refused.
                string checkMblDir = RemotePathName + Path.DirectorySeparatorChar + mm + Path.DirectorySeparatorChar + mblNo;
                string checkDir = RemotePathName + Path.DirectorySeparatorChar + mm + Path.DirectorySeparatorChar + mblNo.Trim() + Path.DirectorySeparatorChar + filetype;
                // The check uses the name without the timestamp that is added later. The timestamp
                // adds only digits and an underscore, so the final name stays in the same folder.
                string checkName = isAddMblNoAsFilePre ? mblNo.Trim() + "_" + fileName : fileName;
                if (!IsInsideFolder(RemotePathName, checkMblDir) || !IsInsideFolder(RemotePathName, checkDir)
                    || !IsInsideFolder(checkDir, Path.Combine(checkDir, checkName)))
                {
                    log.Debug("路径无效：" + mblNo);
                    return false;
                }

                if (!Directory.Exists(RemotePathName + Path.DirectorySeparatorChar + mm))
                {

                    Directory.CreateDirectory(RemotePathName + Path.DirectorySeparatorChar + mm);
                
                }
                log.Debug("开始上传NASS2");
                if (!Directory.Exists(RemotePathName + Path.DirectorySeparatorChar + mm + Path.DirectorySeparatorChar + mblNo))
                {
                 
                    Directory.CreateDirectory(RemotePathName + Path.DirectorySeparatorChar + mm + Path.DirectorySeparatorChar + mblNo);
                    log.Debug("开始上传NASS3");
                }
                string ftppath = RemotePathName + Path.DirectorySeparatorChar + mm + Path.DirectorySeparatorChar + mblNo.Trim() + Path.DirectorySeparatorChar + filetype;
                if (!Directory.Exists(ftppath))
                {
                    Directory.CreateDirectory(ftppath);
                }
                // The final name is booking number_14-digit timestamp_original name, so files
                // fetched in different seconds do not replace each other.
                if (isAddMblNoAsFilePre)
                {
                    fileName = mblNo.Trim() + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + fileName;
                }
                // This full remote path is returned through the out value and also stored as 名称 in
                // the item row.
                newpath = ftppath + Path.DirectorySeparatorChar + fileName;
                log.Debug("开始上传NASS路径" + newpath);
                
                //copy文件到远程
                Transport(filename_src, ftppath, fileName);
            }
            else
            {
                return false;
            }

            // The size is the local source file's length in bytes, sent as text.
            FileInfo afileinfo = new FileInfo(filename_src);
            Double filelen = afileinfo.Length;

            // 所有者 is fixed, 文件存储 is 1, and Pid links the item to the t_op_file row by its FID.
            string nass_filesql = @"INSERT INTO [t_op_file_items]([编号],[名称], [大小],[上传日期],[所有者],[类型],[文件类型],[Pid],[文件存储])VALUES(@bsno,@name,@size,GETDATE(),'DEMO-SA',@ext,@filetype,@pid,1);";
            int jg;
            using (SqlCommand cmd = new SqlCommand(nass_filesql, connStrFile))
            {
                cmd.Parameters.AddWithValue("@bsno", bsno ?? "");
                cmd.Parameters.AddWithValue("@name", newpath ?? "");
                cmd.Parameters.AddWithValue("@size", filelen.ToString());
                cmd.Parameters.AddWithValue("@ext", extension ?? "");
                cmd.Parameters.AddWithValue("@filetype", filetype ?? "");
                cmd.Parameters.AddWithValue("@pid", fid.ToString());
                // ExecuteNassDbCommand returns 0 on failure, so the method returns false even
                // though the copied file stays on the share.
                jg = ExecuteNassDbCommand(cmd, connStrFile);
            }
            log.Debug("更新t_op_file_items");    
            return jg > 0;
        }


        /// <summary>
        /// Counts the items under this FID and business number on the file database, then writes
        /// that count into t_op_file.大小 on the main database. If the count comes back empty, "" is
        /// written.
        /// </summary>
        public bool updateGuadanFilecount(int fid,string bsno, SqlConnection dbcon, SqlConnection connStrFile)
        {

            string sqlcount = string.Format(@"select count(fid) as ncount from t_op_file_items where PID='{0}' and 编号='{1}';",fid,bsno);
            string msg = GetNassPath(sqlcount, connStrFile);
            log.Debug("更新t_op_file_items 大小");    
            string sql = string.Format(@"Update t_op_file set 大小='{0}' where  FID='{1}'", msg, fid);

            int jg = ExecuteSql(sql, dbcon);
            log.Debug("t_op_file 大小");    
            return jg > 0;
        }

        /// <summary>
        /// Copies a file to the share without writing any database rows. It reads the root itself
        /// and first connects with net use. An optional extPath subfolder goes under the root. A
        /// missing booking number falls back to the business number, or else to "tmp" plus yyyyMM.
        /// A missing file type becomes "未指定". Any error, including one thrown by connectState, is
        /// logged and returns false.
        /// </summary>
        public bool UpLoadFileToNass(string extPath, string filename_src, string mblNo, string filetype, out string newpath,SqlConnection dbcon,
                        string bsno = null, bool isAddMblNoAsFilePre = false)
        {
            newpath = "";
            bool bl = true;
            filename_src = filename_src.Replace("/", "\\");

            try
            {
                string RemotePathName = GetNassServerPath(dbcon);
                string Users = "user";
                string pw = "user";
                newpath = "";
                string fileName = Path.GetFileName(filename_src);
                string extension = Path.GetExtension(fileName);
                bool isConnected = connectState(RemotePathName, Users, pw);
                if (isConnected)
                {
                    DirectoryInfo dir = new DirectoryInfo(RemotePathName);
                    if (!string.IsNullOrEmpty(extPath))
                    {
                        RemotePathName = RemotePathName + "\\" + extPath;
                        if (!Directory.Exists(RemotePathName))
                        {
                            Directory.CreateDirectory(RemotePathName);
                        }
                    }

                    string mm = DateTime.Today.ToString("yyyyMM");

                    if (!Directory.Exists(RemotePathName + "\\" + mm))
                    {
                        Directory.CreateDirectory(RemotePathName + "\\" + mm);
                    }
                    // The fallback is chosen before the path checks, so the checks cover the
                    // folder that will actually be used.
                    if (string.IsNullOrEmpty(mblNo))
                    {
                        if (!string.IsNullOrEmpty(bsno)) mblNo = bsno.Trim();
                        else mblNo = "tmp" + DateTime.Today.ToString("yyyyMM");
                    }
                    // checkType uses the same "未指定" default that filetype receives below, so the
                    // checked path and the created path agree.
                    string checkType = string.IsNullOrEmpty(filetype) ? "未指定" : filetype;
                    string checkMblDir = RemotePathName + "\\" + mm + "\\" + mblNo;
                    string checkDir = RemotePathName + "\\" + mm + "\\" + mblNo.Trim() + "\\" + checkType;
                    string checkName = isAddMblNoAsFilePre ? mblNo.Trim() + "_" + fileName : fileName;
                    if (!IsInsideFolder(RemotePathName, checkMblDir) || !IsInsideFolder(RemotePathName, checkDir)
                        || !IsInsideFolder(checkDir, Path.Combine(checkDir, checkName)))
                    {
                        log.Debug("路径无效：" + mblNo);
                        return false;
                    }
                    if (!Directory.Exists(RemotePathName + "\\" + mm + "\\" + mblNo))
                    {
                        Directory.CreateDirectory(RemotePathName + "\\" + mm + "\\" + mblNo);
                    }
                    if (string.IsNullOrEmpty(filetype))
                    {
                        filetype = "未指定";
                    }
                    string ftppath = RemotePathName + "\\" + mm + "\\" + mblNo.Trim() + "\\" + filetype;
                    if (!Directory.Exists(ftppath))
                    {
                        Directory.CreateDirectory(ftppath);
                    }
                    if (isAddMblNoAsFilePre)
                    {
                        fileName = mblNo.Trim() + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + fileName;
                    }
                    newpath = ftppath + "\\" + fileName;

                    //copy文件到远程
                    Transport(filename_src, ftppath, fileName);
                    bl = true;
                }
                else { bl = false; }

            }
            catch (Exception ex)
            {
                log.Debug("复制文件到Nass服务器发生错误" + ex.Message);
                bl = false;
            }
            return bl;
        }

        #region NASS

        /// <summary>
        /// Starts cmd.exe, sends a net use command with the given share, password and user, then
        /// sends exit. Any text on standard error is thrown as an exception. Empty standard error
        /// returns true.
        /// </summary>
        public static bool connectState(string path, string userName, string passWord)
        {
            bool Flag = false;
            Process proc = new Process();
            try
            {
                proc.StartInfo.FileName = "cmd.exe";
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardInput = true;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.CreateNoWindow = true;
                proc.Start();
                //下面的脚本就是利用NET USE命令进行提供的共享文件夹的地址，账户，密码信息。如果连接成功，就可以直接通过本地文件目录对共享文件夹

                //进行访问了 

                string dosLine = "net use " + path + " " + passWord + " /user:" + userName;

                proc.StandardInput.WriteLine(dosLine);

                proc.StandardInput.WriteLine("exit");

                // Waits in one-second slices until cmd.exe exits, so standard error can then be
                // read to its end.
                while (!proc.HasExited)
                {
                    proc.WaitForExit(1000);
                }

                string errormsg = proc.StandardError.ReadToEnd();

                proc.StandardError.Close();

                if (string.IsNullOrEmpty(errormsg))
                {
                    Flag = true;
                }
                else
                {
                    throw new Exception(errormsg);
                }
            }

            catch (Exception ex)
            {

                // The error is rethrown to the caller, while finally still closes and disposes the
                // process.
                throw ex;

            }
            finally

            {

                proc.Close();

                proc.Dispose();

            }
            return Flag;

        }
        /// <summary>
        /// Both paths are expanded with GetFullPath, and a separator is added to the base so that
        /// C:\data does not match C:\data2\x. The comparison ignores case. A path equal to the base
        /// itself returns false, because the base then ends with an extra separator.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs a prepared command in its own transaction. Failures are logged and return 0 after
        /// rollback, and the connection is closed in every case.
        /// </summary>
        private int ExecuteNassDbCommand(SqlCommand cmd, SqlConnection connStrFile)
        {
            try
            {
                if (connStrFile.State != ConnectionState.Open)
                    connStrFile.Open();
                cmd.Transaction = connStrFile.BeginTransaction();
                int rows = cmd.ExecuteNonQuery();
                cmd.Transaction.Commit();
                return rows;
            }
            catch (Exception ex)
            {
                log.Debug(cmd.CommandText + ex.Message);
                if (cmd.Transaction != null && connStrFile.State == ConnectionState.Open)
                {
                    cmd.Transaction.Rollback();
                }
                return 0;
            }
            finally
            {
                connStrFile.Close();
            }
        }

        /// <summary>
        /// Creates the target folder and clears any file with the same name. Delete is tried first,
        /// and if it fails the old file is renamed to .bak. File.Copy is called without overwrite,
        /// so it depends on that clearing step. Errors are logged and rethrown to the caller.
        /// </summary>
        public void Transport(string src, string dst1, string fileName)
        {
            try
            {


                if (!Directory.Exists(dst1))
                {
                    Directory.CreateDirectory(dst1);
                }
                string destfile = Path.Combine(dst1, fileName);
                if (File.Exists(destfile))
                {
                    try
                    {
                        File.Delete(destfile);
                    }
                    catch (System.Exception)
                    {
                        File.Move(destfile, destfile + ".bak");
                    }
                }
                File.Copy(src, destfile);
            }
            catch (System.Exception ex)
            {
                log.Debug("复制文件到Nass服务器发生错误" + ex.Message);
                throw;
            }
        }
        #endregion
    }
}
