/*
 * Editor asset holding an array of Unity objects restricted to one chosen type. OnValidate filters
 * out entries of other types, and keeps subtypes only when allowInheriting is set. Null entries
 * are kept, so empty inspector slots survive the filtering.
 */
using MiteZa.Core;
using MiteZa.Extensions;
using System;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "MiteZa/Utils/ObjectsArray")]
public class ObjectsArraySo : ScriptableObject
{
    #region members

    [SerializeField]
    private SerializedType<UnityEngine.Object> type = typeof(UnityEngine.Object);

    [SerializeField]
    private bool allowInheriting;

    [SerializeField]
    private UnityEngine.Object[] objects;

    #endregion


    #region methods

    public T[] UnsafeAs<T>() where T : UnityEngine.Object => (T[])objects;


    private void OnValidate()
    {
        Type _type = type.Type;
        if (!objects.IsNullOrEmpty())
            objects = allowInheriting ?
                objects.Where(o => o == null || _type.IsAssignableFrom(o.GetType())).ToArray() :
                objects.Where(o => o == null || _type == o.GetType()).ToArray();
    }

    #endregion
}
