/*
 * Small helpers for running delegates inside expressions, and for creating a MonoBehaviour on a
 * new GameObject named after its type.
 */
using System;
using UnityEngine;

namespace MiteZa.Extensions
{
    public static class GenericExtensions
    {
        /// <summary>
        /// Runs action on source and returns the same instance, so calls can be chained.
        /// </summary>
        public static T DoAndReturn<T>(this T source, Action<T> action) where T : class
        {
            action(source);
            return source;
        }

        public static T CreateInstance<T>() where T : MonoBehaviour
        {
            var go = new GameObject(typeof(T).Name);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Ignores source and returns func's result.
        /// </summary>
        public static T CallFunc<T>(this T source, Func<T> func)
        {
            return func();
        }

        public static bool CallFunc(Func<bool> func)
        {
            return func();
        }
        
        /// <summary>
        /// Runs the action and always reports true.
        /// </summary>
        public static bool CallFunc(Action func)
        {
            func();
            return true;
        }
    }
}
