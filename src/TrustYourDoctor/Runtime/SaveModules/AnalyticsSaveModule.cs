/*
 * Save data for analytics: a list of strings in usedAnalytics and a flag set once an ending is
 * reached. New resets both. Continue only recreates the list when a loaded save lacks it, and
 * keeps the flag as loaded.
 */
using MiteZa.SaveSystem;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [System.Serializable]
    public class AnalyticsSaveModule : SaveModule
    {
        [SerializeField] public List<string> usedAnalytics;

        [SerializeField] bool finishedGameOnce;

        public bool FinishedGameOnce => finishedGameOnce;

        public void ReachedAnEnding()
        {
            finishedGameOnce = true;
        }

        public override void New()
        {
            base.New();
            usedAnalytics = new List<string>();
            finishedGameOnce = false;
        }
        public override void Continue()
        {
            base.Continue();
            if (usedAnalytics == null)
            {
                usedAnalytics = new List<string>();
            }
        }
    }
}
