namespace Zalvazo.Internet
{
    /// <summary>
    /// The information found for a url; a UrlInfoRequest carries it to its UrlInfoRequestDelegate.
    /// </summary>
    public class Url
    {
    }
}
