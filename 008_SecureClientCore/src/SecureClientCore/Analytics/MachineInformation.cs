/*
 * Reads client-information XML and exposes Flash version, screen resolution, OS text and a parsed
 * screen width and height. ParseXml loads the document into a field, pulls each value through
 * GetValueUsingXPath, then splits the resolution into the rectangle that ScreenWidth and
 * ScreenHeight read. Until ParseXml succeeds, the strings stay null and the size is 0 by 0.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;
using SecureClientCore.Logging;

namespace SecureClientCore.Analytics
{
	public class MachineInformation : IMachineInformation
	{
		public MachineInformation() { }

		/// <summary>
		/// Replaced on each ParseXml and only queried by GetValueUsingXPath.
		/// </summary>
		private XmlDocument _clientInformationDocument;

		public string FlashVersion { get; private set; }
		public string ScreenResolution { get; private set; }
		/// <summary>
		/// Gets the operating system.
		/// </summary>
		/// <value>The operating system.</value>
		public string OperatingSystem { get; private set; }
		/// <summary>
		/// Gets the width of the screen.
		/// </summary>
		/// <value>The width of the screen.</value>
		public int ScreenWidth => ScreenResRectangle.Width;
		/// <summary>
		/// Gets the height of the screen.
		/// </summary>
		/// <value>The height of the screen.</value>
		public int ScreenHeight => ScreenResRectangle.Height;

		public MachineInformation(string clientInformation)
		{
			ParseXml(clientInformation);
		}

		/// <summary>
		/// Origin is always 0,0; only its width and height are read.
		/// </summary>
		private Rectangle ScreenResRectangle { get; set; }

		public void ParseXml(string clientInformation) {
			try {
				Logger.GetInstance().LogDebugEvent("ParseXml", "MachineInformation", "AnalyticsRequest.cs", 129);
				_clientInformationDocument = new XmlDocument();
				_clientInformationDocument.LoadXml(clientInformation);
				FlashVersion = GetValueUsingXPath("//ClientInformation/RunTimeVersions/AdobeFlashPlayerPlugIn");
				ScreenResolution = GetValueUsingXPath("//ClientInformation/SystemInformation/CurrentScreenSize");
				OperatingSystem = GetValueUsingXPath("//ClientInformation/SystemInformation/OSInformation");
				int screenWidthString = 0;
				int screenHeightString = 0;
				if (ScreenResolution != null)
				{
					// Splits on either case of X, so "1920x1080" and "1920X1080" both give 1920
					// and 1080.
					var screenResolution = ScreenResolution.Split(new[] {
							'X',
							'x'
						});
					// A missing node yields "NA", which splits into one part, so the size stays 0
					// by 0.
					if (screenResolution.Length > 1)
					{
						// A part that is not a number leaves that dimension at 0.
						int.TryParse(screenResolution[0], out screenWidthString);
						int.TryParse(screenResolution[1], out screenHeightString);
					}
				}
				ScreenResRectangle = new Rectangle(0, 0, screenWidthString, screenHeightString);
			}
			catch (Exception ex) {
				Logger.GetInstance().LogException(string.Format(CultureInfo.InvariantCulture, "Error Parsing XML: {0}", ex.Message), ex, "MachineInformation", "AnalyticsRequest.cs", 165);
				// Properties set before the failure keep their new values, and the rectangle keeps
				// its earlier value.
				throw;
			}
		}

		private string GetValueUsingXPath(string xpath) {
			var node = _clientInformationDocument.SelectSingleNode(xpath);
			// Missing nodes give "NA" rather than null.
			return node != null ? node.InnerText : "NA";
		}
	}
}
