namespace JobAutoCreateFee.Model
{
    /// <summary>
    /// Maps a freight term such as MsOpSeae.BLFRT to its EDI code.
    /// </summary>
    public class FrtCode
    {
        /// <summary>
        /// 运费符号
        /// </summary>
        public string FRT { get; set; }
        /// <summary>
        /// EDI代码
        /// </summary>
        public string EDICODE { get; set; }
    }
}
