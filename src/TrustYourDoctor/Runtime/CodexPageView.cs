/*
 * Drives one animated codex sheet that shows two pages, one on each face. SetPaper asks the
 * illness codex module for the two pages that sheet number maps to and puts their textures on the
 * skinned mesh's materials. SetSide and EPlayChangeAnimation turn the sheet by driving the
 * animator's "Side" float and "Change" trigger. UpdatePaper reloads the same sheet, so textures
 * can be refreshed after codex pages change.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;

namespace TrustYourDoctor.Runtime
{
    [SelectionBase]
    public class CodexPageView : MonoBehaviour
    {
        /// <summary>
        /// Holds the "Side" float and the "Change" trigger whose hashes are cached below.
        /// </summary>
        [SerializeField] private Animator animator;
        private CodexPaperSide _currentSide;
        /// <summary>
        /// Start overwrites this with the first SkinnedMeshRenderer found on this object or its
        /// children, so the value set in the inspector is replaced.
        /// </summary>
        [SerializeField] private SkinnedMeshRenderer meshRenderer;
        
        public CodexPaperSide CurrentSide => _currentSide;

        public CodexPageInfo LeftPageInfo;
        public CodexPageInfo RightPageInfo;

        private static readonly int Side = Animator.StringToHash("Side");
        private static readonly int Change = Animator.StringToHash("Change");
        private int _paper;

        /// <summary>
        /// Sheet 0 maps to left 0 and right -1. Sheet 1 maps to left 2 and right 1. Sheet 3 maps to
        /// left 6 and right 5.
        /// </summary>
        public int LeftIndex => _paper * 2;
        public int RightIndex => _paper * 2 - 1;

        private void Start()
        {
            meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        }
        
        public void SetSide(CodexPaperSide argSide)
        {
            _currentSide = argSide;
            // The animator gets -1 for the left side and 1 for the right side.
            animator.SetFloat(Side, argSide == CodexPaperSide.Left ? -1 : 1);
        }

        public void SetPaper(int argPaper)
        {
            _paper = argPaper;
            var codex = GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>();
            
            var left = LeftIndex;
            var right = RightIndex;
            
            codex.TryGetPage(left, out LeftPageInfo);
            codex.TryGetPage(right, out RightPageInfo);
            
            // Material slot 1 shows the right page and slot 2 shows the left page. When a page's
            // info is null, its slot keeps the texture it already had.
            if (RightPageInfo != null)
            {
                meshRenderer.materials[1].mainTexture = RightPageInfo.PageTexture;
            }
            
            if (LeftPageInfo != null)
            {
                meshRenderer.materials[2].mainTexture = LeftPageInfo.PageTexture;
            }
        }

        public void UpdatePaper()
        {
            SetPaper(_paper);
        }
        
        /// <summary>
        /// Flips the side 0.35 s after the trigger and then calls the end action. When a
        /// paper-reach callback is given, it runs 0.18 s later, 0.53 s after the start.
        /// </summary>
        public IEnumerator EPlayChangeAnimation(Action argOnEndAction, Action argOnPaperReach = null)
        {
            animator.SetTrigger(Change);
            yield return new WaitForSeconds(0.35f);
            SetSide(_currentSide == CodexPaperSide.Left ? CodexPaperSide.Right : CodexPaperSide.Left);
            argOnEndAction?.Invoke();

            if (argOnPaperReach == null)
            {
                yield break;
            }
            
            yield return new WaitForSeconds(0.18f);
            argOnPaperReach?.Invoke();
        }
    }
}
