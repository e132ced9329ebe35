/*
 * Declares a callback that takes a Url, and a request record pairing a URL string with that
 * callback.
 */
namespace Zalvazo.Internet
{
	public delegate void UrlInfoRequestDelegate( Url info );

	struct UrlInfoRequest
	{
		public string url;
		public UrlInfoRequestDelegate reportInfoTo;
		public Url info;
	}
}
