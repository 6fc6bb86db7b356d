using System.ComponentModel.DataAnnotations;

namespace SecureClientCore.Model
{
    /// <summary>
    /// Contains the details required to display and open external content from the secure client.
    /// </summary>
    public class SourceMaterial
    {
        /// <summary>
        /// The title of the source material as it should appear in the secure client.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The path to the externally hosted (to Surpass) content that should be shown when the
        /// user clicks the button for this entry in the secure client.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Alternative text to be displayed if the source material link cannot be displayed 
        /// </summary>
        public string Alt { get; set; }
    }
}
