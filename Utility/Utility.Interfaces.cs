using System;

namespace Utility {
	/// <summary>Represents a set of interdependent Values that may change together</summary>
	public interface ITuple {
		int ItemCount { get; }
		/// <summary>
		/// Both arrays are expected to hold ItemCount entries, index-aligned.
		/// </summary>
		Type[] GetTypes();
		object[] GetItems();
	}
}
