namespace JobAutoCreateFee.Model
{
    /// <summary>
    /// One container line of a shipment, with its counts, weights and type fields.
    /// </summary>
    public class Ctn
    {
        /// <summary>
        /// 60位的CTNID
        /// </summary>
        public string Ctnid { get; set; }
        /// <summary>
        /// 柜号
        /// </summary>
        public string Cntrno { get; set; }
        /// <summary>
        /// 封号
        /// </summary>
        public string Sealno { get; set; }
        /// <summary>
        /// 箱型
        /// </summary>
        public string CtnType { get; set; }
        /// <summary>
        /// EDI代码
        /// </summary>
        public string EdiCode { get; set; }
        /// <summary>
        /// 柜量，1x2+1
        /// </summary>
        public int CtnNum { get; set; }
        /// <summary>
        /// 件数
        /// </summary>
        public decimal Pkgs { get; set; }
        /// <summary>
        /// 毛重
        /// </summary>
        public decimal Kgs { get; set; }
        /// <summary>
        /// 体积
        /// </summary>
        public decimal Cbm { get; set; }
        /// <summary>
        /// TEU
        /// </summary>
        public int Teu { get; set; }

        /// <summary>
        /// These four repeat CtnTypeCode's fields, so a type lookup can be copied onto the
        /// container line.
        /// </summary>
        public string CTNCODE { get; set; }

        public string CTNTYPE { get; set; }

        public string CTNSIZE { get; set; }

        public string CTNALL { get; set; }
    }
}
