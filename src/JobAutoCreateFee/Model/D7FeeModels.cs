/*
 * Defines JSON-serializable carriers for fee data: a unit and quantity pair, a charge row, a
 * currency rate row and a fee template detail row. Every member is a plain get/set with no logic,
 * so values such as Amount, TAX or TAXUNITPRICE are never derived from their neighbours here, and
 * whoever fills an object must set each one. Properties with explicit backing fields start at
 * empty strings, 0, false or "RMB". Auto-properties, including all of MsChFee and SALECORP, start
 * at null or 0. With Newtonsoft's default settings each public property is written under its own
 * name, and keys missing from the input keep these defaults.
 */
using Newtonsoft.Json;

namespace JobAutoCreateFee.Model
{
    /// <summary>
    /// Job单位和数量
    /// </summary>
    [JsonObject]
    public class MsFeeUnitD7
    {
        /// <summary>
        /// 单位
        /// </summary>
        private string _unit = string.Empty;
        /// <summary>
        /// UNIT and SUNIT are independent strings, and the class does not convert between them, so
        /// a caller that needs both must fill both; each starts as an empty string, not null.
        /// </summary>
        public string UNIT
        {
            get { return _unit; }
            set { _unit = value; }
        }
        /// <summary>
        /// 计算单位
        /// </summary>
        private string _sunit = string.Empty;
        public string SUNIT
        {
            get { return _sunit; }
            set { _sunit = value; }
        }
        /// <summary>
        /// 数量
        /// </summary>
        private decimal _quantity = 0;
        /// <summary>
        /// A decimal keeps fractional quantities such as 2.5 exact, and a new instance reports 0
        /// until QUANTITY is assigned.
        /// </summary>
        public decimal QUANTITY
        {
            get { return _quantity; }
            set { _quantity = value; }
        }
       
    }
    /// <summary>
    /// Json
    /// </summary>
    [JsonObject]
    public class MsChFee
    {
        #region 属性
        /// <summary>
        /// Unlike the classes around it, this one uses auto-properties with no initializers, so
        /// every string here, DE_ID and FA_ID included, is null on a new instance and every decimal
        /// is 0. Code reading an unfilled row must allow for null strings.
        /// </summary>
        public string DE_ID { get; set; }
        /// <summary>
        /// Yes/no values such as IsDebit, IsOpen, ISACC, IsAdvancedpay, IsInvoice and IsCrmOrderFee
        /// are strings here, while CodeFeeTemplateDetailAuto stores ISINVOICE and ISADVANCEDPAY as
        /// bool, so copying between the two needs an explicit conversion. Amount is not computed
        /// from UnitPrice and Quantity: a row with UnitPrice 10 and Quantity 3 still has Amount 0
        /// until it is assigned. EnterDate is a string, so no date format is enforced.
        /// </summary>
        public string FA_ID { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal TAXRATE { get; set; }
        /// <summary>
        /// 费用类型
        /// </summary>
        public string FeeType { get; set; }
        /// <summary>
        /// 费用项目
        /// </summary>
        public string FeeName { get; set; }
        /// <summary>
        /// 费用英文名称
        /// </summary>
        public string FeeEName { get; set; }
        /// <summary>
        /// 往来单位类型
        /// </summary>
        public string CustomerType { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public string CustomerName { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal UnitPrice { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Quantity { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Amount { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public string Currency { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal ExChangerate { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Reason { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string OpName { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public string AuditName { get; set; }
        /// <summary>
        /// 录入日期
        /// </summary>
        public string EnterDate { get; set; }
        /// <summary>
        /// 应收/应付编号
        /// </summary>
        public string DebitNo { get; set; }
        /// <summary>
        /// 是否锁定
        /// </summary>
        public string IsDebit { get; set; }
        /// <summary>
        /// 闭结
        /// </summary>
        public string IsOpen { get; set; }
        /// <summary>
        /// 财务接口
        /// </summary>
        public string ISACC { get; set; }
        /// <summary>
        /// 是否预付
        /// </summary>
        public string IsAdvancedpay { get; set; }
        /// <summary>
        /// 发票排序
        /// </summary>
        public string Sort { get; set; }
        /// <summary>
        /// 是否发票
        /// </summary>
        public string IsInvoice { get; set; }
        /// <summary>
        /// 费用区分
        /// </summary>
        public string FeeFrt { get; set; }
        /// <summary>
        /// 是否CRM订单费用
        /// </summary>
        public string IsCrmOrderFee { get; set; }
        #endregion
    }
    /// <summary>
    /// Json
    /// </summary>
    [JsonObject]
    public class MsFeeCurr
    {
        /// <summary>
        /// 费用ID
        /// </summary>
        private string _GID = string.Empty;
        /// <summary>
        /// GID and CURR start as empty strings rather than null, so an unfilled instance serializes
        /// them as "".
        /// </summary>
        public string GID
        {
            get { return _GID; }
            set { _GID = value; }
        }
        /// <summary>
        /// 币种
        /// </summary>
        private string _Curr = string.Empty;
        public string CURR
        {
            get { return _Curr; }
            set { _Curr = value; }
        }
        /// <summary>
        /// 汇率
        /// </summary>
        private decimal _defrate = 0;
        /// <summary>
        /// DEFRATE and CRDEFRATE are stored side by side with nothing tying them together, and both
        /// start at 0, so an amount multiplied by an unset rate becomes 0: 100 × 0 = 0.
        /// </summary>
        public decimal DEFRATE
        {
            get { return _defrate; }
            set { _defrate = value; }
        }
        /// <summary>
        /// 复核汇率
        /// </summary>
        private decimal _crdefrate = 0;
        public decimal CRDEFRATE
        {
            get { return _crdefrate; }
            set { _crdefrate = value; }
        }
    }
    /// <summary>
    /// Json
    /// </summary>
    [JsonObject]
    public class CodeFeeTemplateDetailAuto
    {
        #region 属性
        /// <summary>
        /// 自增编号
        /// </summary>
        private string _GID = string.Empty;
        public string GID
        {
            get { return _GID; }
            set { _GID = value; }
        }
        /// <summary>
        /// 模板ID
        /// </summary>
        private string _TEMPLATEID = string.Empty;
        /// <summary>
        /// TEMPLATEID ties a detail row to its template only through a matching string; the class
        /// holds no reference to a template object.
        /// </summary>
        public string TEMPLATEID
        {
            get { return _TEMPLATEID; }
            set { _TEMPLATEID = value; }
        }
        /// <summary>
        /// 费用项目
        /// </summary>
        private string _FEENAME = string.Empty;
        public string FEENAME
        {
            get { return _FEENAME; }
            set { _FEENAME = value; }
        }
        /// <summary>
        /// FEEDESCRIPTION is free text defaulting to an empty string, as is UNITPRICEDESCRPTION at
        /// the end of the class.
        /// </summary>
        private string _FEEDESCRIPTION = string.Empty;
        public string FEEDESCRIPTION
        {
            get { return _FEEDESCRIPTION; }
            set { _FEEDESCRIPTION = value; }
        }
        /// <summary>
        /// 序列
        /// </summary>
        private int _SORT = 0;
        /// <summary>
        /// SORT defaults to 0, so rows that never set it tie with each other when ordered by SORT.
        /// </summary>
        public int SORT
        {
            get { return _SORT; }
            set { _SORT = value; }
        }
        /// <summary>
        /// 往来单位
        /// </summary>
        private string _CLIENT = "";
        /// <summary>
        /// CLIENT, CLIENTREF and CUSTOMERNAME are three independent strings, and setting one does
        /// not fill the others.
        /// </summary>
        public string CLIENT
        {
            get { return _CLIENT; }
            set { _CLIENT = value; }
        }
        /// <summary>
        /// 参考往来单位
        /// </summary>
        private string _CLIENTREF = string.Empty;
        public string CLIENTREF
        {
            get { return _CLIENTREF; }
            set { _CLIENTREF = value; }
        }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        private string _CUSTOMERNAME = string.Empty;
        public string CUSTOMERNAME
        {
            get { return _CUSTOMERNAME; }
            set { _CUSTOMERNAME = value; }
        }
        /// <summary>
        /// 计量单位
        /// </summary>
        private string _UNIT = string.Empty;
        public string UNIT
        {
            get { return _UNIT; }
            set { _UNIT = value; }
        }
        /// <summary>
        /// 币种
        /// </summary>
        private string _CURRENCY = "RMB";
        /// <summary>
        /// A new row is priced in "RMB" unless CURRENCY is assigned. Deserialized JSON with no
        /// CURRENCY key keeps that value rather than null.
        /// </summary>
        public string CURRENCY
        {
            get { return _CURRENCY; }
            set { _CURRENCY = value; }
        }
        /// <summary>
        /// 单价
        /// </summary>
        private decimal _UNITPRICE = 0;
        public decimal UNITPRICE
        {
            get { return _UNITPRICE; }
            set { _UNITPRICE = value; }
        }
        /// <summary>
        /// 含税单价
        /// </summary>
        private decimal _TAXUNITPRICE = 0;
        /// <summary>
        /// TAXUNITPRICE and TAX are not computed from UNITPRICE and TAXRATE. Setting UNITPRICE to
        /// 100 and TAXRATE to any value leaves both at 0 until they are assigned.
        /// </summary>
        public decimal TAXUNITPRICE
        {
            get { return _TAXUNITPRICE; }
            set { _TAXUNITPRICE = value; }
        }
        /// <summary>
        /// 汇率
        /// </summary>
        private decimal _EXCHANGERATE = 0;
        /// <summary>
        /// EXCHANGERATE starts at 0, not 1, so any amount multiplied by it before it is assigned
        /// becomes 0.
        /// </summary>
        public decimal EXCHANGERATE
        {
            get { return _EXCHANGERATE; }
            set { _EXCHANGERATE = value; }
        }
        /// <summary>
        /// 税比率
        /// </summary>
        private decimal _TAXRATE = 0;
        public decimal TAXRATE
        {
            get { return _TAXRATE; }
            set { _TAXRATE = value; }
        }
        /// <summary>
        /// 税
        /// </summary>
        private decimal _TAX = 0;
        public decimal TAX
        {
            get { return _TAX; }
            set { _TAX = value; }
        }
        /// <summary>
        /// 费用区分
        /// </summary>
        private string _FEEFRT = string.Empty;
        public string FEEFRT
        {
            get { return _FEEFRT; }
            set { _FEEFRT = value; }
        }
        /// <summary>
        /// 创建人
        /// </summary>
        private string _CREATEUSER = string.Empty;
        public string CREATEUSER
        {
            get { return _CREATEUSER; }
            set { _CREATEUSER = value; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        private string _CREATETIME = string.Empty;
        /// <summary>
        /// CREATETIME is a string rather than a DateTime, so no format is enforced, and it starts
        /// empty.
        /// </summary>
        public string CREATETIME
        {
            get { return _CREATETIME; }
            set { _CREATETIME = value; }
        }
        /// <summary>
        /// 备注
        /// </summary>
        private string _REMARK = string.Empty;
        public string REMARK
        {
            get { return _REMARK; }
            set { _REMARK = value; }
        }
        /// <summary>
        /// 是否CTN费用
        /// </summary>
        private bool _ISCTN = false;
        /// <summary>
        /// ISCTN is a bool while the nearby ISCTNREF is a string. They are stored separately and
        /// can disagree if only one is set.
        /// </summary>
        public bool ISCTN
        {
            get { return _ISCTN; }
            set { _ISCTN = value; }
        }
        /// <summary>
        /// 是否加入装箱单
        /// </summary>
        private string _ISCTNREF = string.Empty;
        public string ISCTNREF
        {
            get { return _ISCTNREF; }
            set { _ISCTNREF = value; }
        }
        /// <summary>
        /// 是否发票
        /// </summary>
        private bool _ISINVOICE = false;
        /// <summary>
        /// ISINVOICE and ISADVANCEDPAY default to false. MsChFee holds the matching values as
        /// strings, and FeeTypeRefModel holds ISADVANCEDPAY as a string defaulting to "0".
        /// </summary>
        public bool ISINVOICE
        {
            get { return _ISINVOICE; }
            set { _ISINVOICE = value; }
        }
        /// <summary>
        /// 是否预付
        /// </summary>
        private bool _ISADVANCEDPAY = false;
        public bool ISADVANCEDPAY
        {
            get { return _ISADVANCEDPAY; }
            set { _ISADVANCEDPAY = value; }
        }
        /// <summary>
        /// 税点
        /// </summary>
        private decimal _ACCTAXRATE = 0;
        /// <summary>
        /// ACCTAXRATE is a separate decimal from TAXRATE, and the class keeps no relation between
        /// them.
        /// </summary>
        public decimal ACCTAXRATE
        {
            get { return _ACCTAXRATE; }
            set { _ACCTAXRATE = value; }
        }
        /// <summary>
        /// 销售公司
        /// </summary>
        public string SALECORP
        {
            // SALECORP is an auto-property without an initializer, so it is null on a new row
            // while the other strings here start as empty.
            get;
            set;
        }
        private string _UNITPRICEDESCRPTION = string.Empty;
        public string UNITPRICEDESCRPTION
        {
            get { return _UNITPRICEDESCRPTION; }
            set { _UNITPRICEDESCRPTION = value; }
        }
        #endregion
    }
}
