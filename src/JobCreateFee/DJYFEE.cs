/*
 * Carries one fee line of an incoming bill. Every field arrives as a string and is cleaned and
 * parsed by JobDjyFee before it is inserted.
 */
using System.Data.SqlClient;
using Newtonsoft.Json;
using log4net;

namespace JobCreateFee
{
    public class DJYFEE
    {
        public string FEECODE { get; set; }
        public string AMOUNT { get; set; }
        public string AMOUNT_USD { get; set; }
        public string CURRENCY { get; set; }
        public string CTNALL { get; set; }
        public string TAX { get; set; }
        public string COUNT { get; set; }
        public string UNIT { get; set; }
        public string RATE { get; set; }
    }
}
