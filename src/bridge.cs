using System;
using System.Data;
using System.Data.SqlClient; // Required for SQL connectivity
using System.Diagnostics;
using System.Security;
using System.Windows.Forms;

public sealed partial class License
{
    public enum LicenseKind
    {
        Standard,
        Renewed,
        Upgraded,
        Transferred
    }

    public enum LicenseState
    {
        New,
        Saved
    }

    public Record2 Region;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int serial;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int duration;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int regionId;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int tierId;
    public ItemSettings Policy;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.DateTime issued;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.DateTime expires;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string holder;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private float score;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool active;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private License.LicenseKind kind;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Ticket signature;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int attempts;
    public License.LicenseState State = License.LicenseState.New;

    public License()
    {
        SetSerial(-1);
        SetDuration(-1);
        SetRegionId(-1);
        SetTierId(-1);
        SetIssued(DateTime.Now);
        SetExpires(DateTime.Now);
        SetHolder(string.Empty);
        SetScore(0F);
        SetActive(true);
        SetKind(LicenseKind.Standard);
        SetAttempts(-1);

        State = LicenseState.New;
    }
    public License(int serverID, int cmpID, int brachID, int rmID, DateTime rmDate, DateTime regTm, string rmNme, float rmCost, bool staffOK, LicenseKind rmSts, int plgHit)
    {
        SetSerial(serverID);
        SetDuration(cmpID);
        SetRegionId(brachID);
        SetTierId(rmID);
        SetIssued(rmDate);
        SetExpires(regTm);
        SetHolder(rmNme);
        SetScore(rmCost);
        SetActive(staffOK);
        SetKind(rmSts);
        SetAttempts(plgHit);

        Region = Record2.FindByCode(RegionId());
        Policy = ItemSettings.LoadItemById(TierId());
        SetSignature(Ticket.LoadByOwner(this.Serial()));
        State = LicenseState.Saved;
    }
    public void SetSerial(int serverID)
    {
        serial = serverID;
    }
    public int Serial()
    {
        return serial;
    }
    public void SetDuration(int cmpID)
    {
        duration = cmpID;
    }
    public int Duration()
    {
        return duration;
    }
    public void SetRegionId(int brachID)
    {
        regionId = brachID;
    }
    public int RegionId()
    {
        return regionId;
    }
    public void SetTierId(int rmID)
    {
        tierId = rmID;
    }
    /// <summary>
    /// LoadRecordsFor, CheckCode and LookupCode rely on the -1 returned by LicenseStore.ir when
    /// nothing matches; CheckCode is true for any other value.
    /// </summary>
    public int TierId()
    {
        return tierId;
    }
    public void SetIssued(DateTime rmDate)
    {
        issued = rmDate;
    }
    public DateTime Issued()
    {
        return issued;
    }
    public void SetExpires(DateTime regTm)
    {
        expires = regTm;
    }
    public DateTime Expires()
    {
        return expires;
    }
    public void SetHolder(string rmNme)
    {
        holder = rmNme;
    }
    public string Holder()
    {
        return holder;
    }
    public void SetScore(float rmCost)
    {
        score = rmCost;
    }
    public float Score()
    {
        return score;
    }
    public void SetActive(bool staffOK)
    {
        active = staffOK;
    }
    public bool IsActive()
    {
        return active;
    }
    public void SetKind(License.LicenseKind rmSts)
    {
        kind = rmSts;
    }
    public License.LicenseKind Kind()
    {
        return kind;
    }
    public string KindLabel()
    {
        string ret = GetKindName(Kind());
        return ret;
    }
    public void SetSignature(Ticket plgHit)
    {
        signature = plgHit;
    }
    public Ticket Signature()
    {
        return signature;
    }
    public void SetAttempts(int plgHit)
    {
        attempts = plgHit;
    }
    public int Attempts()
    {
        return attempts;
    }
    public bool IsSerialValid()
    {
        bool ret = Ticket.Exists(this.Serial());
        return ret;
    }
    private bool Insert()
    {
        this.SetSerial(LicenseStore.ir(Duration(), RegionId(), TierId(), Issued(), Expires(), Holder(), Score(), IsActive(), (byte)Kind(), Attempts()));
        // The store call returns the new key, or -1 when the insert failed; a failed insert leaves
        // Serial at -1, so State stays New and the next Save tries another insert.
        bool ret = this.Serial() != -1;
        return ret;
    }
    private bool Update()
    {
        // Duration is passed ahead of Serial here, unlike Insert; this argument order has to match
        // the LicenseStore.ir overload that updates a row.
        bool ret = LicenseStore.ir(Duration(), this.Serial(), RegionId(), TierId(), Issued(), Expires(), Holder(), Score(), IsActive(), (byte)Kind(), Attempts());
        return ret;
    }
    public static License Load(int serverID)
    {
        License ret;
        int cmpID = -1;
        int brachID = -1;
        int rmID = -1;
        DateTime rmDate = DateTime.Now;
        DateTime regTm = DateTime.Now;
        string rmNme = string.Empty;
        float rmCost = 0F;
        bool staffOK = true;
        int plgHit = 1;
        byte rm = 1;

        // The locals above are only defaults for the ref arguments; when no row is found they are
        // thrown away and null is returned.
        bool found = LicenseStore.ir(serverID, ref cmpID, ref brachID, ref rmID, ref rmDate, ref regTm, ref rmNme, ref rmCost, ref staffOK, ref rm, ref plgHit);
        if (found)
        {
            // This constructor also loads Region, Policy and Signature and marks the object Saved,
            // so a later Save updates this row and never inserts a second one.
            ret = new License(serverID, cmpID, brachID, rmID, rmDate, regTm, rmNme, rmCost, staffOK, (License.LicenseKind)rm, plgHit);
        }
        else
        {
            ret = null;
        }
        return ret;
    }
    public static DataTable LoadAll()
    {
        DataTable ret = LicenseStore.ir();
        return ret;
    }
    public bool Save()
    {
        License.LicenseState current;
        var assignTmp = State;
        current = assignTmp;
        bool tmp_ret;
        // New inserts and becomes Saved only on success; Saved updates in place; any other state
        // is refused with false and nothing is written.
        switch (current)
        {
            case LicenseState.New:
                bool tmp_0 = Insert();
                if (tmp_0)
                {
                    State = LicenseState.Saved;
                    tmp_ret = true;
                }
                else
                {
                    tmp_ret = false;
                }
                break;
            case LicenseState.Saved:
                tmp_ret = Update();
                break;
            default:
                tmp_ret = false;
                break;
        }
        return tmp_ret;
    }
    public static bool CheckCode(int serverID, int cmpID)
    {
        // LookupCode gives -1 when no match exists, so any other returned value, zero included,
        // counts as found.
        bool ret = LookupCode(serverID, cmpID) != -1;
        return ret;
    }
    public static int LookupCode(int serverID, int cmpID)
    {
        int ret = LicenseStore.ir(serverID, cmpID);
        return ret;
    }
    public static DataTable LoadRecordsFor(int serverID)
    {
        DataTable ret = LicenseStore.ir(serverID);
        return ret;
    }
    public bool HasExpired()
    {
        // Compared against local time, so an expiry equal to the current instant is not yet
        // expired.
        bool ret = Expires() < DateTime.Now;
        return ret;
    }
    public bool Refresh()
    {
        bool ret = LicenseStore.ro(this.Serial());
        return ret;
    }
    /// <summary>
    /// Unknown kinds fall back to the same label as Standard, so a value added to LicenseKind
    /// without a case here shows as Standard.
    /// </summary>
    public static string GetKindName(License.LicenseKind toRooSt)
    {
        License.LicenseKind current;
        var assignTmp = toRooSt;
        current = assignTmp;
        string tmp_ret;
        switch (current)
        {
            case LicenseKind.Standard:
                tmp_ret = ResourceStrings.lz(1103522283);
                break;
            case LicenseKind.Renewed:
                tmp_ret = ResourceStrings.lz(1103522202);
                break;
            case LicenseKind.Upgraded:
                tmp_ret = ResourceStrings.lz(1103522190);
                break;
            case LicenseKind.Transferred:
                tmp_ret = ResourceStrings.lz(1103522208);
                break;
            default:
                tmp_ret = ResourceStrings.lz(1103522283);
                break;
        }
        return tmp_ret;
    }
    /// <summary>
    /// Creates a payment ticket tied to this licence's serial; the serial must already be saved,
    /// because a new licence still has -1 here.
    /// </summary>
    public int MeasureScore(float rmCost, int stfID)
    {
        Ticket ticket = new Ticket();

        ticket.SetOwnerId(this.Serial());
        ticket.SetCreatedAt(DateTime.Now);

        // Convert.ToSingle on a float returns the same value unchanged.
        ticket.SetAmount(System.Convert.ToSingle(rmCost));

        ticket.SetRank(stfID);
        bool failed = !ticket.Advance();
        int tmp_ret;
        if (failed)
        {
            // -1 signals that the ticket could not be advanced; callers cannot tell this apart
            // from a real record id of -1.
            tmp_ret = -1;
        }
        else
        {
            tmp_ret = ticket.GetRecordId();
        }
        return tmp_ret;
    }
    /// <summary>
    /// Needs Region and Signature, which only the loading constructor fills in; on a licence built
    /// with the empty constructor both are null and this throws.
    /// </summary>
    public bool CheckSignature(int toupSTfID, ref int res)
    {
        ProcessRecord record = new ProcessRecord();

        record.SetPageCode(Region.GetGroup());

        record.SetCreatedOn(DateTime.Now);

        // Category 5 is used both for the record and for the RecordItem whose ratio sets its
        // weight; the two must stay the same.
        record.SetCategoryCode(5);

        record.SetStatus(ProcessRecord.PageStatus.Closed);

        record.SetModifiedOn(DateTime.Now);

        record.SetWeight(RecordItem.TryLoad(5).GetRatio());

        record.SetPriority(toupSTfID);
        bool failed = !record.AdvancePhase();
        bool tmp_ret;
        if (failed)
        {
            // res gets the process record id even when CheckLimit then fails, so a caller may see
            // a valid id together with a false result.
            res = -1;
            tmp_ret = false;
        }
        else
        {
            res = record.GetRecordId();
            tmp_ret = Signature().CheckLimit(toupSTfID, record.GetRecordId());
        }
        return tmp_ret;
    }
    /// <summary>
    /// Renewal writes a completed process record first and only then saves the new licence; if that
    /// save fails the process record is kept with no licence pointing at it.
    /// </summary>
    public License Renew(string payrefID, int stfid)
    {
        License ret;
        ProcessRecord record = new ProcessRecord();

        record.SetPageCode(Region.GetGroup());

        record.SetCreatedOn(DateTime.Now);

        // Category 2 must match the RecordItem loaded for the weight below.
        record.SetCategoryCode(2);

        record.SetStatus(ProcessRecord.PageStatus.Closed);

        record.SetModifiedOn(DateTime.Now);

        record.SetWeight(RecordItem.TryLoad(2).GetRatio());

        record.SetPriority(stfid);
        bool failed = !record.AdvancePhase();
        if (failed)
        {
            ret = null;
        }
        else
        {
            License renewed = new License();
            // The new licence keeps the id of the process record in its Duration field; this ties
            // the licence to the record that produced it.
            renewed.SetDuration(record.GetRecordId());

            renewed.SetRegionId(RegionId());
            renewed.SetTierId(TierId());
            renewed.SetIssued(DateTime.Now);

            // GetMaxLevel is read as a number of whole years; for example 3 on 10 March gives an
            // expiry of 10 March three years later, at the same time of day.
            int tm = Policy.GetMaxLevel();
            renewed.SetExpires(DateTime.Now.AddYears(tm));

            // The payment reference is stored as the holder of the renewed licence, in place of
            // the old holder.
            renewed.SetHolder(payrefID);

            renewed.SetScore(Policy.GetRate());

            renewed.SetActive(true);

            renewed.SetKind(LicenseKind.Renewed);

            // The staff id is stored in the Attempts field of the new licence.
            renewed.SetAttempts(stfid);
            bool notSaved = !renewed.Save();
            if (notSaved)
            {
                ret = null;
            }
            else
            {
                // The original licence is refreshed in the store only after the new one has saved;
                // its return value is ignored, so a failed refresh still returns the renewed
                // licence.
                Refresh();
                ret = renewed;
            }
        }
        return ret;
    }
    /// <summary>
    /// The new kind decides the category: Upgraded gives 4 and every other kind gives 3,
    /// Transferred included.
    /// </summary>
    public License Upgrade(License.LicenseKind toupRooMovSt, int staffID)
    {
        ProcessRecord record = new ProcessRecord();

        record.SetPageCode(Region.GetGroup());

        record.SetCreatedOn(DateTime.Now);

        int tmp = toupRooMovSt == LicenseKind.Upgraded ? 4 : 3;
        record.SetCategoryCode(tmp);

        record.SetStatus(ProcessRecord.PageStatus.Closed);

        record.SetModifiedOn(DateTime.Now);

        // Reads the category back from the record, so the weight always follows whichever of 3 or
        // 4 was chosen.
        record.SetWeight(RecordItem.TryLoad(record.GetCategoryCode()).GetRatio());

        record.SetPriority(staffID);

        License tmp_ret;
        bool failed = !record.AdvancePhase();
        License result;
        if (failed)
        {
            result = null;
        }
        else
        {
            tmp_ret = new License();

            tmp_ret.SetDuration(record.GetRecordId());

            tmp_ret.SetRegionId(RegionId());
            tmp_ret.SetTierId(TierId());
            tmp_ret.SetIssued(DateTime.Now);

            // Unlike Renew, an upgrade keeps the current holder and expiry date and resets the
            // score to zero.
            tmp_ret.SetExpires(Expires());
            tmp_ret.SetHolder(Holder());
            tmp_ret.SetScore(0.0F);

            tmp_ret.SetActive(true);

            tmp_ret.SetKind(toupRooMovSt);

            tmp_ret.SetAttempts(staffID);

            bool notSaved = !tmp_ret.Save();
            License ret;
            if (notSaved)
            {
                ret = null;
            }
            else
            {
                Refresh();
                ret = tmp_ret;
            }
            result = ret;
        }
        return result;
    }
}

public sealed partial class Registration
{
    public enum RegistrationStage
    {
        New,
        Saved
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int number;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int group;
    public Formatter Profile;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string title;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string description;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool enabled;
    public Registration.RegistrationStage Stage = Registration.RegistrationStage.New;
    public Registration()
    {
        SetNumber(-1);
        SetTitle(string.Empty);
        SetDescription(string.Empty);
        SetEnabled(true);
        Stage = RegistrationStage.New;
    }
    /// <summary>
    /// Private constructor, used only by the loaders below, which marks the object Saved so that
    /// Advance updates it.
    /// </summary>
    private Registration(int serverID, int cmpID, string addr, string dis, bool st)
    {
        SetNumber(serverID);
        SetGroup(cmpID);
        Profile = Formatter.ForCode(cmpID);
        SetTitle(addr);
        SetDescription(dis);
        SetEnabled(st);
        Stage = RegistrationStage.Saved;
    }
    public void SetNumber(int serverID)
    {
        number = serverID;
    }
    public int Number()
    {
        return number;
    }
    public void SetGroup(int cmpID)
    {
        group = cmpID;
    }
    public int Group()
    {
        return group;
    }
    public void SetTitle(string addr)
    {
        title = addr;
    }
    public string Title()
    {
        return title;
    }
    public void SetDescription(string dis)
    {
        description = dis;
    }
    public string Description()
    {
        return description;
    }
    public void SetEnabled(bool st)
    {
        enabled = st;
    }
    public bool IsEnabled()
    {
        return enabled;
    }
    private bool Insert()
    {
        SetNumber(RecordDataAccess.InsertAndGetId(Group(), Title(), Description(), IsEnabled()));
        // The data layer returns -1 when the insert fails; the number then stays -1 and Stage
        // stays New.
        bool ret = this.Number() != -1;
        return ret;
    }
    private bool Update()
    {
        bool ret = RecordDataAccess.UpdateRecord(this.Number(), Group(), Title(), Description(), IsEnabled());
        return ret;
    }
    public static Registration LoadByNumber(int serverID)
    {
        Registration ret;
        int cmpID = -1;
        string addr = string.Empty;
        string dis = string.Empty;
        bool st = false;
        // The defaults are used only when no row exists; in that case null is returned.
        bool found = RecordDataAccess.TryGetById(serverID, ref cmpID, ref addr, ref dis, ref st);
        if (found)
        {
            ret = new Registration(serverID, cmpID, addr, dis, st);
        }
        else
        {
            ret = null;
        }
        return ret;
    }
    public static Registration LoadByCode(int cmpID)
    {
        int serverID = -1;
        Registration ret;
        string addr = string.Empty;
        string dis = string.Empty;
        bool st = false;
        bool found = RecordDataAccess.TryGetByCode(cmpID, ref serverID, ref addr, ref dis, ref st);
        if (found)
        {
            ret = new Registration(serverID, cmpID, addr, dis, st);
        }
        else
        {
            ret = null;
        }
        return ret;
    }
    /// <summary>
    /// Despite its name this only looks up an existing row by title and description and returns
    /// null when there is none; nothing is inserted.
    /// </summary>
    public static Registration Create(string addr, string dis)
    {
        Registration ret;
        int serverID = -1;
        int cmpID = -1;
        bool st = false;
        bool found = RecordDataAccess.TryGetByNameAndKey(ref addr, ref dis, ref serverID, ref cmpID, ref st);
        if (found)
        {
            ret = new Registration(serverID, cmpID, addr, dis, st);
        }
        else
        {
            ret = null;
        }
        return ret;
    }
    public bool Advance()
    {
        RegistrationStage current;
        var assignTmp = this.Stage;
        current = assignTmp;
        bool tmp_ret;
        // Same state rules as License.Save: insert once, then update; any other stage returns
        // false.
        switch (current)
        {
            case RegistrationStage.New:
                bool tmp_0 = Insert();
                if (tmp_0)
                {
                    Stage = RegistrationStage.Saved;
                    tmp_ret = true;
                }
                else
                {
                    tmp_ret = false;
                }
                break;
            case RegistrationStage.Saved:
                tmp_ret = Update();
                break;
            default:
                tmp_ret = false;
                break;
        }
        return tmp_ret;
    }
    public static DataTable ListAll()
    {
        DataTable ret = RecordDataAccess.GetAllRecords();
        return ret;
    }
    public static bool DeleteByNumber(int serverID)
    {
        bool ret = RecordDataAccess.DeleteById(serverID);
        return ret;
    }
    public static bool HasGroup(int cmpID)
    {
        bool ret = RecordDataAccess.ContainsId(cmpID);
        return ret;
    }
    public static bool ExistsByTitle(string addr)
    {
        bool ret = RecordDataAccess.ContainsName(addr);
        return ret;
    }
    public static bool Exists(int cmpID)
    {
        bool ret = RecordDataAccess.ContainsIdLogged(cmpID);
        return ret;
    }
}
public sealed class DataAccess
{

    public DataAccess()
    {
    }
    /// <summary>
    /// Returns false both when no row is found and after a database error; in the second case the
    /// error is also logged and shown on screen first.
    /// </summary>
    public static bool LoadRecord(int serverID, ref int cmpID, ref DateTime rmDate, ref float rmCost, ref int stfID, ref bool staffOK, ref DateTime regTm, ref int byID, ref int plugHit)
    {
        bool ret = false;
        // Opened inside the try block, so a failed connection is reported like any other
        // SqlException, while the using blocks still dispose the connection and command.
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand(ResourceStrings.lz(1103520293), cnn))
            {
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521253), (object)serverID);
                try
                {
                    cnn.Open();
                    using (SqlDataReader dr = cmdd.ExecuteReader())
                    {
                        bool found = dr.Read();
                        if (found)
                        {
                            ret = true;
                            // These direct casts throw InvalidCastException on a NULL column; that
                            // exception is not a SqlException and is not caught here.
                            cmpID = (int)dr[ResourceStrings.lz(1103521173)];
                            rmDate = (DateTime)dr[ResourceStrings.lz(1103521157)];
                            rmCost = Convert.ToSingle(dr[ResourceStrings.lz(1103521204)]);
                            stfID = (int)dr[ResourceStrings.lz(1103522587)];
                            staffOK = (bool)dr[ResourceStrings.lz(1103521189)];
                            // A NULL date column becomes DateTime.MaxValue, so a missing date
                            // compares later than any real one.
                            bool noRegTime = dr[ResourceStrings.lz(1103521108)] == (object)System.DBNull.Value;
                            if (noRegTime)
                            {
                                regTm = DateTime.MaxValue;
                            }
                            else
                            {
                                regTm = (DateTime)dr[ResourceStrings.lz(1103521108)];
                            }
                            bool noBy = dr[ResourceStrings.lz(1103521090)] == (object)System.DBNull.Value;
                            if (noBy)
                            {
                                // A NULL column becomes -1, the same marker the rest of the code
                                // uses for no id.
                                byID = -1;
                            }
                            else
                            {
                                byID = (int)dr[ResourceStrings.lz(1103521090)];
                            }
                            bool noPlug = dr[ResourceStrings.lz(1103521147)] == (object)System.DBNull.Value;
                            if (noPlug)
                            {
                                plugHit = -1;
                            }
                            else
                            {
                                plugHit = (int)dr[ResourceStrings.lz(1103521147)];
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                }
                catch (SqlException ex)
                {
                    try
                    {
                        bool noSource = !EventLog.SourceExists(AppConfig.EventSourceName);
                        if (noSource)
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613));
                        }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    ret = false;
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// Same as LoadRecord, but searches by code through a different query and reads the first id
    /// from another column.
    /// </summary>
    public static bool LoadRecordByCode(int serverID, ref int cmpID, ref DateTime rmDate, ref float rmCost, ref int stfID, ref bool staffOK, ref DateTime regTm, ref int byID, ref int plugHit)
    {
        bool ret = false;
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand(ResourceStrings.lz(1103521040), cnn))
            {
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521009), (object)serverID);
                try
                {
                    cnn.Open();
                    using (SqlDataReader dr = cmdd.ExecuteReader())
                    {
                        bool found = dr.Read();
                        if (found)
                        {
                            ret = true;
                            cmpID = (int)dr[ResourceStrings.lz(1103520992)];
                            rmDate = (DateTime)dr[ResourceStrings.lz(1103521157)];
                            rmCost = Convert.ToSingle(dr[ResourceStrings.lz(1103521204)]);
                            stfID = (int)dr[ResourceStrings.lz(1103522587)];
                            staffOK = (bool)dr[ResourceStrings.lz(1103521189)];
                            var noRegTime = dr[ResourceStrings.lz(1103521108)] == (object)System.DBNull.Value;
                            if (noRegTime)
                            {
                                regTm = DateTime.MaxValue;
                            }
                            else
                            {
                                regTm = (DateTime)dr[ResourceStrings.lz(1103521108)];
                            }
                            var noBy = dr[ResourceStrings.lz(1103521090)] == (object)System.DBNull.Value;
                            if (noBy)
                            {
                                byID = -1;
                            }
                            else
                            {
                                byID = (int)dr[ResourceStrings.lz(1103521090)];
                            }
                            var noPlug = (dr[ResourceStrings.lz(1103521147)] == (object)System.DBNull.Value);
                            if (noPlug)
                            {
                                plugHit = -1;
                            }
                            else
                            {
                                plugHit = (int)dr[ResourceStrings.lz(1103521147)];
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                }
                catch (SqlException ex)
                {
                    try
                    {
                        bool noSource = !EventLog.SourceExists(AppConfig.EventSourceName);
                        if (noSource)
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613));
                        }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    ret = false;
                }
            }
        }
        return ret;
    }
    public static DataTable ListAll()
    {
        DataTable dt = new DataTable();
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand(ResourceStrings.lz(1103520913), cnn))
            {
                try
                {
                    cnn.Open();
                    using (var dr = cmdd.ExecuteReader())
                    {
                        // An empty result leaves the DataTable with no rows and no columns, and a
                        // database error gives the same empty table, so callers cannot tell the
                        // two apart.
                        bool hasRows = dr.HasRows;
                        if (hasRows)
                        {
                            dt.Load(dr);
                        }
                    }
                }
                catch (SqlException ex)
                {
                    try
                    {
                        bool noSource = !EventLog.SourceExists(AppConfig.EventSourceName);
                        if (noSource)
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613));
                        }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }
        return dt;
    }
    public static int InsertRecord(int serverID, DateTime rmDate, float rmCost, int stfID)
    {
        int r = -1;
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {

            using (SqlCommand cmdd = new SqlCommand(ResourceStrings.lz(1103520856), cnn))
            {
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521009), (object)serverID);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521717), (object)rmDate);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521699), (object)rmCost);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521619), (object)stfID);
                try
                {
                    cnn.Open();
                    // ExecuteScalar returns null when no row comes back, and DBNull when the value
                    // is NULL; DBNull becomes an empty string, which fails TryParse, so both cases
                    // return -1.
                    object result = cmdd.ExecuteScalar();
                    int value = 0;
                    var parsed = result != null && int.TryParse(result.ToString(), out value);
                    if (parsed)
                    {
                        r = value;
                    }
                }
                catch (SqlException ex)
                {
                    try
                    {
                        bool noSource = !EventLog.SourceExists(AppConfig.EventSourceName);
                        if (noSource)
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613));
                        }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }
        return r;
    }
    public static bool UpdateRecord(int serverID, int cmpID, DateTime rmDate, float rmCost, int stfID)
    {
        int n = 0;
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand(ResourceStrings.lz(1103521612), cnn))
            {
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521433), (object)serverID);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521009), (object)cmpID);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521717), (object)rmDate);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521699), (object)rmCost);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521619), (object)stfID);
                try
                {
                    cnn.Open();
                    n = cmdd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    try
                    {
                        bool noSource = !EventLog.SourceExists(AppConfig.EventSourceName);
                        if (noSource)
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613));
                        }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    // Returns from inside the using blocks, which still dispose the command and
                    // connection.
                    return false;
                }
            }
        }
        // True only when at least one row changed; updating a row that does not exist returns
        // false without an error.
        return n > 0;
    }
    public static bool UpdateStatus(int serverID, int cmpID, int staffID)
    {
        int n = 0;
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand(ResourceStrings.lz(1103521456), cnn))
            {
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521253), (object)serverID);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103526343), (object)cmpID);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103526399), (object)staffID);
                // The time stamp is taken from this machine's local clock, not from the database
                // server.
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103526291), (object)DateTime.Now);
                try
                {
                    cnn.Open();
                    n = cmdd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    try
                    {
                        bool noSource = !EventLog.SourceExists(AppConfig.EventSourceName);
                        if (noSource)
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613));
                        }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
        }
        return n > 0;
    }
    public static bool RecordExists(int serverID)
    {
        bool ret = false;
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand(ResourceStrings.lz(1103526272), cnn))
            {
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521009), (object)serverID);
                try
                {
                    cnn.Open();
                    object result = cmdd.ExecuteScalar();
                    var hasResult = result != null;
                    if (hasResult)
                    {
                        // Convert.ToBoolean accepts a bit or numeric value, where any non-zero
                        // count gives true; a DBNull result throws InvalidCastException, which is
                        // not caught here.
                        ret = Convert.ToBoolean(result);
                    }
                }
                catch (SqlException ex)
                {
                    try
                    {
                        var noSource = !EventLog.SourceExists(AppConfig.EventSourceName);
                        if (noSource)
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613));
                        }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }
        return ret;
    }
}
