namespace AutoMate.Triggers.Email.Enums
{
    /// <summary>
    /// The scheme of an EWS URL. The editor lists the members in this order and selects them by
    /// value.
    /// </summary>
    public enum EWSUrlProtocol
    {
        Https,
        Http
    }
}
