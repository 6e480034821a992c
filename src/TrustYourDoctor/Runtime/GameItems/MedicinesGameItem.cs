/*
 * Game item that brings a set of medicine components into the medicines inventory. Placing the
 * item or continuing with it first points each medicine's down focus at the camera's Default focus
 * point, then adds all of them to the inventory. Destroying the item removes them again.
 */
using MiteZa.Core;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;

using UnityEngine;

using TrustYourDoctor.Core.GameItems;

namespace TrustYourDoctor.Runtime.GameItems
{
    public class MedicinesGameItem : GameItem
    {
        [SerializeField] public MedicineComponent[] medicines;

        public override void OnContinue()
        {
            base.OnContinue();
            
            SetFocus();
            
            Singleton<GameInventories>.Instance.medicines.AddMedicines(medicines);
        }

        public override void OnPlaced()
        {
            base.OnPlaced();
            
            SetFocus();
            
            Singleton<GameInventories>.Instance.medicines.AddMedicines(medicines);
        }

        private void OnDestroy()
        {
            // Skips removal when the GameInventories singleton instance evaluates false.
            if (Singleton<GameInventories>.Instance)
            {
                foreach (var medicine in medicines)
                {
                    Singleton<GameInventories>.Instance.medicines.RemoveMedicine(medicine);
                }
            }
        }

        private void SetFocus()
        {
            var cameraFocus = GameModulesHandler.GameModules.GetModule<CameraModule>().
                GetFocusPoint(FixedCamera.FocusPointsType.Default);
            
            foreach (var medicine in medicines)
            {
                // Every medicine needs a MedicineFocusPoint component; otherwise GetComponent
                // returns null and this line throws.
                medicine.GetComponent<MedicineFocusPoint>().downFocusPoint = cameraFocus;
            }
        }
    }
}
