/*
 * Save module for the do-no-harm mode. It adds nothing of its own and uses the endless-mode fields
 * and logic of EndlessBaseSaveModule unchanged.
 */
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.Countdown;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.Modes;
using UnityEngine;
using UnityEngine.Serialization;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [System.Serializable]
    public class DoNoHarmModeSaveModule : EndlessBaseSaveModule
    {
    }
}
