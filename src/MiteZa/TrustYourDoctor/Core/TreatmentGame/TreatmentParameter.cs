/*
 * An asset holding the treatment tuning tables: the symptom value range, medicine score bands,
 * parity and color scores, categories, per-difficulty value ranges and slot counts, and money
 * rewards by score.
 */
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
	[CreateAssetMenu(fileName = "New TreatmentParameter", menuName = "TrustYourDoctor/Treatment/Treatment Parameter")]
	public class TreatmentParameter : ScriptableObject
	{
		public int maxSymptomValue;
		
		[Header("Main Medicine")]
		public LiquidMedicineScore[] mainMedicineScores;
		public LiquidMedicineScore[] panaceaMedicineScores;

		[Header("Parity")]
		public float parityWrongScore;
		public float parityCorrectScore;
		
		[Header("Color")]
		public float colorWrongScore;
		public float colorCorrectScore;

		/// <summary>
		/// Returns the first reward whose band contains the score, excluding the lower bound and
		/// including the upper one; with bands (-3,0] and (0,3], 0 falls in the first band. A score
		/// equal to the lowest band's minScore matches nothing.
		/// </summary>
		public bool TryGetReward(float argScore, out TreatmentReward outReward)
		{
			outReward = null;
			foreach (TreatmentReward reward in rewards)
			{
				if (argScore <= reward.minScore || argScore > reward.maxScore)
				{
					continue;
				}

				outReward = reward;
				break;
			}

			return outReward != null;
		}

		[Header("Main Info")]
		public IllnessCategory[] medicineCategories = new IllnessCategory[4];
		public ValueByDifficulty[] valuesByDifficulty = new ValueByDifficulty[0];
		public TreatmentCapacityByDifficulty[] treatmentCapacityByDifficulty = new TreatmentCapacityByDifficulty[0];
		
		[Header("Rewards")]
		public TreatmentReward[] rewards = new TreatmentReward[0];
	}

	[System.Serializable]
	public class TreatmentReward
	{
		public float minScore;
		public float maxScore;

		public int minMoneyReward;
		public int maxMoneyReward;
	}

	[System.Serializable]
	public class LiquidMedicineScore
	{
		/// <summary>
		/// A distance range from the illness value, used when generating self-medication, together
		/// with the score that band gives.
		/// </summary>
		public int minValueDistance;
		public int maxValueDistance;
		
		public float score;
	}

	[System.Serializable]
	public class ValueByDifficulty
	{
		[UnityEngine.Serialization.FormerlySerializedAs("argDifficulty")] public Difficulty difficulty;
		public int min;
		public int max;
	}

	[System.Serializable]
	public class TreatmentCapacityByDifficulty
	{
		public Difficulty difficulty;
		public int medicinesCount;
	}
}
