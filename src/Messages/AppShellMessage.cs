namespace ZenreDor.Messages
{
    /// <summary>
    /// Sent after the session changes so AppShell rechecks which menu entries show.
    /// </summary>
    public class AppShellMessage
    {
    }
}
