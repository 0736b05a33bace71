using System;
using Newtonsoft.Json;

namespace JobAutoCreateFee.Model
{
    /// <summary>
    /// 费用方案
    /// </summary>
    [JsonObject]
    public class MsFeeProject
    {
        /// <summary>
        /// 自增编号
        /// </summary>
        public String FA_ID { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public String FADESCRIP { get; set; }
        /// <summary>
        /// 服务类型
        /// </summary>
        public String PROJECTTYPE { set; get; }
        /// <summary>
        /// 主方案
        /// </summary>
        public bool ISDEFAUT { get; set; }
        /// <summary>
        /// 是否部门自动创建
        /// </summary>
        public Boolean ISDEP { get; set; }
        /// <summary>
        /// 应收应付
        /// </summary>
        public String FEETYPE { get; set; }
        /// <summary>
        /// 添加人
        /// </summary>
        public String INPUTBY { get; set; }
        /// <summary>
        /// 适用操作类型
        /// </summary>
        public String OPTYPE { get; set; }
    }
}
