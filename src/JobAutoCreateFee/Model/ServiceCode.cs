namespace JobAutoCreateFee.Model
{
    /// <summary>
    /// Maps a transport mode such as MsOpSeae.SERVICE to its EDI code.
    /// </summary>
    public class ServiceCode
    {
        /// <summary>
        /// 运输方式
        /// </summary>
        public string SERVICE { get; set; }
        /// <summary>
        /// EDI代码
        /// </summary>
        public string EDICODE { get; set; }
    }
}
