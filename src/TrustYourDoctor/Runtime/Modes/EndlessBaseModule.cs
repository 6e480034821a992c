/*
 * Shared scoring for endless modes: Start restores the score and patient count from save data,
 * then each departing patient adds a clamped score, plays a sound and raises both change events.
 */
using System;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Modes
{
    public class EndlessBaseModule : GameModule
    {
        private int score;
        private int totalPatients;
        
        public int Score => score;
        public int TotalPatients => totalPatients;
        
        public event Action<float> OnScoreChanged;
        public event Action<int> OnTotalPatientsChanged;

        public override void Start()
        {
            var saveModule = SaveUtils.SaveData.GetModule<EndlessBaseSaveModule>();
            score = saveModule.Score;
            totalPatients = saveModule.PatientCount;
            GameModulesHandler.GameModules.GetModule<EventGameModule>().VisitorEventBus.VisitorLeft += OnVisitorLeft;
        }
        
        protected virtual void OnVisitorLeft(IVisitor visitor)
        {
            if (visitor is not PatientModel pm)
            {
                return;
            }

            var pmscore = CalculateScore(pm);
            score += pmscore;
            AudioManager.instance.PlayOneShot(AudioManager.instance.references.endlessXpIncrease, default(Vector3));

            // Only patients reach this, so other visitors change neither the score nor the count.
            totalPatients++;
            
            // The int score is passed to an Action<float>, so listeners receive it as a float.
            OnScoreChanged?.Invoke(score);
            OnTotalPatientsChanged?.Invoke(totalPatients);
        }

        protected virtual int CalculateScore(PatientModel patientModel)
        {
            // Clamps the treatment score to 0..3, then truncates: 2.7 gives 2, -1 gives 0, 5 gives
            // 3.
            return (int)Mathf.Clamp(patientModel.TreatmentModel.TreatmentScore, 0f, 3f);
        }
    }
}
