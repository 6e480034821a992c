/*
 * Wraps a text component, keeping the raw string and showing whatever TextModule returns for it,
 * which the active text manipulator may scramble. While enabled it listens for the module adding
 * or removing a manipulator and redraws. It unsubscribes on disable, so the module holds no
 * handlers for disabled objects.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.TextSystem
{
    using TMPro;

    public class ManipulatedText : MonoBehaviour, ITextSetter
    {
        [SerializeField] public TextAffectCategory textAffectCategory;
        [SerializeField] public TMP_Text textComponent;
        protected string _text;

        /// <summary>
        /// Returns the raw text last passed to SetText, not what is on screen.
        /// </summary>
        public string Text => _text;

        private void Awake()
        {
        }

        private void OnEnable()
        {
            TextModule module = GameModulesHandler.GameModules.GetModule<TextModule>();
            module.OnTextManipulatorAdded += OnManipulatorAdded;
            module.OnTextManipulatorRemoved += OnManipulatorRemoved;
        }

        private void OnManipulatorAdded()
        {
            UpdateText();
        }

        private void OnManipulatorRemoved()
        {
            UpdateText();
        }

        private void OnDisable()
        {
            TextModule module = GameModulesHandler.GameModules.GetModule<TextModule>();
            module.OnTextManipulatorAdded -= OnManipulatorAdded;
            module.OnTextManipulatorRemoved -= OnManipulatorRemoved;
        }

        public void SetText(string argText)
        {
            // The raw text is stored first, since UpdateText asks the module to transform Text.
            _text = argText;
            UpdateText();
        }

        protected virtual void UpdateText()
        {
            var textModule = GameModulesHandler.GameModules.GetModule<TextModule>();
            textComponent.text = textModule.GetText(this);
        }
    }
}
