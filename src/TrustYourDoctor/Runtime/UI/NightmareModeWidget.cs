/*
 * A widget with no behaviour of its own beyond the Widget base class.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.Modes;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI
{
    public class NightmareModeWidget : Widget
    {
    }
}
