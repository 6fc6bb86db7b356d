using System;
using System.Xml.Linq;

namespace SecureClientCore
{
   /// <summary>
   /// Class which represents the event which is triggered when we switch to flash driver.
   /// </summary>
   public class SwitchToFlashDriverEventArgs : EventArgs
   {
      /// <summary>
      /// A value indicating whether Html requested the validate key code response, or whether Flash retrieved it prior to starting Html.
      /// </summary>
      public bool HtmlRequestedValidateKeyCodeResponseXDocument { get; set; }

      /// <summary>
      /// The <see cref="XDocument"/> associated with the ValidateKeyCodeResponse.
      /// </summary>
      public XDocument ValidateKeyCodeResponseXDocument { get; set; }

      /// <summary>
      /// The key code.
      /// </summary>
      public string KeyCode { get; set; }

      /// <summary>
      /// The hex colour's for the Flash driver foreground.
      /// </summary>
      public string ColorPrefForegroundColour { get; set; }

      /// <summary>
      /// The hex colour's for the Flash driver background.
      /// </summary>
      public string ColorPrefBackgroundColour { get; set; }

      /// <summary>
      /// Gets or sets whether logging is enabled or not.
      /// </summary>
      public bool EnableLogging { get; set; }

      /// <summary>
      /// A property which we can use to determine if this option the Flash driver is being used for HTML.
      /// </summary>
      public string OriginalValidationResponse { get; set; }
   }

   /// <summary>
   /// Class which represents the event which is triggered when we switch to html driver.
   /// </summary>
   public class SwitchToHtmlDriverEventArgs : EventArgs
   {
      /// <summary>
      /// A value indicating whether Html requested the validate key code response, or whether Flash retrieved it prior to starting Html.
      /// </summary>
      public bool HtmlRequestedValidateKeyCodeResponseXDocument { get; set; }

      /// <summary>
      /// The <see cref="XDocument"/> associated with the ValidateKeyCodeResponse.
      /// </summary>
      public XDocument ValidateKeyCodeResponseXDocument { get; set; }

      /// <summary>
      /// The key code.
      /// </summary>
      public string KeyCode { get; set; }
      /// <summary>
      /// The hex colour's for the Html driver foreground.
      /// </summary>
      public string ColorPrefForegroundColour { get; set; }
      /// <summary>
      /// The hex colour's for the Html driver background.
      /// </summary>
      public string ColorPrefBackgroundColour { get; set; }

      /// <summary>
      /// Gets or sets whether logging is enabled or not.
      /// </summary>
      public bool EnableLogging { get; set; }
   }

   /// <summary>
   /// Class which represents the event which is triggered when we switch to admin driver.
   /// </summary>
   public class SwitchToAdminDriverEventArgs : EventArgs
   {

   }
}
