using System;

namespace JobAutoCreateFee.Model
{
    /// <summary>
    /// 费用单位
    /// </summary>
    public class MsFeeUnit
    {
        /// <summary>
        /// 单位
        /// </summary>
        public String FEEUNIT { get; set; }
        /// <summary>
        /// 费用数量
        /// </summary>
        public Decimal FEEQUANTITY { get; set; }
    }
}
