/*
 * Reads big-endian integers by reading the bytes, reversing them and decoding them with
 * BitConverter, which assumes a little-endian host. Only ReadInt32 overrides the base method; the
 * other methods hide theirs, so they apply only when called through this type.
 */
using System;
using System.IO;

namespace SecureClientCore.Utility {
	internal class CBigEndianBinaryReader : BinaryReader {
		private byte[] a16 = new byte[2];
		private byte[] a32 = new byte[4];
		private byte[] a64 = new byte[8];

		public CBigEndianBinaryReader(Stream stream) : base(stream) { }

		/// <summary>
		/// For example, bytes 00 00 01 02 reverse to 02 01 00 00 and decode to 258. Fewer than four
		/// bytes left makes BitConverter throw.
		/// </summary>
		public override int ReadInt32() {
			this.a32 = base.ReadBytes(4);
			Array.Reverse(this.a32);
			return BitConverter.ToInt32(this.a32, 0);
		}

		public short ReadInt16() {
			this.a16 = base.ReadBytes(2);
			Array.Reverse(this.a16);
			return BitConverter.ToInt16(this.a16, 0);
		}

		public long ReadInt64() {
			this.a64 = base.ReadBytes(8);
			Array.Reverse(this.a64);
			return BitConverter.ToInt64(this.a64, 0);
		}

		public uint ReadUInt32() {
			this.a32 = base.ReadBytes(4);
			Array.Reverse(this.a32);
			return BitConverter.ToUInt32(this.a32, 0);
		}
	}

}
