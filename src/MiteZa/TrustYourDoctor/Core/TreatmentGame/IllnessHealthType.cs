/*
 * Two illness health categories: Vital and Digestive.
 */
namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
	public enum IllnessHealthType
	{
		Vital,
		Digestive,
	}
}
