/*
 * Checks streams against the signature table, either for types given directly or for a type parsed
 * from a file-name extension, and can also guess a type by scanning the whole table. Every check
 * goes through Signature.IsMatch, which rewinds the stream after each read.
 */
using System;
using System.IO;
using System.Linq;

namespace Surpass.Common.Signature {
    /// <summary>
    /// Csv and Txt have no entries in FileSignatures, so checks for them throw
    /// NotSupportedException.
    /// </summary>
    public enum FileType {
        Unknown = 0,
        Mp3 = 1,
        Wav = 2,
        Mp4 = 3,
        Flv = 4,
        Avi = 5,
        Mov = 6,
        Mpeg = 7,
        Mpg = 8,
        Wmv = 9,
        Swf = 10,
        Jpg = 11,
        Jpeg = 12,
        Png = 13,
        Gif = 14,
        Bmp = 15,
        Pdf = 16,
        Zip = 17,
        Rar = 18,
        Doc = 19,
        Docx = 20,
        Xls = 21,
        Xlsx = 22,
        Ppt = 23,
        Pptx = 24,
        Mdb = 25,
        Accdb = 26,
        Csv = 27,
        Txt = 28,
        Webm = 29,
        Ftypiso5 = 30

    }

    public static class SignatureAnalyzeHelper {

        /// <summary>
        /// The extension picks the expected type, and names that do not parse throw.
        /// </summary>
        public static bool CheckType(Stream file, string fileName) {

            FileType fileType;
            if (!TryParseType(fileName, out fileType)) throw new NotSupportedException("unsupported type for following file name: " + fileName);
            return CheckType(file, new[] { fileType });
        }

        static bool TryParseType(string fileName, out FileType fileType) {
            // The match ignores case and the leading dot is removed. Enum.TryParse also accepts
            // numeric text, so "a.5" parses as Avi.
            return Enum.TryParse(Path.GetExtension(fileName).TrimStart(new[] { '.' }), true, out fileType);
        }

        /// <summary>
        /// Every expected type is checked for support before any stream is read. The method then
        /// returns true if any signature of any expected type matches.
        /// </summary>
        public static bool CheckType(Stream file, FileType[] expectedTypes) {
            var unsupportedSignature = expectedTypes.Where(t => !SupportSignatureCheck(t)).ToArray();
            if (unsupportedSignature.Any()) throw new NotSupportedException("unsupported types: " + string.Join(", ", unsupportedSignature));

            return expectedTypes.Any(t => FileSignatures.Signatures[t].Any(sig => sig.IsMatch(file)));
        }

        public static FileType GetFileType(Stream file) {
            // Returns the first matching entry in dictionary enumeration order. An IsMatch
            // exception on a short stream propagates instead of yielding Unknown.
            var match = FileSignatures.Signatures.Where(x => x.Value.Any(sig => sig.IsMatch(file))).Select(x => new { Type = x.Key }).FirstOrDefault();
            if (match != null) return match.Type;

            return FileType.Unknown;

        }

        /// <summary>
        /// Returns false instead of throwing when the extension does not parse.
        /// </summary>
        public static bool SupportSignatureCheck(string fileName) {
            FileType fileType;
            if (!TryParseType(fileName, out fileType)) return false;
            return SupportSignatureCheck(fileType);
        }

        public static bool SupportSignatureCheck(FileType fileType) {
            return FileSignatures.Signatures.ContainsKey(fileType);
        }

    }

}
