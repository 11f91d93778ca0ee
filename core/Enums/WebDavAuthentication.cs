namespace AutoMate.Triggers.Email.Enums
{
    /// <summary>
    /// How WebDAV and Exchange requests sign in: with the given user name and password, or as
    /// the account the process runs under.
    /// </summary>
    public enum WebDavAuthentication
    {
        Basic,
        DefaultCredentails
    }
}
