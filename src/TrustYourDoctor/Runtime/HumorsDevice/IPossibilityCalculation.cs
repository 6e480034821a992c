/*
 * Pairs a per-TreatmentSlot test with a calculation of PossibleHumor entries for that slot.
 */
using System.Collections.Generic;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using UnityEngine;

namespace TrustYourDoctor.Runtime.HumorsDevice {
    public interface IPossibilityCalculation {
        bool MustCalculate(TreatmentSlot argTreatment);
        /// <summary>
        /// The list is passed by ref, so an implementation may replace the list itself as well as
        /// change its contents.
        /// </summary>
        void CalculatePossibleHumors(TreatmentSlot argTreatment, ref List<PossibleHumor> possibleHumors);
    }
}
