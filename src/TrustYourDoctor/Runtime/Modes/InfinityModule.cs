/*
 * Endless mode that adds a float point balance on top of base scoring; the balance is restored
 * from its own save module after base Start runs and is shown in its own UI.
 */
using System;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Modes
{
    public class InfinityModule : EndlessBaseModule
    {
        public event Action<float, float> OnPointChange; //currentPoints, delta
        private float points;

        public float CurrentPoints => points;

        public override void Start()
        {
            base.Start();
            
            points = SaveUtils.SaveData.GetModule<InfinityModeSaveModule>().CurrentPoints;
            
            GameModulesHandler.GlobalModules.GetModule<UIModule>().ShowWidget("InfinityUI");
        }

        public void ChangePoints(float argChange)
        {
            // No bounds apply: from 10, ChangePoints(-2.5) leaves 7.5 and raises (7.5, -2.5).
            points += argChange;
            OnPointChange?.Invoke(points, argChange);
        }
    }
}
