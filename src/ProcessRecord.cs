/*
 * Represents one stored record in memory and passes each read and write to RecordRepository2. A
 * New instance is inserted on its first AdvancePhase call and takes the id the repository returns,
 * and every later call updates it. LoadRecord builds a Saved instance, which also resolves
 * Category from the category code and Processor from the priority value. The other static and
 * instance helpers pass page codes, kinds and ids on to the repository's existence, pair, lookup
 * and mark queries.
 */
using System;
using System.Diagnostics;

public class ProcessRecord
{
    /// <summary>
    /// Stored as a byte: Insert and Update cast it down and LoadRecord casts the byte back, so the
    /// numeric values must stay in line with the stored ones.
    /// </summary>
    public enum PageStatus
    {
        None = 0,
        Pending = 1,
        Active = 2,
        Closed = 3
    }

    /// <summary>
    /// ComputeAdjusted and ComputeWithOffset send it to the repository as its integer value, 0 or
    /// 1.
    /// </summary>
    public enum PageKind
    {
        Standard = 0,
        Special = 1
    }

    public enum RecordPhase
    {
        New = 0,
        Saved = 1
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int recordId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int pageCode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DateTime createdOn;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int categoryCode;

    public RecordItem Category;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private PageStatus status;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private DateTime modifiedOn;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private float weight;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int priority;

    public Registration Processor;
    public RecordPhase Phase = RecordPhase.New;

    /// <summary>
    /// An unsaved record starts with -1 ids and codes, Pending status and both timestamps at the
    /// current local time, while Category and Processor stay null.
    /// </summary>
    public ProcessRecord()
    {
        SetRecordId(-1);
        SetPageCode(-1);
        SetCreatedOn(DateTime.Now);
        SetCategoryCode(-1);
        SetStatus(PageStatus.Pending);
        SetModifiedOn(DateTime.Now);
        SetWeight(0f);
        SetPriority(-1);
        Phase = RecordPhase.New;
    }

    private ProcessRecord(int recordId, int pageCode, DateTime createdOn, int categoryCode, PageStatus status, DateTime modifiedOn, float weight,
        int priority)
    {
        SetRecordId(recordId);
        SetPageCode(pageCode);
        SetCreatedOn(createdOn);
        SetCategoryCode(categoryCode);
        // Category and Processor are resolved only here, so they reflect the codes at load time
        // and later setter calls do not refresh them. Processor is looked up by the priority
        // value.
        Category = RecordItem.TryLoad(categoryCode);
        SetStatus(status);
        SetModifiedOn(modifiedOn);
        SetWeight(weight);
        SetPriority(priority);
        Processor = Registration.LoadByNumber(priority);
        Phase = RecordPhase.Saved;
    }

    public void SetRecordId(int value)
    {
        recordId = value;
    }

    public int GetRecordId()
    {
        return recordId;
    }

    public void SetPageCode(int value)
    {
        pageCode = value;
    }

    public int GetPageCode()
    {
        return pageCode;
    }

    public string GetPageCodeText()
    {
        return Formatter.ForCode(GetPageCode()).Format();
    }

    public void SetCreatedOn(DateTime value)
    {
        createdOn = value;
    }

    public DateTime GetCreatedOn()
    {
        return createdOn;
    }

    public void SetCategoryCode(int value)
    {
        categoryCode = value;
    }

    public int GetCategoryCode()
    {
        return categoryCode;
    }

    public void SetStatus(PageStatus value)
    {
        status = value;
    }

    public PageStatus GetStatus()
    {
        return status;
    }

    public string GetStatusText()
    {
        string result;

        // Pending, Active and Closed each map to their own resource text, while None and any value
        // outside the enum share the default text.
        switch (GetStatus())
        {
            case PageStatus.Pending:
                result = ResourceStrings.lz(1103522259);
                break;
            case PageStatus.Active:
                result = ResourceStrings.lz(1103522265);
                break;
            case PageStatus.Closed:
                result = ResourceStrings.lz(1103522249);
                break;
            default:
                result = ResourceStrings.lz(1103522297);
                break;
        }

        return result;
    }

    public void SetModifiedOn(DateTime value)
    {
        modifiedOn = value;
    }

    public DateTime GetModifiedOn()
    {
        return modifiedOn;
    }

    public void SetWeight(float value)
    {
        weight = value;
    }

    public float GetWeight()
    {
        return weight;
    }

    public void SetPriority(int value)
    {
        priority = value;
    }

    public int GetPriority()
    {
        return priority;
    }

    private bool Insert()
    {
        // Status goes to the repository as a byte. An id of -1 coming back means the insert
        // failed, and AdvancePhase then keeps the record New.
        SetRecordId(RecordRepository2.InsertRecord(GetPageCode(), GetCreatedOn(), GetCategoryCode(), (byte)GetStatus(), GetModifiedOn(), GetWeight(), GetPriority()));

        return GetRecordId() != -1;
    }

    private bool Update()
    {
        return RecordRepository2.UpdateRecord(GetRecordId(), GetPageCode(), GetCreatedOn(), GetCategoryCode(), (byte)GetStatus(), GetModifiedOn(), GetWeight(), GetPriority());
    }

    public static ProcessRecord LoadRecord(int recordId)
    {
        ProcessRecord result;

        var pageCode = -1;
        var createdOn = DateTime.Now;
        var categoryCode = -1;
        // 1 is Pending, the same default the public constructor uses. The locals keep these values
        // for anything ReadRecordById leaves unassigned.
        byte status = 1;
        var modifiedOn = DateTime.Now;
        var weight = 0f;
        var priority = -1;

        var success = RecordRepository2.ReadRecordById(recordId, ref pageCode, ref createdOn, ref categoryCode, ref status, ref modifiedOn,
            ref weight, ref priority);

        if (success)
        {
            result = new ProcessRecord(recordId, pageCode, createdOn, categoryCode, (PageStatus)status, modifiedOn, weight, priority);
        }
        else
        {
            result = null;
        }

        return result;
    }

    public bool CheckRuleTwo()
    {
        // Passes the record's current id, so on an unsaved record the repository receives -1.
        return RecordRepository2.InsertTimestamped(GetRecordId(), 2);
    }

    public bool CheckRuleThree()
    {
        return RecordRepository2.InsertTimestamped(GetRecordId(), 3);
    }

    public bool AdvancePhase()
    {
        bool result;

        switch (Phase)
        {
            case RecordPhase.New:

                var success = Insert();

                if (success)
                {
                    Phase = RecordPhase.Saved;
                    result = true;
                }
                else
                {
                    result = false;
                }

                break;
            case RecordPhase.Saved:

                result = Update();
                break;
            // Reached only when the public Phase field holds an undefined value, and then nothing
            // is written.
            default:
                result = false;
                break;
        }

        return result;
    }

    /// <summary>
    /// Deletes the rows stored under this record's id, the marks that CheckRuleTwo and CheckRuleThree
    /// write, and returns true when any were deleted.
    /// </summary>
    public bool DeleteRuleMarks()
    {
        return RecordRepository2.DeleteRecord(GetRecordId());
    }

    public static bool IsKnownRecord(int id)
    {
        return RecordRepository2.RecordExists(id);
    }

    public static bool CheckCombination(int pageCode, int code)
    {
        return RecordRepository2.PairExists(pageCode, code);
    }

    public bool MatchesCategory(int code)
    {
        // Checks the pair made of this record's page code and the given code: page 7 with code 3
        // asks PairExists(7, 3).
        return CheckCombination(GetPageCode(), code);
    }

    public static int ComputeAdjusted(int pageCode, PageKind kind)
    {
        // The kind is sent as its integer, so PageKind.Special with page code 7 becomes
        // FindPairId(7, 1).
        return RecordRepository2.FindPairId(pageCode, (int)kind);
    }

    public static int ComputeWithOffset(int pageCode, PageKind kind, int offset)
    {
        return RecordRepository2.LookupId(pageCode, (int)kind, offset);
    }

    public int GetAdjusted(PageKind kind)
    {
        // Uses the page code the record holds now, including -1 on an unsaved record.
        return ComputeAdjusted(GetPageCode(), kind);
    }
}
