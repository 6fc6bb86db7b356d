/*
 * Plain holder for Word and Excel version strings and file paths.
 */
namespace AlvoNo.Models {
    public class OfficeInfo {
        public string WordVersion { get; set; }
        public string ExcelVersion { get; set; }
        public string WordPath { get; set; }
        public string ExcelPath { get; set; }
    }
}
