/*
 * Decides whether a URL may be opened, using a list of allowed domains loaded from XML or passed
 * in directly. File URLs are always allowed; otherwise the host must equal an entry or be a
 * subdomain of it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ZALNOLIA.Surpass.SecureClient.WebViewerWhiteList
{
    public class WebViewerWhitelist : IWebViewerWhitelist
    {
        private readonly IList<string> _whitelistedDomains;

        public WebViewerWhitelist(XElement whitelistElement)
        {
            var whitelistedDomains = new List<string>();

            foreach (var domain in whitelistElement.Elements("Domain"))
            {
                // Each Domain element must have a Value attribute, or this line throws
                // NullReferenceException. Values are lowercased so they can be compared with the
                // host.
                whitelistedDomains.Add(domain.Attribute("Value").Value.ToLower());
            }
            _whitelistedDomains = whitelistedDomains;
        }

        /// <summary>
        /// Keeps the caller's list as given, without lowercasing or copying it.
        /// </summary>
        public WebViewerWhitelist(IList<string> whitelistedDomains)
        {
            _whitelistedDomains = whitelistedDomains;
        }

        public bool CheckUrlOnWhitelist(string url)
        {
            // new Uri throws UriFormatException when the string is not an absolute URI.
            var uri = new Uri(url);
            return CheckUrlOnWhitelist(uri);
        }

        public bool CheckUrlOnWhitelist(Uri uri)
        {
            // file: URIs pass without any domain check.
            if (uri.Scheme == Uri.UriSchemeFile)
               return true;
            foreach (var whitelistedDomain in _whitelistedDomains)
            {
                // Entry "example.org" matches host "example.org" and "a.example.org" but not
                // "badexample.org". An entry starting with "." matches by suffix alone, so
                // ".example.org" matches "a.example.org".
                if (uri.Host == whitelistedDomain || uri.Host.EndsWith("." + whitelistedDomain) ||
                    (whitelistedDomain.StartsWith(".") && uri.Host.EndsWith(whitelistedDomain)))
                    return true;
            }
            return false;
        }
    }
}
