/*
 * Declares an empty UI widget type that derives from Widget and adds no fields or behaviour of its
 * own.
 */
using MiteZa.Core.UI;
using MiteZa.Extensions;
using TrustYourDoctor.Core;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.GameConditions;
using UnityEngine;
using Spine.Unity;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Runtime.Pet;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.CodexPlugIns
{
    public class PlugInPageWidget : Widget
    {}
}
