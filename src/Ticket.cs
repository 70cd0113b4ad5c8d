using System;
using System.Data;

/// <summary>
/// Weighing record with a two-state lifecycle: EmptyObject until first saved, then All_except_PK,
/// where Advance updates instead of inserting.
/// </summary>
public sealed class Ticket
{
    private int _iID;
    private int _iTruckLoadID;
    private DateTime _DateTime;
    private float _fWeight;
    private int _iFirstLast;
    private Registration _fnEnumFirstLast;
    private Boolean _bValid;

    private DateTime _dtFirstLastPair;
    private int _iFirstLastPairID;
    private Registration _fnEnumFirstLastPair;
    private int _iActivitityZone;

    public enum TicketState 
    { EmptyObject, All_except_PK }

    public TicketState state = TicketState.EmptyObject;

    /// <summary>
    /// constructor, prázdný objekt
    /// </summary>
    public Ticket()
    {
        // -1 IDs and rank mark an unsaved or unset value; inserts rely on the record ID staying -1
        // until the database assigns one.
        SetRecordId(-1);
        SetOwnerId(-1);
        SetCreatedAt(DateTime.Now);
        SetAmount(0);
        SetRank(-1);
        SetActive(false);
        // DateTime.MaxValue marks "no paired weighing time" in a fresh object.
        SetPairedAt(DateTime.MaxValue);
        SetPairId(0);
        SetActivityZone(-1);

        // Status and stage stay null in this constructor; only the full constructor resolves them
        // through Registration.
        state = TicketState.EmptyObject; 
    } // Ticket

    /// <summary>
    /// constructor, objekt se všemi hodnotami
    /// </summary>
    /// <param name="_iID"></param>
    /// <param name="_iTruckLoadID"></param>
    /// <param name="_dtDateTime"></param>
    /// <param name="_fWeight"></param>
    /// <param name="_iFirstLast"></param>
    /// <param name="_bValid"></param>
    /// <param name="_dtFirstLastPair"></param>
    /// <param name="_iFirstLastPairID"></param>
    /// <param name="_iActivitityZone"></param>
    public Ticket(int _iID, int _iTruckLoadID, DateTime _dtDateTime, float _fWeight, int _iFirstLast, Boolean _bValid, DateTime _dtFirstLastPair, int _iFirstLastPairID, int _iActivitityZone)
    {
        SetRecordId(_iID);
        SetOwnerId(_iTruckLoadID);
        SetCreatedAt(_dtDateTime);
        SetAmount(_fWeight);
        SetRank(_iFirstLast);
        // Must follow SetRank, because the status is looked up from the rank just stored.
        SetStatus(Registration.LoadByNumber(GetRank()));
        SetActive(_bValid);
        SetPairedAt(_dtFirstLastPair);
        SetPairId(_iFirstLastPairID);
        SetActivityZone(_iActivitityZone);
        // Must follow SetPairId, since the stage is resolved from the paired record ID just
        // set.
        SetStage(Registration.LoadByCode(GetPairId()));

        // Any object built with all values is treated as already stored, so Advance updates it by
        // ID rather than inserting.
        state = TicketState.All_except_PK;
    } // Ticket ()

    /// <summary>
    /// ID záznamu
    /// </summary>
    public void SetRecordId(int value) { _iID = value; }
    public int GetRecordId() { return _iID; }

    /// <summary>
    /// id kamionu, který evidujeme, identifikace 
    /// </summary>
    public void SetOwnerId(int value) { _iTruckLoadID = value; }
    public int GetOwnerId() { return _iTruckLoadID; }

    /// <summary>
    /// Datum a čas evidovaného časového okamžiku
    /// </summary>
    public void SetCreatedAt(DateTime value) { _DateTime = value; }
    public DateTime GetCreatedAt() { return _DateTime; }

    /// <summary>
    /// Vážený kamion - jeho váha
    /// </summary>
    public void SetAmount(float value) { _fWeight = value; }
    public float GetAmount() { return _fWeight; }

    /// <summary>
    /// informace, zda vážení je první nebo druhé
    /// </summary>
    public void SetRank(int value) { _iFirstLast = value; }
    public int GetRank() { return _iFirstLast; }

    public void SetStatus(Registration value) { _fnEnumFirstLast = value; }
    public Registration GetStatus() { return _fnEnumFirstLast; }

    /// <summary>
    /// informace, zda záznam je validní
    /// </summary>
    public void SetActive(Boolean value) { _bValid = value; }
    public Boolean IsActive() { return _bValid; }

    /// <summary>
    /// pokud jde o spárovaný záznam, jedná se o čas a datum
    /// že se spárovaný první nebo druhý vážení provedl
    /// </summary>
    public void SetPairedAt(DateTime value) { _dtFirstLastPair = value; }
    public DateTime GetPairedAt() { return _dtFirstLastPair; }

    /// <summary>
    /// pokud jde o spárovaný záznam, jedná se o ID 
    /// spárovaného záznamu o prvním/druhém vážení
    /// </summary>
    public void SetPairId(int value) { _iFirstLastPairID = value; }
    public int GetPairId() { return _iFirstLastPairID; }

    public void SetStage(Registration value) { _fnEnumFirstLastPair = value; }
    public Registration GetStage() { return _fnEnumFirstLastPair; }

    public void SetActivityZone(int value) { _iActivitityZone = value; }
    public int GetActivityZone() { return _iActivitityZone; }

    /// <summary>
    /// vloží nový záznam do databáze a převezme jeho ID
    /// </summary>
    /// <returns>true, pokud bylo ID záznamu přiděleno, jinak false</returns>
    private bool Insert()
    {
        // The returned ID replaces the -1 placeholder; -1 from the insert keeps the object
        // unsaved.
        SetRecordId(DataAccess.InsertRecord(GetOwnerId(), GetCreatedAt(), GetAmount(), GetRank()));
        return GetRecordId() != -1;
    }

    /// <summary>
    /// upraví existující záznam v databázi
    /// </summary>
    /// <returns>true, pokud se úprava povedla, jinak false</returns>
    private bool Update()
    {
        // Only owner, time, weight and rank are written here; validity, pairing and zone are not
        // part of the update.
        return DataAccess.UpdateRecord(GetRecordId(), GetOwnerId(), GetCreatedAt(), GetAmount(), GetRank());
    }

    /// <summary>
    /// vyplní objekt daty z databáze dle  zadaného attendanceID
    /// </summary>
    /// <param name="_attendanceID"></param>
    /// <returns></returns>
    public static Ticket Load(int _attendanceID)
    {
        Ticket _zaznam;

        int _iTruckLoadID = -1;
        DateTime _dtDateTime = DateTime.Now;
        float _fWeight = 0;
        int _iFirstLast = -1;
        Boolean _bValid = false;
        DateTime _dtFirstLastPair = DateTime.MaxValue;
        int _iFirstLastPairID = -1;
        int _iActivityZone = -1;

        // The locals above act as defaults if the lookup fails, but the object is only built when
        // it succeeds.
        if (DataAccess.LoadRecord(_attendanceID, ref _iTruckLoadID, ref _dtDateTime, ref _fWeight, ref _iFirstLast ,ref _bValid, ref _dtFirstLastPair, ref _iFirstLastPairID , ref _iActivityZone )) { 
        // The looked-up ID becomes the record ID, so the result is in All_except_PK state.
        _zaznam = new Ticket(_attendanceID, _iTruckLoadID, _dtDateTime, _fWeight, _iFirstLast, _bValid, _dtFirstLastPair, _iFirstLastPairID, _iActivityZone);
        }
        else
        { _zaznam = null; }

        // Null means no matching record or a failed read; callers must check before use.
        return  _zaznam;
    }

    public static DataTable LoadAll()
    {
        return DataAccess.ListAll();
    }

    public static Ticket LoadByOwner(int _iTruckLoadID)
    {
        Ticket _zaznam;

        int _iID = -1;
        DateTime _dtDateTime = DateTime.Now;
        float _fWeight = 0;
        int _iFirstLast = -1;
        Boolean _bValid = false;
        DateTime _dtFirstLastPair = DateTime.MaxValue;
        int _iFirstLastPairID = -1;

        int _iActivityZone = -1;


        // Same pattern as Load, but the record ID comes back from the database and the owner ID is
        // the input.
        if (DataAccess.LoadRecordByCode(_iTruckLoadID, ref _iID, ref _dtDateTime, ref _fWeight, ref _iFirstLast, ref _bValid, ref _dtFirstLastPair, ref _iFirstLastPairID, ref _iActivityZone))
        {
            _zaznam = new Ticket(_iID, _iTruckLoadID, _dtDateTime, _fWeight, _iFirstLast, _bValid, _dtFirstLastPair, _iFirstLastPairID, _iActivityZone);
        }
        else
        { _zaznam = null; }

        return _zaznam;
    }

    /// <summary>
    /// Saves the object: inserts on first call and switches to update mode only if an ID was
    /// assigned; a failed insert leaves it in EmptyObject so a retry inserts again.
    /// </summary>
    public bool Advance()
    {
        bool bResult;
        switch (state)
        {
            case TicketState.EmptyObject:
                if (Insert())
                {
                    state = TicketState.All_except_PK;
                    bResult = true;
                }
                else
                {
                    bResult = false;
                }
                break;
            case TicketState.All_except_PK:
                bResult = Update();
                break;
            default:
                bResult = false; break; 
        }
        return bResult;
    }

    public static bool Exists(int _iID)
    {
        return DataAccess.RecordExists(_iID);
    }

    /// <summary>
    /// Writes the two values against this record's ID; on an unsaved object that ID is still -1.
    /// </summary>
    public bool CheckLimit(int iFirst, int iSecond)
    {
        return DataAccess.UpdateStatus(GetRecordId(), iFirst, iSecond);
    }
}
