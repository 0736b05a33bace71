/*
 * Holds one record: a BSNO string and an ISDEFAUT flag, both plain properties.
 */
namespace JobAutoCreateFee.Model
{
    /// <summary>
    /// 操作工作单费用生成记录
    /// </summary>
    public class MsOpFeeCreate
    {
        public string BSNO { get; set; }
        public bool ISDEFAUT { get; set; }
    }
}
