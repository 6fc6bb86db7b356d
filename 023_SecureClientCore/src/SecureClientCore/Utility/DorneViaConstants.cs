namespace DorneVia
{
    /// <summary>
    /// The file extensions inside an unpacked item package.
    /// </summary>
    public static class Constants
    {
        public static class Item
        {
            /// <summary>The packed item archive written before unpacking.</summary>
            public static string GetZalnoliaAssessmentItemExtension()
            {
                return ".enc";
            }

            /// <summary>A page of the item (P1.xml, P2.xml ...).</summary>
            public static string GetCcxResourceMapExtension()
            {
                return ".xml";
            }

            /// <summary>The HTML content of a question.</summary>
            public static string GetZalnoliaQuestionItemExtension()
            {
                return ".html";
            }

            /// <summary>The item's manifest.</summary>
            public static string GetManifestFileExtension()
            {
                return ".xml";
            }
        }
    }
}
