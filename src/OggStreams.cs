using System.Collections.Generic;

namespace FenveTo
{
	/// <summary>
	/// The clips of a DBFile, in file order
	/// </summary>
	internal class OggStreams : LinkedList<OggStream>
	{
		/// <summary>
		/// Length of all clips as stored: each 7-byte header plus its data
		/// </summary>
		public int ByteLength
		{
			get
			{
				int length = 0;
				foreach (OggStream os in this) {
					length += 7 + os.Length;
				}
				return length;
			}
		}

		/// <summary>
		/// Sets each clip's offset: the first starts at 2064, after the header section, and
		/// each next one directly after the one before.
		/// </summary>
		public void UpdateOffsets()
		{
			int offset = 2064;
			foreach (OggStream os in this) {
				os.Offset = offset;
				offset += 7 + os.Length;
			}
		}
	}
}
