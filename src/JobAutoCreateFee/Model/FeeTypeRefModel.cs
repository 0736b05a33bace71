/*
 * Carries one fee-code reference row for Newtonsoft JSON: code, names, default currency, debit,
 * credit and unit, fee type and tax rate. Every member is a plain get/set, and only ISADVANCEDPAY
 * and TAXRATE have explicit defaults.
 */
using Newtonsoft.Json;

namespace JobAutoCreateFee.Model
{
    /// <summary>
    /// 费用科目参考
    /// </summary>
    [JsonObject]
    public class FeeTypeRefModel
    {
        public string FeeCode { get; set; }
        public string Name { get; set; }
        public string DefaultCurr { get; set; }
        public string Description { get; set; }
        public string CodeAndName { get; set; }
        public string DefaultDebit { get; set; }
        public string DefaultCredit { get; set; }
        public string DefaultDebitRef { get; set; }
        public string DefaultCreditRef { get; set; }
        public string DefaultUnit { get; set; }
        public string FEETYPE { get; set; }
        public string FEEFRT { get;set;}
        /// <summary>
        /// A string flag, "0" by default, not a bool.
        /// </summary>
        private string _ISADVANCEDPAY = "0";
        public string ISADVANCEDPAY
        {
            get { return _ISADVANCEDPAY; }
            set { _ISADVANCEDPAY = value; }
        }
        private decimal _TAXRATE = 0;
        public decimal TAXRATE
        {
            get { return _TAXRATE; }
            set { _TAXRATE = value; }
        }
    }
}
