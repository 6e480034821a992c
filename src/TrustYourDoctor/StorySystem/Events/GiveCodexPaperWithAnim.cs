/*
 * Adds a codex page and shows it to the player with camera movement. It adds the page and finds
 * its index, and stops with an error if either step fails. Player input is disabled throughout. It
 * focuses the camera on the book, opens the two-page spread that holds the page, and waits for the
 * page change to settle. If stay is false it returns the camera to its earlier focus point. At the
 * end it restores the camera's previous lock state and re-enables input.
 */
using System;
using System.Collections;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class GiveCodexPaperWithAnim : ProgrammableEventSequence
    {
        [SerializeField] private string pageKey;
        /// <summary>
        /// When true the camera is left on the book. When false it returns to the focus point it
        /// had before the sequence began.
        /// </summary>
        [SerializeField] private bool stay = true;

        public override IEnumerator E_Seq()
        {
            var codexModule = GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>();

            // The || short-circuits, so the page lookup runs only if the page was added. A
            // negative index from PageOf means the page was not found.
            if (!codexModule.AddPageDynamic(pageKey) ||
                codexModule.PageOf("Codex/Pages/" + pageKey) is var pageNumber && pageNumber < 0)
            {
                Debug.LogError($"Page: {pageKey} not found");
                yield break;
            }

            var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();

            inputModule.InputEnabled = false;

            var reached = false;
            var waitCameraFocus = new WaitUntil(() => reached);
            // Captured before the camera moves, so the original focus point and lock can be
            // restored later.
            var cachedFocusPoint = cameraModule.CurrentFocusPoint;
            var cachedIsLocked = cameraModule.isLocked;

            // The lock is cleared only for the FocusCamera call and set again right away. The
            // camera stays locked while the player looks at the book.
            cameraModule.isLocked = false;
            cameraModule.FocusCamera(FixedCamera.FocusPointsType.Book, () => reached = true);
            cameraModule.isLocked = true;

            // The same WaitUntil instance is reused later. It re-reads the captured reached flag
            // on each check, so resetting the flag makes it wait again.
            yield return waitCameraFocus;

            yield return new WaitForSeconds(0.5f);

            // Builds an even-odd page pair. For pageNumber 4 the pair is (4, 5), and for 7 it is
            // (6, 7).
            var bookPages = pageNumber % 2 == 0
                ? new Vector2Int(pageNumber, pageNumber + 1)
                : new Vector2Int(pageNumber - 1, pageNumber);

            codexModule.IllnessCodexModel.SetPages(bookPages);

            // Skips one frame after SetPages before lastChangeSide is polled.
            yield return null;

            yield return new WaitUntil(() => codexModule.lastChangeSide == 0);

            if (!stay)
            {
                cameraModule.isLocked = false;
                cameraModule.FocusCamera(cachedFocusPoint, () => reached = true);
                cameraModule.isLocked = true;
                reached = false;
                yield return waitCameraFocus;
            }

            // Restored whether or not the camera returned, so the lock ends as it was at the
            // start.
            cameraModule.isLocked = cachedIsLocked;
            inputModule.InputEnabled = true;
        }
    }
}
