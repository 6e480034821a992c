/*
 * Coroutine that shows a totem's dialogue entries one by one in the TotemSubtitles widget. For
 * each entry it sets the localization key, raises the totem's Speak animator flag, plays its
 * speaking sound and waits a time based on message length, or less if the player skips. Skipping
 * stops the sound and the pending Speak reset, then sets skipSource. After the last entry the
 * widget is hidden and the Speak flag cleared.
 */
using System.Collections;
using FMOD.Studio;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Core.Utilities;
using MiteZa.Extensions;
using TrustYourDoctor.Core.Settings;
using UnityEngine;
using MiteZa.Core;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;

public class TotemSpeaker
{
    public IEnumerator E_Speak(DialogueEntry[] entries, Totem totem)
    {
        var module = GameModulesHandler.GlobalModules.GetModule<UIModule>();
        
        bool animatorExists = totem.TryGetComponent(out Animator animator);
        
        module.ShowWidgetAtOnce("TotemSubtitles");
        module.GetWidget("TotemSubtitles", out TutorialTextWidget textWidget);
        
        EventInstance? playedSound = null;
        Coroutine animCancellationRoutine = null;
        // Shared by the skip handler and the wait; it is set back to false before each entry.
        var skipSource= new ReactiveField<bool>(false);
        
        void OnSkipped()
        {
            if (playedSound.HasValue) playedSound.Value.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            if (animCancellationRoutine != null)
            {
                Singleton<GameModuleManager>.Instance.StopCoroutine(animCancellationRoutine);
                animCancellationRoutine = null;
            }

            skipSource.Value = true;
        }

        float GetDialogAndStartAnim(DialogueEntry entry)
        {
            // One second per 15 characters, kept within 4–20 s: 30 characters give 2, raised to 4;
            // 450 give 30, cut to 20.
            float messageDisplayTime = Mathf.Clamp(entry.GetMessage().Length / 15f, 4f, 20f);
               
            if (animatorExists)
            {
                animator.SetBool("Speak", true);
                // The Speak flag is cleared after 2 s by a routine on the GameModuleManager
                // singleton, which OnSkipped can stop.
                if(messageDisplayTime>2) animCancellationRoutine = Singleton<GameModuleManager>.Instance.DoAfterTime(2.0f, () => animator.SetBool("Speak", false));
            }

            playedSound = AudioManager.instance.PlayOneShot(totem.speakSound, totem.transform.position);
            return messageDisplayTime;
        }

        for (int index = 0; index < entries.Length; index++)
        {
            var entry = entries[index];
            textWidget.ContextObject = new LocalizedField() {key = entry.LocalizationKey};
            skipSource.Value = false;
            
            float waitTime=GetDialogAndStartAnim(entry);
            if (waitTime>0f)
            {
                // The skip handler is registered again for each entry.
                textWidget.SetSkippable(OnSkipped);
                // skipSource is passed along with the timer so that OnSkipped, by setting it true,
                // can end the wait early.
                yield return new InterruptableAwaiter(Singleton<GameModuleManager>.Instance, skipSource, new WaitForSeconds(waitTime));
            }
        }
        module.HideWidget("TotemSubtitles");
        if (animatorExists) animator.SetBool("Speak", false);
    }
}
