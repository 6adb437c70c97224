namespace Utility.Configuration {
    /// <summary>
    /// Marks XConfig's helper that exposes a generic collection as an IList.
    /// </summary>
    internal interface IGenericCollection {
    }

    /// <summary>
    /// Marks XConfig's helper that exposes a generic dictionary; its items are key/value pairs.
    /// </summary>
    internal interface IGenericDictionary : IGenericCollection {
        void Add(object key, object value);
    }
}
