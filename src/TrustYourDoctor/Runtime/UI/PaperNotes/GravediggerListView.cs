/*
 * Binds the shared ListViewBase behaviour to the gravedigger game module type and adds no members
 * of its own.
 */
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.ListGiver;
using TrustYourDoctor.Core.Symptoms;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI.PaperNotes
{
    public class GravediggerListView : ListViewBase<Core.Gravedigger.GravediggerGameModule>
    {
    }
}
