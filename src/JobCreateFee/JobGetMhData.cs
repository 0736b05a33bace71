/*
 * Copies booking details from a second database into a local freight business database. It runs as
 * a Quartz job. A configured query selects local business rows; each row's master bill number is
 * resolved to a booking id, and that booking's rows are read. The job folds those rows into header
 * fields, per-container entries and per-type groups. It then replaces the row's container records
 * and updates its header record. Code-table lists loaded once per run translate carrier codes into
 * local values. The local connection `dboa` is shared by every lookup and write, and the per-row
 * second-database connection is shared by both of that row's queries.
 */
using JobAutoCreateFee.Model;
using log4net;
using Quartz;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace JobCreateFee
{
    /// <summary>
    /// 获取MH数据
    /// </summary>
    public class JobGetMhData : IJob
    {
        /// <summary>
        /// One logger per job type, shared by every run of the job.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(JobGetMhData));

        /// <summary>
        /// The whole method runs synchronously, and the returned task completes only after every
        /// selected row has been processed.
        /// </summary>
        public async Task Execute(IJobExecutionContext context)
        {
            // A single try wraps the whole run, so an exception on any row stops all remaining
            // rows. The exception is only logged and never rethrown, so the scheduler does not see
            // the run as failed.
            try
            {
                // `appCon` opens the local business database, which is both the source of
                // `D6QuerySql` and the target of every write.
                string appCon = context.JobDetail.JobDataMap.GetString("ConnectString");
                // `MhConnectString` opens the database holding the bookings, which is queried by
                // bill number and booking id.
                string MhConnectString = context.JobDetail.JobDataMap.GetString("MhConnectString");
                // `D6QuerySql` is run as-is. It must return the columns 主提单号, 编号 and BSTYPE that
                // the loop below reads.
                string D6QuerySql = context.JobDetail.JobDataMap.GetString("D6QuerySql");
                log.Debug("开始获取数据");
                // `dboa` is never opened before the adapter fills. `SqlDataAdapter.Fill` opens a
                // closed connection and closes it again, and the explicit Open/Close pairs further
                // down rely on the connection being closed between steps.
                using (SqlConnection dboa = new SqlConnection(appCon))
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.Append(D6QuerySql);

                    SqlCommand sqlcmd = new SqlCommand();
                    sqlcmd.CommandText = stringBuilder.ToString();
                    // `CommandTimeout` is in seconds, so 120000 allows the query a very long run
                    // before it times out.
                    sqlcmd.CommandTimeout = 120000;
                    sqlcmd.Connection = dboa;
                    SqlDataAdapter SQLAdapter = new SqlDataAdapter(sqlcmd);
                    DataTable dataTable = new DataTable();
                    SQLAdapter.Fill(dataTable);
                    // These three code lists are read once, before the loop, and reused for every
                    // row and booking line. Each is searched with `List.Find` on `EDICODE`, so the
                    // first matching entry wins.
                    List<CtnTypeCode> CtnCodeList = GetCtnCodeList(dboa);
                    List<ServiceCode> ServiceCodeList = GetServiceCodeList(dboa);
                    List<FrtCode> FrtCodeList = GetFrtCodeList(dboa);

                    // An empty selection does nothing and writes no log line beyond the start
                    // message.
                    if (dataTable.Rows.Count > 0)
                    {
                        log.Debug(string.Format("数据{0}条", dataTable.Rows.Count));

                        foreach (DataRow dr in dataTable.Rows)
                        {
                            string OceanBLNo = dr["主提单号"].ToString();
                            string AsId = dr["编号"].ToString();
                            string BSTYPE = dr["BSTYPE"].ToString();
                            // A row with an empty master bill number is skipped without a log
                            // entry.
                            if (!string.IsNullOrEmpty(OceanBLNo))
                            {
                                log.Debug("提单号：" + OceanBLNo);
                                // Left-pads the id with spaces to a width of 10, as `PadLeft(10)`
                                // would. For example, "12345" becomes five spaces followed by
                                // "12345". An id of 10 or more characters is left unchanged. The
                                // padded value is the key for every delete, insert and update
                                // below, so it must match how the local tables store the id.
                                while (AsId.Length < 10)
                                {
                                    AsId = " " + AsId;
                                }
                                // A new connection is made for each row and disposed when that row
                                // finishes. The booking id lookup, the booking fetch and the lane
                                // lookup all share it through adapter fills.
                                using (SqlConnection MHCon = new SqlConnection(MhConnectString))
                                {
                                    StringBuilder MHsb1 = new StringBuilder();
                                    MHsb1.Append("exec spGetBookingId @OceanBLNo ");

                                    SqlCommand MHcmd1 = new SqlCommand();
                                    MHcmd1.CommandText = MHsb1.ToString();
                                    MHcmd1.CommandTimeout = 120000;
                                    MHcmd1.Connection = MHCon;
                                    // The bill number is passed as a parameter rather than
                                    // concatenated into the command text.
                                    MHcmd1.Parameters.AddWithValue("@OceanBLNo", OceanBLNo);
                                    SqlDataAdapter MHSQLAdapter1 = new SqlDataAdapter(MHcmd1);
                                    DataTable MHDataTable1 = new DataTable();
                                    MHSQLAdapter1.Fill(MHDataTable1);
                                    string BookingId = "";
                                    if (MHDataTable1.Rows.Count > 0)
                                    {
                                        // If the procedure returns several rows, the last one's
                                        // `BookingId` is kept.
                                        foreach (DataRow MHdr in MHDataTable1.Rows)
                                        {
                                            BookingId = MHdr["BookingId"].ToString();
                                        }
                                    }
                                    // With no booking id, the row's local records are left
                                    // untouched and only the log line at the end is written.
                                    if (!string.IsNullOrEmpty(BookingId))
                                    {
                                        log.Debug("BOOKID：" + BookingId);
                                        StringBuilder MHsb = new StringBuilder();
                                        MHsb.Append("exec sp_Rpt_GetBooking @BookingId ");

                                        SqlCommand MHcmd = new SqlCommand();
                                        MHcmd.CommandText = MHsb.ToString();
                                        MHcmd.CommandTimeout = 120000;
                                        MHcmd.Connection = MHCon;
                                        MHcmd.Parameters.AddWithValue("@BookingId", BookingId);
                                        SqlDataAdapter MHSQLAdapter = new SqlDataAdapter(MHcmd);
                                        DataTable MHDataTable = new DataTable();
                                        // Each returned row is one cargo line. Several lines can
                                        // belong to the same container, told apart by
                                        // `ContainerId`.
                                        MHSQLAdapter.Fill(MHDataTable);
                                        if (MHDataTable.Rows.Count > 0)
                                        {
                                            // `index` marks the first booking line, which alone
                                            // supplies the header fields. Later lines contribute
                                            // only quantities and containers.
                                            int index = 1;
                                            string ShippingType = "S";
                                            int PKGS = 0;
                                            decimal KGS = 0;
                                            decimal CBM = 0;
                                            string ServiceContract = "";
                                            string Comment = "";
                                            string Vessel = "";
                                            string Voyage = "";
                                            string POL = "";
                                            string POD = "";
                                            string FinalDest = "";
                                            string TermsCode = "";
                                            string PaymentTypeDescription = "";
                                            string ShipperDescription = "";
                                            string MarksNumbers = "";
                                            string HarmonizedCode = "";
                                            string PackageType = "";
                                            string ShipperDesc = "";
                                            string ConsigneeDesc = "";
                                            string NotifyPartyDesc = "";
                                            string ETD = "";
                                            string MHLane = "";
                                            // `CtnList` holds one entry per distinct container id
                                            // with its summed quantities. `CtnGroupList` holds one
                                            // entry per display type (`CTNALL`), counting
                                            // containers and summing TEU.
                                            List<Ctn> CtnList = new List<Ctn>();
                                            List<Ctn> CtnGroupList = new List<Ctn>();

                                            foreach (DataRow MHRow in MHDataTable.Rows)
                                            {
                                                if(index==1)
                                                { 
                                                    string IsNonOperReefer = MHRow["IsNonOperReefer"].ToString();
                                                    // `ShippingType` turns to "R" only when the first
                                                    // line's `IsNonOperReefer` text is exactly "0".
                                                    // Otherwise it keeps "S".
                                                    if(IsNonOperReefer=="0")
                                                        ShippingType = "R";
                                                    ServiceContract = MHRow["ServiceContract"].ToString();//运费协议号
                                                    Comment = MHRow["Comment"].ToString();//备注
                                                    Vessel = MHRow["Vessel"].ToString();//船名
                                                    Voyage = MHRow["Voyage"].ToString();//航次
                                                    POL = MHRow["POL"].ToString();//装货港口
                                                    POD = MHRow["POD"].ToString();//卸货港口
                                                    TermsCode = MHRow["TermsCode"].ToString();//运输条款
                                                    // The carrier's terms code is replaced by the local
                                                    // value when a code-table entry has the same
                                                    // `EDICODE`. Without a match, the raw code is
                                                    // stored.
                                                    var Service = ServiceCodeList.Find(x => x.EDICODE == TermsCode);
                                                    if (Service != null)
                                                        TermsCode = Service.SERVICE;
                                                    FinalDest = MHRow["FinalDest"].ToString();//目的地
                                                    string Country = MHRow["FinalDestCountry"].ToString();
                                                    // The country must match one of these two names
                                                    // exactly. In that case the state code is appended
                                                    // after a comma; for example, "Chicago" with "IL"
                                                    // becomes "Chicago,IL".
                                                    if (Country == "United States" || Country== "Canada")
                                                    {
                                                        string StateCode = MHRow["FinalDestCountryStateCode"].ToString();
                                                        FinalDest = FinalDest + "," + StateCode;
                                                    }
                                                    log.Debug("提单号：" + OceanBLNo +" ,目的港：" + FinalDest);
                                                    PaymentTypeDescription = MHRow["PaymentTypeDescription"].ToString();//付费方式
                                                    // The payment type is translated the same way as the
                                                    // terms code. An unmatched value keeps the carrier's
                                                    // text.
                                                    var Fee = FrtCodeList.Find(x => x.EDICODE == PaymentTypeDescription);
                                                    if (Fee != null)
                                                        PaymentTypeDescription = Fee.FRT;
                                                    ShipperDescription = MHRow["ShipperDescription"].ToString();//货物描述
                                                    MarksNumbers = MHRow["MarksNumbers"].ToString();//唛头
                                                    HarmonizedCode = MHRow["HarmonizedCode"].ToString();//运输方式
                                                    PackageType = MHRow["PackageType"].ToString();//包装
                                                    // Each party block is a set of lines: name, address,
                                                    // and a contact when present. Shipper and consignee
                                                    // always include the address line even if it is
                                                    // empty, while the notify block adds its address
                                                    // only when non-empty.
                                                    ShipperDesc = MHRow["BLShipper"].ToString()+ Environment.NewLine+ MHRow["BLShipperAddress"].ToString();
                                                    if (!string.IsNullOrEmpty(MHRow["BLShipperContact"].ToString()))
                                                        ShipperDesc = ShipperDesc + Environment.NewLine + MHRow["BLShipperContact"].ToString();
                                                    ConsigneeDesc = MHRow["BLConsignee"].ToString() + Environment.NewLine + MHRow["BLConsigneeAddress"].ToString();
                                                    if (!string.IsNullOrEmpty(MHRow["BLConsigneeContact"].ToString()))
                                                        ConsigneeDesc = ConsigneeDesc + Environment.NewLine + MHRow["BLConsigneeContact"].ToString();
                                                    NotifyPartyDesc = MHRow["BLNotify1"].ToString();
                                                    if (!string.IsNullOrEmpty(MHRow["BLNotify1Address"].ToString()))
                                                        NotifyPartyDesc = NotifyPartyDesc + Environment.NewLine + MHRow["BLNotify1Address"].ToString();
                                                    if (!string.IsNullOrEmpty(MHRow["BLNotify1Contact"].ToString()))
                                                        NotifyPartyDesc = NotifyPartyDesc + Environment.NewLine + MHRow["BLNotify1Contact"].ToString();
                                                    // The departure date comes from the local vessel and
                                                    // voyage tables, and the lane comes from the booking
                                                    // database. Both are looked up once per booking,
                                                    // from the first line's vessel and voyage.
                                                    ETD = GETETD(Vessel, Voyage, dboa);
                                                    MHLane = GetMHLane(BookingId, MHCon);
                                                }
                                                // Header totals add every line, including lines for
                                                // containers already seen. A value that cannot be
                                                // converted throws, which ends the whole run through
                                                // the outer catch.
                                                PKGS = PKGS + Convert.ToInt32(MHRow["Quantity"]);
                                                CBM = CBM + Convert.ToDecimal(MHRow["Measurement"]);
                                                KGS = KGS + Convert.ToDecimal(MHRow["Weight"]);
                                                string CTNCODE = MHRow["ContainerNumber"].ToString();
                                                string SealNumber = MHRow["SealNumber"].ToString();
                                                string ContainerTypeCode = MHRow["ContainerTypeCode"].ToString();
                                                string CtnsCount = MHRow["CtnsCount"].ToString();
                                                // The type mapping is looked up for every line but
                                                // only used when the line starts a new container.
                                                var CtnType = CtnCodeList.Find(x => x.EDICODE == ContainerTypeCode);
                                                string Ctnid = MHRow["ContainerId"].ToString();
                                                // Lines are merged by container id, so a container
                                                // spread over three lines yields one entry with the
                                                // three lines' quantities added.
                                                var Ctnm = CtnList.Find(x => x.Ctnid == Ctnid);
                                                if (Ctnm == null)
                                                {
                                                    Ctn NewCtn = new Ctn();
                                                    NewCtn.Ctnid = Ctnid;
                                                    NewCtn.Cntrno = CTNCODE;
                                                    NewCtn.Sealno = SealNumber;
                                                    // A mapped type supplies the local code, size, type
                                                    // and display form.
                                                    if (CtnType != null)
                                                    {
                                                        NewCtn.CTNALL = CtnType.CTNALL;
                                                        NewCtn.CTNSIZE = CtnType.CTNSIZE;
                                                        NewCtn.CTNTYPE = CtnType.CTNTYPE;
                                                        NewCtn.CTNCODE = CtnType.CTNCODE;
                                                    }
                                                    else
                                                    {
                                                        // An unmapped type uses the raw carrier code as both
                                                        // display form and code, and leaves size and type
                                                        // unset. Those unset values are later written as
                                                        // empty strings by `AddCtnParameters`.
                                                        NewCtn.CTNALL = ContainerTypeCode;
                                                        NewCtn.CTNCODE = ContainerTypeCode;
                                                    }
                                                    NewCtn.EdiCode = ContainerTypeCode;
                                                    // Each entry stands for exactly one container. The
                                                    // insert below also writes a fixed count of 1.
                                                    NewCtn.CtnNum = 1;
                                                    // The first line's quantities seed the entry, and
                                                    // later lines for the same container add to them in
                                                    // the else branch.
                                                    NewCtn.Pkgs = Convert.ToInt32(MHRow["Quantity"]);
                                                    NewCtn.Cbm = Convert.ToDecimal(MHRow["Measurement"]);
                                                    NewCtn.Kgs = Convert.ToDecimal(MHRow["Weight"]);
                                                    int Teu = 1;
                                    
                                                    // Teu becomes 2 when "40" appears anywhere in the
                                                    // raw carrier code. For example, "40HQ" gives 2,
                                                    // while "20GP" gives 1. The value is then summed
                                                    // into both the container entry and its type group.
                                                    if (ContainerTypeCode.IndexOf("40")>=0) 
                                                    {
                                                        Teu = 2;
                                                    }
                                                    NewCtn.Teu = Teu;

                                                    // Groups are keyed by display form, so unmapped raw
                                                    // codes form groups of their own. For example, two
                                                    // 40HC containers and one 20GP give groups 40HC with
                                                    // count 2 and TEU 4, and 20GP with count 1 and TEU
                                                    // 1.
                                                    var CtnGroup = CtnGroupList.Find(x => x.CTNALL == NewCtn.CTNALL);
                                                    if (CtnGroup == null)
                                                    {
                                                        Ctn GroupCtn = new Ctn();
                                                        GroupCtn.CTNALL = NewCtn.CTNALL;
                                                        GroupCtn.CtnNum =1;
                                                        GroupCtn.Teu = NewCtn.Teu;
                                                        CtnGroupList.Add(GroupCtn);
                                                    }
                                                    else 
                                                    {
                                                        CtnGroup.CtnNum = CtnGroup.CtnNum + 1;
                                                        CtnGroup.Teu = CtnGroup.Teu+ NewCtn.Teu;
                                                    }
                                                    CtnList.Add(NewCtn);
                                                
                                                }
                                                else 
                                                {
                                                    Ctnm.Pkgs = Ctnm.Pkgs + Convert.ToInt32(MHRow["Quantity"]);
                                                    Ctnm.Cbm = Ctnm.Cbm + Convert.ToDecimal(MHRow["Measurement"]);
                                                    Ctnm.Kgs = Ctnm.Kgs + Convert.ToDecimal(MHRow["Weight"]);                                                
                                                }
                                                index++;
                                            }
                                            // Existing container records for the id are deleted
                                            // before the inserts, so re-running the job replaces
                                            // the records rather than duplicating them. Rows of
                                            // type "分单" use a separate table keyed by `AS_ID`, and
                                            // all others use one keyed by 编号.
                                            if (BSTYPE == "分单")
                                            {
                                                // `ExecuteNonQuery` needs an open connection, unlike
                                                // the adapter fills. The connection is closed again
                                                // straight after so the next step finds it closed as
                                                // before.
                                                dboa.Open();
                                                string sql = "delete from t_op_ctn_fendan where AS_ID=@ASID ";
                                                SqlCommand cmd = new SqlCommand(sql, dboa);
                                                cmd.Parameters.AddWithValue("@ASID", AsId);
                                                cmd.ExecuteNonQuery();
                                                dboa.Close();
                                            }
                                            else
                                            {
                                                dboa.Open();
                                                string sql = "delete from t_op_ctn where 编号=@ASID ";
                                                SqlCommand cmd = new SqlCommand(sql, dboa);
                                                cmd.Parameters.AddWithValue("@ASID", AsId);
                                                cmd.ExecuteNonQuery();
                                                dboa.Close();


                                            }
                                            // `CTNSTR` lists groups in first-seen order, joined by
                                            // spaces, for example "40HC*2 20GP*1".
                                            string CTNSTR = "";
                                            string CTNTYPESTR = "";
                                            // `teu` adds up the group TEU values over all groups,
                                            // including groups whose type matches none of the
                                            // fixed names below.
                                            int teu = 0;
                                            int iCntr20count = 0;
                                            int iCntr40Count = 0;
                                            int iCntr40hqCount = 0;
                                            int iCntr45hqCount = 0;
                                            foreach (var Ctn in CtnGroupList)
                                            {
                                                if (!string.IsNullOrEmpty(CTNSTR))
                                                    CTNSTR = CTNSTR + " " + Ctn.CTNALL + "*" + Ctn.CtnNum.ToString();
                                                else
                                                    CTNSTR = Ctn.CTNALL + "*" + Ctn.CtnNum.ToString();

                                                teu = teu + Ctn.Teu;

                                                // Only these fixed display forms feed the numbered
                                                // type columns and the four totals. 20GP and 20RF
                                                // count toward 20; 40GP, 40RF and 40FR toward 40;
                                                // 40RH and 40HC toward 40H; 45HC and 45HQ toward 45.
                                                // Any other form appears only in `CTNSTR` and `teu`.
                                                if (Ctn.CTNALL == "20GP")
                                                {
                                                    CTNTYPESTR = CTNTYPESTR + ",箱型1=" + Ctn.CtnNum.ToString();
                                                    iCntr20count = iCntr20count + Ctn.CtnNum;
                                                }
                                                if (Ctn.CTNALL == "20RF")
                                                {
                                                    CTNTYPESTR = CTNTYPESTR + ",箱型2=" + Ctn.CtnNum.ToString();
                                                    iCntr20count = iCntr20count + Ctn.CtnNum;
                                                }
                                                if (Ctn.CTNALL == "40GP")
                                                {
                                                    CTNTYPESTR = CTNTYPESTR + ",箱型3=" + Ctn.CtnNum.ToString();
                                                    iCntr40Count = iCntr40Count + Ctn.CtnNum;
                                                }
                                                if (Ctn.CTNALL == "40RF")
                                                {
                                                    CTNTYPESTR = CTNTYPESTR + ",箱型4=" + Ctn.CtnNum.ToString();
                                                    iCntr40Count = iCntr40Count + Ctn.CtnNum;
                                                }
                                                if (Ctn.CTNALL == "40RH")
                                                {
                                                    CTNTYPESTR = CTNTYPESTR + ",箱型5=" + Ctn.CtnNum.ToString();
                                                    iCntr40hqCount = iCntr40hqCount + Ctn.CtnNum;
                                                }
                                                if (Ctn.CTNALL == "45HC")
                                                {
                                                    CTNTYPESTR = CTNTYPESTR + ",箱型6=" + Ctn.CtnNum.ToString();
                                                    iCntr45hqCount = iCntr45hqCount + Ctn.CtnNum;
                                                }
                                                if (Ctn.CTNALL == "40HC")
                                                {
                                                    CTNTYPESTR = CTNTYPESTR + ",箱型7=" + Ctn.CtnNum.ToString();
                                                    iCntr40hqCount = iCntr40hqCount + Ctn.CtnNum;
                                                }
                                                if (Ctn.CTNALL == "45HQ")
                                                {
                                                    CTNTYPESTR = CTNTYPESTR + ",箱型8=" + Ctn.CtnNum.ToString();
                                                    iCntr45hqCount = iCntr45hqCount + Ctn.CtnNum;
                                                }
                                                if (Ctn.CTNALL == "40FR")
                                                {
                                                    CTNTYPESTR = CTNTYPESTR + ",箱型9=" + Ctn.CtnNum.ToString();
                                                    iCntr40Count = iCntr40Count + Ctn.CtnNum;
                                                }
                                            }
                                            // `CTNTYPESTR` is a run of extra SET assignments, each
                                            // starting with a comma. With groups 40HC*2 and 20GP*1
                                            // it becomes
                                            // ",箱型7=2,箱型1=1,箱TEU=5,合计20=1,合计40=0,合计40H=2,合计45=0".
                                            // Only the non-"分单" update below appends it.
                                            CTNTYPESTR = CTNTYPESTR + ",箱TEU=" + teu.ToString();
                                            CTNTYPESTR = CTNTYPESTR + ",合计20=" + iCntr20count.ToString();
                                            CTNTYPESTR = CTNTYPESTR + ",合计40=" + iCntr40Count.ToString();
                                            CTNTYPESTR = CTNTYPESTR + ",合计40H=" + iCntr40hqCount.ToString();
                                            CTNTYPESTR = CTNTYPESTR + ",合计45=" + iCntr45hqCount.ToString();
                                            // One insert is made per distinct container, using the
                                            // same table choice as the delete above. Each insert
                                            // opens and closes the connection on its own.
                                            foreach (var Ctn in CtnList)
                                            {
                                                if (BSTYPE == "分单")
                                                {
                                                    dboa.Open();
                                                    string sql = "insert into t_op_ctn_fendan (AS_ID,代码,尺寸,箱型,数量,TEU,表现形式,箱号,封号,件数,包装,重量,尺码) values (@ASID,@CTNCODE,@CTNSIZE,@CTNTYPE,1,@TEU,@CTNALL,@CNTRNO,@SEALNO,@PKGS,@PACKAGETYPE,@KGS,@CBM )";
                                                    SqlCommand cmd = new SqlCommand(sql, dboa);
                                                    AddCtnParameters(cmd, AsId, Ctn, PackageType);
                                                    cmd.ExecuteNonQuery();
                                                    dboa.Close();
                                                }
                                                else
                                                {
                                                    dboa.Open();
                                                    string sql = "insert into t_op_ctn (编号,代码,尺寸,箱型,数量,TEU,表现形式,箱号,封号,件数,包装,重量,尺码) values (@ASID,@CTNCODE,@CTNSIZE,@CTNTYPE,1,@TEU,@CTNALL,@CNTRNO,@SEALNO,@PKGS,@PACKAGETYPE,@KGS,@CBM )";
                                                    SqlCommand cmd = new SqlCommand(sql, dboa);
                                                    AddCtnParameters(cmd, AsId, Ctn, PackageType);
                                                    cmd.ExecuteNonQuery();
                                                    dboa.Close();
                                                }

                                            }
                                            // The header update goes to the assistant table by
                                            // `AS_ID` for "分单" rows and to the main table by 编号
                                            // otherwise. Only the main-table form also sets the
                                            // container type counts and totals built above.
                                            StringBuilder psb = new StringBuilder();
                                            if (BSTYPE == "分单")
                                            {
                                                psb.Append("update t_op_seae_assistant set 运费协议号=@ServiceContract,备注=@Comment,船名=@Vessel,航次=@Voyage,装货港=@POL");
                                                psb.Append(",卸货港=@POD,目的地=@DEST,运输条款=@TermsCode,付费方式=@PaymentTypeDescription,货物描述=@ShipperDescription,唛头=@MarksNumbers");
                                                psb.Append(",件数=@PKGS,重量=@KGS,尺码=@CBM,运输方式=@HarmonizedCode,包装=@PackageType,件数包装=@PKGSKIND,货物重量=@GOODKGS,货物尺码=@GOODCBM,集装箱=@CTNSTR");
                                                psb.Append(",发货人代码=@SHIPPER,收货人代码=@CONSIGNEE,通知人代码=@NOTIFYPARTY,开船日期=@ETD,船公司航线=@MHLANE where AS_ID=@ASID");
                                            }
                                            else
                                            {
                                                psb.Append("update t_op_seae set 运费协议号=@ServiceContract,备注=@Comment,船名=@Vessel,航次=@Voyage,装货港=@POL");
                                                psb.Append(",卸货港=@POD,目的地=@DEST,运输条款=@TermsCode,付费方式=@PaymentTypeDescription,货物描述=@ShipperDescription,唛头=@MarksNumbers");
                                                psb.Append(",件数=@PKGS,重量=@KGS,尺码=@CBM,运输方式=@HarmonizedCode,包装=@PackageType,件数包装=@PKGSKIND,货物重量=@GOODKGS,货物尺码=@GOODCBM,集装箱=@CTNSTR");
                                                psb.Append(",发货人代码=@SHIPPER,收货人代码=@CONSIGNEE,通知人代码=@NOTIFYPARTY,开船日期=@ETD,船公司航线=@MHLANE " + CTNTYPESTR + " where 编号=@ASID");
                                            }
                                            dboa.Open();
                                            // The logged text is the command with its parameter
                                            // names, not the values.
                                            log.Debug("更新业务信息"+ psb.ToString());
                                            SqlCommand pcmd = new SqlCommand(psb.ToString(),dboa);
                                            pcmd.Parameters.AddWithValue("@ServiceContract", ServiceContract);
                                            pcmd.Parameters.AddWithValue("@Comment", Comment);
                                            pcmd.Parameters.AddWithValue("@Vessel", Vessel);
                                            pcmd.Parameters.AddWithValue("@Voyage", Voyage);
                                            pcmd.Parameters.AddWithValue("@POL", POL);
                                            pcmd.Parameters.AddWithValue("@POD", POD);
                                            pcmd.Parameters.AddWithValue("@DEST", FinalDest);
                                            pcmd.Parameters.AddWithValue("@TermsCode", TermsCode);
                                            pcmd.Parameters.AddWithValue("@PaymentTypeDescription", PaymentTypeDescription);
                                            pcmd.Parameters.AddWithValue("@ShipperDescription", ShipperDescription);
                                            pcmd.Parameters.AddWithValue("@MarksNumbers", MarksNumbers);
                                            pcmd.Parameters.AddWithValue("@PKGS", PKGS);
                                            pcmd.Parameters.AddWithValue("@KGS", KGS);
                                            pcmd.Parameters.AddWithValue("@CBM", CBM);
                                            pcmd.Parameters.AddWithValue("@HarmonizedCode", HarmonizedCode);
                                            pcmd.Parameters.AddWithValue("@PackageType", PackageType);
                                            // These three fields are built as text. With 120
                                            // packages and type "CARTONS" the first gives
                                            // "120CARTONS", and a weight of 1500.5 gives
                                            // "1500.5KGS". The decimal is formatted with the
                                            // current culture.
                                            pcmd.Parameters.AddWithValue("@PKGSKIND", PKGS.ToString()+ PackageType);
                                            pcmd.Parameters.AddWithValue("@GOODKGS", KGS.ToString()+"KGS");
                                            pcmd.Parameters.AddWithValue("@GOODCBM", CBM.ToString() + "CBM");
                                            pcmd.Parameters.AddWithValue("@CTNSTR", CTNSTR);
                                            pcmd.Parameters.AddWithValue("@SHIPPER", ShipperDesc);
                                            pcmd.Parameters.AddWithValue("@CONSIGNEE", ConsigneeDesc);
                                            pcmd.Parameters.AddWithValue("@NOTIFYPARTY", NotifyPartyDesc);
                                            // The departure date is the text form of the voyage
                                            // value, or empty when no voyage matched.
                                            pcmd.Parameters.AddWithValue("@ETD", ETD);
                                            pcmd.Parameters.AddWithValue("@MHLANE", MHLane);
                                            pcmd.Parameters.AddWithValue("@ASID", AsId);
                                            pcmd.ExecuteNonQuery();
                                            dboa.Close();
                                        }
                                        else
                                        {
                                            // A booking id with no booking lines leaves the local
                                            // records unchanged.
                                            log.Debug("提单号：" + OceanBLNo + "未获取MH数据");
                                        }
                                    }
                                    else 
                                    {
                                        log.Debug("提单号：" + OceanBLNo + "未获取MH BOOKINGID");
                                    }    
                                }


                            }
                        }
                    }
                }
            }
            catch (Exception E)
            {
                // Only the message and stack trace are kept. Processing does not resume for the
                // rows after the one that failed.
                log.Error(E.Message);
                log.Error(E.StackTrace);
            }

        }

        /// <summary>
        /// 设置集装箱插入参数
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="AsId"></param>
        /// <param name="Ctn"></param>
        /// <param name="PackageType"></param>
        private static void AddCtnParameters(SqlCommand cmd, string AsId, Ctn Ctn, string PackageType)
        {
            // Concatenating with "" turns a null property into an empty string, so unmapped size
            // and type are written as empty text. `AddWithValue` infers each parameter's type from
            // the value, so package count goes in as text while weight, volume and TEU go in as
            // numbers.
            cmd.Parameters.AddWithValue("@ASID", AsId);
            cmd.Parameters.AddWithValue("@CTNCODE", "" + Ctn.CTNCODE);
            cmd.Parameters.AddWithValue("@CTNSIZE", "" + Ctn.CTNSIZE);
            cmd.Parameters.AddWithValue("@CTNTYPE", "" + Ctn.CTNTYPE);
            cmd.Parameters.AddWithValue("@TEU", Ctn.Teu);
            cmd.Parameters.AddWithValue("@CTNALL", "" + Ctn.CTNALL);
            cmd.Parameters.AddWithValue("@CNTRNO", "" + Ctn.Cntrno);
            cmd.Parameters.AddWithValue("@SEALNO", "" + Ctn.Sealno);
            cmd.Parameters.AddWithValue("@PKGS", Convert.ToString(Ctn.Pkgs));
            cmd.Parameters.AddWithValue("@PACKAGETYPE", "" + PackageType);
            cmd.Parameters.AddWithValue("@KGS", Ctn.Kgs);
            cmd.Parameters.AddWithValue("@CBM", Ctn.Cbm);
        }


        /// <summary>
        /// 取得集装箱EDI信息
        /// </summary>
        /// <param name="dbcon"></param>
        /// <returns></returns>
        public static List<CtnTypeCode> GetCtnCodeList(SqlConnection dbcon)
        {
            // Reads the whole container code table. Each entry pairs the carrier's EDI code with
            // the local code, type, size and display form used when building container records.
            StringBuilder tsb = new StringBuilder();
            tsb.Append("Select [代码],[箱型],[尺寸],[表现形式],MHEDI代码 ");
            tsb.Append(" from t_code_ctn ");


            List<CtnTypeCode> CtnCodeList = new List<CtnTypeCode>();

            // The adapter opens and closes the shared connection itself when it is closed, as it
            // is when `Execute` calls this.
            SqlDataAdapter sda = new SqlDataAdapter(tsb.ToString(), dbcon);
            DataTable dt1 = new DataTable();
            sda.Fill(dt1);
            // An empty code table yields an empty list, so every container keeps its raw carrier
            // code.
            if (dt1.Rows.Count > 0)
            {
                foreach (DataRow dr in dt1.Rows)
                {
                    CtnTypeCode m = new CtnTypeCode();
                    // `Convert.ToString` on a database null gives an empty string, so no field of
                    // an entry is null.
                    m.CTNCODE = Convert.ToString(dr["代码"]);
                    m.CTNTYPE = Convert.ToString(dr["箱型"]);
                    m.CTNSIZE = Convert.ToString(dr["尺寸"]);
                    m.CTNALL = Convert.ToString(dr["表现形式"]);
                    m.EDICODE = Convert.ToString(dr["MHEDI代码"]);
                    CtnCodeList.Add(m);
                }
            }
            return CtnCodeList;
        }

        /// <summary>
        /// 获取开船日期
        /// </summary>
        /// <param name="VESSEL"></param>
        /// <param name="VOYNO"></param>
        /// <param name="dbcon"></param>
        /// <returns></returns>
        public static string GETETD(string VESSEL, string VOYNO, SqlConnection dbcon)
        {
            // Finds a departure date by matching the vessel's English name and the voyage number.
            // It returns an empty string when nothing matches.
            string ETD = "";
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT top 1 开船日期 from t_code_voyage v left join t_code_vessel l on (l.VS_ID=v.VS_ID) where l.英文船名=@VESSEL and v.航次=@VOYNO ");
            SqlDataAdapter sda = new SqlDataAdapter(sb.ToString(), dbcon);
            // Null vessel or voyage values are sent as empty strings.
            sda.SelectCommand.Parameters.AddWithValue("@VESSEL", VESSEL ?? "");
            sda.SelectCommand.Parameters.AddWithValue("@VOYNO", VOYNO ?? "");
            DataTable dt1 = new DataTable();
            sda.Fill(dt1);
            if (dt1.Rows.Count > 0)
            {
                foreach (DataRow dr in dt1.Rows)
                {
                    // The value is turned into text with the current culture's default format, so
                    // a date column's output depends on the machine's settings.
                    ETD = dr["开船日期"].ToString();

                }
            }
            return ETD;
        }

        /// <summary>
        /// 获取服务条款
        /// </summary>
        /// <param name="dbcon"></param>
        /// <returns></returns>
        public static List<ServiceCode> GetServiceCodeList(SqlConnection dbcon)
        {
            // Reads every transport-terms entry with its EDI code. `Execute` uses the list to
            // replace a booking's terms code with the local wording.
            StringBuilder tsb = new StringBuilder();
            tsb.Append("Select 运输条款,MHEDI代码 ");
            tsb.Append(" from t_code_items ");


            // The list is returned empty when the table has no rows, which leaves every carrier
            // terms code unchanged.
            List<ServiceCode> CtnCodeList = new List<ServiceCode>();

            SqlDataAdapter sda = new SqlDataAdapter(tsb.ToString(), dbcon);
            DataTable dt1 = new DataTable();
            sda.Fill(dt1);
            if (dt1.Rows.Count > 0)
            {
                foreach (DataRow dr in dt1.Rows)
                {
                    ServiceCode m = new ServiceCode();
                    m.SERVICE = Convert.ToString(dr["运输条款"]);
                    m.EDICODE = Convert.ToString(dr["MHEDI代码"]);
                    CtnCodeList.Add(m);
                }
            }
            return CtnCodeList;
        }

        /// <summary>
        /// 获取付费方式
        /// </summary>
        /// <param name="dbcon"></param>
        /// <returns></returns>
        public static List<FrtCode> GetFrtCodeList(SqlConnection dbcon)
        {
            // Reads every payment-type entry with its EDI code. `Execute` uses the list to replace
            // a booking's payment type description.
            StringBuilder tsb = new StringBuilder();
            tsb.Append("Select 付费方式,MHEDI代码 ");
            tsb.Append(" from t_code_free ");


            // An empty result leaves each payment description as the carrier supplied it.
            List<FrtCode> CtnCodeList = new List<FrtCode>();

            SqlDataAdapter sda = new SqlDataAdapter(tsb.ToString(), dbcon);
            DataTable dt1 = new DataTable();
            sda.Fill(dt1);
            if (dt1.Rows.Count > 0)
            {
                foreach (DataRow dr in dt1.Rows)
                {
                    FrtCode m = new FrtCode();
                    m.FRT = Convert.ToString(dr["付费方式"]);
                    m.EDICODE = Convert.ToString(dr["MHEDI代码"]);
                    CtnCodeList.Add(m);
                }
            }
            return CtnCodeList;
        }

        /// <summary>
        /// Looks up the service name for a booking through its service id in the booking database.
        /// It returns an empty string when none is found, and the last row when several come back.
        /// </summary>
        public static string GetMHLane(string Bookid, SqlConnection dbcon)
        {
            string MHLane = "";
            StringBuilder sb = new StringBuilder();
            sb.Append("select Service from uService where ServiceId in (select ServiceId from uBooking where BookingId =@BookingId)");
            SqlDataAdapter sda = new SqlDataAdapter(sb.ToString(), dbcon);
            // The booking id is passed as a parameter, and the connection is the per-row one
            // opened from `MhConnectString`.
            sda.SelectCommand.Parameters.AddWithValue("@BookingId", Bookid);
            DataTable dt1 = new DataTable();

            sda.Fill(dt1);
            if (dt1.Rows.Count > 0)
            {
                foreach (DataRow dr in dt1.Rows)
                {
                    MHLane = dr["Service"].ToString();

                }
            }
            return MHLane;
        }
    }
}
