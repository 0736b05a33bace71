/*
 * Business number, fee status and business status found for one master bill number.
 */
using System.Data.SqlClient;
using Newtonsoft.Json;
using log4net;

namespace JobCreateFee
{
    public class OPSEAE
    {
        public string BSNO { get; set; }
        public string FEESTATUS { get; set; }
        public string BSSTATUS { get; set; }
    }
}
