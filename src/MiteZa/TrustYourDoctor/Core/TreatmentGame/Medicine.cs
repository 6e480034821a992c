/*
 * Models the medicine kinds a treatment can use and how each one scores against the patient's
 * illness. Each concrete kind overrides scoring, a key, equality and conversion to a save-data
 * object. Main medicines score by the distance between category-and-value positions on a ring.
 * Color and parity medicines score by a correct/wrong pair. Most kinds return 1000 when the
 * illness accepts any medicine. Tuning values are read from the TreatmentModule's parameters at
 * scoring time.
 */
using System;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;
using Evdevel.Extensions;
using UnityEngine.Serialization;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
	[Serializable]
	public abstract class Medicine
	{
		public abstract float GetTreatmentScore(TreatmentModel argTreatmentModel);
		public abstract string Key { get; }
		public abstract MedicineSaveData Serialize();
		public abstract bool MedicineEquals(Medicine other);
		/// <summary>
		/// Null unless a subclass supplies values. Main and panacea medicines return their value as
		/// the single element.
		/// </summary>
		public virtual object[] FormattingValue => default;
		public virtual void Debug()
		{
			UnityEngine.Debug.Log($"{GetType()}");
		}

		/// <summary>
		/// Defaults to 1. Main, cult and panacea medicines return their value instead.
		/// </summary>
		public virtual int Amount => 1;
	}

	[Serializable]
	public sealed class MainMedicine : Medicine
	{
		public override object[] FormattingValue => new object[] { value };
		public IllnessCategory illnessCategory;
		public int value;
		public MainMedicine() { }
		public MainMedicine(IllnessCategory argIllnessCategory) { illnessCategory = argIllnessCategory; value = 0;}
		public MainMedicine(IllnessCategory argIllnessCategory, int argValue) { illnessCategory = argIllnessCategory; value = argValue; }

		/// <summary>
		/// Values above 5 count as high dose. Values of 5 and below, including the 0 set by the
		/// one-argument constructor, count as low.
		/// </summary>
		public IllnessDose DoseType => value > 5 ? IllnessDose.High : IllnessDose.Low;

		public override float GetTreatmentScore(TreatmentModel argTreatmentModel)
		{
			// An illness that accepts any medicine returns 1000 without consulting the treatment
			// parameters.
			if(argTreatmentModel.Illness.canUseAnyMedicine)
				return 1000f;
			
			TreatmentParameter treatmentParameters = GameModulesHandler.GameModules.GetModule<TreatmentModule>().TreatmentParameters;
			
			// Medicines lie on a ring where each category takes maxSymptomValue consecutive slots.
			// So the ring size is the category count times that value, for example 3 categories of
			// 10 give 30.
			int allMedicinesCount = treatmentParameters.maxSymptomValue * treatmentParameters.medicineCategories.Length;
			// The illness position on that ring. For example, maxSymptomValue 10, category Id 2
			// and value 3 give slot 23.
			int illnessResult = argTreatmentModel.Illness.Category.Id * treatmentParameters.maxSymptomValue + argTreatmentModel.Illness.Value;
					
			int medicineResult = illnessCategory.Id * treatmentParameters.maxSymptomValue + value;
			
			// The ring size is passed along with both positions, so the distance is measured on
			// the ring rather than on a straight line.
			int result = Evdevel.Extensions.NumericExtensions.CircleNumericDistance(medicineResult, illnessResult, allMedicinesCount);
					
			float score = 0f;
			
			// The first band whose half-open range, min inclusive and max exclusive, contains the
			// distance sets the score. A distance outside every band leaves the score at 0.
			foreach (LiquidMedicineScore medScore in treatmentParameters.mainMedicineScores)
			{
				if (result >= medScore.minValueDistance && result < medScore.maxValueDistance)
				{
					score = medScore.score;
					break;
				}
			}

			return score;
		}

		/// <summary>
		/// Builds a slash-separated key from the category name only. The dose value is not part of
		/// it.
		/// </summary>
		public override string ToString()
		{
			return "MedicalCard/Medicine/" + illnessCategory.name;
		}
		
		public string ToStringNoDose()
		{
			return "Medicine/" + illnessCategory.name;
		}
		
		public override void Debug()
		{
			UnityEngine.Debug.Log($"Main Medicine: {illnessCategory} {value}");
		}

		/// <summary>
		/// The key is the category name alone, so same-category medicines with different values
		/// share a key. MedicineEquals also compares the value.
		/// </summary>
		public override string Key => illnessCategory.name;
		public override int Amount => value;

		/// <summary>
		/// The category is saved by its Id. Loading looks the category up again by that Id.
		/// </summary>
		public override MedicineSaveData Serialize()
		{
			return new MainMedicineSaveData()
			{
				value = value,
				category = illnessCategory.Id
			};
		}

		public override bool MedicineEquals(Medicine other)
		{
			return other is MainMedicine main && main.illnessCategory == illnessCategory && main.value == value;
		}
	}
	
	[Serializable]
	public sealed class ColorMedicine : Medicine
	{
		/// <summary>
		/// FormerlySerializedAs lets data saved under the old field name load into healthType.
		/// </summary>
		[FormerlySerializedAs("color")] public IllnessHealthType healthType;
		public ColorMedicine() { }
		public ColorMedicine(IllnessHealthType argHealthType) { healthType = argHealthType; }

		public override float GetTreatmentScore(TreatmentModel argTreatmentModel)
		{
			if(argTreatmentModel.Illness.canUseAnyMedicine)
				return 1000f;
			
			TreatmentParameter treatmentParameters = GameModulesHandler.GameModules.GetModule<TreatmentModule>().TreatmentParameters;
			
			// Any mismatch of health type gets colorWrongScore. Only an exact match gets
			// colorCorrectScore.
			if(argTreatmentModel.Illness.HealthType != healthType)
				return treatmentParameters.colorWrongScore;
				
			return treatmentParameters.colorCorrectScore;
		}

		public override string Key => healthType.ToString();

		public override string ToString()
		{
			return $"MedicalCard/Medicine/{healthType}";
		}

		public override MedicineSaveData Serialize()
		{
			return new ColorMedicineSaveData()
			{
				healthType = healthType,
			};
		}

		public override bool MedicineEquals(Medicine other)
		{
			return other is ColorMedicine color && color.healthType == healthType;
		}
	}
	
	[Serializable]
	public sealed class ParityMedicine : Medicine
	{
		/// <summary>
		/// FormerlySerializedAs lets data saved under the old field name load into dose.
		/// </summary>
		[FormerlySerializedAs("parity")] public IllnessDose dose;
		public ParityMedicine() { }
		public ParityMedicine(IllnessDose argDose) { dose = argDose; }

		public override float GetTreatmentScore(TreatmentModel argTreatmentModel)
		{
			if(argTreatmentModel.Illness.canUseAnyMedicine)
				return 1000f;
			
			TreatmentParameter treatmentParameters = GameModulesHandler.GameModules.GetModule<TreatmentModule>().TreatmentParameters;
			
			// Compares this medicine's dose with the illness's dose. A match gets
			// parityCorrectScore, anything else parityWrongScore.
			if(dose != argTreatmentModel.Illness.Dose)
				return treatmentParameters.parityWrongScore;

			return treatmentParameters.parityCorrectScore;
		}

		public override string Key => dose.ToString();

		public override string ToString()
		{
			return $"MedicalCard/Medicine/{dose}";
		}

		public override MedicineSaveData Serialize()
		{
			return new ParityMedicineSaveData()
			{
				dose = dose
			};
		}

		public override bool MedicineEquals(Medicine other)
		{
			return other is ParityMedicine parity && parity.dose == dose;
		}
	}

	[Serializable]
	public sealed class CultMedicine : Medicine
	{
		public int value;

		public CultMedicine() { }
		public CultMedicine(int argValue) { value = argValue; }
		public override string ToString() => "Medicine/Cult";
		public override float GetTreatmentScore(TreatmentModel argTreatmentModel)
		{
			// Does not check canUseAnyMedicine. For female patients it returns 3 minus the current
			// TreatmentScore, for example 1.2 gives 1.8. For anyone else it returns 0.
			if(argTreatmentModel.patientModel.CharacterInfo.characterGender == Gender.Female)
				return 3f - argTreatmentModel.TreatmentScore;
			return 0f;
		}
		
		public override string Key => "Cult Medicine";
		public override int Amount => value;
		public override MedicineSaveData Serialize()
		{
			return new CultMedicineSaveData()
			{
				value = value,
			};
		}

		public override bool MedicineEquals(Medicine other)
		{
			return other is CultMedicine cultMedicine && cultMedicine.value == value;
		}
	}

	[Serializable]
	public sealed class PanaceaMedicine : Medicine
	{
		public int value;
		public override object[] FormattingValue => new object[] { value };
		public PanaceaMedicine() { }
		public PanaceaMedicine(int argValue) { value = argValue; }
		public override float GetTreatmentScore(TreatmentModel argTreatmentModel)
		{
			// Always returns 1000, whatever the illness or patient.
			return 1000f;
		}
	
		public override string Key => "Panacea";
		public override string ToString()
		{
			return $"MedicalCard/Medicine/Panacea";
		}
		
		/// <summary>
		/// Amount, key equality and saving all rest on value alone.
		/// </summary>
		public override int Amount => value;
		public override MedicineSaveData Serialize()
		{
			return new PanaceaMedicineSaveData()
			{
				value = value,
			};
		}

		public override bool MedicineEquals(Medicine other)
		{
			return other is PanaceaMedicine panacea && panacea.value == value;
		}
	}

}
