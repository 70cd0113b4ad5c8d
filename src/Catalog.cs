/*
 * Catalog carries one category record (kind, label, code and weight) and moves it to and from
 * RecordStore. FindByKind and LoadAll read through the store, while Advance writes. Advance
 * inserts while State is Null and updates once State is Populated. A successful insert writes the
 * store's returned identifier into kind and sets State to Populated, so a later Advance updates
 * that same record rather than inserting a second one.
 */
using System.Data;

// The class for a singular Catalog instance
public sealed partial class Catalog
{
    public enum CategoryKind
    {
        Default,
        General,
        Basic,
        Intermediate,
        Advanced
    }

    public enum ItemMode
    {
        Null,
        Populated
    }

    private CategoryKind kind;
    private string label;
    private string code;
    private float weight;
    /// <summary>
    /// Chooses the branch in Advance. The parameterless constructor leaves it Null, while the full
    /// constructor sets it to Populated, as does a successful insert.
    /// </summary>
    public ItemMode State = ItemMode.Null;

    // Initializers
    public Catalog()
    {
        SetKind(CategoryKind.Default);
        SetLabel(string.Empty);
        SetCode(string.Empty);
        SetWeight(0f);
        this.State = ItemMode.Null;
    }

    // Constructor
    public Catalog(CategoryKind kind, string label, string code, float weight)
    {
        SetKind(kind);
        SetLabel(label);
        SetCode(code);
        SetWeight(weight);
        this.State = ItemMode.Populated;
    }

    // Accessors
    public void SetKind(CategoryKind value)
    {
        kind = value;
    }
    public CategoryKind GetKind()
    {
        return kind;
    }
    public void SetLabel(string value)
    {
        label = value;
    }
    public string GetLabel()
    {
        return label;
    }
    public void SetCode(string value)
    {
        code = value;
    }
    public string GetCode()
    {
        return code;
    }
    public void SetWeight(float value)
    {
        weight = value;
    }
    public float GetWeight()
    {
        return weight;
    }

    // Private methods
    private bool Update()
    {
        // The kind's integer value is the record key handed to RecordStore.UpdateRecord.
        return RecordStore.UpdateRecord((int)GetKind(), GetLabel(), GetCode(), GetWeight());
    }
    private bool Add()
    {
        SetKind((CategoryKind)RecordStore.InsertRecord(GetLabel(), GetCode(), GetWeight()));
        // InsertRecord returns -1 to mark failure. A returned 7, for example, is stored as
        // (CategoryKind)7 and gives true.
        return (int)GetKind() != -1;
    }

    // Static methods
    public static Catalog FindByKind(CategoryKind kind)
    {
        string label = string.Empty;
        string code = string.Empty;
        float weight = 0f;
        // Connect to database
        bool found = RecordStore.TryGetRecord((int)kind, ref label, ref code, ref weight);
        // Process results
        Catalog instance = found ? new Catalog(kind, label, code, weight) : null;
        return instance;
    }
    public static DataTable LoadAll()
    {
        DataTable list = RecordStore.GetAllRecords();
        return list;
    }

    // Public methods
    public bool Advance()
    {
        switch (State)
        {
            case ItemMode.Null:
                bool added = Add();
                if (added)
                {
                    State = ItemMode.Populated;
                    return true;
                }
                return false;
            case ItemMode.Populated:
                return Update();
        }
        // Reached only when State holds a value cast from outside ItemMode.
        return false;
    }
}
