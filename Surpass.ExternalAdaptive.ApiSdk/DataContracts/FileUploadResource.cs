/*
 * Carries an uploaded file's bytes together with the test form id, form version and section id it
 * belongs to; only the three ids are marked Required for validation.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Surpass.ExternalAdaptive.ApiSdk.DataContracts
{
    [DataContract(Name = "fileupload", Namespace = "")]
    public class FileUploadResource
    {
        [Required]
        [DataMember(Name = "testformid")]
        public int TestFormId { get; set; }

        [Required]
        [DataMember(Name = "testformversion")]
        public int TestFormVersion { get; set; }

        [Required]
        [DataMember(Name = "sectionid")]
        public int SectionId { get; set; }

        /// <summary>
        /// Has no Required attribute, so a request may leave the file null.
        /// </summary>
        [DataMember(Name = "file")]
        public byte[] File { get; set; }
    }
}
