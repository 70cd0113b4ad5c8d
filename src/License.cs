/*
 * Keeps one license's fields in memory behind paired Set and get methods and moves them to and
 * from LicenseStore, choosing insert or update by State. A default-constructed license has -1 ids
 * and current-time dates and is New. The full constructor, which Load uses once
 * LicenseStore.TryLoad succeeds, also looks up Region, Policy and the signature Ticket, and marks
 * the instance Saved. Renew and Upgrade advance a ProcessRecord first, then save a fresh License
 * built from this one and call Refresh on this one. CheckSignature and MeasureScore likewise write
 * a ProcessRecord or Ticket tied to this license.
 */
using System;
using System.Data;

public sealed partial class License
{
    /// <summary>
    /// Saved as a byte through (byte)Kind(), so the declaration order fixes the stored numbers:
    /// Standard 0, Renewed 1, Upgraded 2, Transferred 3; reordering or inserting members changes
    /// what existing rows mean.
    /// </summary>
    public enum LicenseKind
    {
        Standard,
        Renewed,
        Upgraded,
        Transferred
    }

    /// <summary>
    /// New makes Save insert; Saved makes Save update the row for Serial.
    /// </summary>
    public enum LicenseState
    {
        New,
        Saved
    }

    /// <summary>
    /// Filled only by the full constructor, not by the default one or by Save; CheckSignature,
    /// Renew and Upgrade call GetGroup on it.
    /// </summary>
    public Record2 Region;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int serial;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int duration;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int regionId;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private int tierId;
    /// <summary>
    /// Loaded from TierId by the full constructor only; Renew reads GetMaxLevel and GetRate from
    /// it.
    /// </summary>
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

    /// <summary>
    /// Builds an unsaved license: ids and attempts at -1, active, kind Standard, with Region,
    /// Policy and signature left null. Issued and expires come from two separate DateTime.Now
    /// reads, so expires can be a tick later than issued.
    /// </summary>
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
    /// <summary>
    /// Used for rows already in the store. After copying the values it looks up Region by RegionId,
    /// Policy by TierId and the signature Ticket by Serial, so each construction triggers three
    /// lookups. It then sets State to Saved so the next Save updates rather than inserts.
    /// </summary>
    public License(int serial, int duration, int regionId, int tierId, DateTime issued, DateTime expires, string holder, float score, bool active, LicenseKind kind, int attempts)
    {
        SetSerial(serial);
        SetDuration(duration);
        SetRegionId(regionId);
        SetTierId(tierId);
        SetIssued(issued);
        SetExpires(expires);
        SetHolder(holder);
        SetScore(score);
        SetActive(active);
        SetKind(kind);
        SetAttempts(attempts);

        // The lookups run after the setters so that RegionId(), TierId() and Serial() already
        // return the values just passed.
        Region = Record2.FindByCode(RegionId());
        Policy = ItemSettings.LoadItemById(TierId());
        SetSignature(Ticket.LoadByOwner(this.Serial()));
        State = LicenseState.Saved;
    }
    public void SetSerial(int value)
    {
        serial = value;
    }
    public int Serial()
    {
        return serial;
    }
    public void SetDuration(int value)
    {
        duration = value;
    }
    public int Duration()
    {
        return duration;
    }
    public void SetRegionId(int value)
    {
        regionId = value;
    }
    public int RegionId()
    {
        return regionId;
    }
    public void SetTierId(int value)
    {
        tierId = value;
    }
    /// <summary>
    /// LoadRecordsFor, CheckCode and LookupCode rely on the -1 returned by LicenseStore.FindSerial when
    /// nothing matches; CheckCode is true for any other value.
    /// </summary>
    public int TierId()
    {
        return tierId;
    }
    public void SetIssued(DateTime value)
    {
        issued = value;
    }
    public DateTime Issued()
    {
        return issued;
    }
    public void SetExpires(DateTime value)
    {
        expires = value;
    }
    public DateTime Expires()
    {
        return expires;
    }
    public void SetHolder(string value)
    {
        holder = value;
    }
    public string Holder()
    {
        return holder;
    }
    public void SetScore(float value)
    {
        score = value;
    }
    public float Score()
    {
        return score;
    }
    public void SetActive(bool value)
    {
        active = value;
    }
    public bool IsActive()
    {
        return active;
    }
    public void SetKind(License.LicenseKind value)
    {
        kind = value;
    }
    public License.LicenseKind Kind()
    {
        return kind;
    }
    public string KindLabel()
    {
        return GetKindName(Kind());
    }
    public void SetSignature(Ticket value)
    {
        signature = value;
    }
    public Ticket Signature()
    {
        return signature;
    }
    public void SetAttempts(int value)
    {
        attempts = value;
    }
    public int Attempts()
    {
        return attempts;
    }
    /// <summary>
    /// Asks Ticket.Exists about this serial; LicenseStore is not consulted.
    /// </summary>
    public bool IsSerialValid()
    {
        return Ticket.Exists(Serial());
    }
    /// <summary>
    /// Passes every field except serial, which the store assigns, and sends Kind as its byte value,
    /// so Upgraded goes as 2.
    /// </summary>
    private bool Insert()
    {
        this.SetSerial(LicenseStore.Insert(Duration(), RegionId(), TierId(), Issued(), Expires(), Holder(), Score(), IsActive(), (byte)Kind(), Attempts()));
        // Only -1 counts as failure; any other returned serial, 0 included, is success.
        return Serial() != -1;
    }
    /// <summary>
    /// Returns LicenseStore.Update's result directly; State stays Saved whatever that result is.
    /// </summary>
    private bool Update()
    {
        // Duration is passed ahead of Serial here, unlike Insert, in the order LicenseStore.Update
        // takes them.
        return LicenseStore.Update(Duration(), Serial(), RegionId(), TierId(), Issued(), Expires(), Holder(), Score(), IsActive(), (byte)Kind(), Attempts());
    }
    /// <summary>
    /// Returns null when LicenseStore.TryLoad finds nothing, in which case the local defaults below
    /// serve only as ref arguments and are discarded. On success the full constructor runs, so the
    /// result is Saved and has Region, Policy and signature looked up.
    /// </summary>
    public static License Load(int serial)
    {
        License ret;
        int duration = -1;
        int regionId = -1;
        int tierId = -1;
        DateTime issued = DateTime.Now;
        DateTime expires = DateTime.Now;
        string holder = string.Empty;
        float score = 0F;
        bool active = true;
        int attempts = 1;
        byte kind = 1;

        bool found = LicenseStore.TryLoad(serial, ref duration, ref regionId, ref tierId, ref issued, ref expires, ref holder, ref score, ref active, ref kind, ref attempts);
        if (found)
        {
            // The stored byte is cast without a range check: 1 becomes Renewed, while 7 becomes an
            // unnamed LicenseKind that GetKindName labels like Standard.
            ret = new License(serial, duration, regionId, tierId, issued, expires, holder, score, active, (License.LicenseKind)kind, attempts);
        }
        else
        {
            ret = null;
        }
        return ret;
    }
    public static DataTable LoadAll()
    {
        return LicenseStore.LoadAll();
    }
    /// <summary>
    /// A failed insert leaves State at New, so a later Save retries the insert. A successful one
    /// switches to Saved, so the next call updates.
    /// </summary>
    public bool Save()
    {
        bool result;
        switch (State)
        {
            case LicenseState.New:
                if (Insert())
                {
                    State = LicenseState.Saved;
                    result = true;
                }
                else
                {
                    result = false;
                }
                break;
            case LicenseState.Saved:
                result = Update();
                break;
            default:
                result = false;
                break;
        }
        return result;
    }
    /// <summary>
    /// True for any serial LookupCode returns other than -1, including 0.
    /// </summary>
    public static bool CheckCode(int pageCode, int tierId)
    {
        return LookupCode(pageCode, tierId) != -1;
    }
    public static int LookupCode(int pageCode, int tierId)
    {
        return LicenseStore.FindSerial(pageCode, tierId);
    }
    public static DataTable LoadRecordsFor(int regionId)
    {
        return LicenseStore.LoadForRegion(regionId);
    }
    /// <summary>
    /// Compares against local time with a strict less-than, so a license expiring at this exact
    /// moment is not yet expired. A default-constructed license counts as expired almost at once,
    /// because its expiry is set at construction.
    /// </summary>
    public bool HasExpired()
    {
        return Expires() < DateTime.Now;
    }
    /// <summary>
    /// Passes this serial to LicenseStore.Deactivate and returns that result; no field of this
    /// instance is reloaded or changed.
    /// </summary>
    public bool Refresh()
    {
        return LicenseStore.Deactivate(Serial());
    }
    /// <summary>
    /// Out-of-range kinds fall to the default branch and get the same label as Standard.
    /// </summary>
    public static string GetKindName(License.LicenseKind kind)
    {
        string result;
        switch (kind)
        {
            case LicenseKind.Standard:
                result = ResourceStrings.lz(1103522283);
                break;
            case LicenseKind.Renewed:
                result = ResourceStrings.lz(1103522202);
                break;
            case LicenseKind.Upgraded:
                result = ResourceStrings.lz(1103522190);
                break;
            case LicenseKind.Transferred:
                result = ResourceStrings.lz(1103522208);
                break;
            default:
                result = ResourceStrings.lz(1103522283);
                break;
        }
        return result;
    }
    /// <summary>
    /// Creates a Ticket owned by this license's serial, stamped now, with the amount and with
    /// staffID stored through SetRank, then advances it. Returns the ticket's record id, or -1 when
    /// Advance fails; nothing on this License changes.
    /// </summary>
    public int MeasureScore(float amount, int staffID)
    {
        Ticket ticket = new Ticket();

        ticket.SetOwnerId(this.Serial());
        ticket.SetCreatedAt(DateTime.Now);

        ticket.SetAmount(amount);

        ticket.SetRank(staffID);
        int result;
        if (!ticket.Advance())
        {
            result = -1;
        }
        else
        {
            result = ticket.GetRecordId();
        }
        return result;
    }
    /// <summary>
    /// Records a closed ProcessRecord of category 5 for the region's group, weighted by RecordItem
    /// 5's ratio, then asks the signature Ticket whether staffID passes CheckLimit for that record.
    /// Region and the signature must be set, as they are after the full constructor. res gets -1
    /// only when the record cannot be advanced; otherwise it gets the record id even when
    /// CheckLimit returns false.
    /// </summary>
    public bool CheckSignature(int staffID, ref int res)
    {
        ProcessRecord record = new ProcessRecord();

        record.SetPageCode(Region.GetGroup());

        record.SetCreatedOn(DateTime.Now);

        record.SetCategoryCode(5);

        record.SetStatus(ProcessRecord.PageStatus.Closed);

        record.SetModifiedOn(DateTime.Now);

        record.SetWeight(RecordItem.TryLoad(5).GetRatio());

        record.SetPriority(staffID);
        bool result;
        if (!record.AdvancePhase())
        {
            res = -1;
            result = false;
        }
        else
        {
            res = record.GetRecordId();
            result = Signature().CheckLimit(staffID, record.GetRecordId());
        }
        return result;
    }
    /// <summary>
    /// Needs Region and Policy, so it works on a license from the full constructor (for example via
    /// Load). It records a category 2 ProcessRecord, then saves a new Renewed license for the same
    /// region and tier with payrefID as holder. Returns null if either step fails; when the record
    /// advanced but Save failed, the record remains and this license is not deactivated.
    /// </summary>
    public License Renew(string payrefID, int staffID)
    {
        License ret;
        ProcessRecord record = new ProcessRecord();

        record.SetPageCode(Region.GetGroup());

        record.SetCreatedOn(DateTime.Now);

        record.SetCategoryCode(2);

        record.SetStatus(ProcessRecord.PageStatus.Closed);

        record.SetModifiedOn(DateTime.Now);

        record.SetWeight(RecordItem.TryLoad(2).GetRatio());

        record.SetPriority(staffID);
        if (!record.AdvancePhase())
        {
            ret = null;
        }
        else
        {
            License renewed = new License();
            renewed.SetDuration(record.GetRecordId());

            renewed.SetRegionId(RegionId());
            renewed.SetTierId(TierId());
            renewed.SetIssued(DateTime.Now);

            // Expiry counts whole years from now by Policy.GetMaxLevel(), so a value of 3 gives
            // the same date three years on.
            renewed.SetExpires(DateTime.Now.AddYears(Policy.GetMaxLevel()));

            renewed.SetHolder(payrefID);

            renewed.SetScore(Policy.GetRate());

            renewed.SetActive(true);

            renewed.SetKind(LicenseKind.Renewed);

            renewed.SetAttempts(staffID);
            // renewed is New, so Save inserts it and gives it its serial.
            if (!renewed.Save())
            {
                ret = null;
            }
            else
            {
                // Refresh's result is ignored: the renewed license is returned even if
                // deactivating this one fails.
                Refresh();
                ret = renewed;
            }
        }
        return ret;
    }
    /// <summary>
    /// Works like Renew, with three differences: the category is 4 for Upgraded and 3 for every
    /// other kind, the new license keeps this one's expiry and holder, and its score starts at 0.
    /// The kind argument is stored as given, so passing Standard yields a Standard license recorded
    /// under category 3.
    /// </summary>
    public License Upgrade(License.LicenseKind kind, int staffID)
    {
        ProcessRecord record = new ProcessRecord();

        record.SetPageCode(Region.GetGroup());

        record.SetCreatedOn(DateTime.Now);

        record.SetCategoryCode(kind == LicenseKind.Upgraded ? 4 : 3);

        record.SetStatus(ProcessRecord.PageStatus.Closed);

        record.SetModifiedOn(DateTime.Now);

        // The weight is looked up by the category just chosen, so it follows the 3-or-4 choice
        // above.
        record.SetWeight(RecordItem.TryLoad(record.GetCategoryCode()).GetRatio());

        record.SetPriority(staffID);

        License result;
        if (!record.AdvancePhase())
        {
            result = null;
        }
        else
        {
            License upgraded = new License();

            upgraded.SetDuration(record.GetRecordId());

            upgraded.SetRegionId(RegionId());
            upgraded.SetTierId(TierId());
            upgraded.SetIssued(DateTime.Now);

            upgraded.SetExpires(Expires());
            upgraded.SetHolder(Holder());
            upgraded.SetScore(0.0F);

            upgraded.SetActive(true);

            upgraded.SetKind(kind);

            upgraded.SetAttempts(staffID);

            if (!upgraded.Save())
            {
                result = null;
            }
            else
            {
                // As in Renew, the new license is returned whatever Refresh reports for this one.
                Refresh();
                result = upgraded;
            }
        }
        return result;
    }
}
