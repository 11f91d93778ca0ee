namespace AutoMate.Triggers.Email.Enums
{
    /// <summary>
    /// The protocol used to read the mailbox.
    /// </summary>
    public enum GetEmailProtocol
    {
        Pop3,
        Imap,
        Exchange,
        WebDav,
        ExchangeOnlineModern
    }
}
