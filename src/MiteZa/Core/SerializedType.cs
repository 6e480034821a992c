/*
 * Lets a System.Type survive Unity serialization by storing its assembly-qualified name as a
 * hidden string and resolving it back lazily on first read.
 */
using System;
using UnityEngine;

namespace MiteZa.Core
{
    [Serializable]
    public class SerializedType
    {
        [SerializeField, HideInInspector]
        private string _typeName;

        private Type _type;
        public Type Type
        {
            get {
                if (_type != null)
                    return _type;

                if (string.IsNullOrWhiteSpace(_typeName))
                    return null;
			
                // Type.GetType returns null for a name it cannot resolve; null is not cached, so
                // the lookup is retried on every later read.
                return _type = Type.GetType(_typeName);
            }
            set {
                _type = value;
                _typeName = value != null ? value.AssemblyQualifiedName : null;
            }
        }

        public static implicit operator SerializedType(Type type) => new SerializedType { Type = type };
    }

    [Serializable]
    public class SerializedType<TBase> : SerializedType
    {
        public static implicit operator SerializedType<TBase>(Type type) => new SerializedType<TBase> { Type = type };
    }
}
