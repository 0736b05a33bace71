namespace JobAutoCreateFee.Model
{
    /// <summary>
    /// Waybill file found by the crawl service; every field, including create_time, is kept as text.
    /// </summary>
    public class details
    {
        public string id { get; set; }
        public string mbn { get; set; }
        public string file_name { get; set; }
        public string file_url { get; set; }
        public string create_time { get; set; }
    }
}
