/*
 * TableQueries is a ProcessRecord with extra fields, stored through AuditedRecordStore: three
 * numbers, a start date, an end date and an active flag. FindByKey loads those fields by key, then
 * loads the base record through ProcessRecord.LoadRecord and merges both into one populated
 * object. Advance first copies State into the base Phase and calls AdvancePhase; only if that
 * succeeds does it insert (when new) or update (when populated). The first number acts as the
 * record's own key: Insert stores the returned identifier there, and FindByKey passes the key into
 * it.
 */
using System;
using System.Data;

// The class for a singular TableQueries instance
public sealed partial class TableQueries : ProcessRecord
{
    public enum ItemState
    {
        /// <summary>
        /// These values equal RecordPhase.New and RecordPhase.Saved, which lets Advance cast State
        /// straight into Phase.
        /// </summary>
        New = ProcessRecord.RecordPhase.New,
        Populated = ProcessRecord.RecordPhase.Saved
    }

    /// <summary>
    /// Filled only by the full constructor, from Record2.FindByCode using the second number.
    /// </summary>
    public Record2 Handle;
    private int firstNumber;
    private int secondNumber;
    private int thirdNumber;
    private DateTime startDate;
    private DateTime endDate;
    private bool active;
    public ItemState State = ItemState.New;

    // Initializers
    public TableQueries()
    {
        // Both constructors set category code 6 regardless of their input.
        SetCategoryCode(6);
        SetFirstNumber(-1);
        SetSecondNumber(-1);
        SetThirdNumber(-1);
        SetStartDate(DateTime.Now);
        SetEndDate(DateTime.Now);
        SetActive(true);
        this.State = ItemState.New;
    }

    // Constructor
    public TableQueries(int recordID, int pageCode, DateTime createdOn, ProcessRecord.PageStatus status, DateTime modifiedOn, float weight, int priority, int firstNumber, int secondNumber, int thirdNumber, DateTime startDate, DateTime endDate, bool active)
    {
        SetRecordId(recordID);
        SetPageCode(pageCode);
        SetCreatedOn(createdOn);
        SetCategoryCode(6);
        SetStatus(status);
        SetModifiedOn(modifiedOn);
        SetWeight(weight);
        SetPriority(priority);
        SetFirstNumber(firstNumber);
        SetRecordId(recordID);
        SetSecondNumber(secondNumber);
        SetThirdNumber(thirdNumber);
        SetStartDate(startDate);
        SetEndDate(endDate);
        SetActive(active);
        SetPriority(priority);
        this.Handle = Record2.FindByCode(GetSecondNumber());
        this.State = ItemState.Populated;
    }

    // Accessors
    public void SetFirstNumber(int value)
    {
        firstNumber = value;
    }
    public int GetFirstNumber()
    {
        return firstNumber;
    }
    public void SetSecondNumber(int value)
    {
        secondNumber = value;
    }
    public int GetSecondNumber()
    {
        return secondNumber;
    }
    public void SetThirdNumber(int value)
    {
        thirdNumber = value;
    }
    public int GetThirdNumber()
    {
        return thirdNumber;
    }
    public void SetStartDate(DateTime value)
    {
        startDate = value;
    }
    public DateTime GetStartDate()
    {
        return startDate;
    }
    public void SetEndDate(DateTime value)
    {
        endDate = value;
    }
    public DateTime GetEndDate()
    {
        return endDate;
    }
    public void SetActive(bool value)
    {
        active = value;
    }
    public bool IsActive()
    {
        return active;
    }

    // Private methods
    private bool Insert()
    {
        // The store's returned identifier becomes the first number. A return of -1 means the
        // insert failed, and Advance then leaves State at New.
        SetFirstNumber(AuditedRecordStore.InsertRecord(GetRecordId(), GetSecondNumber(), GetThirdNumber(), GetStartDate(), GetEndDate(), IsActive(), GetPriority()));
        return GetFirstNumber() != -1;
    }
    private bool Update()
    {
        // The first number is the key that selects the row to update.
        bool exists = AuditedRecordStore.UpdateRecord(GetFirstNumber(), GetRecordId(), GetSecondNumber(), GetThirdNumber(), GetStartDate(), GetEndDate(), IsActive(), GetPriority());
        return exists;
    }

    // Static methods
    public static TableQueries FindByKey(int key)
    {
        // Defaults for the ref arguments; when nothing is found they are discarded and null is
        // returned.
        int recordID = -1;
        int secondNumber = -1;
        int thirdNumber = -1;
        DateTime startDate = DateTime.Now;
        DateTime endDate = DateTime.Now;
        bool active = true;
        int priority = 1;
        // Connect to database
        bool found = AuditedRecordStore.LoadRecordDetails(key, ref recordID, ref secondNumber, ref thirdNumber, ref startDate, ref endDate, ref active, ref priority);
        // Process results
        TableQueries item;
        if (found)
        {
            // The base fields come from a second lookup, keyed by the recordID just read.
            ProcessRecord record = ProcessRecord.LoadRecord(recordID);
            item = new TableQueries(record.GetRecordId(), record.GetPageCode(), record.GetCreatedOn(), record.GetStatus(), record.GetModifiedOn(), record.GetWeight(), record.GetPriority(), key, secondNumber, thirdNumber, startDate, endDate, active);
        }
        else
        {
            item = null;
        }
        return item;
    }
    public static DataTable LoadAll()
    {
        DataTable list = AuditedRecordStore.ListAllRecords();
        return list;
    }

    // Public methods
    public bool Advance()
    {
        // Phase must match State before AdvancePhase runs. When AdvancePhase returns false,
        // nothing is written and Advance returns false.
        Phase = (ProcessRecord.RecordPhase)State;
        bool blocked = !AdvancePhase();
        if (blocked)
        {
            return false;
        }
        switch (State)
        {
            case ItemState.New:
                if (Insert())
                {
                    State = ItemState.Populated;
                    return true;
                }
                return false;
            case ItemState.Populated:
                return Update();
        }
        // Reached only when State holds a value cast from outside ItemState.
        return false;
    }
    public static int GetCount(int key)
    {
        // Returns AuditedRecordStore.FindRecordId's value for key unchanged.
        int count = AuditedRecordStore.FindRecordId(key);
        return count;
    }
    public static DataTable LoadTable(int key)
    {
        DataTable table = AuditedRecordStore.ListRecordsFor(key);
        return table;
    }
}
