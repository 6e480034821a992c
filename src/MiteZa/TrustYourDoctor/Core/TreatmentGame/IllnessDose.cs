/*
 * Illness dose levels; CureDose is an alias equal to Low.
 */
namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
	public enum IllnessDose
	{
		Low,
		High,
		CureDose = Low,
	}
}
