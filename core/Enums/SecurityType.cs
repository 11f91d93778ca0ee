namespace AutoMate.Triggers.Email.Enums
{
    /// <summary>
    /// The security of a POP3 or IMAP connection: none, TLS started on the plain port (Explicit),
    /// or TLS from the start on its own port (Implicit).
    /// </summary>
    public enum SecurityType
    {
        None,
        Explicit,
        Implicit
    }
}
