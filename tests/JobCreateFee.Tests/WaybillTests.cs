/*
 * Runs the two waybill jobs against the cargo database, a files database, and either the local
 * stub or a hand-made HTTP listener. The fetch job is checked for where it files a waybill, which
 * rows it records, that a second run adds nothing, and that a file name with a parent-directory
 * part is dropped. The send job is checked for posting its query rows once and posting nothing
 * when the query is empty. Where possible the tests use the QuerySql from quartz_jobs.xml, so the
 * shipped query is the one exercised.
 */
using System.Data;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Services;

namespace JobCreateFee.Tests
{
    public class WaybillTests
    {
        /// <summary>
        /// Two orders whose 订舱单号 values act as the MBL numbers the waybill queries return.
        /// </summary>
        private const string Orders = "insert into t_op_seae (编号, 业务类型, 订舱单号) values ('SE0001', '普通货', 'MBL0001'), ('SE0002', '普通货', 'MBL0002');";

        private static Dictionary<string, object> Settings(string db, string files, string query, string url) => new Dictionary<string, object>
        {
            ["ConnectString"] = db,
            ["ConnectStringFile"] = files,
            ["QuerySql"] = query,
            ["ReqUrl"] = url,
            ["RequestTimeout"] = "10",
        };

        /// <summary>The QuerySql that quartz_jobs.xml gives the job.</summary>
        private static string ConfiguredQuery(string job) => XDocument.Load(Path.Combine(AppContext.BaseDirectory, "quartz_jobs.xml")).Descendants()
            .Single(e => e.Name.LocalName == "job" && e.Elements().First().Value == job).Descendants()
            .Single(e => e.Name.LocalName == "entry" && e.Elements().First().Value == "QuerySql").Elements().Last().Value;

        /// <summary>
        /// The parameter row with VL_ID 175 gives the job its document root. The stub holds
        /// MBL0001.pdf in its waybills folder and has no file for MBL0002.
        /// </summary>
        [Fact]
        public async Task JobGetMscSwbData_FilesTheFoundWaybillInTheDocumentFolder()
        {
            // TempPath under the base directory is cleared first, so files left by an earlier run
            // cannot affect this one.
            string tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TempPath");
            if (Directory.Exists(tempPath)) Directory.Delete(tempPath, true);
            string documents = JobTestHelper.TempFolder();
            string db = JobTestHelper.Database("cargo", Orders + "insert into t_sys_parameters_value (VL_ID, 参数值) values (175, '" + documents + "')");
            string files = JobTestHelper.Database("files");
            string data = JobTestHelper.TempFolder();
            Directory.CreateDirectory(Path.Combine(data, "waybills"));
            File.WriteAllText(Path.Combine(data, "waybills", "MBL0001.pdf"), "%PDF-1.4 waybill MBL0001");
            int port = JobTestHelper.FreePort();
            using (new StubServices(port, data))
            {
                // The second run finds the waybill filed and neither fetches nor records it again.
                await JobTestHelper.Run<JobGetMscSwbData>(Settings(db, files, ConfiguredQuery("JobGetMscSwbData"), "http://127.0.0.1:" + port + "/crawl"));
                await JobTestHelper.Run<JobGetMscSwbData>(Settings(db, files, ConfiguredQuery("JobGetMscSwbData"), "http://127.0.0.1:" + port + "/crawl"));
            }

            // The waybill is filed under <root>/<yyyyMM>/<MBL>/Seaway挂单. Its name is the MBL
            // number, a 14-digit timestamp and the fetched file name, joined by '_'. The month is
            // read at assert time.
            string folder = Path.Combine(documents, DateTime.Today.ToString("yyyyMM"), "MBL0001", "Seaway挂单");
            string filed = Assert.Single(Directory.GetFiles(folder));
            Assert.Matches(@"^MBL0001_\d{14}_MBL0001\.pdf$", Path.GetFileName(filed));
            Assert.Equal("%PDF-1.4 waybill MBL0001", File.ReadAllText(filed));
            // Only MBL0001 gets a folder, so MBL0002, which has no waybill at the stub, leaves
            // nothing behind.
            Assert.Equal(new[] { "MBL0001" }, Directory.GetDirectories(Path.Combine(documents, DateTime.Today.ToString("yyyyMM"))).Select(Path.GetFileName));

            DataTable opFile = JobTestHelper.Query(db, "select 编号, 文件类型, 大小, FID from t_op_file order by FID");
            // There are fourteen file rows, all on SE0001. The Seaway挂单 row has 大小 1, and its FID
            // links the single item row in the files database, whose 名称 is the full filed path.
            Assert.Equal(14, opFile.Rows.Count);
            Assert.All(opFile.Rows.Cast<DataRow>(), r => Assert.Equal("SE0001", r["编号"]));
            DataRow seaway = opFile.Rows.Cast<DataRow>().Single(r => (string)r["文件类型"] == "Seaway挂单");
            Assert.Equal(1, seaway["大小"]);
            DataTable items = JobTestHelper.Query(files, "select 编号, 名称, 类型, 文件类型, Pid from t_op_file_items");
            Assert.Equal(new object[] { "SE0001", filed, ".pdf", "Seaway挂单", seaway["FID"] }, Assert.Single(items.Rows.Cast<DataRow>()).ItemArray);
        }

        /// <summary>
        /// The listener answers every request with one waybill whose file_name starts with '../'.
        /// The job must write nothing beside the base directory and nothing under the document
        /// root, and it must add no t_op_file row.
        /// </summary>
        [Fact]
        public async Task JobGetMscSwbData_SkipsAFileNameThatWouldLeaveTempPath()
        {
            string documents = JobTestHelper.TempFolder();
            string db = JobTestHelper.Database("cargo", Orders + "insert into t_sys_parameters_value (VL_ID, 参数值) values (175, '" + documents + "')");
            // HttpListener prefixes must end with '/', hence the trailing slash.
            string url = "http://127.0.0.1:" + JobTestHelper.FreePort() + "/";
            string name = "escape-" + Guid.NewGuid().ToString("N") + ".pdf";
            using (HttpListener crawl = new HttpListener())
            {
                crawl.Prefixes.Add(url);
                crawl.Start();
                // The loop serves requests until the listener is disposed; the task is never
                // awaited.
                _ = Task.Run(async () =>
                {
                    while (crawl.IsListening)
                    {
                        HttpListenerContext context = await crawl.GetContextAsync();
                        byte[] body = Encoding.UTF8.GetBytes("{\"code\":\"200\",\"msg\":\"ok\",\"data\":[{\"mbn\":\"MBL0001\",\"code\":1,\"details\":{\"id\":\"1\",\"mbn\":\"MBL0001\",\"file_name\":\"../" + name + "\",\"file_url\":\"" + url + "x\"}}]}");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });
                // An inline query returns both orders' MBL numbers, so the crafted reply is
                // matched against real orders.
                await JobTestHelper.Run<JobGetMscSwbData>(Settings(db, JobTestHelper.Database("files"), "select 订舱单号 mbn from t_op_seae", url));
            }

            // This path is where a '../' name would land when resolved from TempPath under the
            // base directory.
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name)));
            Assert.Empty(Directory.GetFileSystemEntries(documents));
            Assert.Equal(0, JobTestHelper.Scalar(db, "select count(*) from t_op_file"));
        }

        /// <summary>
        /// SE0001's Seaway挂单 row has 大小 0 and SE0002's has 1, and the configured query turns this
        /// into one issue for MBL0001. The second run's query returns no rows, so exactly one issue
        /// is recorded across both runs.
        /// </summary>
        [Fact]
        public async Task JobSendMscSwbData_SendsTheQueryRowsAsAnIssueAndNothingWithoutRows()
        {
            string db = JobTestHelper.Database("cargo", Orders + "insert into t_op_file (编号, 文件类型, 大小) values ('SE0001', 'Seaway挂单', 0), ('SE0002', 'Seaway挂单', 1)");
            string data = JobTestHelper.TempFolder();
            int port = JobTestHelper.FreePort();
            using (StubServices services = new StubServices(port, data))
            {
                string url = "http://127.0.0.1:" + port + "/crawl";
                await JobTestHelper.Run<JobSendMscSwbData>(Settings(db, "", ConfiguredQuery("JobSendMscSwbData"), url));
                await JobTestHelper.Run<JobSendMscSwbData>(Settings(db, "", "select 订舱单号 mbn from t_op_seae where 1=0", url));

                Assert.Equal("[{\"mbn\":\"MBL0001\"}]", Assert.Single(services.Recorded("issues.jsonl")).ToString(Newtonsoft.Json.Formatting.None));
            }
        }
    }
}
