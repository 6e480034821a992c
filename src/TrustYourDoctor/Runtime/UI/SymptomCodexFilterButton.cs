/*
 * Filter button for one symptom in the codex. A click toggles that symptom in the codex model's
 * filter set, and the label is bold while the symptom is filtered and normal otherwise. The button
 * listens to the model's filter added and removed events, ignores those for other symptoms, and
 * reapplies the current state in SetData. Hovering registers it with the cursor module as an
 * interactable, and leaving cancels that.
 */
using MiteZa.Core.GameCursor;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using TMPro;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.Symptoms;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class SymptomCodexFilterButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IInteractable
    {
        [SerializeField] private Button button;
        [SerializeField] private TMP_Text symptomNameText;
        [field: SerializeField] public InteractionType InteractionType { get; set; }

        private Symptom _symptom;
        
        private void Start()
        {
            var illnessCodex = GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>();
            // Every button receives the events for every symptom; the handlers compare against
            // _symptom to react only to their own.
            illnessCodex.IllnessCodexModel.OnFilterSymptomAdded += OnSymptomAdded;
            illnessCodex.IllnessCodexModel.OnFilterSymptomRemoved += OnSymptomRemoved;

            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            // CanInteract always returns true, so every click toggles the filter.
            if(CanInteract())
                Interact();   
        }

        public void SetData(Symptom argSymptom)
        {
            // The object name and the label use the translation current when SetData runs.
            gameObject.name = argSymptom.SymptomName.GetTranslation();
            _symptom = argSymptom;
            symptomNameText.text = _symptom.SymptomName.GetTranslation();

            // Нужно потому что перелистывается страница, 
            // и выбранный фильтр может потерятся
            if (GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().IllnessCodexModel.filteredSymptoms.Contains(_symptom))
                OnSymptomAdded(_symptom);
            else
                OnSymptomRemoved(_symptom);
        }

        private void OnSymptomRemoved(Symptom argSymptom)
        {
            // Before SetData, _symptom is null, so events for real symptoms leave the style
            // unchanged.
            if (argSymptom == _symptom)
                symptomNameText.fontStyle = FontStyles.Normal;
        }

        private void OnSymptomAdded(Symptom argSymptom)
        {
            if (argSymptom == _symptom)
                symptomNameText.fontStyle = FontStyles.Bold;
        }
        
        public void OnPointerEnter(PointerEventData eventData)
        {
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().AddCursor(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().CancelCursor(this);
        }

        public bool CanInteract()
        {
            return true;
        }

        public void Interact()
        {
            // The label style changes only through the model's added and removed events, not
            // directly here.
            GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().IllnessCodexModel.ToggleFilterSymptom(_symptom);
        }
    }
}
