using System;
using System.Diagnostics;

/// <summary>
/// A code and its name, read through NameLookup.
/// </summary>
public sealed class Formatter
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int code;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string name;

    public Formatter(int code, string name)
    {
        this.code = code;
        this.name = name;
    }

    /// <summary>
    /// Returns null when no name row exists for the code.
    /// </summary>
    public static Formatter ForCode(int code)
    {
        string name = String.Empty;
        return NameLookup.TryGetNameById(code, ref name) ? new Formatter(code, name) : null;
    }

    public string Format()
    {
        return name;
    }
}
