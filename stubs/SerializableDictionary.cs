// Stand-in for the serializable dictionary that the inspector fills: a plain Dictionary.
using System.Collections.Generic;

public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue> { }
