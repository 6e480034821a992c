/*
 * Produces a clone of the implementer, typed as T.
 */
namespace MiteZa.Spark.Interfaces
{
	public interface IClone<T>
	{
		T Clone();
	}
}
