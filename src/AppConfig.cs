// Static config values
public static class AppConfig
{
    // Server configurations
    public static string ConnectionString = string.Empty;

    // Event-log source, also the caption of the error boxes
    public static string EventSourceName = "Program";

    /// <summary>
    /// Custom .NET date-time format: four-digit year, two-digit month and day, then hours on the
    /// 24-hour clock (HH) and minutes, with no seconds.
    /// </summary>
    public static string DateTimePattern = "yyyy-MM-dd HH:mm";

    // Truck-load SQL: Catalog (RecordStore) and RecordItem (AuditedRecordStore2) share the TruckLoad table
    public static string sSelectTruckLoadInfo = "SELECT cArrierName, PermisionLicence, fTarra FROM TruckLoad WHERE iTruckLoadID = @iTruckLoadID";
    /// <summary>
    /// Parameterless list form of the query above; it adds iTruckLoadID so that each returned row
    /// can be told apart.
    /// </summary>
    public static string sSelectTruckLoadInfoAll = "SELECT iTruckLoadID, cArrierName, PermisionLicence, fTarra FROM TruckLoad";
    /// <summary>
    /// Two statements in one batch: the trailing SELECT SCOPE_IDENTITY() returns the identity
    /// created by this INSERT, so running the batch as a scalar yields the new iTruckLoadID.
    /// </summary>
    public static string sInsertTruckLoadInfo = "INSERT INTO TruckLoad (cArrierName, PermisionLicence, fTarra) VALUES (@cArrierName, @PermisionLicence, @fTarra);SELECT SCOPE_IDENTITY()";
    public static string sUpdateTruckLoadInfo = "UPDATE TruckLoad SET cArrierName = @cArrierName, PermisionLicence = @PermisionLicence, fTarra = @fTarra WHERE iTruckLoadID = @iTruckLoadID";
    public static string sSelectPermisionTarraTruckLoad = "SELECT PermisionLicence, fTarra FROM TruckLoad WHERE iTruckLoadID = @iTruckLoadID";
    public static string sSelectPermisionTarraTruckLoadAll = "SELECT iTruckLoadID, PermisionLicence, fTarra FROM TruckLoad";
    /// <summary>
    /// Inserts only the permit and tare columns, so cArrierName takes whatever value the table
    /// supplies for it.
    /// </summary>
    public static string sfnInsertTruckInQueue = "INSERT INTO TruckLoad (PermisionLicence, fTarra) VALUES (@PermisionLicence, @fTarra);SELECT SCOPE_IDENTITY()";
    public static string sUpdatePermisionTarraIn = "UPDATE TruckLoad SET PermisionLicence = @PermisionLicence, fTarra = @fTarra WHERE iTruckLoadID = @iTruckLoadID";
}
