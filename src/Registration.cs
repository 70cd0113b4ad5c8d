/*
 * Holds one registration row in memory and moves it to and from the data layer through
 * RecordDataAccess. A new object starts New with number -1; Advance inserts it once, keeps the
 * returned number, and from then on updates the row with that number. The loaders build objects
 * through the private constructor, which also sets Profile from the group and marks them Saved.
 * The other static members pass their argument straight to RecordDataAccess and return its answer.
 */
using System;
using System.Data;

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
    /// <summary>
    /// Set only by the private constructor, from the group read with the row. Objects from the
    /// public constructor keep null here, and SetGroup does not recompute it.
    /// </summary>
    public Formatter Profile;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string title;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string description;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool enabled;
    /// <summary>
    /// Public and writable, so outside code can change which branch Advance takes.
    /// </summary>
    public Registration.RegistrationStage Stage = Registration.RegistrationStage.New;
    /// <summary>
    /// group is never set here and stays 0 until SetGroup is called; enabled starts true, while the
    /// loaders' local defaults are false.
    /// </summary>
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
    private Registration(int number, int group, string title, string description, bool enabled)
    {
        SetNumber(number);
        SetGroup(group);
        Profile = Formatter.ForCode(group);
        SetTitle(title);
        SetDescription(description);
        SetEnabled(enabled);
        Stage = RegistrationStage.Saved;
    }
    public void SetNumber(int value)
    {
        number = value;
    }
    public int Number()
    {
        return number;
    }
    public void SetGroup(int value)
    {
        group = value;
    }
    public int Group()
    {
        return group;
    }
    public void SetTitle(string value)
    {
        title = value;
    }
    public string Title()
    {
        return title;
    }
    public void SetDescription(string value)
    {
        description = value;
    }
    public string Description()
    {
        return description;
    }
    public void SetEnabled(bool value)
    {
        enabled = value;
    }
    public bool IsEnabled()
    {
        return enabled;
    }
    private bool Insert()
    {
        // The number the data layer returns replaces the -1 set by the constructor.
        SetNumber(RecordDataAccess.InsertAndGetId(Group(), Title(), Description(), IsEnabled()));
        // The data layer returns -1 when the insert fails; the number then stays -1 and Stage
        // stays New.
        return Number() != -1;
    }
    private bool Update()
    {
        // The row is chosen by Number(), so a Saved object must still carry the number it was read
        // with or got at insert.
        return RecordDataAccess.UpdateRecord(Number(), Group(), Title(), Description(), IsEnabled());
    }
    public static Registration LoadByNumber(int number)
    {
        Registration ret;
        int group = -1;
        string title = string.Empty;
        string description = string.Empty;
        bool enabled = false;
        // The defaults are used only when no row exists; in that case null is returned.
        bool found = RecordDataAccess.TryGetById(number, ref group, ref title, ref description, ref enabled);
        if (found)
        {
            ret = new Registration(number, group, title, description, enabled);
        }
        else
        {
            ret = null;
        }
        return ret;
    }
    public static Registration LoadByCode(int group)
    {
        int number = -1;
        Registration ret;
        string title = string.Empty;
        string description = string.Empty;
        bool enabled = false;
        // The argument is both the lookup key and the group stored in the result; the number comes
        // back from the data layer through the ref.
        bool found = RecordDataAccess.TryGetByCode(group, ref number, ref title, ref description, ref enabled);
        if (found)
        {
            ret = new Registration(number, group, title, description, enabled);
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
    public static Registration Create(string title, string description)
    {
        Registration ret;
        int number = -1;
        int group = -1;
        bool enabled = false;
        // title and description go in by ref, so the returned object holds whatever the data layer
        // writes back into them.
        bool found = RecordDataAccess.TryGetByNameAndKey(ref title, ref description, ref number, ref group, ref enabled);
        if (found)
        {
            ret = new Registration(number, group, title, description, enabled);
        }
        else
        {
            ret = null;
        }
        return ret;
    }
    public bool Advance()
    {
        bool result;
        // Same state rules as License.Save: insert once, then update; any other stage returns
        // false.
        switch (Stage)
        {
            case RegistrationStage.New:
                // Example: if the data layer returns 42, number becomes 42, Stage becomes Saved,
                // the result is true, and the next call updates row 42. If it returns -1, the
                // result is false, Stage stays New, and the next call tries the insert again.
                if (Insert())
                {
                    Stage = RegistrationStage.Saved;
                    result = true;
                }
                else
                {
                    result = false;
                }
                break;
            case RegistrationStage.Saved:
                // A failed update leaves Stage at Saved, so later calls keep trying updates.
                result = Update();
                break;
            default:
                result = false;
                break;
        }
        return result;
    }
    public static DataTable ListAll()
    {
        return RecordDataAccess.GetAllRecords();
    }
    public static bool DeleteByNumber(int number)
    {
        return RecordDataAccess.DeleteById(number);
    }
    public static bool HasGroup(int group)
    {
        return RecordDataAccess.ContainsId(group);
    }
    public static bool ExistsByTitle(string title)
    {
        return RecordDataAccess.ContainsName(title);
    }
    /// <summary>
    /// Takes the same argument as HasGroup but asks ContainsIdLogged instead of ContainsId.
    /// </summary>
    public static bool Exists(int group)
    {
        return RecordDataAccess.ContainsIdLogged(group);
    }
}
