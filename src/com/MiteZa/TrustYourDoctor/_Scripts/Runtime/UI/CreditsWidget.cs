/*
 * Credits screen that rebuilds its content from CreditsInfo on every activation. It hides itself
 * when the scroller reaches the end or the back button is pressed.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using System.Collections.Generic;
using UnityEngine;

namespace com.MiteZa.TrustYourDoctor._Scripts.Runtime.UI
{
    public class CreditsWidget : Widget
    {
        [SerializeField] private CreditsInfo _creditsInfo;
        [SerializeField] private RectTransform container;
        [SerializeField] private CreditsCategoryBlock categoryBlock;
        [SerializeField] private CreditsAutoScroller creditsAutoScroller;
        [SerializeField] private UnityEngine.UI.Button backButton;
        private readonly List<CreditsCategoryBlock> _spawnedBlocks = new List<CreditsCategoryBlock>();

        protected override void OnActivate()
        {
            // Both paths lead to OnScrollEnded, which hides this widget at once by its key.
            creditsAutoScroller.OnScrollEnded += OnScrollEnded;
            backButton.onClick.AddListener(OnScrollEnded);

            foreach (var spawned in _spawnedBlocks)
            {
                // Blocks from an earlier activation are destroyed first. The null check skips any
                // already destroyed.
                if (spawned != null) Destroy(spawned.gameObject);
            }
            _spawnedBlocks.Clear();

            foreach (var creditsCategory in _creditsInfo.creditsCategories)
            {
                // Each category, in list order, gets an activated clone of the block template, so
                // the template itself can stay hidden.
                var block = Instantiate(categoryBlock, container);
                _spawnedBlocks.Add(block);
                block.gameObject.SetActive(true);
                block.SetTitle(creditsCategory.category);

                foreach (var person in creditsCategory.persons)
                {
                    block.AddPerson(person);
                }
            }
        }

        private void OnScrollEnded()
        {
            GameModulesHandler.GlobalModules.GetModule<UIModule>().HideWidgetAtOnce(key);
        }
    }
}
