using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A serializable list whose entries may be of any subclass or implementation of T. The items are
/// stored by reference, so each entry is written with and read back as its own concrete type.
/// </summary>
[Serializable]
public class PolymorphList<T> : IList<T> where T : class
{
    [SerializeField, SerializeReference] private List<T> items = new List<T>();

    private List<T> Items => items ??= new List<T>();

    public int Count => Items.Count;

    bool ICollection<T>.IsReadOnly => false;

    public T this[int index]
    {
        get => Items[index];
        set => Items[index] = value;
    }

    public void Add(T item) => Items.Add(item);

    public bool Remove(T item) => Items.Remove(item);

    public void Insert(int index, T item) => Items.Insert(index, item);

    public void RemoveAt(int index) => Items.RemoveAt(index);

    public void Clear() => Items.Clear();

    public bool Contains(T item) => Items.Contains(item);

    public int IndexOf(T item) => Items.IndexOf(item);

    public void CopyTo(T[] array, int arrayIndex) => Items.CopyTo(array, arrayIndex);

    public List<T>.Enumerator GetEnumerator() => Items.GetEnumerator();

    IEnumerator<T> IEnumerable<T>.GetEnumerator() => Items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
}
