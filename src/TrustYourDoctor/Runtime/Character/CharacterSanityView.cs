/*
 * Tracks a saved craziness value for one character and shows a matching skin. Awake keeps the
 * component only when the outside visitor is a patient with this character info. It picks a skin
 * from the saved value and subscribes to medicine use and leaving. Each departure raises craziness
 * by one within 1 to 3. A panacea resets the skin and stores -1, which stops any later growth.
 */
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.GameModules;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Character
{
    public class CharacterSanityView : MonoBehaviour
    {
        [SerializeField]
        private CharacterInfoObject infoObject;

        [SerializeField]
        private CharacterView characterView;

        /// <summary>
        /// Stored in Awake so the later handlers can look up and write this character's save
        /// variables.
        /// </summary>
        private int characterId;

        private void Awake()
        {
            VisitorModule visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            if (!visitorModule.TryGetOutsideProcess(out VisitorProcess process) || process.Visitor is not PatientModel patientModel || patientModel.CharacterInfo != infoObject)
            {
                Destroy(this);
                return;
            }
            characterId = patientModel.CharacterInfo.Id;
            if (!SaveUtils.SaveData.GetModule<CharactersSaveModule>().characterVariables.TryGetVariable(characterId, CharacterVariablesSave.Craziness, out float craziness))
            {
                // With no saved value, the component stays but sets no skin and subscribes to
                // nothing.
                return;
            }
            if (craziness < 0f)
            {
                // A negative value means the panacea was used earlier: the skin is "1" and nothing
                // is subscribed, so the value stays negative.
                SetSkin("1");
                return;
            }
            // The skin name is the number as text; a saved 2 selects skin "2".
            SetSkin(craziness.ToString());
            patientModel.TreatmentModel.OnMedicineUsed += OnMedicineUsed;
            patientModel.OnLeave += OnLeft;
        }

        private void SetSkin(string skin)
        {
            characterView.SetSkin(skin);
        }


        private void SetCraziness(float craziness)
        {
            SaveUtils.SaveData.GetModule<CharactersSaveModule>().characterVariables.SetVariable(characterId, CharacterVariablesSave.Craziness, craziness);
        }

        private void OnLeft()
        {
            SaveUtils.SaveData.GetModule<CharactersSaveModule>().characterVariables.TryGetVariable(characterId, CharacterVariablesSave.Craziness, out float craziness);
            if (craziness < 0f)
            {
                return;
            }
            // Examples: 1 becomes 2, 3 stays 3, and 0 becomes 1.
            craziness = Mathf.Clamp(craziness + 1, 1, 3);
            SetCraziness(craziness);
        }

        private void OnMedicineUsed(Medicine argMedicine)
        {
            if (argMedicine is PanaceaMedicine)
            {
                SetSkin("1");
                // After this, OnLeft sees a negative value and skips, and later visits take the
                // early branch in Awake.
                SetCraziness(-1f);
            }
        }
    }
}
