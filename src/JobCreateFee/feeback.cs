/*
 * The import result for one bill, posted back to the fee service as JSON.
 */
using System.Data.SqlClient;

namespace JobCreateFee
{
    public class feeback
    {
        public string ReceiveId { get; set; }
        public bool Success { get; set; }
        public string Reason { get; set; }
    }
}
