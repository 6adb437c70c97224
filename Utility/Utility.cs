using System;
using System.Linq;
using System.Text; // For StringBuilder
using System.Collections; // For IList.. interface
using System.Collections.Generic;

using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Utility
{
	#region Tuple Classes
	#region Tuple<,>
	public class Tuple<T1, T2> : ITuple, IEquatable<Tuple<T1, T2>>
	{
		public T1 Item1 { get; set; }
		public T2 Item2 { get; set; }

		/// <summary>
		/// Only the item values are copied, so later changes to the tuple do not reach the
		/// KeyValuePair.
		/// </summary>
		public static implicit operator KeyValuePair<T1, T2>(Tuple<T1, T2> t)
		{
			return new KeyValuePair<T1, T2>(t.Item1, t.Item2);
		}

		#region IEquatable<Tuple<T1,T2>> Members
		public override bool Equals(object obj)
		{
			return Equals(obj as Tuple<T1, T2>);
		}

		public bool Equals(Tuple<T1, T2> obj)
		{
			// The items are compared with the default equality comparer, so a null item on
			// either side compares without throwing.
			if (obj == null)
				return false;
			else
				return (EqualityComparer<T1>.Default.Equals(Item1, obj.Item1) && EqualityComparer<T2>.Default.Equals(Item2, obj.Item2));
		}

		public override int GetHashCode()
		{
			// XOR makes the hash order-blind. (1, 2) and (2, 1) hash alike, and equal items give
			// 0, since a ^ a = 0.
			return EqualityComparer<T1>.Default.GetHashCode(Item1) ^ EqualityComparer<T2>.Default.GetHashCode(Item2);
		}
		#endregion

		#region ITuple Members
		int ITuple.ItemCount
		{
			get { return 2; }
		}

		Type[] ITuple.GetTypes()
		{
			return new Type[] { typeof(T1), typeof(T2) };
		}

		object[] ITuple.GetItems()
		{
			return new object[] { Item1, Item2 };
		}
		#endregion
	}
	#endregion

	#region Tuple<,,>
	public class Tuple<T1, T2, T3> : ITuple, IEquatable<Tuple<T1, T2, T3>>
	{
		public T1 Item1 { get; set; }
		public T2 Item2 { get; set; }
		public T3 Item3 { get; set; }

		#region IEquatable<Tuple<T1,T2,T3>> Members

		public override bool Equals(object obj)
		{
			return Equals(obj as Tuple<T1, T2, T3>);
		}

		public bool Equals(Tuple<T1, T2, T3> obj)
		{
			if (obj == null)
				return false;
			else
				return (EqualityComparer<T1>.Default.Equals(Item1, obj.Item1) && EqualityComparer<T2>.Default.Equals(Item2, obj.Item2) && EqualityComparer<T3>.Default.Equals(Item3, obj.Item3));
		}

		public override int GetHashCode()
		{
			return EqualityComparer<T1>.Default.GetHashCode(Item1) ^ EqualityComparer<T2>.Default.GetHashCode(Item2) ^ EqualityComparer<T3>.Default.GetHashCode(Item3);
		}

		#endregion

		#region ITuple Members

		int ITuple.ItemCount
		{
			get { return 3; }
		}

		Type[] ITuple.GetTypes()
		{
			return new Type[] { typeof(T1), typeof(T2), typeof(T3) };
		}

		object[] ITuple.GetItems()
		{
			return new object[] { Item1, Item2, Item3 };
		}

		#endregion
	}
	#endregion;

	#region Tuple<,,,>
	public class Tuple<T1, T2, T3, T4> : ITuple, IEquatable<Tuple<T1, T2, T3, T4>>
	{
		public T1 Item1 { get; set; }
		public T2 Item2 { get; set; }
		public T3 Item3 { get; set; }
		public T4 Item4 { get; set; }

		#region IEquatable<Tuple<T1,T2,T3,T4>> Members

		public override bool Equals(object obj)
		{
			return Equals(obj as Tuple<T1, T2, T3, T4>);
		}

		public bool Equals(Tuple<T1, T2, T3, T4> obj)
		{
			if (obj == null)
				return false;
			else
				return (EqualityComparer<T1>.Default.Equals(Item1, obj.Item1) && EqualityComparer<T2>.Default.Equals(Item2, obj.Item2) &&
					EqualityComparer<T3>.Default.Equals(Item3, obj.Item3) && EqualityComparer<T4>.Default.Equals(Item4, obj.Item4));
		}

		public override int GetHashCode()
		{
			return EqualityComparer<T1>.Default.GetHashCode(Item1) ^ EqualityComparer<T2>.Default.GetHashCode(Item2) ^
				EqualityComparer<T3>.Default.GetHashCode(Item3) ^ EqualityComparer<T4>.Default.GetHashCode(Item4);
		}

		#endregion

		#region ITuple Members

		int ITuple.ItemCount
		{
			get { return 4; }
		}

		Type[] ITuple.GetTypes()
		{
			return new Type[] { typeof(T1), typeof(T2), typeof(T3), typeof(T4) };
		}

		object[] ITuple.GetItems()
		{
			return new object[] { Item1, Item2, Item3, Item4 };
		}

		#endregion
	}
	#endregion;

	#region TupleArray [base class for Tuple<,,,,> and Tuple<,,,,,>]
	public abstract class TupleArray : ITuple, IEquatable<TupleArray>
	{
		private object[] _items = null;
		protected TupleArray(int count)
		{
			_items = new object[count];
		}
		protected T Get<T>(int pos)
		{
			// Slots are 1-based: position 1 reads _items[0]. An unset slot holds null, which
			// becomes default(T), so an unset int item reads as 0 and not as a failed cast.
			object ret = _items[pos - 1];
			if (ret == null)
			{
				ret = default(T);
			}
			return (T)ret;
		}
		protected void Set<T>(int pos, T value)
		{
			_items[pos - 1] = value;
		}

		#region IEquatable<TupleArray> Members

		public override bool Equals(object obj)
		{
			return Equals(obj as TupleArray);
		}

		public bool Equals(TupleArray obj)
		{
			if (obj == null)
				return false;
			else if (obj._items.Length != this._items.Length)
				return false;
			else
			{
				for (int i = 0; i < _items.Length; i++)
				{
					// Slots are compared with the static object.Equals, so a slot that was never
					// set holds null and compares without throwing.
					if (!object.Equals(this._items[i], obj._items[i]))
						return false;
				}
				return true;
			}
		}

		public override int GetHashCode()
		{
			int hash = 0;
			// XOR of the slot hashes, with 0 as the start value for an empty array. Equal values
			// in two slots cancel out, and a null slot adds 0.
			for (int i = 0; i < _items.Length; i++)
				hash ^= EqualityComparer<object>.Default.GetHashCode(this._items[i]);
			return hash;
		}

		#endregion

		#region ITuple Members

		int ITuple.ItemCount
		{
			get { return _items.Length; }
		}

		object[] ITuple.GetItems()
		{
			// This hands out the backing array itself, so writes into the returned array change
			// the tuple's items.
			return _items;
		}

		public abstract Type[] GetTypes();
		#endregion
	}
	#endregion

	#region Tuple<,,,,>
	public class Tuple<T1, T2, T3, T4, T5> : TupleArray
	{
		public Tuple()
			: base(5) { }
		public T1 Item1 { get { return Get<T1>(1); } set { Set<T1>(1, value); } }
		public T2 Item2 { get { return Get<T2>(2); } set { Set<T2>(2, value); } }
		public T3 Item3 { get { return Get<T3>(3); } set { Set<T3>(3, value); } }
		public T4 Item4 { get { return Get<T4>(4); } set { Set<T4>(4, value); } }
		public T5 Item5 { get { return Get<T5>(5); } set { Set<T5>(5, value); } }

		public override Type[] GetTypes()
		{
			return new Type[] { typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5) };
		}
	}
	#endregion;

	#region Tuple<,,,,,>
	public class Tuple<T1, T2, T3, T4, T5, T6> : TupleArray
	{
		public Tuple()
			: base(6) { }
		public T1 Item1 { get { return Get<T1>(1); } set { Set<T1>(1, value); } }
		public T2 Item2 { get { return Get<T2>(2); } set { Set<T2>(2, value); } }
		public T3 Item3 { get { return Get<T3>(3); } set { Set<T3>(3, value); } }
		public T4 Item4 { get { return Get<T4>(4); } set { Set<T4>(4, value); } }
		public T5 Item5 { get { return Get<T5>(5); } set { Set<T5>(5, value); } }
		public T6 Item6 { get { return Get<T6>(6); } set { Set<T6>(6, value); } }

		public override Type[] GetTypes()
		{
			return new Type[] { typeof(T1), typeof(T2), typeof(T3), typeof(T4), typeof(T5), typeof(T6) };
		}
	}
	#endregion
	#endregion

	#region Collection Classes
	#region DualDictionary
	/// <summary>
	/// A dictionary type that allows for look-up by value in addition to by key.
	/// </summary>
	public class DualDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{

		/// <summary>
		/// This map holds the same pairs with key and value swapped. Values must therefore be
		/// unique, just like keys, and both maps must change together on every edit.
		/// </summary>
		private IDictionary<TValue, TKey> _reverse = null;

		#region Constructors
		public DualDictionary()
		{
			_reverse = new Dictionary<TValue, TKey>();
		}
		public DualDictionary(int capacity) : base(capacity)
		{
			_reverse = new Dictionary<TValue, TKey>(capacity);
		}
		/// <summary>
		/// Two comparers are taken because keys and values are each looked up by equality, each in
		/// its own map.
		/// </summary>
		public DualDictionary(IEqualityComparer<TKey> firstComparer, IEqualityComparer<TValue> secondComparer)
			: base(firstComparer)
		{
			_reverse = new Dictionary<TValue, TKey>(secondComparer);
		}
		#endregion

		#region Add/Value Access
		public new void Add(TKey key, TValue value)
		{ // Override to ensure that both dictionaries are kept in sync
			// Both maps are checked before either one is written. A failing Add then leaves both
			// of them untouched, with no half-added pair.
			if (ContainsKey(key) || _reverse.ContainsKey(value))
				throw new ArgumentException("Duplicate key or value");
			base.Add(key, value);
			_reverse.Add(value, key);
		}

		/// <summary>
		/// Pairs are added one at a time. A duplicate part-way through throws, and the pairs before
		/// it stay added.
		/// </summary>
		public void Add(IDictionary<TKey, TValue> range)
		{
			foreach (var item in range)
				Add(item.Key, item.Value);
		}

		public TValue GetValue(TKey key)
		{
			return base[key];
		}
		public TKey GetKey(TValue value)
		{
			return _reverse[value];
		}
		#endregion

		#region Bi-direction Indexers
		/// <summary>
		/// The Get function for this indexer is the same as GetValue(TKey key)
		/// </summary>
		public new TValue this[TKey key]
		{
			get { return GetValue(key); }
		}
		/// <summary>
		/// The Get function for this indexer is the same as GetKey(TValue value)
		/// </summary>
		public TKey this[TValue value]
		{
			get { return GetKey(value); }
		}
		#endregion

		#region Removing
		public void RemoveByKey(TKey key)
		{
			// The value is read before anything is removed, so a missing key throws here while
			// both maps are still intact.
			TValue v = this[key];
			base.Remove(key);
			_reverse.Remove(v);
		}
		public void RemoveByValue(TValue value)
		{
			// The key is read before anything is removed, so a missing value throws here while
			// both maps are still intact.
			TKey k = _reverse[value];
			_reverse.Remove(value);
			base.Remove(k);
		}
		#endregion

		#region TryX Functions
		/// <summary>
		/// This follows the same check-first order as Add, but returns false instead of throwing.
		/// </summary>
		public bool TryAdd(TKey key, TValue value)
		{
			if (ContainsKey(key) || _reverse.ContainsKey(value))
				return false;

			base.Add(key, value);
			_reverse.Add(value, key);
			return true;
		}

		public bool TryGetKey(TValue value, out TKey key)
		{
			return _reverse.TryGetValue(value, out key);
		}

		/// <summary>  Determines whether the <see cref="T:Utility.DualDictionary{TKey,TValue}"/>  contains a specific value. </summary>
		/// <param name="val">The value to locate in the <see cref="T:Utility.DualDictionary{TKey,TValue}"/>.
		///   The value can be null for reference types. </param>
		/// <returns> true if the <see cref="T:Utility.DualDictionary{TKey,TValue}"/> contains an element with the
		///    specified value; otherwise, false. </returns> 
		public bool ContainsValue(TValue val)
		{
			return _reverse.ContainsKey(val);
		}

		public bool TryRemoveByKey(TKey key)
		{
			TValue value;
			if (!TryGetValue(key, out value))
				return false;
			// Remove is not hidden here, so this goes to the base Dictionary.Remove. The reverse
			// entry is removed by hand on the next line.
			Remove(key);
			_reverse.Remove(value);
			return true;
		}

		public bool TryRemoveByValue(TValue value)
		{
			TKey key;
			if (!_reverse.TryGetValue(value, out key))
				return false;
			_reverse.Remove(value);
			Remove(key);
			return true;
		}
		#endregion

		/// <summary>
		/// Hides the base Clear so that both maps are emptied. A call made through a Dictionary
		/// reference clears only the forward map.
		/// </summary>
		public new void Clear()
		{
			base.Clear();
			_reverse.Clear();
		}
	}
	#endregion

	/// <summary>
	/// An almost-fully implemented abstract base, similar to Collection(T), but allowing you to
	/// override the collection.
	/// </summary>
	public abstract class ListBase<T> : IList<T>, IList
	{
		/// <summary>
		/// Subclasses supply the storage through these members. Everything else in the class is
		/// built on top of them.
		/// </summary>
		public abstract T this[int index] { get; set; }
		public abstract int IndexOf(T item);
		public abstract void Insert(int index, T item);
		public abstract void RemoveAt(int index);

		public abstract int Count { get; }
		public abstract bool IsReadOnly { get; }

		public abstract void Add(T item);
		public abstract void Clear();
		public abstract IEnumerator<T> GetEnumerator();

		public virtual bool Contains(T item)
		{
			// -1 is taken to mean "not found", so IndexOf overrides must return -1 for a missing
			// item.
			int ndx = IndexOf(item);
			return ndx != -1;
		}

		public virtual void CopyTo(T[] array, int arrayIndex)
		{
			((ICollection)this).CopyTo(array, arrayIndex);
		}

		public virtual bool Remove(T item)
		{
			int ndx = IndexOf(item);
			if (ndx == -1)
				return false;
			RemoveAt(ndx);
			return true;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#region IList explicit implementation
		public virtual bool IsFixedSize { get { return IsReadOnly; } }

		object IList.this[int index]
		{
			get { return this[index]; }
			set
			{
				// A null value fails the "is T" test, so a null can never be stored through the
				// non-generic IList members, even when T is a reference type.
				if (!(value is T))
					throw new ArgumentException("The item must be of type {0}.".Fmt(typeof(T).Name), "value");
				this[index] = (T)value;
			}
		}

		int IList.Add(object value)
		{
			if (!(value is T))
				throw new ArgumentException("The item must be of type {0}.".Fmt(typeof(T).Name), "value");
			Add((T)value);
			// This reports the new item's index as Count - 1, which is only right if Add appends
			// at the end.
			return Count - 1;
		}

		bool IList.Contains(object value)
		{
			if (!(value is T))
				throw new ArgumentException("The item must be of type {0}.".Fmt(typeof(T).Name), "value");
			return Contains((T)value);
		}

		int IList.IndexOf(object value)
		{
			if (!(value is T))
				throw new ArgumentException("The item must be of type {0}.".Fmt(typeof(T).Name), "value");
			return IndexOf((T)value);
		}

		void IList.Insert(int index, object value)
		{
			if (!(value is T))
				throw new ArgumentException("The item must be of type {0}.".Fmt(typeof(T).Name), "value");
			Insert(index, (T)value);
		}

		void IList.Remove(object value)
		{
			if (!(value is T))
				throw new ArgumentException("The item must be of type {0}.".Fmt(typeof(T).Name), "value");
			Remove((T)value);
		}

		public virtual bool IsSynchronized { get { return false; } }
		public virtual object SyncRoot { get { return this; } }

		void ICollection.CopyTo(Array array, int index)
		{
			// Items are read one by one through the indexer. A target array that is too short
			// throws part-way through, after some slots are already written.
			for (int i = 0, j = index; i < Count; i++, j++)
				array.SetValue(this[i], j);
		}
		#endregion

	}
	#endregion

	#region Tree/List Classes
	/// <summary>
	/// T must be the deriving type itself. The constructor's cast of this to T relies on that.
	/// </summary>
	public abstract class SelfTypedTreeList<T> where T : SelfTypedTreeList<T>
	{
		#region Fields/Properties
		private T _self = null;

		/// <summary>
		/// Null means the root has not been worked out yet, and the Root getter fills it in on
		/// first read.
		/// </summary>
		private T _root = default(T);		/// This is evaluated lazily
		public T Parent { get; private set; }
		private List<T> _children = new List<T>();
		public IList<T> Children { get; private set; }
		#endregion

		#region Constructors
		public SelfTypedTreeList()
		{
			Children = _children.AsReadOnly();
			_self = (T)this;
		}
		#endregion

		#region Building/Retrieval
		public void Add(T value)
		{
			value.Parent = _self;
			// The child and all its descendants take the parent's cached root, which may still be
			// null, so a subtree that is moved drops its old root.
			Traverse(value, n => n._root = _root);
			_children.Add(value);
		}
		public void Add(IEnumerable<T> range)
		{
			range = range.ToList();
			foreach (var item in range)
			{
				item.Parent = _self;
				Traverse(item, n => n._root = _root);
			}
			_children.AddRange(range);
		}

		public T Root
		{
			get
			{
				// Lookup walks up through the parents once, and every node on the way caches the
				// result.
				if (_root == null)
				{
					if (Parent == null)
						_root = _self;
					else
						_root = Parent.Root;
				}
				return _root;
			}
		}

		/// <summary>
		/// Constructs the tree recursively using the function specified to get child
		/// values based on the node. Add() is automatically performed on the correct
		/// node with each mapped value.
		/// </summary>
		/// <param name="getChildValues">Function that takes a node value and returns its children</param>
		public void AddRecursive(Func<T, IEnumerable<T>> getChildValues)
		{
			AddDescendants(_self, getChildValues);
		}
		/// <summary>
		/// Constructs the tree recursively using the functions specified to get child
		/// items and values. Get child items is used to recur on items, and get value
		/// item maps the child item to a node value as it is added to the current parent.
		/// </summary>
		/// <param name="getChildItems">Function that takes an item and returns its children</param>
		/// <param name="getValueFromItem">Function that maps an item to a node value</param>.
		public void Add<ItemType>(ItemType item, Func<ItemType, IEnumerable<ItemType>> getChildItems, Func<ItemType, T> getValueFromItem)
		{
			AddDescendants(_self, item, getChildItems, getValueFromItem);
		}
		#endregion

		#region ToString
		public override string ToString()
		{
			// The doubled braces print literal braces around the text, for example "{Node
			// Children: 2}".
			return ("{{{0} Children: {1}}}").Fmt(SelfToString(), Children.Count);
		}
		protected virtual string SelfToString()
		{
			return base.ToString();
		}
		public string ToTreeString(bool includeRoot)
		{
			Action<StringBuilder, T, int> builder = (sb, val, level) =>
			{
				sb.Append('\t', level);
				sb.AppendLine(val.ToStringSafe());
			};
			return ToTreeString(includeRoot, builder);
		}
		public string ToTreeString(bool includeRoot, Action<StringBuilder, T, int> builder)
		{
			StringBuilder sb = new StringBuilder();
			if (includeRoot)
				builder(sb, _self, 0);
			// Children are indented one level deeper when the root line is printed.
			BuildTreeString(sb, (includeRoot ? 1 : 0), _self, builder);
			return sb.ToString();
		}
		private static void BuildTreeString(StringBuilder sb, int level, T node, Action<StringBuilder, T, int> builder)
		{
			foreach (var item in node.Children)
			{
				builder(sb, item, level);
				if (item.Children.Count > 0)
					BuildTreeString(sb, level + 1, item, builder);
			}
		}
		#endregion

		#region Conversion
		public void Traverse(Action<T> action)
		{
			Traverse(_self, action);
		}
		/// <summary>
		/// Builds a new tree from the top down. The original tree is left unchanged.
		/// </summary>
		public TNew Convert<TNew>(Func<T, TNew> conversion) where TNew : SelfTypedTreeList<TNew>
		{
			return ConvertTree(_self, conversion);
		}
		#endregion

		#region Static Functions
		public static void Traverse(T node, Action<T> action)
		{
			action(node);
			foreach (T item in node.Children)
				Traverse(item, action);
		}

		public static TNew ConvertTree<TOld, TNew>(TOld node, Func<TOld, TNew> conversion)
			where TOld: SelfTypedTreeList<TOld>
			where TNew: SelfTypedTreeList<TNew>
		{
			TNew ret = conversion(node);
			foreach (TOld item in node.Children)
				ret.Add(ConvertTree(item, conversion));
			return ret;
		}

		/// <summary>
		/// This recurses once per level of depth. A getChildValues that returns an ancestor never
		/// ends and overflows the stack.
		/// </summary>
		public static void AddDescendants(T node, Func<T, IEnumerable<T>> getChildValues)
		{
			IEnumerable<T> values = getChildValues(node);
			foreach (var childVal in values)
			{
				node.Add(childVal);
				AddDescendants(childVal, getChildValues);
			}
		}
		public static void AddDescendants<TItem>(T node, TItem item, Func<TItem, IEnumerable<TItem>> getChildItems, Func<TItem, T> getValueFromItem)
		{
			IEnumerable<TItem> items = getChildItems(item);
			foreach (var childItem in items)
			{
				T childVal = getValueFromItem(childItem);
				node.Add(childVal);
				AddDescendants(childVal, childItem, getChildItems, getValueFromItem);
			}
		}
		#endregion
	}

	public class TreeList<T>
	{
		#region Fields/Properties
		/// <summary>
		/// Null means the root has not been worked out yet, and the Root getter fills it in on
		/// first read.
		/// </summary>
		private TreeList<T> _root = null;		/// This is evaluated lazily
		public TreeList<T> Parent { get; private set; }
		private List<TreeList<T>> _children = new List<TreeList<T>>();
		public IList<TreeList<T>> Children { get; private set; }
		public T Value { get; set; }
		#endregion

		#region Constructors
		public TreeList(T value) : this()
		{
			Value = value;
		}

		public TreeList()
		{
			this.Children = this._children.AsReadOnly();
		}
		#endregion

		#region Building/Retrieval
		public void Add(TreeList<T> value)
		{
			value.Parent = this;
			// The child and its descendants copy the parent's cached root, which may still be
			// null, replacing any value already set on them.
			SetSubtreeRoot(value, this._root);
			_children.Add(value);
		}
		private static void SetSubtreeRoot(TreeList<T> node, TreeList<T> root)
		{
			node._root = root;
			foreach (var child in node._children)
				SetSubtreeRoot(child, root);
		}
		public TreeList<T> Add(T value)
		{
			var ret = new TreeList<T>(value);
			Add(ret);
			return ret;
		}

		public TreeList<T> Root
		{
			get
			{
				if (_root == null)
				{
					if (Parent == null)
						_root = this;
					else
						_root = Parent.Root;
				}
				return _root;
			}
		}

		/// <summary>
		/// Constructs the tree recursively using the function specified to get child
		/// values based on the node. Add() is automatically performed on the correct
		/// node with each mapped value.
		/// </summary>
		/// <param name="getChildValues">Function that takes a node value and returns its children</param>
		public void Add(Func<T, IEnumerable<T>> getChildValues)
		{
			AddDescendants(this, getChildValues);
		}
		/// <summary>
		/// Constructs the tree recursively using the functions specified to get child
		/// items and values. Get child items is used to recur on items, and get value
		/// item maps the child item to a node value as it is added to the current parent.
		/// </summary>
		/// <param name="getChildItems">Function that takes an item and returns its children</param>
		/// <param name="getValueFromItem">Function that maps an item to a node value</param>.
		public void Add<ItemType>(ItemType item, Func<ItemType, IEnumerable<ItemType>> getChildItems, Func<ItemType, T> getValueFromItem)
		{
			AddDescendants(this, item, getChildItems, getValueFromItem);
		}
		#endregion

		#region ToString
		public override string ToString()
		{
			// The placeholders are numbered out of order on purpose. {2} is Value and {1} is the
			// child count.
			return ("{0} Value: {2} Children: {1}").Fmt(base.ToString(), Children.Count, Value);
		}
		public string ToTreeString(bool includeRoot)
		{
			Action<StringBuilder, T, int> builder = (sb, val, level) =>
			{
				sb.Append('\t', level);
				sb.AppendLine(val.ToStringSafe());
			};
			return ToTreeString(includeRoot, builder);
		}
		public string ToTreeString(bool includeRoot, Action<StringBuilder, T, int> builder)
		{
			StringBuilder sb = new StringBuilder();
			if (includeRoot)
				builder(sb, Value, 0);
			BuildTreeString(sb, (includeRoot ? 1 : 0), this, builder);
			return sb.ToString();
		}
		private static void BuildTreeString(StringBuilder sb, int level, TreeList<T> node, Action<StringBuilder, T, int> builder)
		{
			foreach (var item in node.Children)
			{
				builder(sb, item.Value, level);
				if (item.Children.Count > 0)
					BuildTreeString(sb, level + 1, item, builder);
			}
		}
		#endregion

		#region Conversion
		public void Traverse(Action<T> action)
		{
			Traverse(this, action);
		}
		public TreeList<TNew> Convert<TNew>(Func<T, TNew> conversion)
		{
			return Convert(this, conversion);
		}
		#endregion

		#region Static Functions
		public static void Traverse<TVal>(TreeList<TVal> node, Action<TVal> action)
		{
			action(node.Value);
			foreach (TreeList<TVal> item in node.Children)
				Traverse(item, action);
		}

		/// <summary>
		/// Each new node is built from its converted value before its children are attached, so the
		/// new tree has the same shape as the old one.
		/// </summary>
		public static TreeList<TValNew> Convert<TValOld, TValNew>(TreeList<TValOld> node, Func<TValOld, TValNew> conversion)
		{
			TreeList<TValNew> ret = new TreeList<TValNew>(conversion(node.Value));
			foreach (TreeList<TValOld> item in node.Children)
				ret.Add(Convert(item, conversion));
			return ret;
		}

		/// <summary>
		/// This recurses once per level of depth. A cycle in getChildValues overflows the stack.
		/// </summary>
		public static void AddDescendants<TVal>(TreeList<TVal> node, Func<TVal, IEnumerable<TVal>> getChildValues)
		{
			IEnumerable<TVal> values = getChildValues(node.Value);
			foreach (var childVal in values)
			{
				TreeList<TVal> childNode = node.Add(childVal);
				AddDescendants(childNode, getChildValues);
			}
		}
		public static void AddDescendants<TVal, TItem>(TreeList<TVal> node, TItem item, Func<TItem, IEnumerable<TItem>> getChildItems, Func<TItem, TVal> getValueFromItem)
		{
			IEnumerable<TItem> items = getChildItems(item);
			foreach (var childItem in items)
			{
				TreeList<TVal> childNode = node.Add(getValueFromItem(childItem));
				AddDescendants(childNode, childItem, getChildItems, getValueFromItem);
			}
		}
		#endregion
	}
	#endregion

	#region Diagnostic Extensions
	public static class DiagnosticsExtensions
	{
		public static void Restart(this Stopwatch sw)
		{
			sw.Reset();
			sw.Start();
		}
	}
	#endregion

	public class Diagnostics
	{
		/// <summary>
		/// This is shared across the whole process and has no locking, so benchmarks started from
		/// several threads can corrupt it.
		/// </summary>
		public static readonly Dictionary<string, Stopwatch> Benchmarks = new Dictionary<string, Stopwatch>();
		
		#region Process Management

		/// <summary>
		/// Starts a process at the specified path with the specified arguments.
		/// Returns the Process instance as well as a possibly-thrown exception.
		/// If an exception is thrown, null will be returned.
		/// </summary>
		/// <returns>The process started, or null if an exception occurred.</returns>
		public static Process Run(string path, string args, out Exception error)
		{
			// Set before the try, so that error is null on success.
			error = null;
			try
			{
				return Process.Start(path, args);
			}
			catch (Exception ex)
			{
				error = ex;
				return null;
			}
		}

		/// <summary>
		/// Starts a process at the specified path with the specified arguments.
		/// Optionally allows you to toggle the behavior of showing an error dialog
		/// on failure.
		/// </summary>
		/// <param name="showErrorDialog">indicataes whether or not an error dialog should be
		/// displayed if an exception is thrown.</param>
		/// <returns>Returns the process started.</returns>
		public static Process Run(string path, string args = null, bool showErrorDialog = true)
		{
			// With ErrorDialog set, a failed start can show a dialog to the user. The exception
			// still propagates to the caller.
			var processInfo = new ProcessStartInfo(path, args)
			{
				ErrorDialog = showErrorDialog,
			};
			return Process.Start(processInfo);
		}
		#endregion

		#region Stack Overflow Prevention Debugging

		/// <summary>
		/// Under Conditional, calls to these methods are removed entirely from builds that do not
		/// define DEBUG, and any argument expressions are not evaluated either.
		/// </summary>
		[Conditional("DEBUG")]
		public static void DebugStackOverflow()
		{
			DebugStackOverflow(1000);
		}
		[Conditional("DEBUG")]
		public static void DebugStackOverflow(int maxFrames)
		{
			// This counts the frames on the current stack. Past maxFrames (1000 by default), it
			// breaks so a runaway recursion can be looked at before it overflows.
			StackTrace baseFrame = new StackTrace();
			if (baseFrame.FrameCount > maxFrames)
				Debugger.Break();
		}
		#endregion

		#region Assert
		[Conditional("DEBUG")]
		public static void Assert(bool condition)
		{
			Assert(condition, null);
		}

		[Conditional("DEBUG")]
		public static void Assert(bool condition, string message)
		{ // In debug builds, let the debugger know that this condition is bad, again, break to let you know immediately.
			if (condition)
				return;
			if (message != null)
				Debug.WriteLine(message);
			Break();
		}
		#endregion

		#region Breakpoints
		// Doing a debug break here allows the debugger to communicate that this breakpoint was specifically intended
		[Conditional("DEBUG")]
		public static void Break()
		{
			// This only breaks when a debugger is attached, so a failed Assert run without a
			// debugger just writes its message and goes on.
			if (Debugger.IsAttached)
				Debugger.Break();
		}
		#endregion

		#region Benchmarking
		/// <summary>
		/// Creates a benchmark of the given name (if it does not exist) and starts it.
		/// </summary>
		/// <param name="name">The name of the benchmark (as discoverable by other functions).</param>
		/// <param name="aggregate">indicates whether or not starting a benchmark that already exists
		/// should start it without resetting it, thereby aggregating elapsed time.</param>
		public static void StartBenchmark(string name, bool aggregate = true)
		{
			Stopwatch sw;
			if (!Benchmarks.ContainsKey(name))
			{
				sw = new Stopwatch();
				Benchmarks.Add(name, sw);
			}
			else
			{
				sw = Benchmarks[name];
				// A Stopwatch that is still running keeps running through Start. Aggregate keeps
				// the elapsed time it already has, and otherwise the time is reset to 0 before
				// starting.
				if (!aggregate) sw.Reset();
			}
			sw.Start();
		}

		/// <summary>
		/// Stops the benchmark with the specifid name.
		/// </summary>
		/// <param name="name">The name of the benchmark to stop.</param>
		public static void StopBenchmark(string name)
		{
			// Debug.Fail only acts in DEBUG builds. In other builds a missing name is silently
			// ignored.
			if (Benchmarks.ContainsKey(name))
				Benchmarks[name].Stop();
			else
				Debug.Fail("No benchmark exists with the name {0}".Fmt(name));
		}

		/// <summary>
		/// Gets the elapsed time (in ms) of the benchmark with the specified name. If
		/// the benchmark is failing/not defined, it returns 0 and Debug.Fails.
		/// </summary>
		/// <param name="name">The name of the benchmark.</param>
		/// <returns>The time, in milliseconds, of the benchmark. 0 if the benchmark is failing.</returns>
		public static long GetBenchmark(string name)
		{
			if (Benchmarks.ContainsKey(name))
				return Benchmarks[name].ElapsedMilliseconds;
			else
			{
				Debug.Fail("No benchmark exists with the name {0}".Fmt(name));
				return 0;
			}
		}

		/// <summary>
		/// Resets the benchmark with the specified name only. Equivilant to
		/// Diagnostics.Benchmarks[name].Reset()
		/// </summary>
		/// <param name="name">The name of the benchmark.</param>
		public static void ResetBenchmark(string name)
		{
			if (Benchmarks.ContainsKey(name))
				Benchmarks[name].Reset();
			else
				Debug.Fail("No benchmark exists with the name {0}".Fmt(name));
		}

		/// <summary>
		/// Gets a Debug.WriteLine formatted output of all benchmarks as key/value pairs.
		/// Uses a Stringbuilder internally to concatenate all benchmarks.
		/// </summary>
		/// <returns>A debug-ready formatted list of benchmarks and their values.</returns>
		public static string GetBenchmarkSummary()
		{
			return "------------ Benchmarks: --------------\r\n" +
				Benchmarks.Join("\r\n", kv => kv.Key + "\t= " + kv.Value.ElapsedMilliseconds);
		}
		#endregion
	}
}
