// Stand-in for the web services the jobs call, one HttpListener on 127.0.0.1 serving what its data
// folder holds:
//   POST /bill/list      the bill service's list (DjyReqFeeUrl): form compid; answers the bills of
//                        bills/<compid>.json not yet answered with Success
//   POST /bill/results   the bill service's results (DjyReturnFeeUrl): each posted array is appended
//                        as one line to bill-results.jsonl
//   POST /charge         the charging service (KFURL): billing, so it answers unpaid (code 402)
//                        unless a test's own call sets ChargingAccepts; each request is appended to
//                        charges.jsonl
//   POST /crawl          the crawl service (ReqUrl): {"type":"search","data":[rows]} answers, per row,
//                        code 1 with the details of waybills/<mbn>.* when the folder holds one, else
//                        code 0; {"type":"issue","data":[rows]} appends the rows as one line to
//                        issues.jsonl
//   GET  /waybill/NAME   the bytes of waybills/NAME, the file_url of a found waybill
//   POST /booking        the booking service (ReqUrl): form content {assignBeginTime, assignEndTime}
//                        answers the bookings of bookings/*.json whose assignTime (the same
//                        milliseconds) is after assignBeginTime (when given) and up to assignEndTime
// Start: dotnet run --project stubs/Services -- PORT DATAFOLDER
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Services
{
    public sealed class StubServices : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string data;

        public StubServices(int port, string dataFolder)
        {
            data = dataFolder;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>Whether the charging service accepts a deduction; only a test sets it.</summary>
        public bool ChargingAccepts { get; set; }

        public static void Main(string[] args)
        {
            using (new StubServices(int.Parse(args[0]), args[1]))
            {
                Console.WriteLine("serving " + args[1] + " on http://127.0.0.1:" + args[0] + "/");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                int status = 200;
                byte[] answer;
                try
                {
                    answer = Answer(context.Request.Url.AbsolutePath, body);
                }
                catch (Exception ex)
                {
                    status = 500;
                    answer = Encoding.UTF8.GetBytes(ex.Message);
                }
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        private byte[] Answer(string path, string body)
        {
            if (path.StartsWith("/waybill/")) return File.ReadAllBytes(Path.Combine(data, "waybills", Path.GetFileName(WebUtility.UrlDecode(path.Substring(9)))));
            switch (path)
            {
                case "/crawl": return Text(Crawl(body));
                case "/booking": return Text(Bookings(Form(body)["content"]));
                case "/bill/list": return Text(BillList(Form(body)["compid"]));
                case "/bill/results": return Text(Record("bill-results.jsonl", JArray.Parse(body)));
                case "/charge": return Text(Charge(JObject.Parse(body)));
                default: throw new FileNotFoundException("no route " + path);
            }
        }

        private static byte[] Text(string text) => Encoding.UTF8.GetBytes(text);

        private static Dictionary<string, string> Form(string body) =>
            body.Split('&').Select(p => p.Split('=', 2)).ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");

        private string Record(string file, JToken posted)
        {
            lock (listener)
            {
                File.AppendAllText(Path.Combine(data, file), posted.ToString(Formatting.None) + "\n");
            }
            return "{\"code\":200,\"msg\":\"ok\"}";
        }

        /// <summary>Every line recorded in a .jsonl file of the data folder.</summary>
        public IEnumerable<JToken> Recorded(string file)
        {
            string path = Path.Combine(data, file);
            return File.Exists(path) ? File.ReadAllLines(path).Select(JToken.Parse).ToList() : new List<JToken>();
        }

        private string BillList(string company)
        {
            string file = Path.Combine(data, "bills", company + ".json");
            if (!File.Exists(file)) return "[]";
            HashSet<string> answered = Recorded("bill-results.jsonl").SelectMany(post => post)
                .Where(result => (bool)result["Success"]).Select(result => (string)result["ReceiveId"]).ToHashSet();
            return new JArray(JArray.Parse(File.ReadAllText(file)).Where(bill => !answered.Contains((string)bill["ReceiveId"]))).ToString();
        }

        private string Charge(JObject request)
        {
            Record("charges.jsonl", request);
            if ((string)request["command"] != "expend") return "{\"code\":400,\"msg\":\"unknown command\"}";
            return ChargingAccepts ? "{\"code\":200,\"msg\":\"扣费成功\"}" : "{\"code\":402,\"msg\":\"余额不足\"}";
        }

        private string Bookings(string content)
        {
            JObject window;
            try
            {
                window = JObject.Parse(content);
            }
            catch (JsonReaderException ex)
            {
                return new JObject { ["flag"] = false, ["code"] = "400", ["msg"] = ex.Message }.ToString();
            }
            if (window["assignEndTime"] == null) return "{\"flag\":false,\"code\":\"400\",\"msg\":\"assignEndTime is missing\"}";
            long begin = (long?)window["assignBeginTime"] ?? long.MinValue, end = (long)window["assignEndTime"];
            string folder = Path.Combine(data, "bookings");
            IEnumerable<JObject> bookings = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json").OrderBy(f => f).Select(f => JObject.Parse(File.ReadAllText(f))) : new JObject[0];
            JArray found = new JArray(bookings.Where(b => (long)b["assignTime"] > begin && (long)b["assignTime"] <= end));
            return new JObject { ["flag"] = true, ["code"] = "200", ["msg"] = "", ["data"] = found }.ToString();
        }

        private string Crawl(string body)
        {
            JObject request;
            try
            {
                request = JObject.Parse(body);
            }
            catch (JsonReaderException ex)
            {
                return new JObject { ["code"] = "400", ["msg"] = ex.Message }.ToString();
            }
            if (!(request["data"] is JArray rows)) return "{\"code\":\"400\",\"msg\":\"data is not an array\"}";
            switch ((string)request["type"])
            {
                case "issue":
                    Record("issues.jsonl", rows);
                    return "{\"code\":\"200\",\"msg\":\"ok\"}";
                case "search":
                    return new JObject { ["code"] = "200", ["msg"] = "ok", ["data"] = new JArray(rows.Select(row => Waybill((string)row["mbn"]))) }.ToString();
                default:
                    return "{\"code\":\"400\",\"msg\":\"unknown type\"}";
            }
        }

        private JObject Waybill(string mbn)
        {
            string folder = Path.Combine(data, "waybills");
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == mbn) : null;
            if (file == null) return new JObject { ["mbn"] = mbn, ["code"] = 0 };
            string name = Path.GetFileName(file);
            return new JObject
            {
                ["mbn"] = mbn,
                ["code"] = 1,
                ["details"] = new JObject
                {
                    ["id"] = mbn,
                    ["mbn"] = mbn,
                    ["file_name"] = name,
                    ["file_url"] = listener.Prefixes.First() + "waybill/" + Uri.EscapeDataString(name),
                    ["create_time"] = File.GetLastWriteTime(file).ToString("yyyy-MM-dd HH:mm:ss"),
                },
            };
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}
