namespace FenveTo
{
	/// <summary>
	/// Formats byte counts for display
	/// </summary>
	internal static class SizeManager
	{
		/// <summary>
		/// A byte count as bytes, KB or MB
		/// </summary>
		public static string FormatSize(int bytes)
		{
			if (bytes < 1024) {
				return bytes + " bytes";
			} else if (bytes < 1024 * 1024) {
				return (bytes / 1024.0).ToString("0.0") + " KB";
			} else {
				return (bytes / (1024.0 * 1024)).ToString("0.0") + " MB";
			}
		}
	}
}
