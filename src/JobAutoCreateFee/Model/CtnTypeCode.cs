namespace JobAutoCreateFee.Model
{
    /// <summary>
    /// One container type: its code, description, size and EDI code.
    /// </summary>
    public class CtnTypeCode
    {
        /// <summary>
        /// 箱型编号
        /// </summary>
        public string CTNCODE { get; set; }
        /// <summary>
        /// 箱型描述
        /// </summary>
        public string CTNTYPE { get; set; }
        /// <summary>
        /// 箱型大小
        /// </summary>
        public string CTNSIZE { get; set; }
        /// <summary>
        /// 所有箱型
        /// </summary>
        public string CTNALL { get; set; }
        /// <summary>
        /// EDI编码
        /// </summary>
        public string EDICODE { get; set; }
    }
}
