/*
 * Marks replies as received from files: each run scans the SiPath folder, takes a number from each
 * file's UCM segment, sets 确认状态 to '已接收' on the t_op_seae row with that 业务编号, and moves the file
 * into SiTmp. Files that give no number stay put and are read again on every run.
 */
using System;
using System.Text;
using Quartz;
using System.Threading.Tasks;
using System.IO;
using Newtonsoft.Json;
using System.Data.SqlClient;

namespace JobCreateFee
{
    public class JobSiEdiReply : IJob
    {
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(JobSiEdiReply));

        public async Task Execute(IJobExecutionContext context)
        {
            log.Debug("Execute开始");
            try
            {
                string ConnectString = context.JobDetail.JobDataMap.GetString("ConnectString");
                string siPath = context.JobDetail.JobDataMap.GetString("SiPath");
                // SiTmp under the application's base directory keeps processed files and is
                // created on first use, so the copy below has a target.
                string strTmpPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SiTmp");
                if (!Directory.Exists(strTmpPath))
                {
                    Directory.CreateDirectory(strTmpPath);
                }
                // A missing SiPath throws here; the outer catch logs it and the run ends with no
                // file touched.
                string[] files = Directory.GetFiles(siPath);
                if (files.Length > 0)
                {
                    foreach (string fileName in files)
                    {
                        // A failure in one file is logged and the loop goes on, leaving that file
                        // in SiPath for the next run.
                        try
                        {
                            FileInfo fileinfo = new FileInfo(fileName);
                            String data = File.ReadAllText(fileName);
                            // Line feeds and carriage returns are removed, so no segment starts with one.
                            data = data.Replace("\n", "").Replace("\r", "");
                            string[] arr = data.Split('\'');
                            string strbh = "";//业务编号
                            foreach (string str in arr)
                            {
                                // With line breaks gone, a length of at least three is all
                                // Substring needs; there is no trim, so a segment starting with a
                                // space is not taken as UCM.
                                if (str.Length < 3) { continue; }
                                string strtype = str.Substring(0, 3);
                                if (strtype == "UCM")
                                {
                                    string[] strucm = str.Split('+');
                                    int index = 0;
                                    foreach (string strdata in strucm)
                                    {
                                        // As "UCM+ABC123+X" splits to UCM, ABC123, X, index 1
                                        // gives ABC123; the last UCM segment with a second element
                                        // decides the number.
                                        if (index == 1)
                                        {
                                            strbh = strdata;
                                        }
                                        index += 1;
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(strbh))
                            {
                                log.Debug("业务编号：" + strbh);
                                using (SqlConnection con = new SqlConnection(ConnectString))
                                {
                                    con.Open();
                                    // Only 确认状态 is set here; 订舱状态 is set by the booking reply job.
                                    string upStr = " update t_op_seae set  确认状态='已接收' where 业务编号=@bh";
                                    SqlCommand upCommand = new SqlCommand(upStr, con);
                                    upCommand.Parameters.AddWithValue("@bh", strbh);
                                    upCommand.ExecuteNonQuery();
                                    con.Close();
                                }
                                // A file of the same name already in SiTmp is overwritten.
                                File.Copy(fileName, Path.Combine(strTmpPath, fileinfo.Name), true);
                                // The original is removed only after the update and the copy
                                // succeed; the row count is not checked, so an unmatched number
                                // still moves the file.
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
