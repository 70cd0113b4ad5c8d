// The program hides its own strings (SQL text, parameter and column names, messages, resource names)
// behind these ids. The strings behind the ids are hidden and not part of this source: each call gives
// back the id as text, so whatever is built from it fails through its caller's own error path.
public static class ResourceStrings
{
    public static string Get(int id)
    {
        return id.ToString();
    }

    public static string lz(int id)
    {
        return id.ToString();
    }
}
