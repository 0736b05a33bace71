/*
 * Fee row id and business number returned by GetFeeList.
 */
using System.Data.SqlClient;
using Newtonsoft.Json;
using log4net;

namespace JobCreateFee
{
    public class jffee
    {

        public string ch_id { get; set; }
        public string bsno { get; set; }

    }
}
