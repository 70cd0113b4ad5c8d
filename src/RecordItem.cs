/*
 * Keeps one record's code, label and ratio in memory and saves it through AuditedRecordStore2,
 * choosing insert or update by its stage. A new item carries code -1 and stage New. The first
 * successful Advance stores the code the insert returns and moves the item to Saved, so later
 * calls update the row with that code. TryLoad builds a Saved item only when the read succeeds.
 */
using System;
using System.Data;
using System.Diagnostics;

public sealed class RecordItem
{
    public enum LoadStage
    {
        New,
        Saved
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int code;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string label;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private float ratio;

    public LoadStage state = LoadStage.New;

    public RecordItem()
    {
        SetCode(-1);
        SetLabel(String.Empty);
        SetRatio(0f);
        state = LoadStage.New;
    }

    public RecordItem(int code, string label, float ratio)
    {
        SetCode(code);
        SetLabel(label);
        SetRatio(ratio);
        state = LoadStage.Saved;
    }

    public void SetCode(int value)
    {
        code = value;
    }

    public int GetCode()
    {
        return code;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetRatio(float value)
    {
        ratio = value;
    }

    public float GetRatio()
    {
        return ratio;
    }

    private bool Insert()
    {
        SetCode(AuditedRecordStore2.InsertDetail(GetLabel(), GetRatio()));
        // A returned code of -1 counts as a failed insert. The item then keeps -1 and stays New,
        // so the next Advance tries the insert again.
        return !(GetCode() == -1);
    }

    private bool Update()
    {
        return AuditedRecordStore2.UpdateDetail(GetCode(), GetLabel(), GetRatio());
    }

    public static RecordItem TryLoad(int code)
    {
        string label = String.Empty;
        float ratio = 0f;
        // Gives null when no record is read, so callers must check before use.
        return AuditedRecordStore2.TryGetDetails(code, ref label, ref ratio) ? new RecordItem(code, label, ratio) : null;
    }

    public static DataTable LoadTable()
    {
        return AuditedRecordStore2.GetAllDetails();
    }

    public bool Advance()
    {
        switch (state)
        {
            case LoadStage.New:
                if (Insert())
                {
                    state = LoadStage.Saved;
                    return true;
                }
                return false;
            case LoadStage.Saved:
                return Update();
        }
        return false;
    }
}
