/*
 * Record extends ProcessRecord with an entry id and group id that are stored and queried through
 * EntryRules, and it tracks whether that entry already exists through phase. A new Record starts
 * with -1 ids and phase New. Load and LoadByKey find the entry, copy the base values from
 * ProcessRecord.LoadRecord, and use the private constructor, which also loads policy and marks the
 * record Saved. Advance runs the base AdvancePhase first and then inserts or updates the entry
 * depending on phase. The flag queries pass an entry id and the integer value of a CategoryKind to
 * EntryRules, and RegisterEntry builds a License from this record and its policy.
 */
using System;
using System.Data;
using System.Diagnostics;

public sealed class Record : ProcessRecord
{
    /// <summary>
    /// The cast in Advance maps this enum by underlying value, so New is 0 and Saved is 1 when it
    /// becomes a ProcessRecord.RecordPhase.
    /// </summary>
    public enum PhaseKind
    {
        New,
        Saved
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int entryId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int groupId;

    /// <summary>
    /// Only the loading constructor in this class assigns this, from the group id; RegisterEntry
    /// reads the max level and rate from it.
    /// </summary>
    public ItemSettings policy;

    public PhaseKind phase = PhaseKind.New;

    /// <summary>
    /// Both ids start at -1 and phase is New, so the first successful Advance inserts rather than
    /// updates.
    /// </summary>
    public Record()
    {
        SetEntryId(-1);
        SetGroupId(-1);
        phase = PhaseKind.New;
    }

    /// <summary>
    /// Marking the record Saved here makes Advance update the existing entry instead of inserting a
    /// duplicate.
    /// </summary>
    private Record(int entryId, int recordId, int pageCode, DateTime createdOn, int categoryCode, ProcessRecord.PageStatus status, DateTime modifiedOn, float weight, int priority, int groupId)
    {
        SetEntryId(entryId);
        SetRecordId(recordId);
        SetPageCode(pageCode);
        SetCreatedOn(createdOn);
        SetCategoryCode(categoryCode);
        SetStatus(status);
        SetModifiedOn(modifiedOn);
        SetWeight(weight);
        SetPriority(priority);
        SetGroupId(groupId);
        policy = ItemSettings.LoadItemById(groupId);
        phase = PhaseKind.Saved;
    }

    public void SetEntryId(int value)
    {
        entryId = value;
    }

    public int GetEntryId()
    {
        return entryId;
    }

    public void SetGroupId(int value)
    {
        groupId = value;
    }

    public int GetGroupId()
    {
        return groupId;
    }

    public string FormatName()
    {
        return Formatter.ForCode(GetPageCode()).Format();
    }

    private bool InsertEntry()
    {
        // The id returned by InsertReturningId is stored even when it is -1, so a failed insert
        // leaves the entry id at -1.
        SetEntryId(EntryRules.InsertReturningId(GetRecordId(), GetGroupId()));
        return !(GetEntryId() == -1);
    }

    private bool UpdateEntry()
    {
        return EntryRules.UpdateRecord(GetEntryId(), GetRecordId(), GetGroupId());
    }

    /// <summary>
    /// FindRecord fills recordId and groupId through ref; when it finds nothing, the result is null
    /// and no ProcessRecord is loaded.
    /// </summary>
    public static Record Load(int entryId)
    {
        int recordId = -1;
        int groupId = -1;
        if (EntryRules.FindRecord(entryId, ref recordId, ref groupId))
        {
            ProcessRecord source = ProcessRecord.LoadRecord(recordId);
            return new Record(entryId, source.GetRecordId(), source.GetPageCode(), source.GetCreatedOn(), source.GetCategoryCode(), source.GetStatus(), source.GetModifiedOn(), source.GetWeight(), source.GetPriority(), groupId);
        }
        return null;
    }

    public static Record LoadByKey(int key)
    {
        int entryId = -1;
        int groupId = -1;
        // The key serves both as the lookup code for FindRecordByCode and as the record id passed
        // to LoadRecord, while the entry id and group id come from the lookup.
        if (EntryRules.FindRecordByCode(key, ref entryId, ref groupId))
        {
            ProcessRecord source = ProcessRecord.LoadRecord(key);
            return new Record(entryId, source.GetRecordId(), source.GetPageCode(), source.GetCreatedOn(), source.GetCategoryCode(), source.GetStatus(), source.GetModifiedOn(), source.GetWeight(), source.GetPriority(), groupId);
        }
        return null;
    }

    /// <summary>
    /// Copies the local phase into the base Phase before AdvancePhase, and nothing is written to
    /// EntryRules if AdvancePhase fails.
    /// </summary>
    public bool Advance()
    {
        Phase = (ProcessRecord.RecordPhase)phase;
        if (!AdvancePhase())
        {
            return false;
        }
        switch (phase)
        {
            case PhaseKind.New:
                // Only a successful insert switches phase to Saved; after a failed insert, phase
                // stays New, so the next call tries to insert again.
                if (InsertEntry())
                {
                    phase = PhaseKind.Saved;
                    return true;
                }
                return false;
            case PhaseKind.Saved:
                return UpdateEntry();
        }
        return false;
    }

    public static DataTable GetAllEntries()
    {
        return EntryRules.LoadAllRecords();
    }

    /// <summary>
    /// DeleteRuleMarks runs only after the entry row is removed, and a failure in either step
    /// returns false.
    /// </summary>
    public bool Delete()
    {
        if (!EntryRules.DeleteRecord(GetEntryId()))
        {
            return false;
        }
        return DeleteRuleMarks();
    }

    public bool HasFlag(Catalog.CategoryKind kind)
    {
        return EntryRules.GetBoolScalar(GetEntryId(), (int)kind);
    }

    /// <summary>
    /// Each level depends on the flag of the level below: Basic is always true, Intermediate checks
    /// the Basic flag, Advanced checks the Intermediate flag, and any other kind returns false.
    /// </summary>
    public bool HasLevel(Catalog.CategoryKind kind)
    {
        switch (kind)
        {
            case Catalog.CategoryKind.Basic:
                return true;
            case Catalog.CategoryKind.Intermediate:
                return HasFlag(Catalog.CategoryKind.Basic);
            case Catalog.CategoryKind.Advanced:
                return HasFlag(Catalog.CategoryKind.Intermediate);
        }
        return false;
    }

    public static bool HasFlagFor(int entryId, Catalog.CategoryKind kind)
    {
        return EntryRules.GetBoolScalar(entryId, (int)kind);
    }

    public bool IsFlagClear(Catalog.CategoryKind kind)
    {
        return EntryRules.RecordExists(GetEntryId(), (int)kind);
    }

    public byte GetFlagValue(Catalog.CategoryKind kind)
    {
        return EntryRules.GetByteScalar(GetEntryId(), (int)kind);
    }

    public static byte GetFlagValueFor(int entryId, Catalog.CategoryKind kind)
    {
        return EntryRules.GetByteScalar(entryId, (int)kind);
    }

    public static bool TestFlagValueFor(int entryId, Catalog.CategoryKind kind)
    {
        // A byte value counts as set only when it is greater than zero, so a missing value read as
        // 0 gives false.
        return EntryRules.GetByteScalar(entryId, (int)kind) > 0;
    }

    public bool HasNonZeroFlag(Catalog.CategoryKind kind)
    {
        return EntryRules.GetByteScalar(GetEntryId(), (int)kind) > 0;
    }

    public static bool IsFlagSetFor(int entryId, Catalog.CategoryKind kind)
    {
        return EntryRules.HasMatch(entryId, (int)kind);
    }

    public bool IsFlagSet(Catalog.CategoryKind kind)
    {
        return EntryRules.HasMatch(GetEntryId(), (int)kind);
    }

    public Member GetSchedule(Catalog.CategoryKind kind)
    {
        return Member.LoadByKind(GetPageCode(), GetGroupId(), kind);
    }

    public byte GetRank()
    {
        return Member.GetTypeCode(GetEntryId());
    }

    public static byte GetRankFor(int entryId)
    {
        return Member.GetTypeCode(entryId);
    }

    public bool IsActive()
    {
        return Member.HasCodeThree(GetEntryId());
    }

    public static bool IsActiveFor(int entryId)
    {
        return Member.HasCodeThree(entryId);
    }

    /// <summary>
    /// Reuses the Record2 for this page code or creates and activates one with the given rank. It
    /// returns -1 if activation fails or the license does not save, and otherwise the license
    /// serial after CheckRuleThree.
    /// </summary>
    public int RegisterEntry(string holder, int rank)
    {
        License license;
        Record2 group;
        int groupKey = -1;
        group = Record2.FindByGroup(GetPageCode());
        if (group == null)
        {
            group = new Record2();
            group.SetGroup(GetPageCode());
            group.SetRank(rank);
            if (!group.Activate())
            {
                return -1;
            }
            groupKey = group.GetKey();
        }
        else
        {
            groupKey = group.GetKey();
        }
        license = new License();
        // The record id goes to SetDuration, the group key to SetRegionId, this record's group id
        // to SetTierId, and rank to SetAttempts.
        license.SetDuration(GetRecordId());
        license.SetRegionId(groupKey);
        license.SetTierId(GetGroupId());
        license.SetIssued(DateTime.Now);
        // The expiry is the current time plus the policy's max level in whole years, so a max
        // level of 3 gives an expiry three years after issue.
        license.SetExpires(DateTime.Now.AddYears((int)policy.GetMaxLevel()));
        license.SetHolder(holder);
        license.SetScore(policy.GetRate());
        license.SetActive(true);
        license.SetKind(License.LicenseKind.Standard);
        license.SetAttempts(rank);
        if (license.Save())
        {
            CheckRuleThree();
            return license.Serial();
        }
        return -1;
    }

    public bool HasLinkedId()
    {
        // LookupCode reports -1 when there is no linked id.
        return GetLinkedId() != -1;
    }

    public int GetLinkedId()
    {
        return License.LookupCode(GetPageCode(), GetGroupId());
    }
}
