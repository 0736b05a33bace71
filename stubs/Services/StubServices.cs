// Stand-in for the web services the jobs call, one HttpListener on 127.0.0.1 serving what its data
// folder holds:
//   POST /bill/list      the bill service's list (DjyReqFeeUrl): form compid; answers the bills of
//                        bills/<compid>.json not yet answered with Success
//   POST /bill/results   the bill service's results (DjyReturnFeeUrl): each posted array is appended
//                        as one line to bill-results.jsonl
//   POST /charge         the charging service (KFURL): billing, so it answers unpaid (code 402)
//                        unless a test's own call sets ChargingAccepts; each request is appended to
//                        charges.jsonl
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
                    answer = Answer(context.Request.Url.AbsolutePath, body, context.Request.QueryString);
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

        private byte[] Answer(string path, string body, System.Collections.Specialized.NameValueCollection query)
        {
            switch (path)
            {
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

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}
