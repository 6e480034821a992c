/*
 * Mutable holder, so every owner of one instance reads and writes the same Value.
 */
namespace MiteZa.Extensions
{
    public class Ref<T>
    {
        public T Value;
    }        
}
