using System;
using System.Data;
using DataTable = System.Data.DataTable;

/// <summary>
/// Queue entry row with the same EmptyObject / All_except_PK save lifecycle as Ticket.
/// </summary>
public sealed class Member
{
    private int _iID;
    private int _iLocatioInQueueID;
    private Product locatioInQueue;
    private Boolean _bEntered;
    private string _sGuid;

    private int _trackingIdRoad;

    public enum MemberState
    { EmptyObject, All_except_PK }

    public MemberState state = MemberState.EmptyObject;

    /// <summary>
    /// constructor, prázdný objekt
    /// </summary>
    public Member()
    {
        SetAccountId(-1);
        SetLocationId(-1);
        SetEntered(false);
        SetGuid(string.Empty);
        // -1 tracking id and an empty GUID mark unset values until the object is filled or saved.
        SetTrackingId(-1);

        state = MemberState.EmptyObject;
    } // Member

    /// <summary>
    /// constructor, objekt se všemi hodnotami
    /// </summary>
    /// <param name="_iID"></param>
    /// <param name="_iLocationInQueueID"></param>
    /// <param name="_bEntered"></param> 
    /// <param name="_sGuid"></param> 
    /// <param name="TrackingID"></param> 
    public Member(int _iID, int _iLocationInQueueID, bool _bEntered, string _sGuid, int TrackingID)
    {
        SetAccountId(_iID);
        SetLocationId(_iLocationInQueueID);
        // The Product object is resolved from the same location ID, so both always describe one queue
        // location when built here; the empty constructor leaves it null.
        SetLocation(Product.FindById(_iLocationInQueueID));
        SetEntered(_bEntered);
        SetGuid(_sGuid);
        SetTrackingId(TrackingID);

        state = MemberState.All_except_PK;
    } // Member ()

    /// <summary>
    /// ID záznamu
    /// </summary>
    public void SetAccountId(int value) { _iID = value; }
    public int GetAccountId() { return _iID; }

    /// <summary>
    /// IdDatabze of Location in queue 
    /// </summary>
    public void SetLocationId(int value) { _iLocatioInQueueID = value; }
    public int GetLocationId() { return _iLocatioInQueueID; }

    public void SetLocation(Product value) { locatioInQueue = value; }
    public Product GetLocation() { return locatioInQueue; }

    public void SetEntered(Boolean value) { _bEntered = value; }
    public Boolean IsEntered() { return _bEntered; }

    /// <summary>
    /// GUID for tracking Trucks without password
    /// </summary>
    public void SetGuid(string value) { _sGuid = value; }
    public string GetGuid() { return _sGuid; }

    public void SetTrackingId(int value) { _trackingIdRoad = value; }
    public int GetTrackingId() { return _trackingIdRoad; }

    /// <summary>
    /// vloží nový záznam do databáze a převezme jeho ID
    /// </summary>
    /// <returns>true, pokud bylo ID záznamu přiděleno, jinak false</returns>
    private bool Insert()
    {
        // A -1 result from the insert keeps the object in EmptyObject, so Advance can retry the
        // insert.
        SetAccountId(RecordRepository.InsertRecordId(GetLocationId(), IsEntered(), GetGuid(), GetTrackingId()));
        return GetAccountId() != -1;
    }

    /// <summary>
    /// upraví existující záznam v databázi
    /// </summary>
    /// <returns>true, pokud se úprava povedla, jinak false</returns>
    private bool Update()
    {
        return RecordRepository.ModifyRecord(GetAccountId(), GetLocationId(), IsEntered(), GetGuid(), GetTrackingId());
    }

    /// <summary>
    /// vyplní objekt daty z databáze dle  zadaného ID
    /// </summary>
    /// <param name="_TruckID"></param>
    /// <returns></returns>
    public static Member Load(int _TruckID)
    {
        Member _zaznam;

        int _iLocationInQueueID = -1;
        Boolean _bEntered = false;
        string _sGuid = string.Empty;

        int _iTrackingID_Road = -1; 

        if (RecordRepository.ReadRecord(_TruckID, ref _iLocationInQueueID, ref _bEntered, ref _sGuid , ref  _iTrackingID_Road))
        {
            // The requested ID is reused as the record ID, putting the loaded object in update
            // mode.
            _zaznam = new Member(_TruckID, _iLocationInQueueID, _bEntered, _sGuid , _iTrackingID_Road);
        }
        else
        { _zaznam = null; }

        return _zaznam;
    }

    /// <summary>
    /// The enum is passed as its integer value, so reordering Catalog.CategoryKind members changes
    /// which rows match.
    /// </summary>
    public static Member LoadByKind(int iKey1, int iKey2, Catalog.CategoryKind eKind)
    {
        Member _zaznam;

        int _iID = -1;
        int _iLocationInQueueID = -1;
        Boolean _bEntered = false;
        string _sGuid = string.Empty;

        int _iTrackingID_Road = -1;

        if (RecordRepository.ReadRecordByKeys(iKey1, iKey2, (int)eKind, ref _iID, ref _iLocationInQueueID, ref _bEntered, ref _sGuid, ref _iTrackingID_Road))
        {
            _zaznam = new Member(_iID, _iLocationInQueueID, _bEntered, _sGuid, _iTrackingID_Road);
        }
        else
        { _zaznam = null; }

        return _zaznam;
    }

    public static DataTable LoadAll()
    {
        return RecordRepository.LoadAllRecords();
    }

    /// <summary>
    /// First successful call inserts and switches state; later calls update by the stored account
    /// ID.
    /// </summary>
    public bool Advance()
    {
        bool bResult;
        switch (state)
        {
            case MemberState.EmptyObject:
                if (Insert())
                {
                    state = MemberState.All_except_PK;
                    bResult = true;
                }
                else
                {
                    bResult = false;
                }
                break;
            case MemberState.All_except_PK:
                bResult = Update();
                break;
            default:
                bResult = false; break;
        }
        return bResult;
    }

    public static byte GetTypeCode(int _iID)
    {
        return RecordRepository.GetStatusCode(_iID);
    }

    public static bool HasCodeThree(int _iID)
    {
        // True only when the stored code equals exactly 3; any other byte gives false.
        return GetTypeCode(_iID) == 3;
    }
}
