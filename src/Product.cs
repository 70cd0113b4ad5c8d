/*
 * Holds one stored record in fields with get/set pairs and persists it through SqlDataAccess,
 * using State to choose between insert and update. The find methods read a row through ref
 * parameters and build a Saved instance, while the parameterless constructor makes a New one with
 * -1 placeholders. Activate is the single save path. A New item is inserted, takes the returned
 * code and becomes Saved, and if it is enabled it is updated once more so the flag is stored.
 */
using System.Data;
using System;

public sealed class Product
{
    /// <summary>
    /// New means no row exists yet, so Activate must insert. Saved means the code refers to a
    /// stored row, so Activate updates it.
    /// </summary>
    public enum ItemState
 {New,
 Saved};
    private int code;
    private Catalog.CategoryKind category;
    private int amount;
    private DateTime timestamp;
    private float ratio;
    private int level;
    private bool enabled;
    private int limit;
    private ProcessRecord detail;
    public Product.ItemState State = Product.ItemState.New;

    /// <summary>
    /// Amount and enabled are not set here, so they stay at 0 and false, and detail stays null.
    /// </summary>
    public Product()
    {
        SetCode(-1);
        SetCategory(Catalog.CategoryKind.General);
        SetTimestamp(DateTime.Now);
        SetRatio(0f);
        SetLevel(-1);
        SetLimit(-1);
        State = Product.ItemState.New;
    }

    public Product(int code, Catalog.CategoryKind category, int amount, DateTime timestamp, float ratio, int level, bool enabled, int limit)
    {
        SetCode(code);
        SetCategory(category);
        SetAmount(amount);
        SetTimestamp(timestamp);
        SetRatio(ratio);
        SetLevel(level);
        SetEnabled(enabled);
        SetLimit(limit);
        // The detail is loaded with the limit value as its argument. Every product built by this
        // constructor, including each Find result, therefore triggers that load.
        SetDetail(ProcessRecord.LoadRecord(limit));
        // Saved, because the find methods use this constructor for rows that already exist.
        State = Product.ItemState.Saved;
    }

    public void SetCode(int value)
    {
        code = value;
    }

    public int GetCode()
    {
        return code;
    }

    public void SetCategory(Catalog.CategoryKind value)
    {
        category = value;
    }

    public Catalog.CategoryKind GetCategory()
    {
        return category;
    }

    public void SetAmount(int value)
    {
        amount = value;
    }

    public int GetAmount()
    {
        return amount;
    }

    public void SetTimestamp(DateTime value)
    {
        timestamp = value;
    }

    public DateTime GetTimestamp()
    {
        return timestamp;
    }

    public void SetRatio(float value)
    {
        ratio = value;
    }

    public float GetRatio()
    {
        return ratio;
    }

    public void SetLevel(int value)
    {
        level = value;
    }

    public int GetLevel()
    {
        return level;
    }

    public void SetEnabled(bool value)
    {
        enabled = value;
    }

    public bool IsEnabled()
    {
        return enabled;
    }

    public void SetLimit(int value)
    {
        limit = value;
    }

    public int GetLimit()
    {
        return limit;
    }

    public void SetDetail(ProcessRecord value)
    {
        detail = value;
    }

    public ProcessRecord GetDetail()
    {
        return detail;
    }

    public int ResolveCode()
    {
        return QueryCode();
    }

    private bool Insert()
    {
        // The category enum is stored as its int value, so reordering or renumbering the
        // CategoryKind members changes what existing rows mean. The insert takes no enabled flag, so
        // Activate stores a set flag with an update after it.
        SetCode(SqlDataAccess.InsertRecord((int)GetCategory(), GetAmount(), GetTimestamp(), GetRatio(), GetLevel(), GetLimit()));
        // A returned code of -1 marks failure. That value also replaces the code, so a failed
        // insert leaves the product at -1.
        return GetCode() != -1;
    }

    private bool Update()
    {
        return SqlDataAccess.UpdateRecord(GetCode(), (int)GetCategory(), GetAmount(), GetTimestamp(), GetRatio(), GetLevel(), IsEnabled(), GetLimit());
    }

    public static Product FindById(int code)
    {
       int category = 1;
        int amount = -1;
        DateTime timestamp = DateTime.Now;
        float ratio = 0f;
        int level = -1;
        bool enabled = false;
        int limit = -1;
        // The locals exist only to give the ref arguments a definite value. A product is built
        // only when the lookup reports a hit, otherwise null is returned.
        bool found = SqlDataAccess.TryGetRecord(code, ref category, ref amount, ref timestamp, ref ratio, ref level, ref enabled, ref limit);
        return found ? new Product(code, (Catalog.CategoryKind)category, amount, timestamp, ratio, level, enabled, limit) : null;
    }

    public static Product FindByAmountAndCategory(int amount, Catalog.CategoryKind category)
    {
       int code = -1;
        DateTime timestamp = DateTime.Now;
        float ratio = 0f;
        int level = -1;
        bool enabled = false;
        int limit = -1;
        bool found = SqlDataAccess.TryGetRecordByCode(amount, (int)category, ref code, ref timestamp, ref ratio, ref level, ref enabled, ref limit);
        return found ? new Product(code, category, amount, timestamp, ratio, level, enabled, limit) : null;
    }

    public static DataTable GetAllRows()
    {
        return SqlDataAccess.LoadAll();
    }

    /// <summary>
    /// Filters on this product's own amount and the given category, so the result matches
    /// GetRowsByAmountAndCategory(GetAmount(), category).
    /// </summary>
    public DataTable GetRowsByCategory(Catalog.CategoryKind category)
    {
        return SqlDataAccess.LoadFiltered(GetAmount(), (int)category);
    }

    public static DataTable GetRowsByAmountAndCategory(int amount, Catalog.CategoryKind category)
    {
        return SqlDataAccess.LoadFiltered(amount, (int)category);
    }

    public bool Activate()
    {
        switch (State)
        {
            case Product.ItemState.New:
                if (Insert())
                {
                    State = Product.ItemState.Saved;
                    // The insert stored no enabled flag, so an enabled item needs this update. A
                    // disabled item returns true at once, and an enabled one returns the update's
                    // result. State is already Saved, so if the update fails, the next Activate
                    // call updates rather than inserting a second row.
                    return !IsEnabled() || Update();
                 }
                return false;
            case Product.ItemState.Saved:
                   return Update();
            // Reached only when State holds a value outside the two members, such as one produced
            // by casting an int.
            default:
                return false;
        }
    }

    /// <summary>
    /// Passes the current code as the key. On a New product, or after a failed insert, that code is
    /// -1.
    /// </summary>
    private int QueryCode()
    {
        return SqlDataAccess.FindIdByKey(GetCode());
    }
}
