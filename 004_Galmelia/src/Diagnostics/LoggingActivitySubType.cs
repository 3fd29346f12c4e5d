/*
 * Kinds of logged activity; None is zero, so an uninitialised value reads as None.
 */
namespace Galmelia.Diagnostics
{
    public enum LoggingActivitySubType
    {
        None = 0,
        LoginOk = 1,
        LoginFailed = 2
    }
}
