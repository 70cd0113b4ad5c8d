/*
 * Keeps one entry made of a key, a group, a rank and a creation time, and persists it through
 * ReportDataAccess. Activate switches between insert and update using the same New/Saved pattern.
 * Entries that are found come back Saved, with Origin resolved from their group through
 * Formatter.ForCode. The parameterless constructor leaves Origin null.
 */
using System.Data;
using System;

public sealed class Record2
{
    public enum EntryState
 {New,
 Saved};
    public Formatter Origin;
    private int key;
    private int groupId;
    private int rank;
    /// <summary>
    /// Readonly and set only by the constructors. Insert and Update send only the group and rank,
    /// so a new entry's time is the local DateTime.Now and is never written.
    /// </summary>
    private readonly DateTime createdAt;
    public Record2.EntryState State = Record2.EntryState.New;

    public Record2()
    {
        SetKey(-1);
        SetGroup(-1);
        SetRank(-1);
        createdAt = DateTime.Now;
        State = Record2.EntryState.New;
    }

    public Record2(int key, int groupId, int rank, DateTime createdAt)
    {
        SetKey(key);
        SetGroup(groupId);
        SetRank(rank);
        this.createdAt = createdAt;
        Origin = Formatter.ForCode(groupId);
        State = Record2.EntryState.Saved;
    }

    public void SetKey(int value)
    {
        key = value;
    }

    public int GetKey()
    {
        return key;
    }

    public void SetGroup(int value)
    {
        groupId = value;
    }

    public int GetGroup()
    {
        return groupId;
    }

    public void SetRank(int value)
    {
        rank = value;
    }

    public int GetRank()
    {
        return rank;
    }

    public DateTime GetCreatedAt()
    {
        return createdAt;
    }

    private bool Insert()
    {
        SetKey(ReportDataAccess.InsertReport(GetGroup(), GetRank()));
        // A -1 from InsertReport marks failure and replaces the key. State then stays New, so the
        // next Activate tries the insert again.
        return GetKey() != -1;
    }

    private bool Update()
    {
        return ReportDataAccess.UpdateReport(GetKey(), GetGroup(), GetRank());
    }

    public static Record2 FindByCode(int key)
    {
       int groupId = -1;
        int rank = -1;
        DateTime createdAt = DateTime.Now;
        // The locals only satisfy the ref rule. Null is returned when no report matches.
        bool found = ReportDataAccess.TryGetReportById(key, ref groupId, ref rank, ref createdAt);
        return found ? new Record2(key, groupId, rank, createdAt) : null;
    }

    public static Record2 FindByGroup(int groupId)
    {
       int key = -1;
        int rank = -1;
        DateTime createdAt = DateTime.Now;
        bool found = ReportDataAccess.TryGetReportByCode(groupId, ref key, ref rank, ref createdAt);
        return found ? new Record2(key, groupId, rank, createdAt) : null;
    }

    public static DataTable GetAllEntries()
    {
        return ReportDataAccess.LoadAllReports();
    }

    public bool Activate()
    {
        switch (State)
        {
            case Record2.EntryState.New:
                if (Insert())
                {
                    State = Record2.EntryState.Saved;
                    // Unlike Product.Activate there is no follow-up update. Insert already sent
                    // the group and rank, and the key it received is the only other value Update
                    // would send.
                    return true;
                 }
                return false;
            case Record2.EntryState.Saved:
                   return Update();
            default:
                return false;
        }
    }

    public static DataTable GetListByKey(int key)
    {
        return License.LoadRecordsFor(key);
    }

    public static DataTable GetListByGroup(int groupId)
    {
        return TableQueries.LoadTable(groupId);
    }
}
