/*
 * Turns DataTable rows into JSON, either as text or as a JArray, converts between DateTime values
 * and integer timestamps, and hashes strings to lowercase hex MD5. The members are independent
 * static helpers and share no state, and ToMd5 is an extension method on string.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Data;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace JobCreateFee
{
    public static class DataTableToJsonHelper
    {

        public static string ConvertToString(DataTable table)
        {
            StringWriter sw = new StringWriter();
            JsonWriter writer = new JsonTextWriter(sw);
            // The output is an array with one object per row, with properties in column order
            // keyed by column name, and a table with no rows gives "[]".
            writer.WriteStartArray();
            foreach (DataRow row in table.Rows)
            {
                writer.WriteStartObject();
                foreach (DataColumn column in table.Columns)
                {
                    writer.WritePropertyName(column.ColumnName);
                    writer.WriteValue(row[column.ColumnName]);
                }
                writer.WriteEndObject();
            }
            writer.WriteEndArray();

            return sw.ToString();
        }


        public static JArray ConvertToJson(DataTable table)
        {
            JArray jsonArr = new JArray();
            foreach (DataRow row in table.Rows)
            {
                JObject json = new JObject();
                foreach (DataColumn column in table.Columns)
                {
                    // Each cell is wrapped in a JValue as it stands, so the cell's runtime type
                    // decides its JSON type.
                    json.Add(column.ColumnName, new JValue(row[column.ColumnName]));
                }
                jsonArr.Add(json);
            }
            return jsonArr;
        }

        /// <summary>
        /// 将c# DateTime时间格式转换为Unix时间戳格式
        /// </summary>
        /// <param name="time">时间</param>
        /// <returns>long</returns>
        public static long ConvertDateTimeToInt(System.DateTime time)
        {
            // Subtracts a fixed tick count and divides by 10,000,000 ticks per second. Integer
            // division truncates toward zero, so 19,999,999 ticks past that count yields 1.
            return (time.Ticks - 621356256000000000) / 10000000;
        }


        ///  <summary>       
        ///  long类型转换为DateTime      
        ///  </summary>        
        ///  <param  name="timestamp"></param>          
        ///  <returns></returns>      
        public static DateTime GetDateTime(long timestamp)
        {
            System.DateTime startTime = TimeZoneInfo.ConvertTime(new System.DateTime(1970, 1, 1), TimeZoneInfo.Local); // 当地时区
            // Appending "0000" multiplies by 10,000, which reads the input as milliseconds and
            // turns it into ticks, so 1500 becomes 15,000,000 ticks, or 1.5 seconds.
            long t = long.Parse(timestamp + "0000");
            var toNow = new TimeSpan(t);
            // A fixed eight hours is added on top of the epoch offset, whatever the local zone is.
            var dt = startTime.Add(toNow).AddHours(8);
            return dt;

        }



        //32位加密
        public static string ToMd5(this string password)
        {
            string cl = "";
            MD5 md5 = MD5.Create();
            // Hashes the UTF-8 bytes of the string, and the 16-byte digest becomes 32 lowercase
            // hex characters, two per byte.
            byte[] s = md5.ComputeHash(Encoding.UTF8.GetBytes(password));
            for (int i = 0; i < s.Length; i++)
            {
                cl += s[i].ToString("x2");
            }
            return cl;
        }


    }
}
