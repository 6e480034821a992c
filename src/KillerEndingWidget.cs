/*
 * Plays the configured FMOD sound at the camera's position when the widget's context is set, and
 * on destroy removes that sound from the transition manager if the audio manager still exists.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using FMODUnity;
using UnityEngine;
using UnityEngine.Playables;

public class KillerEndingWidget : Widget
{
    [SerializeField] private EventReference animSound;
    protected override void OnContextSet()
    {
        AudioManager.instance.TransitionManager.GetSound(animSound).Play(GameModulesHandler.GameModules.GetModule<CameraModule>().Camera.transform.position);
    }

    private void OnDestroy()
    {
        if (AudioManager.instance)
        {
            AudioManager.instance.TransitionManager.RemoveSound(animSound);
        }
    }
}
