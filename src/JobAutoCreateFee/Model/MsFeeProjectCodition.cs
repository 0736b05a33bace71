using System;

namespace JobAutoCreateFee.Model
{
    /// <summary>
    /// 费用方案条件
    /// </summary>
    public class MsFeeProjectCodition
    {
        /// <summary>
        /// 费用方案编号
        /// </summary>
        public String FA_ID { get; set; }
        /// <summary>
        /// 参数名称
        /// </summary>
        public String CONDITIONNAME { get; set;}
        /// <summary>
        /// 运算法则
        /// </summary>
        public String CONDITION { get; set;}
        /// <summary>
        /// 值
        /// </summary>
        public String CONDITIONVALUE { get; set;}
    }
}
