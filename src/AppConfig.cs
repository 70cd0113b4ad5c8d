// Static config values
public static class AppConfig
{
    // Server configurations
    public static string ConnectionString = string.Empty;

    /// <summary>
    /// Custom DateTime pattern: four-digit year, month, day, then 24-hour hour and minutes.
    /// </summary>
    public static string FallbackName = "yyyy-MM-dd HH:mm";
}
