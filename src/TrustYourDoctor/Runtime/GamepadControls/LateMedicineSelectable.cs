/*
 * Variant of MedicineSelectable that looks up its medicine focus point when a medicines item
 * arrives at an item point, instead of taking it from the inspector.
 */
using MiteZa.Extensions;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Runtime.GameItems;
using UnityEngine;

namespace TrustYourDoctor.Runtime.GamepadControls
{
    public class LateMedicineSelectable : MedicineSelectable
    {
        [Header("Wait")]
        [SerializeField]
        private GameItemPoint itemPoint;
        [SerializeField] 
        private int medicineIndex;

        /// <summary>
        /// itemPoint is required here, because subscribing has no null check.
        /// </summary>
        private void Awake()
        {
            itemPoint.OnItemChanged += OnItemChanged;
        }

        private void OnItemChanged(GameItem argItem)
        {
            // Example: with medicineIndex 2 and three medicines, entry 2 supplies the focus point.
            // With only two medicines the index is out of range, and medicine keeps its previous
            // value.
            if (argItem is MedicinesGameItem medicinesGameItem)
            {
                if (medicinesGameItem.medicines.IndexInRange(medicineIndex))
                {
                    medicine = medicinesGameItem.medicines[medicineIndex].GetComponent<MedicineFocusPoint>();
                }
            }
            else
            {
                medicine = null;
            }
        }
    }
}
