/*
 * Describes a JSON response with lowercase property names: the top-level code and msg are strings,
 * while each data item's code is an int.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JobAutoCreateFee.Model
{
    public class JsonMscSwBResponse
    {
        public List<JsonMscSwBDataResponse> data { get; set; }
        public string code { get; set; }
        public string msg { get; set; }
    }

    public class JsonMscSwBDataResponse
    {
        public string mbn { get; set; }
        public int code { get; set; }
        public details details { get; set; }
        public string status { get; set; }
    }
}
