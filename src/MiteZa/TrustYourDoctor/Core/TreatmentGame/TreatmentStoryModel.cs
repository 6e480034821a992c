using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
	public class TreatmentStoryModel
	{
		private readonly List<TreatmentSlot> _slots = new List<TreatmentSlot>();
		private readonly int _capacity;

		/// <summary>
		/// Throws if no capacity entry exists for this difficulty.
		/// </summary>
		public TreatmentStoryModel(Difficulty argMaxDifficulty)
		{
			TreatmentModule treatmentModule = GameModulesHandler.GameModules.GetModule<TreatmentModule>();
			_capacity = treatmentModule.TreatmentParameters.treatmentCapacityByDifficulty.First(x => x.difficulty == argMaxDifficulty).medicinesCount;
		}

		public IReadOnlyList<TreatmentSlot> Slots => _slots;
		
		/// <summary>
		/// Slots are never removed, so the capacity is the total number of medicines for the whole
		/// treatment.
		/// </summary>
		public bool HasFreeSlots()
		{
			return _slots.Count < _capacity;
		}

		public void AddTreatmentSlot(Medicine argMedicine, TreatmentModel model, float argScoreDelta, bool argUsedByPatient)
		{
			_slots.Add(new TreatmentSlot(argMedicine, argScoreDelta, model.TreatmentScore, argUsedByPatient));
		}
	}
}
