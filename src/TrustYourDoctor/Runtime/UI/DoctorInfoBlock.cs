/*
 * Journal popup for the day conclusion screen. SetDoctorInfo fills in the day number, the doctor
 * name from the player save, and an optional happened-stuff text from the day conclusion module,
 * then rebinds the close button. Show and Hide are guarded by isActive. Show turns the object on,
 * registers for UI navigation and plays "Show". Hide plays "Hide", and only when that animation
 * ends does OnHide unregister and turn the object off.
 */
using MiteZa.Core.UI;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using FMODUnity;
using Evdevel.UI.Animator;
using TMPro;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.UI;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class DoctorInfoBlock : MonoBehaviour, INavigationIntiator
    {
        [SerializeField]
        private TMP_Text doctorName;
        [SerializeField]
        private LocalizedText stuffHappenedText;
        [SerializeField]
        private LocalizedText journalDayText;
        
        [SerializeField]
        private UIAnimator animator;
        [SerializeField]
        private Button closeButton;
        
        /// <summary>
        /// Flipped at the start of Show and Hide, before the animations finish, so the guards track
        /// the requested state rather than the visible one.
        /// </summary>
        private bool isActive = false;
        
        public void SetDoctorInfo()
        {
            int currentDay = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay();
            journalDayText.SetFormatting(currentDay);
            
            PlayerSaveModule playerSaveModule = SaveUtils.SaveData.GetModule<PlayerSaveModule>();
            doctorName.text = playerSaveModule.doctorName;
            
            DayConclusionGameModule dayConclsGameModule = GameModulesHandler.GameModules.GetModule<DayConclusionGameModule>();
            // The text stays hidden unless the module reports something that happened.
            stuffHappenedText.gameObject.SetActive(false);
            if (dayConclsGameModule.TryGetHappenedStuff(out var stuff))
            {
                stuffHappenedText.gameObject.SetActive(true);
                stuffHappenedText.SetField(stuff.localizedField);
            }
          
            // Clearing first means repeated calls leave exactly one Close listener. It also
            // removes any listener set on the button in the inspector.
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(Close);
        }

        private void Close()
        {
            Hide();
        }
        
        public void Show()
        {
            if (isActive) return;
            
            isActive = true;
            gameObject.SetActive(true);
            
            GameModulesHandler.GlobalModules.GetModule<InputModule>().UINavigation.RegisterNavigator(this);
            // Clearing the callback stops an OnHide set by an earlier Hide from staying attached
            // to the animator when Show follows quickly.
            animator.onAnimationEnd = null;
            animator.Play("Show");
        }
            
        public void Hide()
        {
            if (!isActive) return;

            isActive = false;
            animator.onAnimationEnd = OnHide;
            animator.Play("Hide");
        }

        private void OnHide()
        {
            GameModulesHandler.GlobalModules.GetModule<InputModule>().UINavigation.UnregisterNavigator(this);
            gameObject.SetActive(false);
        }
        
        /// <summary>
        /// UI navigation starts on the close button.
        /// </summary>
        public Behaviour FirstSelectableObject => closeButton;

        public void OnMoveToBack()
        {
            
        }

        public void OnMoveToFront()
        {
            
        }
    }
}
