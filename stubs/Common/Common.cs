// Stand-in for the outside common library that RecordStore2 imports: no registry serves it, so it holds
// only the members the program calls, as plain text constants of this project's own.
namespace BELTERIO.Common
{
    public static class SystemEventLog
    {
        public const string EventLogName = "Application";
    }

    public static class CommonErrMsgs
    {
        public const string SQLMSG = "SQL error: ";
        public const string SQLMSG001 = "Database error";
    }
}
