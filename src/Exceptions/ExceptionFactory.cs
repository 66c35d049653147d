/*
 * Returns new standard System and System.IO exceptions, each holding only the given message, so a
 * caller can write "throw ExceptionFactory.X(message)"; no method here throws.
 */
using System;
using System.IO;

namespace FenveTo.Exceptions
{
	/// <summary>
	/// Creates the exceptions the program throws, each with its message
	/// </summary>
	public static class ExceptionFactory
	{
		public static FileNotFoundException FileNotFoundException(string message)
		{
			return new FileNotFoundException(message);
		}

		public static InvalidDataException InvalidDataException(string message)
		{
			return new InvalidDataException(message);
		}

		public static IndexOutOfRangeException IndexOutOfRangeException(string message)
		{
			return new IndexOutOfRangeException(message);
		}

		public static ArgumentNullException ArgumentNullException(string message)
		{
			// The string goes in as the second argument because the one-argument constructor would
			// take it as the parameter name rather than as the message.
			return new ArgumentNullException(null, message);
		}

		public static DirectoryNotFoundException DirectoryNotFoundException(string message)
		{
			return new DirectoryNotFoundException(message);
		}

		public static OverflowException OverflowException(string message)
		{
			return new OverflowException(message);
		}
	}
}
