/*
 * Chat-like dialogue view. SetDialogueEntry queues messages, and a single coroutine on the game
 * module manager works through the queue. For each message it spawns a bubble block, anchors it to
 * the last block, animates it in, and then waits for the speaker plus the entry's wait time. The
 * player can cut this short by clicking the bubble or pressing the gamepad alt action. Block
 * prefabs are chained by picking a random follow-up block. Clear removes everything, but it still
 * invokes every pending completion callback. The view also manages pooled reply buttons and
 * optional gamepad navigation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.MiteZa.Misc;
using MiteZa.Core.UI;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.Extensions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using FMODUnity;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime.EventsBus;
using DG.Tweening;
using TrustYourDoctor.Core.Settings;
using TrustYourDoctor.Core.NewDialogueSystem;
using TrustYourDoctor.Core.Utilities;
using TrustYourDoctor.Core.UI;

namespace TrustYourDoctor.Core.Dialogues
{
    public class DialogueScrollView : MonoBehaviour, IDialogueView, IInteractableDialogueView, INavigationIntiator
    {
        [SerializeField] string viewportKey;
        [SerializeField, Tooltip("Initial dialogue block reference")]
        private DialogueBlockData beginningDialogueBlock;

        [SerializeField] private RectTransform spawnTransform;
        [SerializeField] private Transform scrollTrackPoint;
        [SerializeField] private ScrollRect scrollRect;
        [Space(10)]
        [SerializeField] private Pool<Button> buttonsPool;
        [SerializeField] private FMODUnity.EventReference buttonClickSound;
        [SerializeField] private FMODUnity.EventReference dialoguesClearedSound;
        [SerializeField] private bool navigatable = false;

        /// <summary>
        /// Blocks in the order they were spawned; the last one is the latch target for the next
        /// block.
        /// </summary>
        List<DialogueBubbleBlock> blocks = new();
        /// <summary>
        /// Holds the block data that the next SpawnNextBlock call will instantiate; Awake and Clear
        /// reset it to the beginning block.
        /// </summary>
        DialogueBlockData previousBlockData;
        Coroutine messageViewRoutine;
        CanvasGroup _canvasGroup;

        /// <summary>
        /// Adds a CanvasGroup on first use and caches it for the fade tweens.
        /// </summary>
        CanvasGroup CanvasGroup
        {
            get
            {
                if (_canvasGroup)
                    return _canvasGroup;
                else
                    return _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }

        // Input Queue of dialogue entries
        Queue<QueuedMessage> entriesQueue = new();
        /// <summary>
        /// Completion callback of the entry currently on screen, kept so Clear can still invoke it
        /// if that entry is interrupted.
        /// </summary>
        Action onAdded;
        /// <summary>
        /// Removes the current entry's gamepad skip subscription; Clear calls it.
        /// </summary>
        Action releaseSkip;

        DialogueBubbleBlock LatchTarget
        {
            get
            {
                if (blocks.Count == 0)
                    return null;

                return blocks.LastOf();
            }
        }

        #region tools
        Coroutine SafeCoroutine(IEnumerator enumerator) => GameModuleManager.Instance.StartCoroutine(enumerator);
        void StopRoutine()
        {
            if(messageViewRoutine != null)
            {
                GameModuleManager.Instance.StopCoroutine(messageViewRoutine);
                messageViewRoutine = null;
            }
        }
        #endregion

        private void Awake()
        {
            // The chain of blocks starts from the configured beginning block.
            previousBlockData = beginningDialogueBlock;

            GameModulesHandler.GameModules.GetModule<Runtime.EventsBus.EventGameModule>().InputsEventBus.OnToggleDialogueScrollMode += ToggleNavigation;
        }

        private void ToggleNavigation(bool argActive)
        {
            // Views that are not navigatable ignore the toggle entirely.
            if (!navigatable) return;
            var navigationInput = GameModulesHandler.GlobalModules.GetModule<InputModule>().UINavigation;

            if (argActive)
                navigationInput.RegisterNavigator(this);
            else
                navigationInput.UnregisterNavigator(this);
        }

        private void OnDestroy()
        {
            DOTween.Kill(this);

            if (GameModulesHandler.GameModules.TryGetModule<Runtime.EventsBus.EventGameModule>(out var eventModule))
                eventModule.InputsEventBus.OnToggleDialogueScrollMode -= ToggleNavigation;

            var navigationInput = GameModulesHandler.GlobalModules.GetModule<InputModule>().UINavigation;
            navigationInput.UnregisterNavigator(this);
        }

        #region internal
        DialogueBubbleBlock SpawnNextBlock()
        {
            // The new block is hidden at once so nothing shows before its Appear animation runs.
            DialogueBubbleBlock newBlock = Instantiate(previousBlockData.prefab, spawnTransform);

            newBlock.bubble.Hide_Immediate();

            blocks.Add(newBlock);
            // Advances the chain: the next spawn uses a random follow-up of the block just used.
            previousBlockData = previousBlockData.possibleFollowupBlocks.RandomElement();

            return newBlock;
        }

        IEnumerator E_AddMessages()
        {
            // One skip flag serves the whole run and is reset for each entry.
            var skipSource = new ReactiveField<bool>(false);

            while (entriesQueue.TryDequeue(out var entry))
            {
                bool bubbleAppear = false;

                // Captured before spawning, because after SpawnNextBlock LatchTarget would return
                // the new block itself.
                DialogueBubbleBlock latchTarget = LatchTarget;

                DialogueBubbleBlock newBlock = SpawnNextBlock();

                onAdded = entry.onComplete;

                newBlock.bubble.SetText(entry.message);
                newBlock.bubble.Appear(DialogueModel.GetBubbleAppearTime(), () => bubbleAppear = true); 

                // Waiting a frame lets layout place the new block before AnchorTo reads and moves
                // positions.
                yield return new WaitForEndOfFrame();

                newBlock.AnchorTo(latchTarget);

                // Jumps to the bottom of the scroll only when the previous block has risen above
                // the track point, or when there is no track point or no previous block.
                if(scrollTrackPoint && latchTarget)
                {
                    if (latchTarget.transform.position.y > scrollTrackPoint.position.y)
                        scrollRect.normalizedPosition = Vector2.zero;
                }
                else scrollRect.normalizedPosition = Vector2.zero;

                #region skip-out wrapper

                skipSource.Value = false;

                newBlock.bubble.RegisterBubbleClick(OnPlayerSkip);

                // local event subscription
                var eventLocalBus = GameModulesHandler.GameModules.GetModule<EventGameModule>();

                // Sends the skip event, raises the flag, and removes both the click and the
                // gamepad subscriptions so one skip counts only once.
                void OnPlayerSkip()
                {
                    var skipEventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>();
                    skipEventBus.DialogueEventBus.Invoke_OnDialogueSkip(entry);
                    skipSource.Value = true;

                    newBlock.bubble.UnRegisterBubbleClick();
                    skipEventBus.InputsEventBus.OnGamepadAltAction -= OnPlayerSkip;
                }
                eventLocalBus.InputsEventBus.OnGamepadAltAction += OnPlayerSkip;
                releaseSkip = () => eventLocalBus.InputsEventBus.OnGamepadAltAction -= OnPlayerSkip;

                IEnumerator interruptableWait = new InterruptableAwaiter(GameModuleManager.Instance, skipSource, new WaitUntil(() => bubbleAppear));
                yield return interruptableWait;
                // After a skip, the bubble is shown fully, no speaking or waiting happens, and
                // onAdded is cleared before the callback so Clear cannot run it a second time.
                if (skipSource)
                {
                    // skipped
                    newBlock.bubble.Appear_Immediate();
                    onAdded = null;
                    entry.onComplete?.Invoke();
                }
                else
                {
                    #region follower's speaking
                    // With no speaker, only the entry's own wait applies; a 2 s speech plus a 1.5
                    // s wait gives 3.5 s.
                    float speakTime = Speaker == null ? 0 : Speaker.Speak(entry.message);
                    float waitTime = speakTime + entry.waitTime;

                    interruptableWait = new InterruptableAwaiter(GameModuleManager.Instance, skipSource, new WaitForSeconds(waitTime));
                    yield return interruptableWait;

                    Speaker?.Stop();
                    #endregion

                    newBlock.bubble.UnRegisterBubbleClick();
                    eventLocalBus.InputsEventBus.OnGamepadAltAction -= OnPlayerSkip;
                    // Cleared before invoking the callback, for the same reason as in the skipped
                    // branch.
                    onAdded = null;

                    entry.onComplete?.Invoke();
                }
                #endregion
            }

            // Nulled so that the next SetDialogueEntry starts a fresh routine.
            messageViewRoutine = null;
        }

        /// <summary>
        /// Takes a pooled button and replaces its listeners with a click sound plus onEnd. The
        /// button is named after the key so UnregisterButtonClick can find it, and it is selected
        /// when the current selection is the input module's null selectable.
        /// </summary>
        public void RegisterButtonClick(LocalizedField request, Action onEnd)
        {
            Button button = buttonsPool.GetNext();

            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                AudioManager.instance.PlayOneShot(buttonClickSound, default);
                onEnd?.Invoke();
            });

            if (button.TryGetComponent(out LocalizedText localized))
            {
                localized.SetKey(request.key);
            }
            button.gameObject.name = request.key;

            RebuildButtons();

            EventSystem eventSystem = EventSystem.current;
            if (eventSystem.currentSelectedGameObject == GameModulesHandler.GlobalModules.GetModule<InputModule>().NullSelectable)
                eventSystem.SetSelectedGameObject(button.gameObject);
        }

        void RebuildButtons()
        {
            // The rebuild is deferred to the end of the frame, after pool changes have taken
            // effect.
            this.DoAtTheEndOfFrame(() =>
            {
                LayoutRebuilder.MarkLayoutForRebuild(buttonsPool.Container as RectTransform);
            });
        }

        public void UnregisterButtonClick(string buttonKey)
        {
            // Matching is by object name; only the first match is released, and an unknown key
            // only triggers a rebuild.
            if (buttonsPool.used.FirstOrDefault(b => b.gameObject.name == buttonKey) is Button button)
            {
                buttonsPool.Release(button);
            }
            RebuildButtons();
        }
        #endregion

        #region interface implementations
        public string ViewportKey => viewportKey;

        public void SetDialogueEntry(string entry, float waitTime, Action onComplete)
        {
            // If a routine is already running, its loop picks up the new entry; otherwise a new
            // routine is started.
            entriesQueue.Enqueue(new(entry, waitTime, onComplete));

            if (messageViewRoutine == null)
                messageViewRoutine = SafeCoroutine(E_AddMessages());
        }
        /// <summary>
        /// Fades are targeted at this object so OnDestroy's DOTween.Kill stops them.
        /// </summary>
        public void ShowDialogue() => CanvasGroup.DOFade(1, 0.3f).SetTarget(this);
        public void HideDialogue() => CanvasGroup.DOFade(0, 0.3f).SetTarget(this);

        public void Clear()
        {
            previousBlockData = beginningDialogueBlock;
            foreach (DialogueBubbleBlock block in blocks)
            {
                Destroy(block.gameObject);
            }

            blocks.Clear();
            // The coroutine is stopped before the callbacks run.
            StopRoutine();
            releaseSkip?.Invoke();
            releaseSkip = null;

            // The current callback and the queue are copied and cleared before anything is
            // invoked. Callbacks that enqueue new entries therefore land in an empty queue and
            // start a new routine.
            Action pendingAdded = onAdded;
            onAdded = null;
            var pending = entriesQueue.ToArray();
            entriesQueue.Clear();

            pendingAdded?.Invoke();
            foreach (var entry in pending)
            {
                entry.onComplete?.Invoke();
            }

            // The cleared sound plays on every Clear, even when nothing was shown.
            AudioManager.instance.PlayOneShot(dialoguesClearedSound, transform.position);
        }

        public void SetEntriesImmediate(List<string> dialogueEntries)
        {
            SetMessagesFast(dialogueEntries);
        }
        #endregion

        /// <summary>
        /// Spawns all blocks fully visible, rebuilds layout so positions are valid, then anchors
        /// every block in the list, earlier ones included, to its predecessor and rebuilds again.
        /// </summary>
        private void SetMessagesFast(List<string> entries)
        {
            foreach (string message in entries)
            {
                DialogueBubbleBlock newBlock = SpawnNextBlock();

                newBlock.bubble.Appear_Immediate();
                newBlock.bubble.SetText(message);
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(spawnTransform);

            DialogueBubbleBlock latchAt = null;
            foreach (var block in blocks)
            {
                // The first block gets null, which AnchorTo ignores.
                block.AnchorTo(latchAt);
                latchAt = block;
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(spawnTransform);
        }

        /// <Input processing>
        public Behaviour FirstSelectableObject
        {
            get
            {
                // Returns null unless the view is navigatable, input is on gamepad, and at least
                // one reply button is in use.
                if (!navigatable) return null;
                if (GameModulesHandler.GlobalModules.GetModule<InputModule>().InputRegimeManager.CurrentInputRegime != InputRegime.Gamepad)
                    return null;
                if (buttonsPool.used.Count > 0)
                    return buttonsPool.used.FirstOrDefault();
                else return null;
            }
        }
        public void OnMoveToBack() { }
        public void OnMoveToFront() { }

        /// <summary>
        /// Optional; when null, entries wait only their own wait time and nothing is spoken.
        /// </summary>
        public IDialogueSpeaker Speaker { get; set; }
        /// </Input processing>
    }
}
