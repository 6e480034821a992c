/*
 * Sets up a magnified view of a body part. It tints the background dark grey when the lighting
 * module's communal state is off, and white when it is on. Then it activates each symptom
 * container whose symptom matches one of the given symptoms, and hides the background for any
 * activated container that asks for it.
 */
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Runtime.Symptoms;
using UnityEngine;
using UnityEngine.UI;
using GameModulesHandler = MiteZa.GameModules.GameModulesHandler;

namespace TrustYourDoctor.Runtime.Minigames.Magnifier
{
    public class MagnifiedBodyPart : MonoBehaviour
    {
        [SerializeField] private GameObject background;
        [SerializeField] private MagnifiedSymptomContainer[] symptomContainers;

        public void Initiate(TreatmentModel treatmentModel, MagnifiedViewSymptom[] symptoms)
        {
            var lighting = GameModulesHandler.GameModules.GetModule<LightingGameModule>();
            if (!lighting.GetCommunalState)
            {
                background.GetComponent<Image>().color = new Color(0.1f, 0.1f, 0.1f);
            }
            else
            {
                background.GetComponent<Image>().color = Color.white;
            }

            // A score of 3 or more, or the light being off, leaves every container untouched, so
            // only the tint applies.
            if (treatmentModel.TreatmentScore >= 3 || !lighting.GetCommunalState)
                return;

            foreach (var s in symptoms)
            {
                // Each requested symptom is checked against every container, so one symptom can
                // activate several containers.
                foreach (var container in symptomContainers)
                {
                    if (container.symptom == s)
                    {
                        container.Activate();
                        if (container.hidesBackground)
                        {
                            background.SetActive(false);
                        }
                    }
                }
            }
        }
    }
}
