/*
 * Compares IPriority items by Priority: lowest first when ascending, highest first otherwise, by
 * swapping the CompareTo operands.
 */
using System.Collections.Generic;

namespace MibeFen.com.MiteZa.Common.Miscellaneous
{
    public struct PriorityComparer<T> : IComparer<T> where  T: IPriority
    {
        private readonly bool _ascending;
        /// <summary>
        /// A default-constructed struct has _ascending false, so it sorts descending.
        /// </summary>
        public PriorityComparer(bool ascending)
        {
            _ascending = ascending;
        }

        public int Compare(T x, T y)
        {
            if (_ascending)
            { 
                return x.Priority.CompareTo(y.Priority);
            }
            else
            {
                return y.Priority.CompareTo(x.Priority);
            }
        }
    }
}
