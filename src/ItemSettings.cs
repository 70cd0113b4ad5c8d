/*
 * Holds one profile's editable values in memory and saves them through ProfileRepository. A new
 * instance starts in phase New with item code -1. Its first AdvanceItemPhase call inserts it,
 * keeps the code the repository returns and moves it to Saved, and every later call updates the
 * stored row instead. The static loaders build Saved instances from a repository read and return
 * null when nothing matches, and LoadAllItems passes the repository's table straight through.
 */
using System.Data;
using System.Diagnostics;

public sealed class ItemSettings
{
    /// <summary>
    /// Tracks whether the values have a stored row yet, and AdvanceItemPhase picks insert or update
    /// from it.
    /// </summary>
    public enum ItemPhase
    {
        New = 0,
        Saved = 1
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int itemCode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string name;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string description;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte minLevel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte maxLevel;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private float rate;

    public ItemPhase Phase = ItemPhase.New;

    /// <summary>
    /// Defaults for an unsaved profile. The code -1 is the sentinel that Insert treats as failure,
    /// and the level defaults 18 and 10 match the ones both loaders start with.
    /// </summary>
    public ItemSettings()
    {
        SetItemCode(-1);
        SetName(string.Empty);
        SetDescription(string.Empty);
        SetMinLevel((byte)18);
        SetMaxLevel((byte)10);
        SetRate(0f);
        Phase = ItemPhase.New;
    }

    /// <summary>
    /// Used for values read back from storage, so the instance starts as Saved and its next
    /// AdvanceItemPhase call updates rather than inserts.
    /// </summary>
    public ItemSettings(int itemCode, string name, string description, byte minLevel, byte maxLevel, float rate)
    {
        SetItemCode(itemCode);
        SetName(name);
        SetDescription(description);
        SetMinLevel(minLevel);
        SetMaxLevel(maxLevel);
        SetRate(rate);
        Phase = ItemPhase.Saved;
    }

    public void SetItemCode(int value)
    {
        itemCode = value;
    }

    public int GetItemCode()
    {
        return itemCode;
    }

    public void SetName(string value)
    {
        name = value;
    }

    public string GetName()
    {
        return name;
    }

    public void SetDescription(string value)
    {
        description = value;
    }

    public string GetDescription()
    {
        return description;
    }

    public void SetMinLevel(byte value)
    {
        minLevel = value;
    }

    public byte GetMinLevel()
    {
        return minLevel;
    }

    public void SetMaxLevel(byte value)
    {
        maxLevel = value;
    }

    public byte GetMaxLevel()
    {
        return maxLevel;
    }

    public void SetRate(float value)
    {
        rate = value;
    }

    public float GetRate()
    {
        return rate;
    }

    private bool Insert()
    {
        // The repository's return value replaces the item code, so a failed insert leaves the code
        // at -1 and the next line reports false.
        SetItemCode(ProfileRepository.InsertProfile(GetName(), GetDescription(), GetMinLevel(), GetMaxLevel(), GetRate()));

        var success = GetItemCode() != -1;

        return success;
    }

    private bool Update()
    {
        var success = ProfileRepository.UpdateProfile(GetItemCode(), GetName(), GetDescription(), GetMinLevel(), GetMaxLevel(), GetRate());

        return success;
    }

    public static ItemSettings LoadItemById(int id)
    {
        ItemSettings result;

        var name = string.Empty;
        var description = string.Empty;
        byte minLevel = 18;
        byte maxLevel = 10;
        var rate = 0f;

        // The locals keep their defaults for any value ReadProfile does not assign, and they are
        // used only when it reports a match.
        var found = ProfileRepository.ReadProfile(id, ref name, ref description, ref minLevel, ref maxLevel, ref rate);

        if (found)
        {
            result = new ItemSettings(id, name, description, minLevel, maxLevel, rate);
        }
        else
        {
            result = null;
        }

        return result;
    }

    public static ItemSettings LoadItemByName(string itemName)
    {
        ItemSettings result;

        var id = -1;
        var description = string.Empty;
        byte minLevel = 18;
        byte maxLevel = 10;
        var rate = 0f;

        // The name passed in becomes the profile's name, and the id comes back through the ref
        // argument.
        var found = ProfileRepository.ReadProfileByName(itemName, ref id, ref description, ref minLevel, ref maxLevel, ref rate);

        if (found)
        {
            result = new ItemSettings(id, itemName, description, minLevel, maxLevel, rate);
        }
        else
        {
            result = null;
        }

        return result;
    }

    public static DataTable LoadAllItems()
    {
        var result = ProfileRepository.LoadAllProfiles();

        return result;
    }

    public bool AdvanceItemPhase()
    {
        bool result;

        switch (Phase)
        {
            // Phase moves to Saved only on success, so a failed insert is tried again as an insert
            // on the next call.
            case ItemPhase.New:

                var success = Insert();

                if (success)
                {
                    Phase = ItemPhase.Saved;
                    result = true;
                }
                else
                {
                    result = false;
                }

                break;
            case ItemPhase.Saved:

                result = Update();
                break;
            // Reached only when the public Phase field holds a value outside the enum, such as
            // (ItemPhase)5, and then nothing is written.
            default:
                result = false;
                break;
        }

        return result;
    }
}
