/*
 * Static shortcuts that switch the visitor of the current inside process between naked, clothed,
 * silhouette and back-silhouette views. Each one asks VisitorModule for the inside process,
 * returns without doing anything when there is none, and otherwise passes the state to the visitor
 * as a CharacterModel.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

public static class CharacterUtility
{
    public static void SetCharacterNaked() => SetCharacterVisibility(CharacterView.VisibilityState.Naked);
    public static void SetCharacterClothed() => SetCharacterVisibility(CharacterView.VisibilityState.Character);
    public static void SetCharacterSilhouette() => SetCharacterVisibility(CharacterView.VisibilityState.Silhouette);
    public static void SetCharacterBackSilhouette() => SetCharacterVisibility(CharacterView.VisibilityState.BackSilhouette);

    private static void SetCharacterVisibility(CharacterView.VisibilityState state)
    {
        if (!GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out VisitorProcess process))
            return;

        (process.Visitor as CharacterModel).SetVisibilityState(state);
    }
}
