/*
 * Static extension helpers for lists, dictionaries, sequences and stacks: lookup by the Id from
 * IGetId, random picking and shuffling, minimum and priority selection, flattening and cloning,
 * and logging through UnityEngine.Debug. The methods keep no shared state, and a few build on each
 * other. GetUniqueId on a dictionary flattens with GetItems, FindALlIndex takes its indices from
 * IntExtensions.Range, RandomFirstOrDefault walks a Shuffle copy, and DebugCollection formats with
 * CollectionToString. Toggle, the Remove overloads, GetItems with a key, AddSorted, ShuffleInPlace
 * and the AndReturn methods change the collection they are given. Most of the others return new
 * collections and leave the source as it was.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MibeFen.com.MiteZa.Common.Miscellaneous;
using UnityEngine;

namespace MiteZa.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the item when it is absent and removes it when it is present, so two calls with the
        /// same item leave the collection as it started.
        /// </summary>
        public static void Toggle<T>(this ICollection<T> collection, T item)
        {
            if (collection.Contains(item))
            {
                collection.Remove(item);
            }
            else
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Builds one entry per enum value by calling builder on it. Enum members that share an
        /// underlying value compare equal, so an enum with aliases makes Add throw on the repeated
        /// key.
        /// </summary>
        public static Dictionary<TEnum, TVal> GetEnumDictionary<TEnum, TVal>(Func<TEnum, TVal> builder) where TEnum : Enum
        {
            var arr = Enum.GetValues(typeof(TEnum));
            var dict = new Dictionary<TEnum, TVal>(arr.Length);

            foreach (TEnum _case in arr)
            {
                dict.Add(_case, builder(_case));
            }

            return dict;
        }

        /// <summary>
        /// Wraps any index, negative ones included, into 0..length-1. For length 5, id 7 gives
        /// (2+5)%5 = 2 and id -1 gives (-1+5)%5 = 4. Adding length turns C#'s negative remainder
        /// positive, and a length of 0 throws DivideByZeroException.
        /// </summary>
        public static int ClampId(int id, int length)
        {
            return (id % length + length) % length;
        }

        /// <summary>
        /// Lets callers step past either end and wrap around. An empty list reaches ClampId with
        /// length 0 and throws there.
        /// </summary>
        public static T GetByClampId<T>(this IList<T> source, int id)
        {
            var realId = ClampId(id, source.Count);
            return source[realId];
        }

        /// <summary>
        /// Removes every item that matches the condition in one forward pass, and reports whether
        /// any item was removed.
        /// </summary>
        public static bool Remove<T>(this List<T> source, Func<T, bool> condition)
        {
            bool removed = false;

            for (int i = 0; i < source.Count; i++)
            {
                if (condition(source[i]))
                {
                    source.RemoveAt(i);
                    // After RemoveAt the next item has moved into slot i, so stepping back makes
                    // the loop test it instead of skipping it.
                    i--;
                    removed = true;
                }
            }

            return removed;
        }

        public static Vector3 ToVector(this Color source) => new Vector3(source.r, source.g, source.b);
        public static Color ToColor(this Vector3 source) => new Color(source.x, source.y, source.z);
        
        /// <summary>
        /// Returns the list stored under the key, first storing a new empty list when the key is
        /// missing, so items added to the result stay in the dictionary.
        /// </summary>
        public static List<TValue> GetItems<TKey, TValue>(this Dictionary<TKey, List<TValue>> source, TKey key)
        {
            if (!source.ContainsKey(key))
                source[key] = new List<TValue>();
 
            return source[key];
        }

        /// <summary>
        /// Flattens every list in the dictionary into one new list, in the dictionary's enumeration
        /// order.
        /// </summary>
        public static List<TValue> GetItems<TKey, TValue>(this Dictionary<TKey, List<TValue>> source)
        {
            List<TValue> items = new();

            foreach (var (key, value) in source)
            {
                items.AddRange(value);
            }

            return items;
        }

        public static List<T> SelectReverse<T>(this IList<T> source)
        {
            var list = new List<T>();

            for (int i = source.Count - 1; i >= 0; i--)
            {
                list.Add(source[i]);
            }

            return list;
        }
        
        public static void Remove<T>(this IList<T> source, T item)
        {
            source.Remove(item);
        }

        /// <summary>
        /// Linear search for the first item with a matching Id. No match gives default, which is
        /// null for reference types.
        /// </summary>
        public static T GetById<T>(this IList<T> source, int id) where T : IGetId
        {
            return source.FirstOrDefault(item => item.Id == id);
        }
        
        public static T GetByIdReadonly<T>(this IReadOnlyList<T> source, int id) where T : IGetId
        {
            return source.FirstOrDefault(item => item.Id == id);
        }

        /// <summary>
        /// Binary search that needs the list sorted by Id in ascending order. For Ids [1,4,9] and
        /// id 9, mid 1 holds 4, so start becomes 2, and mid 2 holds 9 and is returned. An Id that
        /// is not found gives default.
        /// </summary>
        public static T GetByIdSorted<T>(IList<T> source, int id) where T : IGetId
        {
            int start = 0;
            int end = source.Count - 1;

            while (start <= end)
            {
                int mid = (start + end) / 2;

                int elementId = source[mid].Id;

                if (id > elementId)
                    start = mid + 1;
                else
                {
                    if (id < elementId)
                        end = mid - 1;
                    else
                        return source[mid];
                }
            }

            return default;
        }

        /// <summary>
        /// Keeps the source items whose Id appears in ids, in source order rather than in ids
        /// order.
        /// </summary>
        public static List<T> GetByIds<T>(this IList<T> source, IList<int> ids) where T : IGetId
        {
            List<T> newList = new List<T>();
            
            // i counts the ids still expected, so the scan stops once as many matches as there are
            // ids have been found. Two source items that share an Id use up two of those.
            for (int i = ids.Count, j = 0; i > 0 && j < source.Count; j++)
            {
                if (ids.Contains(source[j].Id))
                {
                    newList.Add(source[j]);
                    i--;
                }
            }

            return newList;
        }

        /// <summary>
        /// Contains is a linear scan, so each call costs a pass over the list.
        /// </summary>
        public static void AddIfDoesntContain<T>(this List<T> source, T item)
        {
            if (!source.Contains(item))
                source.Add(item);
        }

        /// <summary>
        /// For value types, where default could be a real item: returns the first match, or null
        /// when nothing matches.
        /// </summary>
        public static T? FindOrNull<T>(this List<T> source, Func<T, bool> func) where T : struct
        {
            T? res = null;
            foreach (var item in source)
            {
                if (func(item))
                {
                    res = item;
                    break;
                }
            }

            return res;
        }
        
         /// <summary>
         /// Copies the source to a list, returns whether any item matches, and puts the first match
         /// in result, or default when there is none.
         /// </summary>
         public static bool CheckAndFind<T>(this IEnumerable<T> source, Predicate<T> func, out T result)
         {
            var list = source.ToList();
            var index = list.FindIndex(func);
            result = index >= 0 ? list[index] : default;
            return index >= 0;
         }
         
        /// <summary>
        /// An index at or past Count gives default. A negative index reaches the list indexer,
        /// which throws.
        /// </summary>
        public static T GetOrDefault<T>(this List<T> source, int i)
        {
            if (source.Count <= i)
                return default;
            return source[i];
        }
        
        /// <summary>
        /// Insertion sort into a new list that leaves the source unchanged; compareFunction(a, b)
        /// returns true when a must come before b. With (a, b) =&gt; a &lt; b, [3,1,2] becomes
        /// [1,3,2] once 1 moves past 3, then [1,2,3] once 2 moves past 3 and stops at 1. A strict
        /// test keeps equal items in their input order.
        /// </summary>
        public static List<T> Sort<T>(this IEnumerable<T> source, Func<T, T, bool> compareFunction)
        {
            var list = new List<T>(source);
            for (int i = 1; i < list.Count; i++)
            {
                T temp = list[i];
                int over = 0;
                int j = i - 1;
                // over becomes 1 once temp has reached its place, which ends the shift to the
                // left.
                while (j >= 0 && over != 1)
                {
                    if (compareFunction(temp, list[j]))
                    {
                        // Moves list[j] up one slot and writes temp into the gap, so the list
                        // holds every item after each step.
                        list[j + 1] = list[j];
                        j--;
                        list[j + 1] = temp;
                    }
                    else
                    {
                        over = 1;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Key of the first pair that matches pred. No match gives the default key, which a caller
        /// cannot tell apart from a real default key.
        /// </summary>
        public static TKey FindKey<TKey, TValue>(this Dictionary<TKey, TValue> source,
            Func<KeyValuePair<TKey, TValue>, bool> pred) => source.FirstOrDefault(pred).Key;

        /// <summary>
        /// Finds the item with the smallest function value. Ties keep the earliest item, because
        /// only a strictly smaller value replaces it. An empty source returns false with default.
        /// The source is enumerated more than once.
        /// </summary>
        public static bool FindMin<T>(this IEnumerable<T> source, Func<T, float> function, out T result)
        {
            result = default;
            if (source.Any() is false)
                return false;

            var current = source.First();
            var distance = function(current);

            foreach (var item in source)
            {
                var otherDistance = function(item);

                if (otherDistance < distance)
                {
                    current = item;
                    distance = otherDistance;
                }
            }

            result = current;
            return true;
        }
        
        /// <summary>
        /// Returns every item that shares the smallest function value, in source order. The first
        /// item is compared with itself and so starts the list. For values 3, 1, 1, 2 the list
        /// restarts at the first 1 and then gains the second 1. An empty source gives an empty
        /// list.
        /// </summary>
        public static List<T> FindMinList<T>(this IEnumerable<T> source, Func<T, float> function)
        {
            List<T> result = new List<T>();
            if (source.Any() is false)
                return result;

            var current = source.First();
            var distance = function(current);

            foreach (var item in source)
            {
                var otherDistance = function(item);

                if (otherDistance <= distance)
                {
                    if (otherDistance == distance)
                        result.Add(item);
                    else
                        result = new List<T>{ item };
                    
                    current = item;
                    distance = otherDistance;
                }
            }

            return result;
        }

        /// <summary>
        /// Inserts into source but returns a copy, whereas AddAndReturn and RemoveAndReturn hand
        /// back source itself.
        /// </summary>
        public static List<T> InsertAndReturn<T>(this List<T> source, int index, T item)
        {
            source.Insert(index, item);
            return source.ToList();
        }

        public static List<T> AddAndReturn<T>(this List<T> source, T item)
        {
            source.Add(item);
            return source;
        }
        
        public static List<T> RemoveAndReturn<T>(this List<T> source, T item)
        {
            source.Remove(item);
            return source;
        }
        
        /// <summary>
        /// True when function gives at least two unequal values across the items, compared with the
        /// default equality comparer. An empty source gives false.
        /// </summary>
        public static bool HasDifferent<T, TCompare>(this IEnumerable<T> source, Func<T, TCompare> function)
        {
            // Materialised once, so a lazy source is not enumerated again by First and Any.
            var enumerable = source as T[] ?? source.ToArray();
            if (enumerable.Any() is false)
                return false;

            var comparer = EqualityComparer<TCompare>.Default;

            var first = function(enumerable.First());
            return enumerable.Any(t => !comparer.Equals(function(t), first));
        }
        
        /// <summary>
        /// Same test as above. When every item agrees, theOnly receives the shared value; otherwise
        /// it stays default.
        /// </summary>
        public static bool HasDifferent<T, TCompare>(this IEnumerable<T> source, Func<T, TCompare> function, out TCompare theOnly)
        {
            theOnly = default;
            var enumerable = source as T[] ?? source.ToArray();
            if (enumerable.Any() is false)
                return false;

            var comparer = EqualityComparer<TCompare>.Default;

            var first = function(enumerable.First());
            var result = enumerable.Any(t => !comparer.Equals(function(t), first));

            if (result is false)
                theOnly = first;

            return result;
        }

        public static List<T> Combined<T>(this IList<List<T>> sources)
        {
            List<T> destination = new List<T>();

            foreach (var source in sources)
            {
                destination.AddRange(source);
            }

            return destination;
        }

        /// <summary>
        /// Add throws ArgumentException when two tuples share a key.
        /// </summary>
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<(TKey, TValue)> source)
        {
            using var e = source.GetEnumerator();
            var dict = new Dictionary<TKey, TValue>();

            while (e.MoveNext())
            {
                (TKey key, TValue value) = e.Current;
                dict.Add(key, value);
            }

            return dict;
        }
        
        /// <summary>
        /// Concatenates the inner sequences, in order, into one new list.
        /// </summary>
        public static List<T> Combined<T>(this IEnumerable<IEnumerable<T>> sources)
        {
            List<T> destination = new List<T>();

            foreach (var source in sources)
            {
                destination.AddRange(source);
            }

            return destination;
        }

        /// <summary>
        /// Same flattening, for lists passed as separate arguments.
        /// </summary>
        public static List<T> Combined<T>(params List<T>[] sources)
        {
            List<T> destination = new List<T>();

            foreach (var source in sources)
            {
                destination.AddRange(source);
            }

            return destination;
        }

        /// <summary>
        /// Smallest non-negative Id not in use, e.g. Ids {0,1,3} give 2. Each step rescans the
        /// whole list.
        /// </summary>
        public static int GetUniqueId<T>(this IReadOnlyList<T> source) where T : IGetId
        {
            var newId = 0;
            while (source.Any(x => x.Id == newId))
                newId++;
            return newId;
        }
        
        public static int GetUniqueId<T>(this PolymorphList<T> source) where T : class, IGetId
        {
            var newId = 0;
            while (source.Any(x => x.Id == newId))
                newId++;
            return newId;
        }
        
        /// <summary>
        /// Item with the highest Priority. Because of &gt;=, the last of several equal items wins,
        /// and an empty source gives null.
        /// </summary>
        public static T GetTopPriority<T>(this IEnumerable<T> source) where T : class, IPriority
        {
            // Starting at int.MinValue lets even an item with that priority be picked.
            var prio = int.MinValue;
            T res = default;
            
            foreach (var item in source)
            {
                if (item.Priority >= prio)
                {
                    prio = item.Priority;
                    res = item;
                }
            }
            
            return res;
        }

        /// <summary>
        /// Inserts while keeping the list ordered by PriorityComparer. The list must already be in
        /// that order for BinarySearch to give a valid position.
        /// </summary>
        public static void AddSorted<T>(this List<T> list, T item, bool ascending = true) where T : IPriority
        {
            var index = list.BinarySearch(item, new PriorityComparer<T>(ascending));
            
            // A negative result is the bitwise complement of the insertion index, so -3 means
            // index 2. When an equal priority is found, the item goes in at that item's position.
            if (index < 0) 
                index = ~index;
            
            list.Insert(index, item);
        }
        
        /// <summary>
        /// Flattens all the lists with GetItems and picks the smallest Id unused across every one
        /// of them.
        /// </summary>
        public static int GetUniqueId<T>(this Dictionary<int, List<T>> source) where T : IGetId => source.GetItems().GetUniqueId();
        
        public static List<int> FindALlIndex<T>(this List<T> source, Func<T, bool> match)
        {
            return IntExtensions.Range(source.Count).Where(i => match(source[i])).ToList();
        }
        
         /// <summary>
         /// Index of the first match, or -1 when there is none.
         /// </summary>
         public static int IndexOf<T>(this List<T> source, Func<T, bool> match)
         {
            for (var i = 0; i < source.Count; i++)
            {
                if (match(source[i]))
                    return i;
            }

            return -1;
         }

         /// <summary>
         /// The last n items. An n above the length gives every item, and a negative n gives none;
         /// for length 5 and n 2, the first 3 are skipped.
         /// </summary>
         public static IEnumerable<T> TakeFromEnd<T>(this IEnumerable<T> list, int n)
         {
             var array = list as T[] ?? list.ToArray();

             return n < 0 
                 ? new List<T>() 
                 : array.Skip(Math.Max(0, array.Length - n));
         }

         /// <summary>
         /// Fisher–Yates shuffle on a copied array, so the list itself keeps its order.
         /// </summary>
         public static T[] Shuffle<T>(this IList<T> list)
         {
             T[] newList = new T[list.Count];
             list.CopyTo(newList, 0);

             System.Random rng = new System.Random();
                 
             int n = newList.Length;
             while (n > 1)
             {
                 n--;
                 // Next(n + 1) includes n, so an item may stay in place, which keeps every
                 // ordering equally likely.
                 int k = rng.Next(n + 1);
                 T value = newList[k];
                 newList[k] = newList[n];
                 newList[n] = value;
             }

             return newList;
         }
         
         /// <summary>
         /// Items from start up to, but not including, end. Indexes outside the list throw from the
         /// indexer.
         /// </summary>
         public static List<T> Range<T>(this List<T> list, int start, int end)
         {
             var newList = new List<T>(); 
             for (int i = start; i < end; i++)
                 newList.Add(list[i]);

             return newList;
         }

         /// <summary>
         /// One log entry with each item followed by a newline.
         /// </summary>
         public static void Debug<T>(this IEnumerable<T> list) => UnityEngine.Debug.Log(list.Aggregate("", (sum, t) => sum + t + "\n"));
         /// <summary>
         /// Concatenates the formatted items into one log entry with no separator.
         /// </summary>
         public static void Debug<T>(this IEnumerable<T> list, Func<T, string> ToString) => UnityEngine.Debug.Log(list.Aggregate("", (sum, t) => sum + ToString(t)));

         /// <summary>
         /// Logs a value and hands it on unchanged, so it can be dropped into an expression. Limited
         /// to values, so collections still go to the item-listing overloads above.
         /// </summary>
         public static T Debug<T>(this T value) where T : struct
         {
             UnityEngine.Debug.Log(value);
             return value;
         }

         /// <summary>
         /// Runs action on every item right away, in enumeration order.
         /// </summary>
         public static void ForEach<T>(this IEnumerable<T> ie, Action<T> action)
         {
             foreach (var i in ie)
             {
                 action(i);
             }
         }
         /// <summary>
         /// New dictionary with the same keys and each value cloned through ICloneable. Keys are
         /// not cloned.
         /// </summary>
         public static Dictionary<TKey,TValue> CloneDictionary<TKey, TValue> (this IDictionary<TKey,TValue> argSource) where TValue : ICloneable {
             var result = new Dictionary<TKey,TValue>();
             foreach(var element in argSource) {
                 TKey cloneKey;
                 TValue cloneValue;
                 (cloneKey, cloneValue) = element;
                 result.Add (cloneKey, (TValue) cloneValue.Clone());
             }
             return result;
         }
         
         /// <summary>
         /// Same copying as CloneDictionary, but into a SerializableDictionary.
         /// </summary>
         public static SerializableDictionary<TKey,TValue> CloneSerializedDictionary<TKey, TValue> (this IDictionary<TKey,TValue> argSource) where TValue : ICloneable {
             var result = new SerializableDictionary<TKey,TValue>();
             foreach(var element in argSource) {
                 TKey cloneKey;
                 TValue cloneValue;
                 (cloneKey, cloneValue) = element;
                 result.Add (cloneKey, (TValue) cloneValue.Clone());
             }
             return result;
         }

         /// <summary>
         /// Pushes in enumeration order, so the last value ends on top.
         /// </summary>
         public static void AddRange<T>(this Stack<T> source, IEnumerable<T> values)
         {
             foreach (var value in values)
             {
                 source.Push(value);
             }
         }

         /// <summary>
         /// True for null and for a collection without items.
         /// </summary>
         public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
         {
             // The collection interfaces answer through Count without enumerating. Only other
             // sequences are started, through Any.
             switch (source)
             {
                 case null:
                     return true;
                 case ICollection<T> collection:
                     return collection.Count == 0;
                 case IReadOnlyCollection<T> readOnlyCollection:
                     return readOnlyCollection.Count == 0;
                 default:
                     return !source.Any();
             }
         }

         /// <summary>
         /// A uniformly random item. An empty source throws, like an out-of-range index.
         /// </summary>
         public static T RandomElement<T>(this IEnumerable<T> source)
         {
             // An IList is used as it is; any other sequence is copied once.
             var list = source as IList<T> ?? source.ToList();
             if (list.Count == 0)
                 throw new InvalidOperationException("RandomElement on an empty collection");

             // Unity's integer Range excludes its maximum, so the index is at most Count - 1.
             return list[UnityEngine.Random.Range(0, list.Count)];
         }

         /// <summary>
         /// Like RandomElement, but an empty or null source gives default instead of throwing.
         /// </summary>
         public static T GetRandom<T>(this IEnumerable<T> source)
         {
             if (source == null)
                 return default;

             var list = source as IList<T> ?? source.ToList();
             return list.Count == 0 ? default : list[UnityEngine.Random.Range(0, list.Count)];
         }

         /// <summary>
         /// Tests the items in a random order and returns the first that matches, or default when
         /// none does. The predicate is not called again after the match, so state it captures
         /// belongs to the returned item.
         /// </summary>
         public static T RandomFirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate)
         {
             // Shuffle works on a copy, so the source order is unchanged.
             foreach (var item in (source as IList<T> ?? source.ToList()).Shuffle())
             {
                 if (predicate(item))
                     return item;
             }

             return default;
         }

         /// <summary>
         /// An empty collection yields 0, which is not a valid index.
         /// </summary>
         public static int RandomIndex<T>(this ICollection<T> source) => UnityEngine.Random.Range(0, source.Count);

         /// <summary>
         /// The last item; an empty list throws.
         /// </summary>
         public static T LastOf<T>(this IList<T> source) => source[source.Count - 1];

         public static bool IndexInRange<T>(this IList<T> source, int index) => index >= 0 && index < source.Count;

         /// <summary>
         /// Fisher–Yates shuffle of the list itself, unlike Shuffle, which returns a copy.
         /// </summary>
         public static void ShuffleInPlace<T>(this IList<T> source)
         {
             for (int n = source.Count - 1; n > 0; n--)
             {
                 // The upper bound n + 1 is exclusive, so k spans 0..n.
                 int k = UnityEngine.Random.Range(0, n + 1);
                 (source[n], source[k]) = (source[k], source[n]);
             }
         }

         /// <summary>
         /// Logs the prefix followed by the items, comma-separated, in one line.
         /// </summary>
         public static void DebugCollection<T>(this IEnumerable<T> source, string prefix = "")
         {
             UnityEngine.Debug.Log(prefix + source.CollectionToString());
         }

         /// <summary>
         /// The items in brackets, comma-separated, e.g. "[a, b, c]"; null gives "null".
         /// </summary>
         public static string CollectionToString<T>(this IEnumerable<T> source)
         {
             return source == null ? "null" : "[" + string.Join(", ", source) + "]";
         }

         /// <summary>
         /// -1 when the item is absent, using default equality.
         /// </summary>
         public static int IndexOf<T>(this T[] source, T item) => Array.IndexOf(source, item);

         /// <summary>
         /// Index of the first match, or -1 when none matches.
         /// </summary>
         public static int IndexOf<T>(this T[] source, Func<T, bool> match) => Array.FindIndex(source, item => match(item));

         /// <summary>
         /// A new queue in the same order with every occurrence of oldValue swapped for newValue.
         /// </summary>
         public static Queue<string> Replace(this Queue<string> source, string oldValue, string newValue)
         {
             return new Queue<string>(source.Select(item => item == oldValue ? newValue : item));
         }
    }
}
