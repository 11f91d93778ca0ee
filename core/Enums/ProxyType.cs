namespace AutoMate.Triggers.Email.Enums
{
    /// <summary>
    /// The proxy that connections go through. IE takes the system's proxy settings, so it needs
    /// no proxy server or port.
    /// </summary>
    public enum ProxyType
    {
        IE,
        Http,
        Socks4,
        Socks5
    }
}
