/*
 * Holds the fields of one shipping job: identifiers, status texts, dates, ports, parties, cargo,
 * container counts, reefer settings and insurance. Every member is a plain get/set, so nothing is
 * validated or derived. Field initializers supply the defaults, including a freshly generated BSNO
 * and timestamps read from the local clock. Newtonsoft builds the object through that
 * parameterless constructor and then sets only the keys present in the JSON, so an absent key
 * keeps its default rather than becoming null. Several related facts are held in separate fields,
 * such as a lock flag and its text or an ID and a name, so callers must update both sides.
 */
using System;
using Newtonsoft.Json;

namespace JobAutoCreateFee.Model
{
    /// <summary>
    /// 海运出口
    /// </summary>
    [JsonObject]
    public class MsOpSeae
    {
        /// <summary>
        /// Each instance draws a new GUID at construction. BSNO is therefore the seven-character
        /// prefix plus the 36-character hyphenated GUID text, 43 characters in all. JSON that
        /// carries BSNO overwrites it through the setter, but JSON without BSNO leaves the freshly
        /// generated value, so each deserialization of such JSON yields a different number.
        /// </summary>
        private string _bsno = "topseae" + Guid.NewGuid().ToString();
        /// <summary>
        /// 业务委托号，唯一的
        /// </summary>
        public string BSNO
        {
            get { return _bsno; }
            set { _bsno = value; }
        }
        /// <summary>
        /// 业务号
        /// </summary>
        public string ISBSNO { get; set; }
        /// <summary>
        /// 目的港堆存
        /// </summary>
        public bool ISYARDDR { get; set; }
        /// <summary>
        /// 起运港堆存
        /// </summary>
        public bool ISYARDCR { get; set; }
        /// <summary>
        /// 目的港报关
        /// </summary>
        public bool ISDGDR { get; set; }
        /// <summary>
        /// 起运港报关
        /// </summary>
        public bool ISDGCR { get; set; }
        /// <summary>
        /// 目的港查验
        /// </summary>
        public bool ISCDDR { get; set; }
        /// <summary>
        /// 起运港查验
        /// </summary>
        public bool ISCDCR { get; set; }
        /// <summary>
        /// 目的港核重量
        /// </summary>
        public bool ISVGMDR { get; set; }
        /// <summary>
        /// 起运港核重量
        /// </summary>
        public bool ISVGMCR { get; set; }
        /// <summary>
        /// 目的港称重费
        /// </summary>
        public bool ISCZFDR { get; set; }
        /// <summary>
        /// 起运港称重费
        /// </summary>
        public bool ISCZFCR { get; set; }
        /// <summary>
        /// 代理出舱
        /// </summary>
        public string DLFA { get; set; }
        /// <summary>
        /// 工作单类型
        /// </summary>
        private string _ordertype = "操作录入";
        /// <summary>
        /// A new instance reports the literal default until a caller assigns another value. The
        /// setter accepts any string, null included, so the type does not limit ORDERTYPE to a
        /// fixed set.
        /// </summary>
        public string ORDERTYPE
        {
            get { return _ordertype; }
            set { _ordertype = value; }
        }
        /// <summary>
        /// 主单号
        /// </summary>
        private string _masterno = "";
        public string MASTERNO
        {
            get { return _masterno; }
            set { _masterno = value; }
        }
        /// <summary>
        /// 客户单号
        /// </summary>
        private string _custno = "";
        public string CUSTNO
        {
            get { return _custno; }
            set { _custno = value; }
        }
        /// <summary>
        /// 主单号
        /// </summary>
        private string _mblno = "";
        /// <summary>
        /// MASTERNO and MBLNO are separate fields. Writing one leaves the other unchanged, so code
        /// reading one sees nothing set through the other.
        /// </summary>
        public string MBLNO
        {
            get { return _mblno; }
            set { _mblno = value; }
        }
        /// <summary>
        /// 分单号
        /// </summary>
        private string _hblno = "";
        public string HBLNO
        {
            get { return _hblno; }
            set { _hblno = value; }
        }
        /// <summary>
        /// 委托号，自动编号
        /// </summary>
        private string _applyno = "";
        /// <summary>
        /// Nothing in this class numbers APPLYNO; it stays an empty string until assigned.
        /// </summary>
        public string APPLYNO
        {
            get { return _applyno; }
            set { _applyno = value; }
        }
        /// <summary>
        /// 用来记录点击报关锁定时使用的，用来限制报关资料不可修改
        /// </summary>
        private bool _bsstatus = false;
        /// <summary>
        /// The bool BSSTATUS and the text BSSTATUSREF are stored separately. Setting BSSTATUS to
        /// true leaves BSSTATUSREF at its default text, so code that shows or checks the lock must
        /// keep both in step.
        /// </summary>
        public bool BSSTATUS
        {
            get { return _bsstatus; }
            set { _bsstatus = value; }
        }
        private string _BSSTATUSREF = "未锁定";
        /// <summary>
        /// 报关锁定
        /// </summary>
        public string BSSTATUSREF
        {
            get { return _BSSTATUSREF; }
            set { _BSSTATUSREF = value; }
        }
        /// <summary>
        /// OPSTATUS starts at a fixed literal and is free text afterwards, so comparisons against
        /// it depend on the exact characters stored.
        /// </summary>
        private string _OPSTATUS = "接受委托";
        /// <summary>
        /// 操作状态
        /// </summary>
        public string OPSTATUS
        {
            get { return _OPSTATUS; }
            set { _OPSTATUS = value; }
        }
        /// <summary>
        /// MANIFESTSTATUS likewise starts at a fixed literal and accepts any string.
        /// </summary>
        private string _MANIFESTSTATUS = "无状态";
        /// <summary>
        /// 舱单状态
        /// </summary>
        public string MANIFESTSTATUS
        {
            get { return _MANIFESTSTATUS; }
            set { _MANIFESTSTATUS = value; }
        }
        /// <summary>
        /// 用来记录点击费用锁定时使用的，用来限制费用不可修改
        /// </summary>
        private bool _feestatus = false;
        /// <summary>
        /// FEESTATUS and FEESTATUSREF follow the same pattern as the other lock: a bool and a text
        /// field with no link, so both must be updated together.
        /// </summary>
        public bool FEESTATUS
        {
            get { return _feestatus; }
            set { _feestatus = value; }
        }
        private string _FEESTATUSREF = "未锁定";
        /// <summary>
        /// 费用锁定
        /// </summary>
        public string FEESTATUSREF
        {
            get { return _FEESTATUSREF; }
            set { _FEESTATUSREF = value; }
        }
        /// <summary>
        /// FENPIAO, AMEND and ISAPPLY hold numeric or flag values as strings defaulting to "0".
        /// They must be parsed before arithmetic or comparison: "0" parses to 0, whereas a value
        /// set to "" does not parse as a number.
        /// </summary>
        private string _FENPIAO = "0";
        /// <summary>
        /// 分票
        /// </summary>
        public string FENPIAO
        {
            get { return _FENPIAO; }
            set { _FENPIAO = value; }
        }
        /// <summary>
        /// Because AMEND is a string, counting a change means parsing, adding and formatting again,
        /// for example "0" to "1". Nothing here does that automatically.
        /// </summary>
        private string _AMEND = "0";
        /// <summary>
        /// 修改次数
        /// </summary>
        public string AMEND
        {
            get { return _AMEND; }
            set { _AMEND = value; }
        }
        private string _ISAPPLY = "0";
        /// <summary>
        /// 是否申请退单
        /// </summary>
        public string ISAPPLY
        {
            get { return _ISAPPLY; }
            set { _ISAPPLY = value; }
        }
        /// <summary>
        /// 业务日期
        /// </summary>
        private DateTime _bsdate = DateTime.Now;
        /// <summary>
        /// BSDATE is initialized from DateTime.Now, the machine's local time with Kind Local, at
        /// the moment the object is constructed. Each instance therefore carries its own creation
        /// moment unless JSON or a caller replaces it.
        /// </summary>
        public DateTime BSDATE
        {
            get { return _bsdate; }
            set { _bsdate = value; }
        }
        /// <summary>
        /// 费用月份
        /// </summary>
        private string _accdate = DateTime.Now.ToString("yyyy-MM");
        /// <summary>
        /// ACCDATE is formatted once at construction with the custom pattern yyyy-MM. It reads
        /// DateTime.Now separately from BSDATE and CREATETIME, and the initializers run in textual
        /// order. An object built just as a month turns over can therefore hold a BSDATE in one
        /// month and an ACCDATE in the next. Setting BSDATE later does not update ACCDATE.
        /// </summary>
        public string ACCDATE
        {
            get { return _accdate; }
            set { _accdate = value; }
        }
        /// <summary>
        /// 客户名称
        /// </summary>
        private string _customername = "";
        public string CUSTOMERNAME
        {
            get { return _customername; }
            set { _customername = value; }
        }

        /// <summary>
        /// 业务来源
        /// </summary>
        private string _bssource = "";
        public string BSSOURCE
        {
            get { return _bssource; }
            set { _bssource = value; }
        }
        /// <summary>
        /// 业务来源详细
        /// </summary>
        private string _bssourcedetail = "";
        public string BSSOURCEDETAIL
        {
            get { return _bssourcedetail; }
            set { _bssourcedetail = value; }
        }
        /// <summary>
        /// 录入员
        /// </summary>
        private string _inputby = "";
        public string INPUTBY
        {
            get { return _inputby; }
            set { _inputby = value; }
        }
        private string _op = "";
        /// <summary>
        /// 操作
        /// </summary>
        public string OP
        {
            get { return _op; }
            set { _op = value; }
        }
        /// <summary>
        /// 客服
        /// </summary>
        private string _custservice = "";
        public string CUSTSERVICE
        {
            get { return _custservice; }
            set { _custservice = value; }
        }
        /// <summary>
        /// 外部客服
        /// </summary>
        private string _frcustservice = "";
        public string FRCUSTSERVICE
        {
            get { return _frcustservice; }
            set { _frcustservice = value; }
        }
        /// <summary>
        /// 销售
        /// </summary>
        private string _sale = "";
        public string SALE
        {
            get { return _sale; }
            set { _sale = value; }
        }
        /// <summary>
        /// CORPID
        /// </summary>
        private string _corpid = "";
        /// <summary>
        /// CORPID, SALECORPID and SALECORP are independent strings. Assigning an ID does not look
        /// up or refresh the matching name.
        /// </summary>
        public string CORPID
        {
            get { return _corpid; }
            set { _corpid = value; }
        }
        /// <summary>
        /// GSID
        /// </summary>
        private string _salecorpid = "";
        public string SALECORPID
        {
            get { return _salecorpid; }
            set { _salecorpid = value; }
        }
        /// <summary>
        /// 销售公司名称
        /// </summary>
        private string _salecorp = "";
        public string SALECORP
        {
            get { return _salecorp; }
            set { _salecorp = value; }
        }
        /// <summary>
        /// 部门
        /// </summary>
        private string _saledept = "";
        public string SALEDEPT
        {
            get { return _saledept; }
            set { _saledept = value; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        private string _createtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        /// <summary>
        /// CREATETIME is a string formatted at construction with a 24-hour pattern, and its
        /// zero-padded parts run from year down to second. For values written in this pattern,
        /// ordinal string comparison therefore follows time order. The setter accepts any text, so
        /// that ordering holds only while callers keep the same layout.
        /// </summary>
        public string CREATETIME
        {
            get { return _createtime; }
            set { _createtime = value; }
        }
        /// <summary>
        /// 航次
        /// </summary>
        private string _transno = "";
        public string TRANSNO
        {
            get { return _transno; }
            set { _transno = value; }
        }
        /// <summary>
        /// 船名
        /// </summary>
        private string _vessel = "";
        public string VESSEL
        {
            get { return _vessel; }
            set { _vessel = value; }
        }
        /// <summary>
        /// 航次
        /// </summary>
        private string _voyno = "";
        /// <summary>
        /// VOYNO and TRANSNO are stored separately, and setting one does not change the other.
        /// </summary>
        public string VOYNO
        {
            get { return _voyno; }
            set { _voyno = value; }
        }
        /// <summary>
        /// 开航日期
        /// </summary>
        private string _etd;
        /// <summary>
        /// ETD, ATD, CLOSINGDATE and ETA have no initializer, so they start as null, as do
        /// DELIVERYDATE and ISSUEDATE explicitly. Most other strings in this class start as "".
        /// Readers should test these with string.IsNullOrEmpty rather than comparing with "".
        /// Because they are strings, no date format is enforced.
        /// </summary>
        public string ETD
        {
            get { return _etd; }
            set { _etd = value; }
        }
        /// <summary>
        /// 实际开航日期
        /// </summary>
        private string _atd;
        public string ATD
        {
            get { return _atd; }
            set { _atd = value; }
        }
        /// <summary>
        /// 交货期
        /// </summary>
        private string _deliverydate = null;
        public string DELIVERYDATE
        {
            get { return _deliverydate; }
            set { _deliverydate = value; }
        }
        /// <summary>
        /// 截港日期
        /// </summary>
        private string _closingdate;
        public string CLOSINGDATE
        {
            get { return _closingdate; }
            set { _closingdate = value; }
        }
        /// <summary>
        /// 预抵日期
        /// </summary>
        private string _eta;
        public string ETA
        {
            get { return _eta; }
            set { _eta = value; }
        }
        /// <summary>
        /// 收货地点
        /// </summary>
        private string _placereceipt = "";
        public string PLACERECEIPT
        {
            get { return _placereceipt; }
            set { _placereceipt = value; }
        }
        /// <summary>
        /// 起运港
        /// </summary>
        private string _portloadid = "";
        /// <summary>
        /// Ports and places come in ID and name pairs: PORTLOADID with PORTLOAD, PORTDISCHARGEID
        /// with PORTDISCHARGE, PLACEDELIVERYID with PLACEDELIVERY, and DESTINATIONID with
        /// DESTINATION. Each pair is two independent fields, so changing one does not refresh the
        /// other.
        /// </summary>
        public string PORTLOADID
        {
            get { return _portloadid; }
            set { _portloadid = value; }
        }
        /// <summary>
        /// 起运港
        /// </summary>
        private string _portload = "";
        public string PORTLOAD
        {
            get { return _portload; }
            set { _portload = value; }
        }
        /// <summary>
        /// 中转港
        /// </summary>
        private string _TRANSPORT = "";
        /// <summary>
        /// Unlike the load and discharge ports, TRANSPORT and PLACERECEIPT have no ID counterpart;
        /// each is a single string.
        /// </summary>
        public string TRANSPORT
        {
            get { return _TRANSPORT; }
            set { _TRANSPORT = value; }
        }
        /// <summary>
        /// 卸货港
        /// </summary>
        private string _portdischargeid = "";
        public string PORTDISCHARGEID
        {
            get { return _portdischargeid; }
            set { _portdischargeid = value; }
        }
        /// <summary>
        /// 卸货港
        /// </summary>
        private string _portdischarge = "";
        public string PORTDISCHARGE
        {
            get { return _portdischarge; }
            set { _portdischarge = value; }
        }
        /// <summary>
        /// 交货地点
        /// </summary>
        private string _placedeliveryid = "";
        public string PLACEDELIVERYID
        {
            get { return _placedeliveryid; }
            set { _placedeliveryid = value; }
        }
        /// <summary>
        /// 交货地点
        /// </summary>
        private string _placedelivery = "";
        public string PLACEDELIVERY
        {
            get { return _placedelivery; }
            set { _placedelivery = value; }
        }
        /// <summary>
        /// 最终目的地
        /// </summary>
        private string _destinationid = "";
        public string DESTINATIONID
        {
            get { return _destinationid; }
            set { _destinationid = value; }
        }
        /// <summary>
        /// 最终目的地
        /// </summary>
        private string _destination = "";
        public string DESTINATION
        {
            get { return _destination; }
            set { _destination = value; }
        }
        /// <summary>
        /// 提单
        /// </summary>
        private string _nobill = "";
        /// <summary>
        /// NOBILL and COPYNOBILL are text, not integers, so any count they hold must be parsed
        /// before arithmetic.
        /// </summary>
        public string NOBILL
        {
            get { return _nobill; }
            set { _nobill = value; }
        }
        /// <summary>
        /// 副本
        /// </summary>
        private string _copynobill = "";
        public string COPYNOBILL
        {
            get { return _copynobill; }
            set { _copynobill = value; }
        }
        /// <summary>
        /// 签提单类型
        /// </summary>
        private string _issuetype = "";
        public string ISSUETYPE
        {
            get { return _issuetype; }
            set { _issuetype = value; }
        }
        /// <summary>
        /// 签发日期
        /// </summary>
        private string _issuedate = null;
        public string ISSUEDATE
        {
            get { return _issuedate; }
            set { _issuedate = value; }
        }
        /// <summary>
        /// 签发地点
        /// </summary>
        private string _issueplace = "";
        public string ISSUEPLACE
        {
            get { return _issueplace; }
            set { _issueplace = value; }
        }
        /// <summary>
        /// 提单类型
        /// </summary>
        private string _bltype = "整箱";
        /// <summary>
        /// Every new job starts with this bill type literal, and JSON lacking BLTYPE keeps it.
        /// </summary>
        public string BLTYPE
        {
            get { return _bltype; }
            set { _bltype = value; }
        }
        /// <summary>
        /// 发货人
        /// </summary>
        private string _shipperid = "";
        /// <summary>
        /// Parties come as ID fields and text fields, such as SHIPPERID with SHIPPER, and a second
        /// M-prefixed set begins at MSHIPPERID. The two sets share no storage, so filling one
        /// leaves the other at "".
        /// </summary>
        public string SHIPPERID
        {
            get { return _shipperid; }
            set { _shipperid = value; }
        }
        /// <summary>
        /// 收货人
        /// </summary>
        private string _consigneeid = "";
        public string CONSIGNEEID
        {
            get { return _consigneeid; }
            set { _consigneeid = value; }
        }
        /// <summary>
        /// 通知人
        /// </summary>
        private string _notifypartyid = "";
        public string NOTIFYPARTYID
        {
            get { return _notifypartyid; }
            set { _notifypartyid = value; }
        }
        /// <summary>
        /// 发货人
        /// </summary>
        private string _shipper = "";
        public string SHIPPER
        {
            get { return _shipper; }
            set { _shipper = value; }
        }
        /// <summary>
        /// 收货人
        /// </summary>
        private string _consignee = "";
        public string CONSIGNEE
        {
            get { return _consignee; }
            set { _consignee = value; }
        }
        /// <summary>
        /// 通知人
        /// </summary>
        private string _notifyparty = "";
        public string NOTIFYPARTY
        {
            get { return _notifyparty; }
            set { _notifyparty = value; }
        }
        /// <summary>
        /// 发货人
        /// </summary>
        private string _mshipperid = "";
        public string MSHIPPERID
        {
            get { return _mshipperid; }
            set { _mshipperid = value; }
        }
        /// <summary>
        /// 收货人
        /// </summary>
        private string _mconsigneeid = "";
        public string MCONSIGNEEID
        {
            get { return _mconsigneeid; }
            set { _mconsigneeid = value; }
        }
        /// <summary>
        /// 通知人
        /// </summary>
        private string _mnotifypartyid = "";
        public string MNOTIFYPARTYID
        {
            get { return _mnotifypartyid; }
            set { _mnotifypartyid = value; }
        }
        /// <summary>
        /// 发货人
        /// </summary>
        private string _mshipper = "";
        public string MSHIPPER
        {
            get { return _mshipper; }
            set { _mshipper = value; }
        }
        /// <summary>
        /// 收货人
        /// </summary>
        private string _mconsignee = "";
        public string MCONSIGNEE
        {
            get { return _mconsignee; }
            set { _mconsignee = value; }
        }
        /// <summary>
        /// 通知人
        /// </summary>
        private string _mnotifyparty = "";
        public string MNOTIFYPARTY
        {
            get { return _mnotifyparty; }
            set { _mnotifyparty = value; }
        }
        /// <summary>
        /// 船公司
        /// </summary>
        private string _agentid = "";
        /// <summary>
        /// AGENTID and AGENT form an ID and name pair with no link between them. CARRIER further
        /// down is a separate field again.
        /// </summary>
        public string AGENTID
        {
            get { return _agentid; }
            set { _agentid = value; }
        }
        /// <summary>
        /// 船公司
        /// </summary>
        private string _agent = "";
        public string AGENT
        {
            get { return _agent; }
            set { _agent = value; }
        }
        /// <summary>
        /// 堆场
        /// </summary>
        private string _yard = "";
        public string YARD
        {
            get { return _yard; }
            set { _yard = value; }
        }
        /// <summary>
        /// 堆场联系人
        /// </summary>
        private string _yardattn = "";
        public string YARDATTN
        {
            get { return _yardattn; }
            set { _yardattn = value; }
        }
        /// <summary>
        /// 堆场电话
        /// </summary>
        private string _yardtel = "";
        public string YARDTEL
        {
            get { return _yardtel; }
            set { _yardtel = value; }
        }
        /// <summary>
        /// 运费符号
        /// </summary>
        private string _blfrt = "FREIGHT PREPAID";
        /// <summary>
        /// BLFRT starts as "FREIGHT PREPAID" and SERVICE as "CY-CY". A job deserialized from JSON
        /// without these keys reports those literals rather than empty values.
        /// </summary>
        public string BLFRT
        {
            get { return _blfrt; }
            set { _blfrt = value; }
        }
        /// <summary>
        /// 提单签发地点
        /// </summary>
        private string _prepardat = "";
        public string PREPARDAT
        {
            get { return _prepardat; }
            set { _prepardat = value; }
        }
        /// <summary>
        /// 运付地点
        /// </summary>
        private string _payableat = "";
        public string PAYABLEAT
        {
            get { return _payableat; }
            set { _payableat = value; }
        }
        /// <summary>
        /// 运输方式
        /// </summary>
        private string _service = "CY-CY";
        public string SERVICE
        {
            get { return _service; }
            set { _service = value; }
        }
        /// <summary>
        /// 唛头
        /// </summary>
        private string _marks = "";
        public string MARKS
        {
            get { return _marks; }
            set { _marks = value; }
        }
        /// <summary>
        /// 柜号/封号
        /// </summary>
        private string _cntrsealno = "";
        /// <summary>
        /// Container and seal numbers share one free-text string here, separate from the per-type
        /// counters below.
        /// </summary>
        public string CNTRSEALNO
        {
            get { return _cntrsealno; }
            set { _cntrsealno = value; }
        }

        /// <summary>
        /// 件数
        /// </summary>
        private string _nopkgs = "";
        public string NOPKGS
        {
            get { return _nopkgs; }
            set { _nopkgs = value; }
        }
        /// <summary>
        /// 货物描述
        /// </summary>
        private string _description = "";
        public string DESCRIPTION
        {
            get { return _description; }
            set { _description = value; }
        }
        /// <summary>
        /// 毛重
        /// </summary>
        private string _grossweight = "";
        public string GROSSWEIGHT
        {
            get { return _grossweight; }
            set { _grossweight = value; }
        }
        /// <summary>
        /// 体积
        /// </summary>
        private string _measurement = "";
        public string MEASUREMENT
        {
            get { return _measurement; }
            set { _measurement = value; }
        }
        /// <summary>
        /// 件数
        /// </summary>
        private string _pkgs = "0";
        /// <summary>
        /// PKGS, CBM and KGS default to "0", whereas NOPKGS, GROSSWEIGHT and MEASUREMENT default to
        /// "". decimal.Parse("0") returns 0 but decimal.Parse("") throws FormatException, so
        /// reading the empty-default fields as numbers needs decimal.TryParse or an emptiness
        /// check.
        /// </summary>
        public string PKGS
        {
            get { return _pkgs; }
            set { _pkgs = value; }
        }
        /// <summary>
        /// 件数类型
        /// </summary>
        private string _kindpkgs = "";
        public string KINDPKGS
        {
            get { return _kindpkgs; }
            set { _kindpkgs = value; }
        }
        /// <summary>
        /// 体积
        /// </summary>
        private string _cbm = "0";
        public string CBM
        {
            get { return _cbm; }
            set { _cbm = value; }
        }
        /// <summary>
        /// 合计件数
        /// </summary>
        private string _totalno = "";
        public string TOTALNO
        {
            get { return _totalno; }
            set { _totalno = value; }
        }
        /// <summary>
        /// 柜型柜量
        /// </summary>
        private string _cntrno = "";
        /// <summary>
        /// CNTRNO is a single free-text string and is not built from CNTR1 to CNTR10.
        /// </summary>
        public string CNTRNO
        {
            get { return _cntrno; }
            set { _cntrno = value; }
        }
        /// <summary>
        /// 20GP数量
        /// </summary>
        private int _cntr1 = 0;
        /// <summary>
        /// CNTR1 to CNTR10 are ten separate int counters, one per container type named in their
        /// summaries. Nothing here sums them into TEU or CNTRTOTAL: on a new object, setting CNTR1
        /// = 2 and CNTR3 = 1 leaves TEU at 0 and CNTRTOTAL at "".
        /// </summary>
        public int CNTR1
        {
            get { return _cntr1; }
            set { _cntr1 = value; }
        }
        /// <summary>
        /// 40GP数量
        /// </summary>
        private int _cntr2 = 0;
        public int CNTR2
        {
            get { return _cntr2; }
            set { _cntr2 = value; }
        }
        /// <summary>
        /// 40HQ数量
        /// </summary>
        private int _cntr3 = 0;
        public int CNTR3
        {
            get { return _cntr3; }
            set { _cntr3 = value; }
        }
        /// <summary>
        /// 45RQ数量
        /// </summary>
        private int _cntr4 = 0;
        public int CNTR4
        {
            get { return _cntr4; }
            set { _cntr4 = value; }
        }
        /// <summary>
        /// 20FR数量
        /// </summary>
        private int _cntr5 = 0;
        public int CNTR5
        {
            get { return _cntr5; }
            set { _cntr5 = value; }
        }
        /// <summary>
        /// 40FR数量
        /// </summary>
        private int _cntr6 = 0;
        public int CNTR6
        {
            get { return _cntr6; }
            set { _cntr6 = value; }
        }
        /// <summary>
        /// 20OT数量
        /// </summary>
        private int _cntr7 = 0;
        public int CNTR7
        {
            get { return _cntr7; }
            set { _cntr7 = value; }
        }
        /// <summary>
        /// 40OT数量
        /// </summary>
        private int _cntr8 = 0;
        public int CNTR8
        {
            get { return _cntr8; }
            set { _cntr8 = value; }
        }
        /// <summary>
        /// 20RF数量
        /// </summary>
        private int _cntr9 = 0;
        public int CNTR9
        {
            get { return _cntr9; }
            set { _cntr9 = value; }
        }
        /// <summary>
        /// 40RF数量
        /// </summary>
        private int _cntr10 = 0;
        public int CNTR10
        {
            get { return _cntr10; }
            set { _cntr10 = value; }
        }
        /// <summary>
        /// OT备注
        /// </summary>
        private int _otcntr = 0;
        /// <summary>
        /// OTCNTR is an int defaulting to 0, held apart from CNTR7 and CNTR8.
        /// </summary>
        public int OTCNTR
        {
            get { return _otcntr; }
            set { _otcntr = value; }
        }
        /// <summary>
        /// TEU
        /// </summary>
        private int _teu = 0;
        /// <summary>
        /// TEU has no link to the counters above, so whatever computes it must assign it here.
        /// </summary>
        public int TEU
        {
            get { return _teu; }
            set { _teu = value; }
        }
        /// <summary>
        /// 柜量
        /// </summary>
        private string _cntrtotal = "";
        /// <summary>
        /// CNTRTOTAL is text, so a total kept here is not checked against the counters.
        /// </summary>
        public string CNTRTOTAL
        {
            get { return _cntrtotal; }
            set { _cntrtotal = value; }
        }
        /// <summary>
        /// 品名
        /// </summary>
        private string _goodsname = "";
        public string GOODSNAME
        {
            get { return _goodsname; }
            set { _goodsname = value; }
        }
        /// <summary>
        /// 合同编号
        /// </summary>
        private string _contractno = "";
        public string CONTRACTNO
        {
            get { return _contractno; }
            set { _contractno = value; }
        }
        /// <summary>
        /// 重量
        /// </summary>
        private string _kgs = "0";
        public string KGS
        {
            get { return _kgs; }
            set { _kgs = value; }
        }
        /// <summary>
        /// 报关员
        /// </summary>
        private string _customser = "";
        public string CUSTOMSER
        {
            get { return _customser; }
            set { _customser = value; }
        }
        /// <summary>
        /// SHIPAGENCY is an auto-property with no initializer, so it is null on a new object while
        /// its neighbours start as "".
        /// </summary>
        public string SHIPAGENCY
        {
            get;
            set;
        }
        /// <summary>
        /// 航线
        /// </summary>
        private string _lane = "";
        public string LANE
        {
            get { return _lane; }
            set { _lane = value; }
        }
        /// <summary>
        /// 船公司
        /// </summary>
        private string _carrier = "";
        public string CARRIER
        {
            get { return _carrier; }
            set { _carrier = value; }
        }
        /// <summary>
        /// 货代
        /// </summary>
        private string _forwarder = "";
        public string FORWARDER
        {
            get { return _forwarder; }
            set { _forwarder = value; }
        }
        /// <summary>
        /// 车队
        /// </summary>
        private string _trucker = "";
        public string TRUCKER
        {
            get { return _trucker; }
            set { _trucker = value; }
        }
        /// <summary>
        /// 发票
        /// </summary>
        private string _invno = "";
        public string INVNO
        {
            get { return _invno; }
            set { _invno = value; }
        }
        /// <summary>
        /// 货类
        /// </summary>
        private string _cargoid = "";
        public string CARGOID
        {
            get { return _cargoid; }
            set { _cargoid = value; }
        }
        /// <summary>
        /// 危险品类别
        /// </summary>
        private string _dclass = "";
        /// <summary>
        /// The hazardous-goods fields DCLASS, DUNNO, DPAGE and DLABEL are plain strings with no
        /// checks, each defaulting to "".
        /// </summary>
        public string DCLASS
        {
            get { return _dclass; }
            set { _dclass = value; }
        }
        /// <summary>
        /// 危险品编号UN
        /// </summary>
        private string _dunno = "";
        public string DUNNO
        {
            get { return _dunno; }
            set { _dunno = value; }
        }
        /// <summary>
        /// 危险品中转页码
        /// </summary>
        private string _dpage = "";
        public string DPAGE
        {
            get { return _dpage; }
            set { _dpage = value; }
        }

        /// <summary>
        /// 危险品标签
        /// </summary>
        private string _dlabel = "";
        public string DLABEL
        {
            get { return _dlabel; }
            set { _dlabel = value; }
        }

        /// <summary>
        /// 负责人
        /// </summary>
        private string _linkman = "";
        public string LINKMAN
        {
            get { return _linkman; }
            set { _linkman = value; }
        }
        /// <summary>
        /// 温度设置
        /// </summary>
        private string _reeferf = "";
        public string REEFERF
        {
            get { return _reeferf; }
            set { _reeferf = value; }
        }

        /// <summary>
        /// 温度ID
        /// </summary>
        private string _tempid = "";
        public string TEMPID
        {
            get { return _tempid; }
            set { _tempid = value; }
        }

        /// <summary>
        /// 要求温度
        /// </summary>
        private string _tempset = "";
        /// <summary>
        /// TEMPSET, TEMPMAX and TEMPMIN are strings, so comparing limits needs parsing first. As
        /// strings, "10" sorts before "9" because '1' precedes '9', although 10 is the larger
        /// value.
        /// </summary>
        public string TEMPSET
        {
            get { return _tempset; }
            set { _tempset = value; }
        }
        /// <summary>
        /// 高温报警
        /// </summary>
        private string _tempmax = "";
        public string TEMPMAX
        {
            get { return _tempmax; }
            set { _tempmax = value; }
        }
        /// <summary>
        /// 低温报警
        /// </summary>
        private string _tempmin = "";
        public string TEMPMIN
        {
            get { return _tempmin; }
            set { _tempmin = value; }
        }
        /// <summary>
        /// 湿度
        /// </summary>
        private string _HUMIDITY = "";
        public string HUMIDITY
        {
            get { return _HUMIDITY; }
            set { _HUMIDITY = value; }
        }
        /// <summary>
        /// 报关份数
        /// </summary>
        private int _customsnum = 0;
        /// <summary>
        /// CUSTOMSNUM is an int count defaulting to 0, unlike the string counts elsewhere in the
        /// class.
        /// </summary>
        public int CUSTOMSNUM
        {
            get { return _customsnum; }
            set { _customsnum = value; }
        }
        /// <summary>
        /// 订单类型
        /// </summary>
        private string _ordtype = "";
        public string ORDTYPE
        {
            get { return _ordtype; }
            set { _ordtype = value; }
        }

        /// <summary>
        /// 客户编号
        /// </summary>
        private string _orderno = "";
        public string ORDERNO
        {
            get { return _orderno; }
            set { _orderno = value; }
        }
        /// <summary>
        /// 保险投保人
        /// </summary>
        private string _insuranceer = "";
        public string INSURANCEER
        {
            get { return _insuranceer; }
            set { _insuranceer = value; }
        }
        /// <summary>
        /// 保单号
        /// </summary>
        private string _insuranceno = "";
        public string INSURANCENO
        {
            get { return _insuranceno; }
            set { _insuranceno = value; }
        }
        /// <summary>
        /// 投保金额
        /// </summary>
        private decimal _inamout = 0;
        /// <summary>
        /// INAMOUT is a decimal, so amounts such as 0.10 stay exact; it starts at 0.
        /// </summary>
        public decimal INAMOUT
        {
            get { return _inamout; }
            set { _inamout = value; }
        }
        /// <summary>
        /// 是否凭证返还
        /// </summary>
        private bool _isvou = false;
        /// <summary>
        /// ISVOU and VOUNO are independent. Setting ISVOU to true does not require or create a
        /// VOUNO, which stays "" until assigned.
        /// </summary>
        public bool ISVOU
        {
            get { return _isvou; }
            set { _isvou = value; }
        }
        //凭证单号
        private string _vouno = "";
        public string VOUNO
        {
            get { return _vouno; }
            set { _vouno = value; }
        }
        /// <summary>
        /// 备注
        /// </summary>
        private string _remark = "";
        public string REMARK
        {
            get { return _remark; }
            set { _remark = value; }
        }
        /// <summary>
        /// 资料路径
        /// </summary>
        private string _doc = "";
        /// <summary>
        /// DOC stores a path as plain text, and the class neither checks nor opens it.
        /// </summary>
        public string DOC
        {
            get { return _doc; }
            set { _doc = value; }
        }
    }
}
