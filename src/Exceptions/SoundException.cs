using System;
using System.Runtime.Serialization;

namespace FenveTo.Exceptions
{
	/// <summary>
	/// Exception for DirectSound routines
	/// </summary>
	[Serializable]
	public class SoundException : Exception
	{
		/// <summary>
		/// Constructor - defaults
		/// </summary>
		public SoundException() { }
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Message</param>
        public SoundException(string message) : base(message) { }
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Message</param>
		/// <param name="innerException">InnerException</param>
        public SoundException(string message, Exception innerException) : base(message, innerException) { }

		/// <summary>
		/// Constructor
		/// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
		protected SoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
