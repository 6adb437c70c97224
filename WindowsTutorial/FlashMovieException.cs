/*
 * Serializable ApplicationException subclass with the usual constructor set; the protected
 * SerializationInfo constructor lets instances be rebuilt when deserialized.
 */
using System;

namespace WindowsTutorial
{
	[Serializable]
	public class FlashMovieException : ApplicationException
	{
		public FlashMovieException() {}
		public FlashMovieException(string message) : base(message) {}
		public FlashMovieException(string message, Exception inner) : base(message, inner) {}
		protected FlashMovieException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context
			) : base(info, context) {}

	}
}
