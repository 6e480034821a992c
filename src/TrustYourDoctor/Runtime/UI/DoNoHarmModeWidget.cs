/*
 * Declares a widget type that adds nothing to Widget, so all of its behavior comes from the base
 * class.
 */
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TMPro;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.Modes;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class DoNoHarmModeWidget : Widget
    {
        
    }
}
