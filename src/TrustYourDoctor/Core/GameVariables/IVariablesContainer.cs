/*
 * Gets and sets variables by key; TKey is contravariant.
 */
namespace TrustYourDoctor.Core.GameVariables
{
	public interface IVariablesContainer<in TKey, TValue>
	{
		TValue GetVariable(TKey argKey);
		void SetVariable(TKey argKey, TValue argValue);
	}
}
