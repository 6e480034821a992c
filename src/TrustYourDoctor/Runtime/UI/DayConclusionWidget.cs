/*
 * Runs the end-of-day screen. On activation it shows the current day and wires the pay and journal
 * buttons. It asks the patients, expenditures, doctor info and stats blocks to fill themselves,
 * rebuilds the layout over several frames, registers for UI navigation and opens the journal
 * popup. Pressing pay compares coins against the checked expenditure price: when coins are short,
 * the remaining label flashes; otherwise the screen fades and the day conclusion module finalizes
 * the day. Deactivation removes the button listeners and the navigation registration.
 */
using System.Collections;
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using DG.Tweening;
using FMODUnity;
using Evdevel.UI.Animator;
using TMPro;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.UI;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;


namespace TrustYourDoctor.Runtime.UI
{
    public class DayConclusionWidget : Widget, INavigationIntiator
    {
        [Header("Rect Transforms")]
        [SerializeField]
        private RectTransform dayPageRectTransform;
        [SerializeField]
        private RectTransform statsAndExpendituresPageRectTransform;
        
        [Header("UI Blocks")]
        [SerializeField]
        private DailyPatientsBlock dailyPatientsBlock;
        [SerializeField]
        private ExpendituresBlock expendituresBlock;
        [SerializeField]
        private DoctorInfoBlock doctorInfoBlock;
        [SerializeField]
        private DoctorStatsBlock doctorStatsBlock;

        [Header("UI Elements")]
        [SerializeField]
        private LocalizedText dayText;
        [SerializeField]
        private Button payButton;
        [SerializeField]
        private Button openJournalButton;
        
        [SerializeField]
        private TMP_Text remainingText;
        
        [Header("Other")]
        [SerializeField]
        private GameObject raycastBlock;
        
        [SerializeField]
        private Selectable[] selectables;
        
        [SerializeField]
        private EventReference sleepClickSound;

        protected override void OnActivate()
        {
            // The raycast block covers the screen while the show animation plays and is hidden by
            // the animation-end callback. Without an animator, the block is left as it is.
            if (uiAnimator)
            {
                raycastBlock.SetActive(true);
                uiAnimator.onAnimationEnd = () =>
                {
                    raycastBlock.SetActive(false);
                };
            }
            
            int currentDay = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay();
            dayText.SetFormatting(currentDay);
            
            // These listeners are added on each activation and removed in OnDeactivate, so
            // activations and deactivations must pair up or a click would run twice.
            payButton.onClick.AddListener(Sleep);
            openJournalButton.onClick.AddListener(_ShowJournalPopup);
            
            dailyPatientsBlock.SetDailyPatients();
            expendituresBlock.SetExpenditures();
            doctorInfoBlock.SetDoctorInfo();
            doctorStatsBlock.SetDoctorStats();
            
            StartCoroutine(ELayoutRebuild());
            
            GameModulesHandler.GlobalModules.GetModule<InputModule>().UINavigation.RegisterNavigator(this);
            // Opens the journal right away. Show ignores the call if the journal is already open.
            _ShowJournalPopup();
        }
        
        private void _ShowJournalPopup()
        {
            doctorInfoBlock.Show();
        }

        /// <summary>
        /// Three passes 0.1 seconds apart, each rebuilding the day page layout three times: nine
        /// rebuilds over about 0.3 seconds while the freshly filled content settles.
        /// </summary>
        private IEnumerator ELayoutRebuild()
        {
            for (int i = 0; i < 3; i++)
            {
                yield return new WaitForSeconds(0.1f);
                dayPageRectTransform.LayoutRebuildNTimes(3);
            }
        }

        protected override void OnDeactivate()
        { 
            payButton.onClick.RemoveListener(Sleep);
            
            GameModulesHandler.GlobalModules.GetModule<InputModule>().UINavigation.UnregisterNavigator(this);
            
            openJournalButton.onClick.RemoveListener(_ShowJournalPopup);
        }

        /// <summary>
        /// Grows the remaining label to 1.3 times its size and tints it red over 0.2 seconds, then
        /// returns it to normal scale and black over another 0.2 seconds. The color ends black
        /// whatever it was before.
        /// </summary>
        private void _PlaySequence_NotEnoughMoney()
        {
            AudioManager.instance.PlayOneShot(AudioManager.instance.references.insufficientMoney);
            Sequence sequence = DOTween.Sequence();

            sequence.Append(remainingText.rectTransform.DOScale(Vector3.one * 1.3f, 0.2f))
                .Join(remainingText.DOColor(Color.red, 0.2f))
                .Append(remainingText.rectTransform.DOScale(Vector3.one, 0.2f))
                .Join(remainingText.DOColor(Color.black, 0.2f));
        }

        private void Sleep()
        {
            int currency = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCoins();
            // Only a price strictly above the coins blocks sleeping. With 50 coins, a price of 60
            // flashes the label, while a price of 50 proceeds.
            if (GameModulesHandler.GameModules.GetModule<DayConclusionGameModule>().GetCheckedPrice() > currency)
            {
                _PlaySequence_NotEnoughMoney();
            }
            else
            {
                AudioManager.instance.PlayOneShot(sleepClickSound);
                
                // The raycast block stops further clicks, including a second press on pay, during
                // the 1.5 second fade.
                if (raycastBlock)
                    raycastBlock.SetActive(true);
                
                // The day is finalized only through the callback handed to the fade, not directly
                // here.
                ScreenFade.GetWidget().FadeIn(1.5f, FinalizeDayConc);
            }
            return;

            void FinalizeDayConc()
            {
                GameModulesHandler.GameModules.GetModule<DayConclusionGameModule>().FinalizeDayConclusion();
            }
        }

        /// <summary>
        /// Returns the first entry in selectables that is both active and interactable. If there is
        /// none, it starts from the element LastOf returns and follows Unity navigation, preferring
        /// the right neighbour and then the one below. It returns the first active, interactable
        /// element found, or null when the chain ends or after 20 steps.
        /// </summary>
        public Behaviour FirstSelectableObject 
        { 
            get
            {
                if (selectables.IsNullOrEmpty())
                    return null;
                
                var firstActiveSelectable = selectables.FirstOrDefault(s => s.IsActive() && s.IsInteractable());
                if (firstActiveSelectable)
                    return firstActiveSelectable;
                
                var lastObject = selectables.LastOf();
                for (int i = 0; i < 20; i++)
                {
                    var rightSelectable = lastObject.FindSelectableOnRight();
                    if (!rightSelectable)
                        rightSelectable = lastObject.FindSelectableOnDown();
                    if (!rightSelectable)
                        return null;
                    
                    if (rightSelectable.IsActive() && rightSelectable.IsInteractable())
                        return rightSelectable;
                    
                    lastObject = rightSelectable;
                }

                return null;
            }
        }

        public void OnMoveToBack()
        {
            
        }

        public void OnMoveToFront()
        {
            
        }
    }
}
