namespace ProtoBuf
{
	/// <summary>
	/// Describes the type of length-prefix that should be applied to messages.
	/// </summary>
	/// <remarks>Encoding idea from "Base 128 Variants", Google Protocol Buffers
	/// http://code.google.com/apis/protocolbuffers/docs/encoding.html#varints </remarks>
	public enum PrefixStyle
	{
        /// <summary>
        /// No length prefix is applied to the data; the data is terminated only be the end of the stream.
        /// </summary>
        None = 0,
		/// <summary>
		/// Google's "Base 128" system, where the final byte has the top bit clear. Effectively, 7 bits of
        /// each byte are actual data; the " 8th bit" (mask 128) is a continuation flag. The first byte is the
        /// least significant, etc.
        /// </summary>
        Base128 = 1,
		/// <summary>
		/// A fixed-length (four byte) little-endian encoding; the data length is encoded as 32 bits (using BitConverter),
		/// low-byte first.
		/// </summary>
		Fixed32 = 2,
		/// <summary>
		/// A fixed-length (four byte) big-endian encoding; the data length is encoded as 32 bits (using BitConverter),
		/// most-significant byte first.
		/// </summary>
		Fixed32BigEndian = 3,
	}
}
