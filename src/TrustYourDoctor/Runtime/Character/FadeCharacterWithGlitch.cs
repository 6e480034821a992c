/*
 * Fades a character out once, together with a possession glitch. StartFade starts the coroutine
 * only if it has not started before, since the fade flag is never cleared. When the glitch starts,
 * the coroutine waits 1.2 s before fading. Either way the medicine card hides, the character fades
 * over two seconds, then the glitch is cut and the character object destroyed.
 */
using DG.Tweening;
using MiteZa.Core;
using MiteZa.GameModules;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Possession;
using TrustYourDoctor.Runtime.MedicineCard;
using System.Collections;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Character
{
    public class FadeCharacterWithGlitch : MonoBehaviour
    {
        [SerializeField]
        private CharacterView characterView;

        private bool fade;

        public void StartFade()
        {
            if (!fade)
            {
                StartCoroutine(E_Fade());
            }
        }

        private IEnumerator E_Fade()
        {
            fade = true;
            if (!GameModulesHandler.GameModules.GetModule<PossessionModule>().StartGlitch())
            {
                Debug.LogError("Failed glitch with vanish");
                yield return E_GlitchNotInvolved();
                yield break;
            }
            yield return new WaitForSeconds(1.2f);
            yield return E_GlitchNotInvolved();
        }

        private IEnumerator E_GlitchNotInvolved()
        {
            Singleton<MedicineCardView>.Instance.Hide();
            // WaitForCompletion keeps the coroutine waiting until the tween ends, so it finishes
            // after the completion callback has cut the glitch and destroyed the object.
            yield return characterView.FadeOut(2f).OnComplete(() =>
            {
                GameModulesHandler.GameModules.GetModule<PossessionModule>().CutGlitch();
                Destroy(characterView.gameObject);
            }).WaitForCompletion();
        }
    }
}
