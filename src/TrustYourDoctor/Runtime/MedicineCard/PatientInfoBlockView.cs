/*
 * Fills the patient block of the card from a CharacterInfoObject: localized name and gender, age,
 * profile picture and allergy list. SetCharacter stores the object and draws every field. While
 * the component is enabled it listens for language updates and redraws only the allergy text,
 * which comes from the allergy container's ToString.
 */
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using TrustYourDoctor.Character;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace TrustYourDoctor.Runtime.MedicineCard
{
    public class PatientInfoBlockView : MonoBehaviour
    {
        [Header("UI")]
        [SerializeField] private Image characterImage;
        [SerializeField] private LocalizedText nameText;
        [SerializeField] private LocalizedText genderText;
        [SerializeField] private TMP_Text ageText;
        [SerializeField] private TMP_Text allergiesText;

        private CharacterInfoObject _characterInfoObject;

        public Image CharacterImage => characterImage;

        private void OnEnable()
        {
            GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().OnLanguageUpdated += OnLanguageChanged;
        }

        private void OnDisable()
        {
            if (GameModulesHandler.GlobalModules.TryGetModule<LocalizationModule>(out LocalizationModule argM))
            {
                argM.OnLanguageUpdated -= OnLanguageChanged;
            }
        }

        public void SetCharacter(CharacterInfoObject argCharacterInfo)
        {
            _characterInfoObject = argCharacterInfo;
            UpdateUI();
        }

        private void UpdateUI()
        {
            nameText.SetField(_characterInfoObject.characterName);
            genderText.SetKey($"Gender/{_characterInfoObject.characterGender}");
            ageText.text = _characterInfoObject.characterAge.ToString();
            // Unity's object-to-bool conversion hides the picture object when the character has no
            // profile sprite.
            characterImage.gameObject.SetActive(_characterInfoObject.characterProfilePicture);

            characterImage.sprite = _characterInfoObject.characterProfilePicture;

            UpdateAllergy();
        }

        private void UpdateAllergy()
        {
            allergiesText.text = _characterInfoObject.allergyContainer.ToString();
        }

        private void OnLanguageChanged()
        {
            UpdateAllergy();
        }
    }
}
