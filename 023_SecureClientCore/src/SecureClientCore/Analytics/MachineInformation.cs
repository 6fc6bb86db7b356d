/*
 * Holds client machine details read from an XML string with a ClientInformation root: flash
 * version, screen resolution text, operating system, and a screen size parsed from the resolution.
 * Parsing happens either in the string constructor or through a later ParseXml call, which keeps
 * the loaded document for the XPath lookups. Parse failures are logged and rethrown.
 */
namespace SecureClientCore.Analytics
{
        using System;
        using System.Drawing;
        using System.Xml;
        using SecureClientCore.Logging;
        using System.Windows.Forms;

        public class MachineInformation : IMachineInformation
        {
                private XmlDocument _clientInformationDocument;

                public MachineInformation(string clientInformation)
                {
                        ParseXml(clientInformation);
                }
                /// <summary>
                /// This constructor leaves every property unset until ParseXml is called, so until
                /// then ScreenWidth and ScreenHeight read 0.
                /// </summary>
                public MachineInformation()
                {
                }

                public string FlashVersion { get; private set; }
                public string ScreenResolution { get; private set; }
                public string OperatingSystem { get; private set; }
                public int ScreenWidth 
                { 
                        get
                        {
                                return ScreenResRectangle.Width;
                        } 
                }

                public int ScreenHeight 
                { 
                        get
                        {
                                return ScreenResRectangle.Height;
                        } 
                }

                private Rectangle ScreenResRectangle { get; set; }

                public void ParseXml(string clientInformation)
                {
                        try
                        {

                        Logger.GetInstance().LogDebugEvent("Parsing client information", "MachineInformation(string clientInformation)", "", 319);

                        _clientInformationDocument = new XmlDocument();
                        // LoadXml throws on null or malformed XML, and the catch below logs and
                        // rethrows, leaving the properties as they were.
                        _clientInformationDocument.LoadXml(clientInformation);
                        FlashVersion = GetXmlInnerText("/ClientInformation/FlashVersion");
                        ScreenResolution = GetXmlInnerText("/ClientInformation/ScreenResolution");
                        OperatingSystem = GetXmlInnerText("/ClientInformation/SystemOS");

                        int screenWidth = 0;
                        int screenHeight = 0;

                        if (ScreenResolution != null)
                        {
                                // Either '*' or 'x' is accepted as the separator: "1024x768" and
                                // "1024*768" both give width 1024 and height 768, while "1024"
                                // gives height 0.
                                string[] screenSize = ScreenResolution.Split(new char[] { '*', 'x' });
                                // A failed parse sets the value to 0, so an empty or non-numeric
                                // part yields a zero dimension rather than an error.
                                Int32.TryParse(screenSize[0], out screenWidth);

                                if (screenSize.Length > 1)
                                {
                                        Int32.TryParse(screenSize[1], out screenHeight);
                                }
                        }

                        // The rectangle is rebuilt on every parse, so ScreenWidth and ScreenHeight
                        // reflect the latest call.
                        ScreenResRectangle = new Rectangle(0, 0, screenWidth, screenHeight);

                        }
                        catch (Exception ex)
                        {
                                Logger.GetInstance().LogException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unable to parse client information. Error: [{0}]", ex.Message), ex, "MachineInformation(string clientInformation)", "", 118);
                                throw;
                        }
                }

                private string GetXmlInnerText(string query)
                {
                        var node = _clientInformationDocument.SelectSingleNode(query);
                        // A missing node gives an empty string rather than null.
                        return node != null ? node.InnerText : "";
                }
        }
}
