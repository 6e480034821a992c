/*
 * Persists the arrival timestamps used for the five-patients-in-two-minutes streak. New starts the
 * list empty, so the processor can append without a null check.
 */
using MiteZa.SaveSystem;
using System;
using System.Collections.Generic;
using TrustYourDoctor.Runtime.Achievements;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Achievements
{
    [System.Serializable]
    public class TimeRushAchievementSave : SaveModule
    {
        public List<float> patientsArriveTime;
        public override void New()
        {
            base.New();
            patientsArriveTime = new List<float>();
        }
    }
}
