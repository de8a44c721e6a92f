// Stand-in for Unity's UnityEngine.Networking NetworkWriter/NetworkReader and UnityEngine.WWWForm (engine replacement; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking {
	// A byte buffer: UInt16 as two little-endian bytes, packed UInt32 as 7 bits a byte with a continuation bit.
	public partial class NetworkWriter {
		private readonly List<byte> buffer = new List<byte>();

		public void Write(UInt16 value) {
			buffer.Add((byte)(value & 0xFF));
			buffer.Add((byte)(value >> 8));
		}

		public void WritePackedUInt32(UInt32 value) {
			do {
				byte b = (byte)(value & 0x7F);
				value >>= 7;
				if (value != 0) b |= 0x80;
				buffer.Add(b);
			} while (value != 0);
		}

		public byte[] ToArray() { return buffer.ToArray(); }
	}

	public partial class NetworkReader {
		private readonly byte[] buffer;
		private int pos;

		public NetworkReader(byte[] buffer) { this.buffer = buffer ?? new byte[0]; }

		private byte ReadByte() {
			if (pos >= buffer.Length) throw new IndexOutOfRangeException("NetworkReader: read past the end of the buffer");
			return buffer[pos++];
		}

		public UInt16 ReadUInt16() {
			int lo = ReadByte();
			return (UInt16)(lo | (ReadByte() << 8));
		}

		public UInt32 ReadPackedUInt32() {
			UInt32 value = 0;
			for (int shift = 0; shift < 35; shift += 7) {
				byte b = ReadByte();
				value |= (UInt32)(b & 0x7F) << shift;
				if ((b & 0x80) == 0) return value;
			}
			throw new FormatException("NetworkReader: packed UInt32 too long");
		}
	}
}

namespace UnityEngine {
	// The fields of an HTTP form post, in order.
	public sealed partial class WWWForm {
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}
}
