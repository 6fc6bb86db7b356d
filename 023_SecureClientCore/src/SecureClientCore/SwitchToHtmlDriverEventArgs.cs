/*
 * Holds the same properties as the Flash driver event data, except the string copy of the original
 * validation response.
 */
using System;

namespace SecureClientCore
{
    public class SwitchToHtmlDriverEventArgs : EventArgs
    {
        public bool HtmlRequestedValidateKeyCodeResponseXDocument { get; set; }
        public System.Xml.Linq.XDocument ValidateKeyCodeResponseXDocument { get; set; }
        public String KeyCode { get; set; }
        public String ColorPrefForegroundColour { get; set; }
        public String ColorPrefBackgroundColour { get; set; }
        public bool EnableLogging { get; set; }
    }
}
