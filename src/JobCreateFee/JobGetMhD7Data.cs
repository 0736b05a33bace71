/*
 * Copies booking data from a second database into local shipment records on a Quartz schedule.
 * Execute runs a configured query against the local database to list shipments. For each shipment
 * with a bill number, it asks the second database for a booking id and then for the booking's
 * report rows. Those rows are folded into booking-level totals, per-container totals keyed by
 * container id and per-type counts keyed by container type. The shipment's container rows are then
 * deleted and rewritten, and one update writes the header fields and counts to op_seae_billmanage
 * or op_seae, depending on the shipment type. The static helpers load code-mapping lists from the
 * local database once per run and look up lane and location codes in the second database.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quartz;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using JobAutoCreateFee.Model;

namespace JobCreateFee
{
    /// <summary>
    /// Quartz calls Execute on this job. Its inputs come from the job detail's data map under the
    /// keys ConnectString, MhConnectString and D6QuerySql.
    /// </summary>
    public class JobGetMhD7Data : IJob
    {
        /// <summary>
        /// log4net logger named after this class. Progress messages and any caught exception are
        /// written through it.
        /// </summary>
        log4net.ILog log = log4net.LogManager.GetLogger(typeof(JobGetMhD7Data));
        /// <summary>
        /// The method contains no await, so the whole run finishes on the calling thread before the
        /// returned task completes. A single catch surrounds the shipment loop, so one exception
        /// anywhere ends the run for every remaining shipment. That includes a failed conversion of
        /// a quantity, weight or measurement.
        /// </summary>
        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                //获取任务数据
                string ConnectString = context.JobDetail.JobDataMap.GetString("ConnectString");
                // ConnectString addresses the local database that holds op_seae, op_ctn and the
                // code tables. MhConnectString addresses the database that holds the bookings.
                string MhConnectString = context.JobDetail.JobDataMap.GetString("MhConnectString");
                // The shipment query text is used as is. The loop below reads MBLNO, BSNO and
                // BSTYPE columns from its result.
                string d6SQL = context.JobDetail.JobDataMap.GetString("D6QuerySql");

             
                log.Debug("开始获取数据");

                // dbcon is shared by the query, the three code-list loads and every delete, insert
                // and update below. SqlDataAdapter.Fill opens and closes a closed connection by
                // itself, so the fills need no Open. The ExecuteNonQuery calls further down must
                // open and close it explicitly.
                using (SqlConnection dbcon = new SqlConnection(ConnectString))
                {
                    StringBuilder strSql = new StringBuilder();
                    strSql.Append(d6SQL);
                    SqlCommand sqlcmd = new SqlCommand();
                    sqlcmd.CommandText = strSql.ToString();
                    // CommandTimeout is in seconds. The same 120000 is used for both booking
                    // procedures below.
                    sqlcmd.CommandTimeout = 120000;
                    sqlcmd.Connection = dbcon;
                    SqlDataAdapter sqlda = new SqlDataAdapter(sqlcmd);
                    DataTable dt = new DataTable();
                    sqlda.Fill(dt);
                    // The three mapping lists are loaded once per run, before the loop, and
                    // searched with List.Find. When EDI codes repeat, the first row returned by
                    // each query wins.
                    List<CtnTypeCode> CtnCodeList = GetCtnCodeList(dbcon);

                    List<ServiceCode> ServiceCodeList = GetServiceCodeList(dbcon);

                    List<FrtCode> FrtCodeList = GetFrtCodeList(dbcon);

                    if (dt.Rows.Count > 0)
                    {
                        log.Debug(string.Format("数据{0}条",dt.Rows.Count));
                        // Shipments are handled one at a time, each with its own lookups and
                        // writes. Writes already made for earlier shipments stay in place if a
                        // later one fails.
                        foreach (DataRow dr in dt.Rows)
                        {
                            // The bill number finds the booking, BSNO keys the local records, and
                            // BSTYPE picks the target table.
                            string blno = dr["MBLNO"].ToString();
                            string bsno= dr["BSNO"].ToString();
                            string bstype = dr["BSTYPE"].ToString();
                            // Rows without a bill number are skipped silently. No lookup or write
                            // happens for them.
                            if (!string.IsNullOrEmpty(blno))
                            {
                                log.Debug("提单号：" + blno);
                                // Left-pads BSNO with spaces to ten characters, the same result as
                                // PadLeft(10). For example, "12345" becomes five spaces followed
                                // by "12345"; longer values are unchanged. The padded value keys
                                // the delete, the inserts and the update, so those statements only
                                // match rows stored in this padded form.
                                while (bsno.Length < 10)
                                {
                                    bsno = " " + bsno;
                                }


                                // A new connection to the booking database is created for each
                                // shipment and disposed when that shipment is done. It is never
                                // opened explicitly because it is used only through adapter fills.
                                using (SqlConnection MhDbcon = new SqlConnection(MhConnectString))
                                {
                                        string BOOKID = "";
                                        //先查BOOKID
                                        StringBuilder strMhSql = new StringBuilder();
                                        // spGetBookingId is called with the bill number as a
                                        // parameter.
                                        strMhSql.Append("exec spGetBookingId @BlNo ");
                                        SqlCommand sqlcmd2 = new SqlCommand();
                                        sqlcmd2.CommandText = strMhSql.ToString();
                                        sqlcmd2.CommandTimeout = 120000;
                                        sqlcmd2.Connection = MhDbcon;
                                        sqlcmd2.Parameters.AddWithValue("@BlNo", blno);
                                        SqlDataAdapter sqlda2 = new SqlDataAdapter(sqlcmd2);
                                        DataTable dt2 = new DataTable();
                                        sqlda2.Fill(dt2);
                                        if (dt2.Rows.Count > 0)
                                        {
                                            foreach (DataRow dr2 in dt2.Rows)
                                            {
                                                // With several result rows, the BookingId of the
                                                // last row read is the one kept.
                                                BOOKID = dr2["BookingId"].ToString();

                                            }
                                        }

                                        // Without a booking id, nothing is changed locally and
                                        // only a debug message is logged.
                                        if (!string.IsNullOrEmpty(BOOKID))
                                        {

                                            log.Debug("BOOKID：" + BOOKID);


                                            StringBuilder builder = new StringBuilder();
                                            // The result is handled as one row per cargo line.
                                            // Header fields come from the first row only,
                                            // quantities are summed over all rows, and rows
                                            // sharing a ContainerId are merged into one container.
                                            builder.Append("exec sp_Rpt_GetBooking @BookingId ");
                                            SqlCommand mySqlCommand = new SqlCommand();
                                            mySqlCommand.CommandText = builder.ToString();
                                            mySqlCommand.CommandTimeout = 120000;
                                            mySqlCommand.Connection = MhDbcon;
                                            mySqlCommand.Parameters.AddWithValue("@BookingId", BOOKID);
                                            SqlDataAdapter adapter = new SqlDataAdapter(mySqlCommand);

                                            DataTable dtMhInfo = new DataTable();
                                            adapter.Fill(dtMhInfo);

                                            // An empty result means no delete, insert or update
                                            // for this shipment, only a debug message.
                                            if (dtMhInfo.Rows.Count > 0)
                                            {
                                                // i counts rows from 1 so that the header block
                                                // below runs for the first row only.
                                                int i = 1;
                                                string strCntrType = "S";//判断20GP 40HC 冷箱的
                                                // Booking-level package, measurement and weight
                                                // totals, summed over every row, including repeated
                                                // rows for the same container.
                                                int TTLPKG = 0;
                                                decimal TTLCBM = 0;
                                                decimal TTLKGS = 0;
                                                string ServiceContractNo = "";
                                                string Remark = "";
                                                string VesselName = "";
                                                string VesselVoyage = "";
                                                string PortLoad = "";
                                                string PortDischarge = "";
                                                string PortDestination = "";
                                                string TermsCode = "";
                                                string FrtCode = "";
                                                string ShipperDescription = "";
                                                string MarksNumbers = "";
                                                string HarmonizedCode = "";
                                                string PackageType = "";
                                                string PortDischargeState = "";
                                                string Shipper = "";
                                                string Consignee = "";
                                                string NotifyParty = "";

                                                string PLORID = "";
                                                string PODID = "";
                                                string FINALDESTID = "";
                                                string ETA = "";

                                                string Mhlane = "";

                                                // BsCtns holds one entry per distinct ContainerId,
                                                // with that container's own totals. Each entry
                                                // becomes one op_ctn row.
                                                List<Ctn> BsCtns = new List<Ctn>();
                                                // BsCtnCountList holds one entry per distinct CTNALL
                                                // value, with the number of containers of that type
                                                // and their summed TEU. It feeds the container
                                                // summary string and the count columns of the
                                                // update.
                                                List<Ctn> BsCtnCountList = new List<Ctn>();

                                                foreach (DataRow drMh in dtMhInfo.Rows)
                                                {
                                                    if (i == 1)
                                                    {

                                                        string IsNonOperReefer = drMh["IsNonOperReefer"].ToString();
                                                        if (IsNonOperReefer == "0") strCntrType = "R";
                                                        ServiceContractNo = drMh["ServiceContract"].ToString();
                                                        Remark = drMh["Comment"].ToString();
                                                        VesselName = drMh["Vessel"].ToString();
                                                        VesselVoyage = drMh["Voyage"].ToString();
                                                        PortLoad = drMh["POL"].ToString();
                                                        PortDischarge = drMh["POD"].ToString();

                                                        // The booking's terms code is translated to the
                                                        // local SERVICE value through the code_service_edi
                                                        // list. With no match, the raw code is written
                                                        // unchanged.
                                                        TermsCode = drMh["TermsCode"].ToString();
                                                        ServiceCode mtServiceCode = ServiceCodeList.Find(x => x.EDICODE == TermsCode);
                                                        if (mtServiceCode != null) TermsCode = mtServiceCode.SERVICE;

                                                        // For the United States or Canada, the state code is
                                                        // appended after a comma, so "Chicago" with state
                                                        // "IL" becomes "Chicago,IL". This combined text is
                                                        // written to DESTINATION and is also what
                                                        // GetMHPortid looks up. The location code is
                                                        // therefore found only if uLocation stores the name
                                                        // in that same form.
                                                        PortDestination = drMh["FinalDest"].ToString();
                                                        string strPortDestCountry = drMh["FinalDestCountry"].ToString();//美国要LD+州
                                                        if (strPortDestCountry == "United States" || strPortDestCountry == "Canada")
                                                        {
                                                            string strFinalDestCountryStateCode = drMh["FinalDestCountryStateCode"].ToString();
                                                            PortDestination = PortDestination + "," + strFinalDestCountryStateCode;
                                                        }

                                                        log.Debug("提单号：" + blno +" ,目的港："+PortDestination);

                                                        // The payment type is mapped to the local freight
                                                        // code through code_frt's MHEDI column. When no row
                                                        // matches, the raw description is kept.
                                                        FrtCode = drMh["PaymentTypeDescription"].ToString();
                                                        var mFrtCode = FrtCodeList.Find(x => x.EDICODE == FrtCode);
                                                        if (mFrtCode != null) FrtCode = mFrtCode.FRT;

                                                        ShipperDescription = drMh["ShipperDescription"].ToString();
                                                        MarksNumbers = drMh["MarksNumbers"].ToString();
                                                        HarmonizedCode = drMh["HarmonizedCode"].ToString();
                                                        PackageType = drMh["PackageType"].ToString();

                                                        // Each party block is the name, a line break, then
                                                        // the address. The contact is added on a further
                                                        // line only when it is not empty. For the notify
                                                        // party the address is optional too, so a name alone
                                                        // yields a single line.
                                                        Shipper = drMh["BLShipper"].ToString() + Environment.NewLine + drMh["BLShipperAddress"].ToString();
                                                        if (!string.IsNullOrEmpty(drMh["BLShipperContact"].ToString())) Shipper = Shipper + Environment.NewLine + drMh["BLShipperContact"].ToString();

                                                        Consignee = drMh["BLConsignee"].ToString() + Environment.NewLine + drMh["BLConsigneeAddress"].ToString();
                                                        if (!string.IsNullOrEmpty(drMh["BLConsigneeContact"].ToString())) Consignee = Consignee + Environment.NewLine + drMh["BLConsigneeContact"].ToString();

                                                        NotifyParty = drMh["BLNotify1"].ToString();
                                                        if (!string.IsNullOrEmpty(drMh["BLNotify1Address"].ToString())) NotifyParty = NotifyParty + Environment.NewLine + drMh["BLNotify1Address"].ToString();
                                                        if (!string.IsNullOrEmpty(drMh["BLNotify1Contact"].ToString())) NotifyParty = NotifyParty + Environment.NewLine + drMh["BLNotify1Contact"].ToString();

                                                        // These lookups run once, on the first row, against
                                                        // the booking database. Each returns an empty string
                                                        // when nothing matches, and that empty string is
                                                        // written to the LANE or ID column.
                                                        Mhlane = GetMHLane(BOOKID, MhDbcon);
                                                        PLORID = GetMHPortid(PortLoad, MhDbcon);
                                                        PODID = GetMHPortid(PortDischarge, MhDbcon);
                                                        FINALDESTID = GetMHPortid(PortDestination, MhDbcon);

                                                        
                                                    }
                                                    // Convert.ToInt32 and Convert.ToDecimal throw on a
                                                    // database null in Quantity, Measurement or Weight,
                                                    // which ends the whole run through the outer catch.
                                                    TTLPKG = TTLPKG + Convert.ToInt32(drMh["Quantity"]);
                                                    TTLCBM = TTLCBM + Convert.ToDecimal(drMh["Measurement"]);
                                                    TTLKGS = TTLKGS + Convert.ToDecimal(drMh["Weight"]);



                                                    string ContainerNumber = drMh["ContainerNumber"].ToString();
                                                    string SealNumber = drMh["SealNumber"].ToString();
                                                    string ContainerTypeCode = drMh["ContainerTypeCode"].ToString();
                                                    string CtnsCount = drMh["CtnsCount"].ToString();

                                                    // The booking's EDI container type is matched
                                                    // against the MHEDI codes loaded from code_ctn_edi.
                                                    CtnTypeCode MsgCtnType = CtnCodeList.Find(x => x.EDICODE == ContainerTypeCode);

                                                    //创建柜子
                                                    string Ctnid = drMh["ContainerId"].ToString();
                                                    // Rows are merged by ContainerId, not by container
                                                    // number. The first row seen for a container fixes
                                                    // its number, seal and type.
                                                    Ctn bsCtn = BsCtns.Find(x => x.Ctnid == Ctnid);
                                                    if (bsCtn == null)
                                                    {
                                                        Ctn NewCtn = new Ctn();
                                                        NewCtn.Ctnid = Ctnid;
                                                        NewCtn.Cntrno = ContainerNumber;
                                                        NewCtn.Sealno = SealNumber;
                                                        // An unmapped EDI code becomes both CTNALL and
                                                        // CTNCODE, and size and type stay null; the insert
                                                        // turns those nulls into empty strings. Such a
                                                        // container still appears in the summary string and
                                                        // the TEU total, but matches none of the count
                                                        // columns below.
                                                        if (MsgCtnType != null)
                                                        {
                                                            NewCtn.CTNALL = MsgCtnType.CTNALL;
                                                            NewCtn.CTNSIZE = MsgCtnType.CTNSIZE;
                                                            NewCtn.CTNTYPE = MsgCtnType.CTNTYPE;
                                                            NewCtn.CTNCODE = MsgCtnType.CTNCODE;
                                                        }
                                                        else
                                                        {
                                                            NewCtn.CTNALL = ContainerTypeCode;
                                                            NewCtn.CTNCODE = ContainerTypeCode;
                                                        }

                                                        NewCtn.EdiCode = ContainerTypeCode;
                                                        // Each entry stands for one physical container. The
                                                        // insert writes CTNNUM as the literal 1 regardless.
                                                        NewCtn.CtnNum = 1;
                                                        NewCtn.Pkgs = Convert.ToInt32(drMh["Quantity"]);
                                                        NewCtn.Cbm = Convert.ToDecimal(drMh["Measurement"]);
                                                        NewCtn.Kgs = Convert.ToDecimal(drMh["Weight"]);
                                                        int teu = 1;
                                                        // TEU is 2 when "40" occurs anywhere in the
                                                        // booking's container type code, and 1 otherwise.
                                                        // For example, "40HQ" gives 2 and "22G1" gives 1.
                                                        // This value feeds both the per-container TEU and
                                                        // the per-type TEU totals.
                                                        if (ContainerTypeCode.IndexOf("40") >= 0)
                                                        {
                                                            teu = 2;
                                                        }
                                                        NewCtn.Teu = teu;

                                                        // Type counts are grouped by CTNALL and updated only
                                                        // when a container is first seen, so extra rows for
                                                        // the same container do not inflate them. Example:
                                                        // containers A and B of 40HC and C of 20GP, with the
                                                        // 40HC EDI codes containing "40", give 40HC with
                                                        // CtnNum 2 and Teu 4, and 20GP with CtnNum 1 and Teu
                                                        // 1.
                                                        Ctn bsCtnCount = BsCtnCountList.Find(x => x.CTNALL == NewCtn.CTNALL);
                                                        if (bsCtnCount == null)
                                                        {
                                                            Ctn GroupCtn = new Ctn();
                                                            GroupCtn.CTNALL = NewCtn.CTNALL;
                                                            GroupCtn.CtnNum = 1;
                                                            GroupCtn.Teu = NewCtn.Teu;
                                                            BsCtnCountList.Add(GroupCtn);
                                                        }
                                                        else
                                                        {
                                                            bsCtnCount.CtnNum = bsCtnCount.CtnNum + 1;
                                                            bsCtnCount.Teu = bsCtnCount.Teu + NewCtn.Teu;
                                                        }

                                                        BsCtns.Add(NewCtn);

                                                    }
                                                    else
                                                    {
                                                        // A further row for a known container adds only its
                                                        // packages, measurement and weight to that
                                                        // container.
                                                        bsCtn.Pkgs = bsCtn.Pkgs + Convert.ToInt32(drMh["Quantity"]);
                                                        bsCtn.Cbm = bsCtn.Cbm + Convert.ToDecimal(drMh["Measurement"]);
                                                        bsCtn.Kgs = bsCtn.Kgs + Convert.ToDecimal(drMh["Weight"]);
                                                    }

                                                    i = i + 1;
                                                }


                                                //删掉柜子
                                                if (bstype == "分单")
                                                {
                                                    // Existing op_ctn rows for the shipment are removed
                                                    // before the inserts, so a rerun replaces the
                                                    // containers instead of adding another copy; each
                                                    // insert gets a fresh GUID, so nothing else would
                                                    // stop duplicates. Both branches run the same
                                                    // delete. The explicit Open is needed because
                                                    // ExecuteNonQuery requires an open connection, and
                                                    // the Close lets the next Open succeed.
                                                    dbcon.Open();
                                                    string deleteCtn = "delete from op_ctn where BSNO=@BSNO ";
                                                    SqlCommand cmd1 = new SqlCommand(deleteCtn, dbcon);
                                                    cmd1.Parameters.AddWithValue("@BSNO", bsno);
                                                    cmd1.ExecuteNonQuery();
                                                    dbcon.Close();
                                                }
                                                else
                                                {
                                                    dbcon.Open();
                                                    string deleteCtn = "delete from op_ctn where BSNO=@BSNO ";
                                                    SqlCommand cmd1 = new SqlCommand(deleteCtn, dbcon);
                                                    cmd1.Parameters.AddWithValue("@BSNO", bsno);
                                                    cmd1.ExecuteNonQuery();
                                                    dbcon.Close();
                                                }
                                                //算柜子字符串
                                                string strCTNSTR = "";
                                                // strCTNSTR lists each type as CTNALL*count,
                                                // space-separated in first-seen order. strCtnCount
                                                // collects SET fragments for the per-type count
                                                // columns. With the example above they become
                                                // "40HC*2 20GP*1" and ",CNTR4=2,CNTR1=1,TEU=5".
                                                string strCtnCount = "";
                                                int iTEU = 0;
                                                int iCntr40Count = 0;
                                                int iCntr20count = 0;
                                                int iCntr45hqCount = 0;
                                                int iCntr40hqCount = 0;

                                                // Only the CTNALL values tested below produce a
                                                // count column. Each fragment starts with a comma
                                                // because it is appended after the last fixed
                                                // assignment of the update. 20GP and 20RF add to
                                                // iCntr20count; 40GP and 40RF to iCntr40Count; 40RH
                                                // and 40HC to iCntr40hqCount; 45HC and 45HQ to
                                                // iCntr45hqCount, and both of those write CNTR9.
                                                foreach (Ctn ct in BsCtnCountList)
                                                {
                                                    if (!string.IsNullOrEmpty(strCTNSTR))
                                                        strCTNSTR = strCTNSTR + " " + ct.CTNALL + "*" + ct.CtnNum.ToString();
                                                    else
                                                        strCTNSTR = ct.CTNALL + "*" + ct.CtnNum.ToString();
                                                    iTEU = iTEU + ct.Teu;

                                                    if (ct.CTNALL == "20GP")
                                                    {
                                                        strCtnCount = strCtnCount + ",CNTR1=" + ct.CtnNum.ToString();
                                                        iCntr20count = iCntr20count + ct.CtnNum;
                                                    }
                                                    if (ct.CTNALL == "20RF")
                                                    {
                                                        strCtnCount = strCtnCount + ",CNTR5=" + ct.CtnNum.ToString();
                                                        iCntr20count = iCntr20count + ct.CtnNum;
                                                    }
                                                    if (ct.CTNALL == "40GP")
                                                    {
                                                        strCtnCount = strCtnCount + ",CNTR2=" + ct.CtnNum.ToString();
                                                        iCntr40Count = iCntr40Count + ct.CtnNum;
                                                    }
                                                    if (ct.CTNALL == "40RF")
                                                    {
                                                        strCtnCount = strCtnCount + ",CNTR6=" + ct.CtnNum.ToString();
                                                        iCntr40Count = iCntr40Count + ct.CtnNum;
                                                    }
                                                    if (ct.CTNALL == "40RH")
                                                    {
                                                        strCtnCount = strCtnCount + ",CNTR7=" + ct.CtnNum.ToString();
                                                        iCntr40hqCount = iCntr40hqCount + ct.CtnNum;
                                                    }
                                                    if (ct.CTNALL == "45HC")
                                                    {
                                                        strCtnCount = strCtnCount + ",CNTR9=" + ct.CtnNum.ToString();
                                                        iCntr45hqCount = iCntr45hqCount + ct.CtnNum;
                                                    }
                                                    if (ct.CTNALL == "40HC")
                                                    {
                                                        strCtnCount = strCtnCount + ",CNTR4=" + ct.CtnNum.ToString();
                                                        iCntr40hqCount = iCntr40hqCount + ct.CtnNum;
                                                    }
                                                    if (ct.CTNALL == "45HQ")
                                                    {
                                                        strCtnCount = strCtnCount + ",CNTR9=" + ct.CtnNum.ToString();
                                                        iCntr45hqCount = iCntr45hqCount + ct.CtnNum;
                                                    }

                                                }
                                                // TEU is appended once, after all types, as the sum
                                                // of every group's TEU.
                                                strCtnCount = strCtnCount + ",TEU=" + iTEU.ToString();

                                                // One op_ctn row is inserted per distinct container,
                                                // each with its own open and close of dbcon. The two
                                                // branches write the same columns.
                                                foreach (Ctn cts in BsCtns)
                                                {
                                                    if (bstype == "分单")
                                                    {
                                                        dbcon.Open();
                                                        string cmdString = "insert into op_ctn (CTN_ID,BSNO,CTNCODE,SIZE,CTN,CTNNUM,TEU,CTNALL,CNTRNO,SEALNO,PKGS,KINDPKGS,KGS,CBM) values (" +
                                                            "@CTN_ID,@BSNO,@CTNCODE,@SIZE,@CTN,1,@TEU,@CTNALL,@CNTRNO,@SEALNO,@PKGS,@KINDPKGS,@KGS,@CBM )";
                                                        SqlCommand cmd7 = new SqlCommand(cmdString, dbcon);
                                                        // A new GUID string is the row key for every insert.
                                                        cmd7.Parameters.AddWithValue("@CTN_ID", Guid.NewGuid().ToString());
                                                        cmd7.Parameters.AddWithValue("@BSNO", bsno);
                                                        cmd7.Parameters.AddWithValue("@CTNCODE", cts.CTNCODE ?? "");
                                                        cmd7.Parameters.AddWithValue("@SIZE", cts.CTNSIZE ?? "");
                                                        cmd7.Parameters.AddWithValue("@CTN", cts.CTNTYPE ?? "");
                                                        cmd7.Parameters.AddWithValue("@TEU", cts.Teu);
                                                        cmd7.Parameters.AddWithValue("@CTNALL", cts.CTNALL ?? "");
                                                        cmd7.Parameters.AddWithValue("@CNTRNO", cts.Cntrno ?? "");
                                                        cmd7.Parameters.AddWithValue("@SEALNO", cts.Sealno ?? "");
                                                        cmd7.Parameters.AddWithValue("@PKGS", cts.Pkgs);
                                                        // KINDPKGS takes the first booking row's package
                                                        // type for every container.
                                                        cmd7.Parameters.AddWithValue("@KINDPKGS", PackageType);
                                                        cmd7.Parameters.AddWithValue("@KGS", cts.Kgs);
                                                        cmd7.Parameters.AddWithValue("@CBM", cts.Cbm);

                                                        cmd7.ExecuteNonQuery();
                                                        dbcon.Close();
                                                    }
                                                    else
                                                    {
                                                        dbcon.Open();
                                                        string cmdString = "insert into op_ctn (CTN_ID,BSNO,CTNCODE,SIZE,CTN,CTNNUM,TEU,CTNALL,CNTRNO,SEALNO,PKGS,KINDPKGS,KGS,CBM) values (" +
                                                            "@CTN_ID,@BSNO,@CTNCODE,@SIZE,@CTN,1,@TEU,@CTNALL,@CNTRNO,@SEALNO,@PKGS,@KINDPKGS,@KGS,@CBM )";
                                                        SqlCommand cmd7 = new SqlCommand(cmdString, dbcon);
                                                        cmd7.Parameters.AddWithValue("@CTN_ID", Guid.NewGuid().ToString());
                                                        cmd7.Parameters.AddWithValue("@BSNO", bsno);
                                                        cmd7.Parameters.AddWithValue("@CTNCODE", cts.CTNCODE ?? "");
                                                        cmd7.Parameters.AddWithValue("@SIZE", cts.CTNSIZE ?? "");
                                                        cmd7.Parameters.AddWithValue("@CTN", cts.CTNTYPE ?? "");
                                                        cmd7.Parameters.AddWithValue("@TEU", cts.Teu);
                                                        cmd7.Parameters.AddWithValue("@CTNALL", cts.CTNALL ?? "");
                                                        cmd7.Parameters.AddWithValue("@CNTRNO", cts.Cntrno ?? "");
                                                        cmd7.Parameters.AddWithValue("@SEALNO", cts.Sealno ?? "");
                                                        cmd7.Parameters.AddWithValue("@PKGS", cts.Pkgs);
                                                        cmd7.Parameters.AddWithValue("@KINDPKGS", PackageType);
                                                        cmd7.Parameters.AddWithValue("@KGS", cts.Kgs);
                                                        cmd7.Parameters.AddWithValue("@CBM", cts.Cbm);

                                                        cmd7.ExecuteNonQuery();
                                                        dbcon.Close();
                                                    }
                                                }

                                                //更新业务信息
                                                StringBuilder builder2 = new StringBuilder();
                                                // The shipment type picks the table: the value "分单"
                                                // updates op_seae_billmanage, and any other value
                                                // updates op_seae. The op_seae_billmanage statement
                                                // does not set SERVICECONTRACTNO, HSCODE or LANE.
                                                // strCtnCount is concatenated into the SQL text
                                                // before the WHERE clause; it is built only from the
                                                // fixed column names and integer counts above.
                                                if (bstype == "分单")
                                                {
                                                    builder2.Append("update op_seae_billmanage set REMARK=@Comment,VESSEL=@Vessel,VOYNO=@Voyage,PORTLOAD=@POL");
                                                    builder2.Append(",PORTDISCHARGE=@POD,DESTINATION=@DEST,SERVICE=@TermsCode,BLFRT=@PaymentTypeDescription,DESCRIPTION=@ShipperDescription,MARKS=@MarksNumbers");
                                                    builder2.Append(",PKGS=@PKGS,KGS=@KGS,CBM=@CBM,KINDPKGS=@PackageType,NOPKGS=@PKGSKIND,GROSSWEIGHT=@GOODKGS,MEASUREMENT=@GOODCBM,CNTRTOTAL=@CTNSTR");
                                                    builder2.Append(",PORTLOADID=@POLID,PORTDISCHARGEID=@PODID,DESTINATIONID=@FinalDestID");
                                                    builder2.Append(",SHIPPER=@SHIPPER,CONSIGNEE=@CONSIGNEE,NOTIFYPARTY=@NOTIFYPARTY " + strCtnCount + " where BSNO=@BSNO");
                                                }
                                                else
                                                {
                                                    builder2.Append("update op_seae set SERVICECONTRACTNO=@ServiceContract,REMARK=@Comment,VESSEL=@Vessel,VOYNO=@Voyage,PORTLOAD=@POL");
                                                    builder2.Append(",PORTDISCHARGE=@POD,DESTINATION=@DEST,SERVICE=@TermsCode,BLFRT=@PaymentTypeDescription,DESCRIPTION=@ShipperDescription,MARKS=@MarksNumbers");
                                                    builder2.Append(",PKGS=@PKGS,KGS=@KGS,CBM=@CBM,HSCODE=@HarmonizedCode,KINDPKGS=@PackageType,NOPKGS=@PKGSKIND,GROSSWEIGHT=@GOODKGS,MEASUREMENT=@GOODCBM,CNTRTOTAL=@CTNSTR");
                                                    builder2.Append(",PORTLOADID=@POLID,PORTDISCHARGEID=@PODID,DESTINATIONID=@FinalDestID");
                                                    builder2.Append(",SHIPPER=@SHIPPER,CONSIGNEE=@CONSIGNEE,NOTIFYPARTY=@NOTIFYPARTY,LANE=@MHLANE " + strCtnCount + " where BSNO=@BSNO");
                                                }


                                   

                                                // Opened explicitly because ExecuteNonQuery needs an
                                                // open connection.
                                                dbcon.Open();

                                                // Logs the SQL text with its placeholders, not the
                                                // parameter values.
                                                log.Debug("更新业务信息" + builder2.ToString());
                                                SqlCommand cmd3 = new SqlCommand(builder2.ToString(), dbcon);
                                                // Header values come from the first booking row.
                                                // Totals and container strings cover all rows.
                                                cmd3.Parameters.AddWithValue("@ServiceContract", ServiceContractNo);
                                                cmd3.Parameters.AddWithValue("@Comment", Remark);
                                                cmd3.Parameters.AddWithValue("@Vessel", VesselName);
                                                cmd3.Parameters.AddWithValue("@Voyage", VesselVoyage);
                                                cmd3.Parameters.AddWithValue("@POL", PortLoad);
                                                cmd3.Parameters.AddWithValue("@POD", PortDischarge);
                                                cmd3.Parameters.AddWithValue("@DEST", PortDestination);
                                                cmd3.Parameters.AddWithValue("@TermsCode", TermsCode);
                                                cmd3.Parameters.AddWithValue("@PaymentTypeDescription", FrtCode);
                                                cmd3.Parameters.AddWithValue("@ShipperDescription", ShipperDescription);
                                                cmd3.Parameters.AddWithValue("@MarksNumbers", MarksNumbers);
                                                cmd3.Parameters.AddWithValue("@PKGS", TTLPKG);
                                                cmd3.Parameters.AddWithValue("@KGS", TTLKGS);
                                                cmd3.Parameters.AddWithValue("@CBM", TTLCBM);
                                                cmd3.Parameters.AddWithValue("@HarmonizedCode", HarmonizedCode);
                                                cmd3.Parameters.AddWithValue("@PackageType", PackageType);
                                                // Display fields join total and unit with no space:
                                                // 25 packages of "CARTONS" give "25CARTONS", and a
                                                // weight total of 1234.50 gives "1234.50KGS".
                                                // Decimal.ToString keeps the scale of the summed
                                                // values and uses the current culture.
                                                cmd3.Parameters.AddWithValue("@PKGSKIND", TTLPKG.ToString() + PackageType);
                                                cmd3.Parameters.AddWithValue("@GOODKGS", TTLKGS.ToString() + "KGS");
                                                cmd3.Parameters.AddWithValue("@GOODCBM", TTLCBM.ToString() + "CBM");
                                                cmd3.Parameters.AddWithValue("@CTNSTR", strCTNSTR);
                                                cmd3.Parameters.AddWithValue("@POLID", PLORID);
                                                cmd3.Parameters.AddWithValue("@PODID", PODID);
                                                cmd3.Parameters.AddWithValue("@FinalDestID", FINALDESTID);
                                                cmd3.Parameters.AddWithValue("@SHIPPER", Shipper);
                                                cmd3.Parameters.AddWithValue("@CONSIGNEE", Consignee);
                                                cmd3.Parameters.AddWithValue("@NOTIFYPARTY", NotifyParty);
                                                cmd3.Parameters.AddWithValue("@ETD", ETA);
                                                cmd3.Parameters.AddWithValue("@MHLANE", Mhlane);
                                                cmd3.Parameters.AddWithValue("@BSNO", bsno);

                                                // If no row has this BSNO, the update changes
                                                // nothing and raises no error, while the container
                                                // rows inserted above remain.
                                                cmd3.ExecuteNonQuery();




                                                // Closed so that the next shipment's delete can open
                                                // dbcon again.
                                                dbcon.Close();

                                            }
                                            else
                                            {
                                                // Booking id found but the report returned no rows;
                                                // nothing is written.
                                                log.Debug(string.Format("提单号：{0}未获取MH数据",blno));
                                            }
                                        }
                                        else
                                        {
                                            log.Debug(string.Format("提单号：{0}未获取MH BOOKINGID", blno));
                                        }

                                }
                            }
                            
                        }
                    }

                }  

             
            }
            catch (Exception ex)
            {
                // Only the message and stack trace are logged and the exception is not rethrown,
                // so the scheduler sees the run as completed. Shipments already written keep their
                // changes.
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }
            
        }

        /// <summary>
        /// Loads every code_ctn row as a CtnTypeCode: CTNID becomes CTNCODE and CTN becomes CTNALL.
        /// EDICODE is one MHEDI code from code_ctn_edi, picked by TOP 1 without ordering. A
        /// container type with no such code gets an empty EDICODE, because Convert.ToString turns a
        /// database null into an empty string.
        /// </summary>
        public static List<CtnTypeCode> GetCtnCodeList(SqlConnection dbcon)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Select CTNID,CTNTYPE,CTNSIZE,CTN,(SELECT TOP 1 EDICODE FROM code_ctn_edi WHERE EDINAME='MHEDI' AND CTNID=code_ctn.CTNID) MHEDI ");
            builder.Append(" from code_ctn ");

            List<CtnTypeCode> cl = new List<CtnTypeCode>();
            // Fill opens dbcon if it is closed and closes it again afterwards. A connection that
            // is already open is left open.
            SqlDataAdapter mySqlDataApater = new SqlDataAdapter(builder.ToString(), dbcon);
            DataTable dtCtnType = new DataTable();
            mySqlDataApater.Fill(dtCtnType);
            if (dtCtnType.Rows.Count > 0)
            {
                foreach (DataRow dr in dtCtnType.Rows)
                {
                    CtnTypeCode ctnTypeCode = new CtnTypeCode();
                    ctnTypeCode.CTNCODE = Convert.ToString(dr["CTNID"]);
                    ctnTypeCode.CTNTYPE = Convert.ToString(dr["CTNTYPE"]);
                    ctnTypeCode.CTNSIZE = Convert.ToString(dr["CTNSIZE"]);
                    ctnTypeCode.CTNALL = Convert.ToString(dr["CTN"]);
                    ctnTypeCode.EDICODE = Convert.ToString(dr["MHEDI"]);
                    cl.Add(ctnTypeCode);
                }
            }

            return cl;
        }

        /// <summary>
        /// Loads the MHEDI rows of code_service_edi. Execute uses them to map a booking's TermsCode
        /// by EDICODE to SERVICE.
        /// </summary>
        public static List<ServiceCode> GetServiceCodeList(SqlConnection dbcon)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Select SERVICE,EDICODE ");
            builder.Append(" from code_service_edi where EDINAME='MHEDI'");

            List<ServiceCode> cl = new List<ServiceCode>();
            SqlDataAdapter mySqlDataApater = new SqlDataAdapter(builder.ToString(), dbcon);
            DataTable dtCtnType = new DataTable();
            mySqlDataApater.Fill(dtCtnType);
            if (dtCtnType.Rows.Count > 0)
            {
                foreach (DataRow dr in dtCtnType.Rows)
                {
                    ServiceCode serviceCode = new ServiceCode();
                    serviceCode.SERVICE = Convert.ToString(dr["SERVICE"]);
                    serviceCode.EDICODE = Convert.ToString(dr["EDICODE"]);
                  
                    cl.Add(serviceCode);
                }
            }

            return cl;
        }

        public static List<FrtCode> GetFrtCodeList(SqlConnection dbcon)
        {
            StringBuilder builder = new StringBuilder();
            // Reads code_frt's MHEDI column under the alias EDICODE, for all rows whether or not
            // that column is set. Execute maps PaymentTypeDescription through it to FRT.
            builder.Append("Select FRT,MHEDI EDICODE ");
            builder.Append(" from code_frt ");

            List<FrtCode> cl = new List<FrtCode>();
            SqlDataAdapter mySqlDataApater = new SqlDataAdapter(builder.ToString(), dbcon);
            DataTable dtCtnType = new DataTable();
            mySqlDataApater.Fill(dtCtnType);
            if (dtCtnType.Rows.Count > 0)
            {
                foreach (DataRow dr in dtCtnType.Rows)
                {
                    FrtCode frtCode = new FrtCode();
                    frtCode.FRT = Convert.ToString(dr["FRT"]);
                    frtCode.EDICODE = Convert.ToString(dr["EDICODE"]);

                    cl.Add(frtCode);
                }
            }

            return cl;
        }



        //获取MHLANE


        public static string GetMHLane(string Bookid,SqlConnection dbcon)
        {
            // Returns uService.Service for the booking's ServiceId, or an empty string when
            // nothing is found. With several rows, the last one read wins. It runs on the
            // booking-database connection passed in, which Fill opens and closes when it is
            // closed.
            string strLane = "";
            StringBuilder builder = new StringBuilder();
            builder.Append("select Service from uService where ServiceId in (select ServiceId from uBooking where BookingId =@BookingId)");

            SqlDataAdapter mySqlDataApater = new SqlDataAdapter(builder.ToString(), dbcon);
            // A null id is sent as a database null, which an equality test does not match under
            // the default ANSI_NULLS setting, so the result is empty. Execute calls this only with
            // a non-empty id.
            mySqlDataApater.SelectCommand.Parameters.AddWithValue("@BookingId", (object)Bookid ?? DBNull.Value);
            DataTable dtService = new DataTable();
            mySqlDataApater.Fill(dtService);
            if (dtService.Rows.Count > 0)
            {
                foreach (DataRow dr in dtService.Rows)
                {
                    strLane = dr["Service"].ToString();
                }
            }

            return strLane;
        }

        /// <summary>
        /// Finds a location code for a port name by exact match on uLocation.Location. When several
        /// rows match, TOP 1 without ordering picks any one of them.
        /// </summary>
        public static string GetMHPortid(string port, SqlConnection dbcon)
        {
            string strPortid = "";
            // A null or empty name returns an empty string without a query.
            if (string.IsNullOrEmpty(port)) return strPortid;

            StringBuilder builder = new StringBuilder();
            builder.Append("select top 1 LocationCode from uLocation where Location =@Location");

            SqlDataAdapter mySqlDataApater = new SqlDataAdapter(builder.ToString(), dbcon);
            mySqlDataApater.SelectCommand.Parameters.AddWithValue("@Location", port);
            DataTable dtCountry = new DataTable();
            mySqlDataApater.Fill(dtCountry);
            if (dtCountry.Rows.Count > 0)
            {
                foreach (DataRow dr in dtCountry.Rows)
                {
                    strPortid = dr["LocationCode"].ToString();
                }
            }

            return strPortid;
        }
    }
}
