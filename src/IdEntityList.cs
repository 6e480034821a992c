/*
 * Serializable list that stamps each added item with the next number from a serialized counter,
 * starting at 1. Lookup by id is delegated to an extension.
 */
using System.Collections.Generic;
using MiteZa.Extensions;
using UnityEngine;

[System.Serializable]
public class IdEntityList<T> : object where T : IGetId
{
    [SerializeField, GUIDisable] int lastId = 0;
    [SerializeReference]
    public List<T> sourceList = new List<T>();
    
    public void Add(T argItem)
    {
        // lastId never goes down, so ids are not reused: add three items (1, 2, 3), remove one,
        // and the next item gets 4.
        argItem.Id = lastId + 1;
        lastId++;
        sourceList.Add(argItem);
    }

    public void Remove(T argItem)
    {
        sourceList.Remove(argItem);
    }

    public T GetById(int argId)
    {
        return sourceList.GetById(argId);
    }
}
