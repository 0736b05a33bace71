/*
 * Runs the configured query and posts the rows as JSON of type "issue" to the configured URL. It
 * then logs the reply's msg and code and does nothing more with them. Every exception is caught
 * and logged, so the job always finishes normally.
 */
using System;
using System.Text;
using Quartz;
using System.Threading.Tasks;
using System.Data;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;

namespace JobCreateFee
{
    public class JobSendMscSwbData : IJob
    {
        private readonly ILog log = LogManager.GetLogger(typeof(JobSendMscSwbData));

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                string connStr = context.JobDetail.JobDataMap.GetString("ConnectString");

                string sql = context.JobDetail.JobDataMap.GetString("QuerySql");

                string reqUrl = context.JobDetail.JobDataMap.GetString("ReqUrl");

                // The timeout is read in seconds and multiplied by 1000 for DoPost; a missing
                // value gives 0.
                int timeout = Convert.ToInt32(context.JobDetail.JobDataMap.GetString("RequestTimeout"));
                log.Debug("连接字符串：" + connStr);
                
                log.Debug("查询SQL：" + sql);
                log.Debug("请求URL：" + reqUrl);
                log.Debug(string.Format("请求超时：{0}", timeout));

                SqlConnection conn = new SqlConnection(connStr);
                SqlDataAdapter myda = new SqlDataAdapter(sql, conn);
                DataTable dt = new DataTable();
                myda.Fill(dt);
                // With no rows found, nothing is posted.
                if (dt.Rows.Count == 0)
                {
                    log.Debug("没有要发送的数据！");
                    return;
                }
                JArray _JsonArray = DataTableToJsonHelper.ConvertToJson(dt);
                log.Debug("jsonStr：" + _JsonArray.ToString(Formatting.None));

                JObject reqObj = new JObject();
                // The body is {"type":"issue","data":[one object per row]}.
                reqObj.Add("type", new JValue("issue"));
                reqObj.Add("data", _JsonArray);
                log.Debug("reqObj：" + reqObj.ToString(Formatting.None));

                string resp = WebRequestHelper.DoPost(reqUrl, reqObj.ToString(Formatting.None), timeout * 1000);
                var respObj = JsonConvert.DeserializeAnonymousType(resp, new { code = "", msg = "" });
                log.Debug("爬取服务返回：" + respObj.msg + "(Code:" + respObj.code + ")");

            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }
        }
    }
}
