/*
 * Two logging activity values: None (0) and Login (1).
 */
namespace Galmelia.Diagnostics
{
    public enum LoggingActivity
    {
        None = 0,
        Login = 1
    }
}
