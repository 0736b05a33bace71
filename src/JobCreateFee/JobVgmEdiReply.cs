/*
 * Downloads every file from the configured FTP folder into VgmPath and deletes each remote copy
 * after its download. It then parses every local file, including files left from earlier runs.
 * Each file is split into segments on apostrophes, and the BM: and EQ: values are taken from RFF
 * segments. With both values found, the container is marked as VGM received, and then every
 * shipment whose containers are all received is marked too. Processed files are moved to VgmTmp.
 * Files missing either value stay in VgmPath and are parsed again on every run.
 */
using System;
using System.Linq;
using System.Text;
using Quartz;
using System.Threading.Tasks;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using log4net;

namespace JobCreateFee
{
    public class JobVgmEdiReply : IJob
    {

        private readonly ILog log = LogManager.GetLogger(typeof(JobVgmEdiReply));
       
        public async Task Execute(IJobExecutionContext context)
        {
            log.Debug("Execute开始");
            try
            {
                string connStr = context.JobDetail.JobDataMap.GetString("ConnectString");
                string ftpaddr = context.JobDetail.JobDataMap.GetString("FtpAddr");
                string ftppath = context.JobDetail.JobDataMap.GetString("FtpPath");
                string ftpuserName = context.JobDetail.JobDataMap.GetString("FtpUserName");
                string ftppsw = context.JobDetail.JobDataMap.GetString("FtpPsw");

                string vgmTmpPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VgmTmp");
                string vgmPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VgmPath");
                if (!Directory.Exists(vgmTmpPath))
                {
                    Directory.CreateDirectory(vgmTmpPath);
                }
                if (!Directory.Exists(vgmPath))
                {
                    Directory.CreateDirectory(vgmPath);
                }
   
                // This first client only lists the folder; each download below gets a new client.
                FtpWeb ftpweb = new FtpWeb(ftpaddr, ftppath, ftpuserName, ftppsw);

                string[] ediFiles;    
                try
                {
                    string ftpmsg="";
                    string[] filelists = ftpweb.GetFileList("", out ftpmsg);
                    log.Debug("FTP连接:" + ftpaddr + "," + ftppath + "," + ftpuserName + ",ftpmsg=" + ftpmsg);
                    // An empty or missing listing ends the run before any local files are parsed,
                    // even if VgmPath still holds files.
                    if (filelists == null || filelists.Count() == 0)
                    {
                        log.Debug("没有可读取的文件，进程结束");
                        return;
                    }
                    else
                    {
                        log.Debug(string.Format("发现文件数：{0}", filelists.Count()));
                        foreach (var filename in filelists)
                        {
                            try
                            {
                                ftpweb = new FtpWeb(ftpaddr, ftppath, ftpuserName, ftppsw);
                                ftpweb.Download(vgmPath, filename);
                                log.Debug("下载文件:" + filename);
                                log.Debug("开始删除:" + filename);

                                // Delete runs only after Download returns, so a failed download
                                // leaves the file on the FTP server for the next run.
                                ftpweb.Delete(filename);
                                log.Debug("结束删除");
                            }
                            catch (Exception ex)
                            {
                                log.Debug("错误："+ex.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Debug("错误："+ex.Message);
                }
  
                //读取本地文件分析并更新
                ediFiles = Directory.GetFiles(vgmPath);
  
                if (ediFiles.Length == 0)
                {
                    return;
                }
                else
                {
                    foreach (var ediFile in ediFiles)
                    {
                        try
                        {
                            FileInfo ediFileinfo = new FileInfo(ediFile);
                            string ediContent = File.ReadAllText(ediFile);
                            // Segments are split on the apostrophe terminator.
                            string[] edilist = ediContent.Split('\'');
                            string bm = "", ctn = "",tmp="";
         
                            log.Debug("文件名" + ediFileinfo.Name);
                            foreach (string elem in edilist)
                            {
                                // Segments shorter than 10 characters are skipped before the
                                // three-letter tag is taken.
                                if (elem.Length < 10) continue;
                                log.Debug(elem??"");
                                string strtype = elem.TrimStart().Substring(0, 3);
                                if (strtype == "RFF")
                                {
                                    log.Debug("RFF"+elem);
                                    // Only the second '+' element is checked. For "RFF+BM:ABC1",
                                    // conditions[1] is "BM:ABC1", which gives bm "ABC1". A later
                                    // RFF segment of the same kind overwrites an earlier value.
                                    string[] conditions = elem.Split('+');
                                    int i = 0;
                                    foreach (var condstr in conditions)
                                    {
                                        log.Debug("RFFstr" + condstr);
                                        if (i == 1)
                                        {
                                            if (condstr.IndexOf("BM:") >= 0)
                                            {
                                                bm = condstr.Replace("BM:", "").Trim();
                                                log.Debug("业务编号：" + bm);
                                            }
                                            if (condstr.IndexOf("EQ:") >= 0)
                                            {

                                                ctn = condstr.Replace("EQ:", "").Trim();
                                                log.Debug("箱号：" + ctn);
                                            }
                                        }
                                        i++;
                                    }
                                }
                            }

                            // Files lacking either value are neither updated nor moved.
                            if (!string.IsNullOrEmpty(bm) && !string.IsNullOrEmpty(ctn))
                            {
                                log.Debug("业务编号： " + bm + " 箱号:" + ctn);
                                using (SqlConnection dbcon = new SqlConnection(connStr))
                                {
                                    dbcon.Open();
                                    // The container is matched by its number and by shipments
                                    // whose 主提单号 equals bm.
                                    string sqlupdctn = " update t_op_ctn set  VGM状态='接收成功' where 箱号=@ctn and 编号 in (select 编号 from t_op_seae where 主提单号=@bm)"; 
                                    SqlCommand cmdctn = new SqlCommand(sqlupdctn, dbcon);
                                    cmdctn.Parameters.AddWithValue("@ctn", ctn);
                                    cmdctn.Parameters.AddWithValue("@bm", bm);
                                    cmdctn.ExecuteNonQuery();
                                    // A shipment is marked only when its received-container count
                                    // equals its total container count. Shipments without
                                    // containers get nulls from the left join, so the comparison
                                    // fails and they are not marked.
                                    sqlupdctn = " update t_op_seae set  VGM状态='接收成功' from t_op_seae t left join (select 编号,sum(CASE WHEN VGM状态='接收成功' then 1 else 0 end) VCTNNUM,sum(1) CTNNUM from t_op_ctn group by 编号) c on (c.编号=t.编号) where t.主提单号=@bm and c.CTNNUM=c.VCTNNUM ";
                                    cmdctn = new SqlCommand(sqlupdctn, dbcon);
                                    cmdctn.Parameters.AddWithValue("@bm", bm);
                                    cmdctn.ExecuteNonQuery();
                                    dbcon.Close();
                                } 
                                // The copy overwrites any same-named file in VgmTmp before the
                                // source is deleted.
                                File.Copy(ediFile, Path.Combine(vgmTmpPath,ediFileinfo.Name), true);
                                File.Delete(ediFile);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An error affects only this file, which stays in VgmPath to be parsed
                            // again on the next run.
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
    }
}
