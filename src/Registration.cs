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
