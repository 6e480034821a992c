/*
 * Displays the illness codex as a book with a left and a right paper, both spawned from a prefab.
 * A presenter built on the codex module's model drives it by calling OnPageChanged with a pair of
 * page numbers. The first call spawns both papers directly. Later calls set a target and run a
 * coroutine that turns one spread at a time, spawning a new paper at each step and swapping it in
 * when the old paper's turn animation ends. Focus is applied to the current papers, and page
 * contents are refreshed when a dynamic page is added or, at the end of the frame, when the
 * language changes.
 */
#region

using System.Collections;
using System.Collections.Generic;
using MiteZa.Core.GameCursor;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.UI.CodexPageWidgets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#endregion

namespace TrustYourDoctor.Runtime.UI
{
    public class IllnessCodexView : MonoBehaviour
    {
        /// <summary>
        /// Built in Start only when the codex game module exists, and disposed in OnDestroy.
        /// </summary>
        private IllnessCodexPresenter _presenter;
        [SerializeField] private BookmarksController bookmarksController;

        [Header("Papers")]
        [SerializeField]
        private CodexPageView paperPrefab;

        [SerializeField]
        private Transform papersContainer;

        [Header("Animation Parameters")]
        [SerializeField]
        private float changePageTime;

        /// <summary>
        /// Non-null while a page turn runs. Later OnPageChanged calls then only change targetPages,
        /// which the running loop reads at each step.
        /// </summary>
        private Coroutine paperChangeCoroutine;

        /// <summary>
        /// Page numbers of the shown spread. Vector2Int.zero means no papers exist yet, which sends
        /// the next OnPageChanged to the initial spawn.
        /// </summary>
        private Vector2Int currentPages;
        private Vector2Int targetPages;

        /// <summary>
        /// Papers whose turn animation has started but not finished; the coroutine waits for this
        /// queue to empty before ending.
        /// </summary>
        private readonly Queue<CodexPageView> papersChangeQueue = new();

        private CodexPageView leftPage;
        private CodexPageView rightPage;

        private bool focused;

        public CodexPageView LeftPage
        {
            get => leftPage;
            // Assigning through the property destroys the replaced paper. Assigning the field
            // directly skips that, and EChangePages relies on this to move a paper to the other
            // side without destroying it.
            private set => SetLeftRightPages(ref leftPage, value);
        }

        public CodexPageView RightPage
        {
            get => rightPage;
            private set => SetLeftRightPages(ref rightPage, value);
        }

        public Vector2Int CurrentPages => currentPages;

        /// <summary>
        /// The previous paper's GameObject, if any, is destroyed before the new one is stored, so a
        /// replaced paper does not linger.
        /// </summary>
        private void SetLeftRightPages(ref CodexPageView page, CodexPageView value)
        {
            if (page)
                Destroy(page.gameObject);
            page = value;
        }

        protected void Start()
        {
            var isModuleExist = GameModulesHandler.GameModules.TryGetModule(out IllnessCodexGameModule illnessCodexGameModule);
            if (isModuleExist)
            {
                _presenter?.Dispose();
                _presenter = new IllnessCodexPresenter(illnessCodexGameModule.IllnessCodexModel, this);
                _presenter.Init();
            }

            GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.OnDynamicPageAdded += DynamicPageAdded;

            var localizationModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();
            localizationModule.OnLanguageUpdated += LanguageChanged;
        }

        private void OnDestroy()
        {
            _presenter?.Dispose();

            GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.OnDynamicPageAdded -= DynamicPageAdded;

            if (GameModulesHandler.GlobalModules.TryGetModule<LocalizationModule>(out var localizationModule))
                localizationModule.OnLanguageUpdated -= LanguageChanged;
        }

        /// <summary>
        /// The refresh is deferred to the end of the frame instead of running inside the language
        /// event.
        /// </summary>
        private void LanguageChanged() => this.DoAtTheEndOfFrame(RefreshPagesManual);
        private void DynamicPageAdded() => UpdatePages();

        private void RefreshPagesManual()
        {
            GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>()
                .RefreshAllPagesManual();
        }

        private void UpdatePages()
        {
            leftPage?.UpdatePaper();
            rightPage?.UpdatePaper();
        }

        /// <summary>
        /// Creates a paper on the given side at the given paper index and, one frame later, reports
        /// the page index it shows on that side through the codex event bus. The index is captured
        /// now, so the event names that page even if the paper has moved sides by then.
        /// </summary>
        private CodexPageView SpawnPaper(CodexPaperSide argInitialSide, int argPaperIndex)
        {
            var paper = Instantiate(paperPrefab, papersContainer);
            paper.SetSide(argInitialSide);
            paper.SetPaper(argPaperIndex);
            var pageIndex = argInitialSide == CodexPaperSide.Left ? paper.LeftIndex : paper.RightIndex;
            this.DoAfterOneFrame(() => { GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.InvokePageUpdated(pageIndex); });
            return paper;
        }


        public void OnPageChanged(Vector2Int argPages)
        {
            // For the initial spread, each paper index is half the page number rounded up. Pages
            // (3, 4) give papers 2 and 2, so both sides come from paper 2, one showing its left
            // page and the other its right.
            if (currentPages == Vector2Int.zero)
            {
                currentPages = argPages;

                LeftPage = SpawnPaper(CodexPaperSide.Left, Mathf.CeilToInt(currentPages.x / 2f));
                RightPage = SpawnPaper(CodexPaperSide.Right, Mathf.CeilToInt(currentPages.y / 2f));

                if (focused)
                    InvokeFocusOnPapers();

                bookmarksController.UpdateBookmarks();
            }
            else
            {
                targetPages = argPages;

                if (paperChangeCoroutine == null)
                    paperChangeCoroutine = StartCoroutine(EChangePages());
            }
        }

        private IEnumerator EChangePages()
        {
            _presenter.StartAnimation();

            // Number of spreads to turn. From (3, 4) to (7, 8) this gives 2, meaning forward. Its
            // sign picks the direction and is published as lastChangeSide until the turn ends.
            var countToChange = (targetPages.x - currentPages.x) / 2;

            var codexModule = GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>();

            codexModule.lastChangeSide = countToChange;

            var side = countToChange < 0
                ? CodexPaperSide.Left
                : CodexPaperSide.Right;

            // The paper that flips is the one on the side the pages move toward.
            var pageToChange = side == CodexPaperSide.Left
                ? leftPage
                : rightPage;


            // Papers stay unfocused during the turn and are refocused at the end only if the view
            // is still focused.
            InvokeUnfocusOnPapers();

            do
            {
                if (currentPages != targetPages)
                {
                    // Each step moves both page numbers by 2, which is one spread. The loop
                    // reaches the target only if it lies in the turning direction at an even
                    // distance; (3, 4) to (7, 8) takes two steps.
                    if (side == CodexPaperSide.Left)
                        currentPages -= Vector2Int.one * 2;
                    else
                        currentPages += Vector2Int.one * 2;

                    // No page-turn sound plays when the spread reaches zero.
                    if (currentPages != Vector2Int.zero)
                        AudioManager.instance.PlayOneShot(AudioManager.instance.references.pageTurn, transform.position);
                    // The new paper's index comes from the page on the turning side: stepping
                    // right to (5, 6) gives ceil(6 / 2) = 3.
                    var index = Mathf.CeilToInt(side == CodexPaperSide.Right
                        ? currentPages.y / 2f
                        : currentPages.x / 2f);
                    var newPaper = SpawnPaper(side, Mathf.CeilToInt(index));

                    // Papers are queued before their animation starts and dequeued in its
                    // completion callback, so the queue counts turns still animating.
                    papersChangeQueue.Enqueue(pageToChange);

                    // Forward turns update bookmarks at once. Backward turns pass UpdateBookmarks
                    // to the animation call instead.
                    if (countToChange > 0)
                        bookmarksController.UpdateBookmarks();

                    StartCoroutine(pageToChange.EPlayChangeAnimation(() =>
                        {
                            // The flipped paper moves to the opposite side by a field write, so it
                            // survives. The paper already on that side is destroyed by the
                            // property setter, and the new paper takes the side left empty.
                            switch (side)
                            {
                                case CodexPaperSide.Left:
                                    RightPage = leftPage;
                                    leftPage = null;

                                    LeftPage = newPaper;

                                    break;
                                case CodexPaperSide.Right:
                                    LeftPage = rightPage;
                                    rightPage = null;

                                    RightPage = newPaper;

                                    break;
                            }

                            papersChangeQueue.Dequeue();
                        },
                        countToChange < 0 ? bookmarksController.UpdateBookmarks : null));

                    // The next step flips the paper just spawned, because it is the one on the
                    // turning side.
                    pageToChange = newPaper;

                    // Steps are spaced by changePageTime; there is no wait after the last step.
                    if (currentPages != targetPages)
                        yield return new WaitForSeconds(changePageTime);
                }

                // After the last step, the loop keeps yielding frames until every queued animation
                // has finished.
                yield return null;
            } while (currentPages != targetPages || papersChangeQueue.Count != 0);

            // Page changes stay blocked on the codex module through a short settle delay and until
            // the queue is empty again.
            codexModule.canChangePage = false;
            yield return new WaitForSeconds(0.2f);
            yield return new WaitUntil(() => papersChangeQueue.Count == 0);

            if (focused)
                InvokeFocusOnPapers();


            codexModule.canChangePage = true;
            // Set before the coroutine handle is cleared, so the next OnPageChanged starts from
            // the target.
            currentPages = targetPages;
            codexModule.lastChangeSide = 0;
            paperChangeCoroutine = null;

            _presenter.EndAnimation();
        }

        /// <summary>
        /// Shows the illness lists of the given illnesses on every page made so far and hides the
        /// others.
        /// </summary>
        public void ShowIllnesses(IllnessCategory[] argIllnesses)
        {
            // Passing true includes inactive list views. A list is shown when its category appears
            // anywhere in argIllnesses, so an empty array hides all of them.
            foreach (var illnessList in FindObjectsOfType<CategorySymptomsListView>(true))
                illnessList.SetShown(System.Array.IndexOf(argIllnesses, illnessList.IllnessCategory) >= 0);
        }

        public void Focus()
        {
            // Repeated calls are ignored, so papers are refocused only when the state changes.
            if (focused)
                return;

            focused = true;

            InvokeFocusOnPapers();
        }

        public void Unfocus()
        {
            if (!focused)
                return;

            focused = false;

            InvokeUnfocusOnPapers();
        }

        private void InvokeFocusOnPapers()
        {
            // Focus goes only to the visible side of each paper, the left page of the left paper
            // and the right page of the right paper, while unfocus clears both sides of both
            // papers.
            leftPage?.LeftPageInfo?.View?.Focus();
            rightPage?.RightPageInfo?.View?.Focus();
        }

        private void InvokeUnfocusOnPapers()
        {
            if (leftPage)
            {
                leftPage.LeftPageInfo?.View?.UnFocus();
                leftPage.RightPageInfo?.View?.UnFocus();
            }

            if (rightPage)
            {
                rightPage.LeftPageInfo?.View?.UnFocus();
                rightPage.RightPageInfo?.View?.UnFocus();
            }
        }
    }
}
