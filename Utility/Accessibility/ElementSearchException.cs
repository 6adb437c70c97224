using System;
using System.Runtime.Serialization;

namespace Utility.Accessibility
{
	/// <summary>
	/// Raised when a search for an automation element fails; the standard four constructors keep it
	/// usable with serialization.
	/// </summary>
	[Serializable()]
	public class ElementSearchException : System.Exception
	{
		public ElementSearchException() : base() { }
		public ElementSearchException(string message) : base(message) { }
		public ElementSearchException(string message, System.Exception inner) : base(message, inner) { }

		// A constructor is needed for serialization when an
		// exception propagates from a remoting server to the client.
		protected ElementSearchException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
	}
}
