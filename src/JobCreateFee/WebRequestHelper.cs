/*
 * Sends HTTP GET and POST requests through HttpWebRequest and returns the response body as a
 * string. Each method first overwrites the process-wide ServicePointManager.SecurityProtocol, so
 * that setting affects every later request in the process. The POST overloads send either a JSON
 * body or a URL-encoded form, ask for gzip or deflate, and pass the response to GetResponseBody,
 * which decompresses it by hand based on Content-Encoding. Error statuses and network failures
 * surface as exceptions from GetResponse and are not caught here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace JobCreateFee
{
    public static class WebRequestHelper
    {
        #region GET 方式请求接口
        /// <summary>
        /// GET方式请求
        /// </summary>
        /// <param name="url">例：http://api.example:9006/sms?username=test&amp;password=test</param>
        /// <returns></returns>
        public static string DoGet(string url)
        {
            string str_Result = "";

            //设置安全协议
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;


            // No timeout is set here, so HttpWebRequest's default applies. This path sends no
            // Accept-Encoding and reads the stream directly instead of going through
            // GetResponseBody.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.ContentLength = 0;
            WebResponse webr = request.GetResponse();
            Stream s = webr.GetResponseStream();
            StreamReader sr = new StreamReader(s);
            str_Result = sr.ReadToEnd();
            webr.Close();
            sr.Close();
            return str_Result;
        }
        #endregion

        #region POST 方式请求接口
        /// <summary>
        /// POST方式请求
        /// </summary>
        /// <param name="url">例：http://api.example:9006/Api/XXXX/Joininfo</param>
        /// <param name="timeout">API请求超时时间（单位：毫秒）默认为10秒</param>
        /// <param name="json">传入JSON字符串</param>
        /// <returns></returns>
        public static string DoPost(string url, string json, int timeout = 10000)
        {
            string str_Result = "";

            //设置安全协议
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;


            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            // The timeout, in milliseconds, covers GetRequestStream and GetResponse, and the
            // default 10000 is ten seconds.
            request.Timeout = timeout;
            // The header is added by hand without setting AutomaticDecompression, so compressed
            // replies arrive raw and GetResponseBody has to inflate them.
            request.Headers.Add("Accept-Encoding", "gzip, deflate");

            // A null, empty or whitespace-only json sends no body and no Content-Type.
            // ContentLength takes the UTF-8 byte count, not the string length, so a two-byte
            // character counts as 2.
            if (!string.IsNullOrWhiteSpace(json))
            {
                byte[] payload = System.Text.Encoding.UTF8.GetBytes(json);
                request.ContentType = "application/json; charset=utf-8";
                request.ContentLength = System.Text.Encoding.UTF8.GetByteCount(json);
                Stream getRequestStream = request.GetRequestStream();
                getRequestStream.Write(payload, 0, payload.Length);
                getRequestStream.Close();
            }
            else
            {
                request.ContentLength = 0;
            }

            WebResponse response = request.GetResponse();
            str_Result = GetResponseBody((HttpWebResponse)response);
            return str_Result;
        }

        public static string DoPost(string url, IDictionary<string, string> dic, int timeout = 10000)
        {
            string str_Result = "";

            //设置安全协议
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.Timeout = timeout;
            request.AllowAutoRedirect = true;
            request.Headers.Add("Accept-Encoding", "gzip, deflate");

            // A null dictionary throws here. Pairs are joined as key=value with "&" in enumeration
            // order, each key and value URL-encoded.
            if (dic.Count > 0)
            {
                string str_pm = string.Empty;
                foreach (var item in dic)
                {
                    if (str_pm.Length > 0)
                    {
                        str_pm += "&";
                    }
                    str_pm += WebUtility.UrlEncode(item.Key) + "=" + WebUtility.UrlEncode(item.Value);
                }

                // WebUtility.UrlEncode turns spaces into '+' and '&' into %26, so pairs a="x y"
                // and b="1&2" are sent as a=x+y&b=1%262.
                byte[] b = System.Text.Encoding.UTF8.GetBytes(str_pm);
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = b.Length;

                Stream getRequestStream = request.GetRequestStream();
                getRequestStream.Write(b, 0, b.Length);
                getRequestStream.Close();
            }
            else
            {
                // An empty dictionary posts an empty body with no Content-Type.
                request.ContentLength = 0;
            }


            WebResponse response = request.GetResponse();
            str_Result = GetResponseBody((HttpWebResponse)response);
            return str_Result;
        }
        #endregion

        private static string GetResponseBody(HttpWebResponse response)
        {
            var responseBody = string.Empty;
            // The Content-Encoding header is matched by lowercase substring, with gzip checked
            // before deflate, and any other value is read as plain UTF-8. The gzip reader is given
            // no explicit encoding, so StreamReader's default of UTF-8 with byte-order-mark
            // detection applies.
            if (response.ContentEncoding.ToLower().Contains("gzip"))
            {
                using (System.IO.Compression.GZipStream stream = new System.IO.Compression.GZipStream(response.GetResponseStream(), System.IO.Compression.CompressionMode.Decompress))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        responseBody = reader.ReadToEnd();
                    }
                }
            }
            else if (response.ContentEncoding.ToLower().Contains("deflate"))
            {
                using (System.IO.Compression.DeflateStream stream = new System.IO.Compression.DeflateStream(response.GetResponseStream(), System.IO.Compression.CompressionMode.Decompress))
                {
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        responseBody = reader.ReadToEnd();
                    }
                }
            }
            else
            {
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        responseBody = reader.ReadToEnd();
                    }
                }
            }
            return responseBody;
        }
    }
}
