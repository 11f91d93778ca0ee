namespace AutoMate.Triggers.Email.Triggers
{
    /// <summary>
    /// The email trigger. The host names it to find its editor, and keeps its settings in an
    /// EmailBinder.
    /// </summary>
    public class EmailTrigger
    {
    }
}
