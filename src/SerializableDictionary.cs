using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dictionary that survives JsonUtility: its entries are kept in two parallel serialized lists,
/// keys[i] belonging to values[i]. Every change made through this class is written to both the
/// lists and the lookup dictionary; after deserialization the lookup is rebuilt from the lists on
/// the next access.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField] private List<TKey> keys = new List<TKey>();
    [SerializeField] private List<TValue> values = new List<TValue>();

    [NonSerialized] private Dictionary<TKey, TValue> data;

    public SerializableDictionary()
    {
    }

    public SerializableDictionary(IDictionary<TKey, TValue> source)
    {
        foreach (var (key, value) in source)
        {
            Add(key, value);
        }
    }

    /// <summary>
    /// The lookup dictionary itself. Changes made directly on it reach the serialized lists when
    /// the object is next serialized.
    /// </summary>
    public Dictionary<TKey, TValue> Data
    {
        get
        {
            if (data == null)
            {
                Rebuild();
            }

            return data;
        }
    }

    /// <summary>
    /// Builds the lookup from the lists. A later duplicate key wins and keys or values without a
    /// partner are dropped; the lists are then rewritten to match.
    /// </summary>
    private void Rebuild()
    {
        keys ??= new List<TKey>();
        values ??= new List<TValue>();
        data = new Dictionary<TKey, TValue>();

        int count = Math.Min(keys.Count, values.Count);
        for (int i = 0; i < count; i++)
        {
            data[keys[i]] = values[i];
        }

        if (data.Count != keys.Count || data.Count != values.Count)
        {
            keys = new List<TKey>(data.Keys);
            values = new List<TValue>(data.Values);
        }
    }

    /// <summary>
    /// Writes the lookup back to the lists, which also picks up changes made directly on Data.
    /// </summary>
    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
        // Lists that no lookup has been built from yet are already the newest state.
        if (data == null)
        {
            return;
        }

        keys.Clear();
        keys.AddRange(data.Keys);
        values.Clear();
        values.AddRange(data.Values);
    }

    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
        data = null;
    }

    public int Count => Data.Count;

    public ICollection<TKey> Keys => Data.Keys;

    public ICollection<TValue> Values => Data.Values;

    public TValue this[TKey key]
    {
        get => Data[key];
        set
        {
            if (!Data.ContainsKey(key))
            {
                Add(key, value);
                return;
            }

            data[key] = value;
            int index = keys.IndexOf(key);
            if (index >= 0)
            {
                values[index] = value;
            }
        }
    }

    public void Add(TKey key, TValue value)
    {
        Data.Add(key, value);
        keys.Add(key);
        values.Add(value);
    }

    public bool Remove(TKey key)
    {
        if (!Data.Remove(key))
        {
            return false;
        }

        int index = keys.IndexOf(key);
        if (index >= 0)
        {
            keys.RemoveAt(index);
            values.RemoveAt(index);
        }

        return true;
    }

    public bool ContainsKey(TKey key) => Data.ContainsKey(key);

    public bool TryGetValue(TKey key, out TValue value) => Data.TryGetValue(key, out value);

    public void Clear()
    {
        Data.Clear();
        keys.Clear();
        values.Clear();
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => Data.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => Data.GetEnumerator();

    bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => false;

    void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

    bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) =>
        ((ICollection<KeyValuePair<TKey, TValue>>) Data).Contains(item);

    bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) =>
        ((ICollection<KeyValuePair<TKey, TValue>>) Data).Contains(item) && Remove(item.Key);

    void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) =>
        ((ICollection<KeyValuePair<TKey, TValue>>) Data).CopyTo(array, arrayIndex);
}
