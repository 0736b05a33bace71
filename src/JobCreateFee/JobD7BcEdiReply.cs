/*
 * Reads every file in the "BcPath" folder, cuts it at each apostrophe and takes the second '+'
 * element of a UCM segment as CUSTNO. When one is found, GETBSNO looks up the order in op_seae by
 * that number, and a '订舱已接收' row is inserted into op_status for it on the same open connection.
 * The file is then moved into BcTmp under the application folder. Files without a CUSTNO stay in
 * place and are read again on the next run.
 */
using Newtonsoft.Json;
using Quartz;
using System.Threading.Tasks;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;

namespace JobCreateFee
{
    /// <summary>
    /// 确认订舱定时器
    /// </summary>
    public class JobD7BcEdiReply : IJob
    {
        log4net.ILog log = log4net.LogManager.GetLogger(typeof(JobD7BcEdiReply));
        public async Task Execute(IJobExecutionContext context)
        {
            log.Debug("Execute开始");
            try
            {
                string CargosqlStr = context.JobDetail.JobDataMap.GetString("ConnectString");
                string path = context.JobDetail.JobDataMap.GetString("BcPath");

                string bcdirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BcTmp");
                if (!System.IO.Directory.Exists(bcdirectory))
                {
                    System.IO.Directory.CreateDirectory(bcdirectory);
                }

                // Only top-level files are read, and each gets its own try so one failing file
                // does not stop the rest.
                string[] files = System.IO.Directory.GetFiles(path);
                if (files.Length > 0)
                {
                    foreach (var filestr in files)
                    {
                        try
                        {
                            FileInfo finfo = new FileInfo(filestr);
                            string file = File.ReadAllText(filestr);
                            // This is a plain split on every apostrophe; a short trailing piece
                            // after the last one is dropped by the length check below.
                            string[] row = file.Split('\'');
                            string CUSTNO = "";
                            log.Debug("文件名" + finfo.Name);
                            foreach (var s in row)
                            {
                                // Pieces under ten characters are skipped, which keeps the
                                // three-character tag read below from running past the end of
                                // empty or short pieces.
                                if (s.Length < 10)
                                {
                                    continue;
                                }
                                log.Debug(s ?? "");
                                // TrimStart removes line breaks left after the previous apostrophe
                                // so the tag can be read. The '+' split below still uses the
                                // untrimmed s, which only changes element 0, not the element
                                // taken.
                                string segment = s.TrimStart();
                                string strtype = segment.Substring(0, 3);
                                if (strtype == "UCM")
                                {
                                    log.Debug("UCM" + s);
                                    // The element after the first '+' (index 1) becomes CUSTNO; with
                                    // several UCM segments the last one wins.
                                    var bnr = s.Split('+');
                                    int j = 0;
                                    foreach (string bn in bnr)
                                    {
                                        log.Debug("UCMstr" + bn);
                                        if (j == 1)
                                        {
                                            CUSTNO = bn;
                                            log.Debug("业务编号：" + CUSTNO);
                                        }
                                        j++;
                                    }
                                }
                            }

                            // Without a CUSTNO, the file is neither recorded nor moved, so it is
                            // picked up again on every run.
                            if (!string.IsNullOrEmpty(CUSTNO))
                            {
                                log.Debug("业务编号：" + CUSTNO);
                                using (SqlConnection dbcon = new SqlConnection(CargosqlStr))
                                {
                                    dbcon.Open();
                                    var opseae = GETBSNO(CUSTNO, dbcon);
                                    // The INSERT…SELECT adds one status row for each OP_SEAE row
                                    // with that BSNO, marked complete by 'ADMIN' with STTYPE '1'.
                                    // When no order has that BSNO, nothing is inserted, but the
                                    // file is still archived.
                                    string insStr = " insert op_status (ST_ID,BSNO,STATUS,ISCOMP,COMPTIME,COMPOP,INPUTTIME,STTYPE) " +
                                        " Select NEWID(),BSNO,'订舱已接收',1,GETDATE(),'ADMIN',GETDATE(),'1' FROM OP_SEAE WHERE BSNO=@BSNO";
                                    SqlCommand insCommand = new SqlCommand(insStr, dbcon);
                                    // The BSNO of the returned object, or "" when no order matched, binds to @BSNO.
                                    insCommand.Parameters.AddWithValue("@BSNO", opseae.BSNO ?? "");
                                    insCommand.ExecuteNonQuery();
                                    dbcon.Close();
                                }
                                //文件复制
                                File.Copy(filestr, Path.Combine(bcdirectory, finfo.Name), true);
                                File.Delete(filestr);
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex.Message);
                            log.Error(ex.StackTrace);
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

        //通过委托编号查业务编号及状态
        public static D7OPSEAE GETBSNO(string CUSTNO, SqlConnection dbcon)
        {
            D7OPSEAE rtr = new D7OPSEAE();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("SELECT BSNO,BSSTATUS,FEESTATUS from op_seae where CUSTNO=@CUSTNO");
            SqlDataAdapter da = new SqlDataAdapter(sb.ToString(), dbcon);
            da.SelectCommand.Parameters.AddWithValue("@CUSTNO", CUSTNO ?? "");
            DataTable dt = new DataTable();
            da.Fill(dt);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    rtr.BSNO = row["BSNO"].ToString();
                    // A NULL status reads as false.
                    rtr.FEESTATUS = row["FEESTATUS"] != DBNull.Value && Convert.ToBoolean(row["FEESTATUS"].ToString());
                    rtr.BSSTATUS = row["BSSTATUS"] != DBNull.Value && Convert.ToBoolean(row["BSSTATUS"].ToString());
                }
            }
            return rtr;
        }
    }
}
