/*
 * A static table mapping each FileType to one or more byte signatures, where a file counts as that
 * type if any one of its signatures matches. Each Signature holds one or more chunks, and all of
 * its chunks must match. SignatureAnalyzeHelper looks entries up by type to check an expected
 * type, or scans every entry to guess a type. Types with no entry here, such as Unknown, Csv and
 * Txt, are reported as unsupported for signature checks.
 */
using System.Collections.Generic;

namespace Surpass.Common.Signature {
    /// <summary>
    /// Holds only the shared lookup table and has no other members.
    /// </summary>
    public static class FileSignatures {
        /// <summary>
        /// Several types share identical signatures: Jpg and Jpeg, Mpeg and Mpg, Doc, Xls and Ppt,
        /// and Docx, Xlsx and Pptx. The two-byte Zip signature is also a prefix of the Docx, Xlsx
        /// and Pptx signatures, and Mp4's only signature also appears under Mov. Bytes alone
        /// therefore cannot separate these types, and GetFileType returns whichever matching entry
        /// the dictionary enumerates first. Offsets are counted from the start of the file, and
        /// Ftypiso5 starts at offset 3. The field cannot be reassigned, but its contents can still
        /// be changed through IDictionary.
        /// </summary>
        public static readonly IDictionary<FileType, IEnumerable<Signature>> Signatures = new Dictionary<FileType, IEnumerable<Signature>> {
            {FileType.Jpg, new[]{
                new Signature(0, new byte[] { 0xFF, 0xD8, 0xFF })}},
            {FileType.Jpeg, new[]{
                new Signature(0, new byte[] { 0xFF, 0xD8, 0xFF })}},
            {FileType.Png, new[]{
                new Signature(0, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A })}},
            {FileType.Gif, new[]{
                new Signature(0, new byte[] { 0x47, 0x49, 0x46, 0x38 })}},
            {FileType.Bmp, new[]{
                new Signature(0, new byte[] { 0x42, 0x4D })}},
            {FileType.Wav, new[]{
                new Signature{
                    // A multi-chunk signature built with collection-initializer syntax. Both
                    // chunks must match. This first chunk keeps the default Offset of 0, and the
                    // second is read at offset 8.
                    new SignatureChunk{ Data = new byte[]{0x52, 0x49, 0x46, 0x46} },
                    new SignatureChunk{ Data = new byte[]{0x57, 0x41, 0x56, 0x45}, Offset=8 }}}},
            {FileType.Avi, new[]{
                new Signature{
                    // Avi and Wav have the same first chunk, so only the chunk at offset 8 tells
                    // them apart.
                    new SignatureChunk{ Data = new byte[]{0x52, 0x49, 0x46, 0x46} },
                    new SignatureChunk{Data = new byte[]{0x41, 0x56, 0x49, 0x20}, Offset=8 }}}},
            {FileType.Mp3, new[]{
                new Signature(0, new byte[] { 0x49, 0x44, 0x33 }),
                new Signature(0, new byte[] { 0xFF, 0xFB }),
                new Signature(0, new byte[] { 0xFF, 0xFA })}},
            {FileType.Mp4, new[]{
                new Signature(4, new byte[] { 0x66, 0x74, 0x79, 0x70 })}},
            {FileType.Mov, new[]{
                new Signature(4, new byte[] { 0x66, 0x74, 0x79, 0x70 }),
                new Signature(4, new byte[] { 0x6D, 0x6F, 0x6F, 0x76 }),
                new Signature(4, new byte[] { 0x66, 0x72, 0x65, 0x65 }),
                new Signature(4, new byte[] { 0x6D, 0x64, 0x61, 0x74 }),
                new Signature(4, new byte[] { 0x77, 0x69, 0x64, 0x65 }),
                new Signature(4, new byte[] { 0x70, 0x6E, 0x6F, 0x74 }),
                new Signature(4, new byte[] { 0x73, 0x6B, 0x69, 0x70 })}},
            {FileType.Mpeg, new[]{
                new Signature(0, new byte[] { 0x00, 0x00, 0x01, 0xBA }),
                new Signature(0, new byte[] { 0x00, 0x00, 0x01, 0xB3 })}},
            {FileType.Mpg, new[]{
                new Signature(0, new byte[] { 0x00, 0x00, 0x01, 0xBA }),
                new Signature(0, new byte[] { 0x00, 0x00, 0x01, 0xB3 })}},
            {FileType.Wmv, new[]{
                new Signature(0, new byte[] { 0x30, 0x26, 0xB2, 0x75, 0x8E, 0x66, 0xCF, 0x11 })}},
            {FileType.Flv, new[]{
                new Signature(0, new byte[] { 0x46, 0x4C, 0x56 })}},
            {FileType.Pdf, new[]{
                new Signature(0, new byte[] { 0x25, 0x50, 0x44, 0x46 })}},
            {FileType.Swf, new[]{
                new Signature(0, new byte[] { 0x46, 0x57, 0x53 }),
                new Signature(0, new byte[] { 0x43, 0x57, 0x53 })}},
            {FileType.Zip, new[]{
                new Signature(0, new byte[] { 0x50, 0x4B })}},
            {FileType.Rar, new[]{
                new Signature(0, new byte[] { 0x52, 0x61, 0x72, 0x21, 0x1A, 0x07 })}},
            {FileType.Docx, new[]{
                new Signature(0, new byte[] { 0x50, 0x4B, 0x03, 0x04 }),
                new Signature(0, new byte[] { 0x50, 0x4B, 0x03, 0x04, 0x14, 0x00, 0x06, 0x00 })}},
            {FileType.Xlsx, new[]{
                new Signature(0, new byte[] { 0x50, 0x4B, 0x03, 0x04 }),
                new Signature(0, new byte[] { 0x50, 0x4B, 0x03, 0x04, 0x14, 0x00, 0x06, 0x00 })}},
            {FileType.Doc, new[]{
                new Signature(0, new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 })}},
            {FileType.Xls, new[]{
                new Signature(0, new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 })}},
            {FileType.Ppt, new[]{
                new Signature(0, new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 })}},
            {FileType.Pptx, new[]{
                new Signature(0, new byte[] { 0x50, 0x4B, 0x03, 0x04 }),
                new Signature(0, new byte[] { 0x50, 0x4B, 0x03, 0x04, 0x14, 0x00, 0x06, 0x00 })}},
            {FileType.Mdb, new[]{
                new Signature(0, new byte[] { 0x00, 0x01, 0x00, 0x00, 0x53, 0x74, 0x61, 0x6E, 0x64, 0x61, 0x72, 0x64, 0x20, 0x4A, 0x65, 0x74, 0x20, 0x44, 0x42 })}},
            {FileType.Accdb, new[]{
                new Signature(0, new byte[] { 0x00, 0x01, 0x00, 0x00, 0x53, 0x74, 0x61, 0x6E, 0x64, 0x61, 0x72, 0x64, 0x20, 0x41, 0x43, 0x45, 0x20, 0x44, 0x42 })}},
            {FileType.Webm, new[]{
                new Signature(0, new byte[] { 0x1A, 0x45, 0xDF, 0xA3 })}},
            {FileType.Ftypiso5, new[]{
                new Signature(3, new byte[] { 0x1C, 0x66, 0x74, 0x79, 0x70 })}}
        };
    }
}
