/*
 * Marks bookings as received from reply files: each run scans the BcPath folder, takes a number
 * from each file's UCM segment, sets 订舱状态 to '已接收' on the t_op_seae row with that 业务编号, then moves
 * the file into BcTmp. Files that give no number stay put and are read again on every run.
 */
using log4net;
using Newtonsoft.Json;
using Quartz;
using System.Threading.Tasks;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace JobCreateFee
{
    public class JobBcEdiReply : IJob
    {
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(JobBcEdiReply));

        public async Task Execute(IJobExecutionContext context)
        {
            log.Debug("Execute开始");
            try
            {
                string ConnectString = context.JobDetail.JobDataMap.GetString("ConnectString");
                string bcPath = context.JobDetail.JobDataMap.GetString("BcPath");
                string strTmpPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BcTmp");
                if (!Directory.Exists(strTmpPath))
                {
                    Directory.CreateDirectory(strTmpPath);
                }
                // Only the top level of BcPath is listed; a missing folder throws here, and the
                // outer catch logs it, ending the run with no file touched.
                string[] files = Directory.GetFiles(bcPath);
                if (files.Length > 0)
                {
                    foreach (string fileName in files)
                    {

                        // A failure in one file is logged and the loop moves on to the next; that
                        // file stays in BcPath for a later run.
                        try
                        {
                            FileInfo fileinfo = new FileInfo(fileName);
                            String data = File.ReadAllText(fileName);
                            // Segments end at apostrophes; line breaks are kept, so a segment may
                            // start with one, which is why the type test below trims first.
                            string[] arr = data.Split('\'');
                            string strbh = "";//业务编号
                            log.Debug("文件名" + fileinfo.Name );
                            foreach (string str in arr)
                            {
                                if (str.Length < 10) { continue; }
                                log.Debug(str ?? "");
                                string strtype = str.TrimStart().Substring(0, 3);
                                if (strtype == "UCM")
                                {
                                    log.Debug("UCM" + str);
                                    string[] strucm = str.Split('+');
                                    // The element after the first '+' is the number:
                                    // "UCM+ABC123+X" splits to UCM, ABC123, X, and index 1 gives
                                    // ABC123. If several UCM segments appear, the last one with at
                                    // least two elements wins.
                                    int index = 0;
                                    foreach (string strdata in strucm)
                                    {
                                        log.Debug("UCMstr" + strdata);
                                        if (index == 1)
                                        {
                                            strbh = strdata;
                                            log.Debug("业务编号：" + strbh);
                                        }
                                        index += 1;
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(strbh))
                            {
                                log.Debug("业务编号："+ strbh);
                                using (SqlConnection con = new SqlConnection(ConnectString))
                                {
                                    con.Open();
                                    string upStr = " update t_op_seae set  订舱状态='已接收' where 业务编号=@bh";
                                    SqlCommand upCommand = new SqlCommand(upStr, con);
                                    upCommand.Parameters.AddWithValue("@bh", strbh);
                                    // The affected row count is not checked, so a number with no
                                    // matching row still moves the file.
                                    upCommand.ExecuteNonQuery();
                                    con.Close();
                                }
                                // A file of the same name already in BcTmp, such as a resent reply,
                                // is overwritten.
                                File.Copy(fileName, Path.Combine(strTmpPath, fileinfo.Name), true);
                                // The original is deleted only after the update and the copy
                                // succeed; a failure in either leaves it for the next run, and
                                // repeating the update writes the same value.
                                File.Delete(fileName);
                            }
                        }
                        catch (Exception err)
                        {
                            log.Error(err.Message);
                            log.Error(err.StackTrace);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                log.Error(err.Message);
                log.Error(err.StackTrace);
            }

        }
    }
}
