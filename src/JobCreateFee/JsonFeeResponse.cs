/*
 * One bill from the fee service. ReceiveId is echoed in feedback, MBLNO finds the business, DATA
 * holds fee lines, and a non-empty CANCEL_NO makes the bill a cancellation.
 */
using System.Collections.Generic;

using System.Data.SqlClient;
using Newtonsoft.Json;
using log4net;

namespace JobCreateFee
{
    public class JsonFeeResponse
    {
        public string ReceiveId { get; set; }
        public string MBLNO  { get; set; }
        public string INVOICE_NO  { get; set; }
        public string CANCEL_NO { get; set; }
        public string TOTAL_AMOUNT { get; set; }
        public List<DJYFEE> DATA { get; set; }

    }
}
