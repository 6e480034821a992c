/*
 * Builds one codex page for a health type. It mirrors the paper on even pages and spawns one
 * symptom block per illness category of that health type. It also shows a tutorial note when one
 * exists for the category. Each time a context is set, the page clears the blocks it spawned
 * before and rebuilds them, so repeated context sets do not stack blocks.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TMPro;
using TrustYourDoctor.Core.Illnesses;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI.CodexPageWidgets
{
	public class CategorySymptomsPage : Widget
	{
		[SerializeField] private Image paperImage;
		[SerializeField] private TMP_Text pageIndexText;
		[Header("Content")]
		[SerializeField] private TMP_Text title;
		[SerializeField] private TMP_Text tutorialText;

		[SerializeField] private RectTransform categorySymptomBlocksContainer;
		[SerializeField] private CategorySymptomsBlock categorySymptomsBlockTemplate;

		private CategorySymptomsPageInfo.CategorySymptomsPageContext _pageContext;
		private readonly List<CategorySymptomsBlock> _spawnedBlocks = new();

		protected override void OnContextSet()
		{
			_pageContext = ContextObject as CategorySymptomsPageInfo.CategorySymptomsPageContext;
			UpdateUI();
		}

		private void UpdateUI()
		{
			// Even pages get -1 and are mirrored horizontally, so page 4 flips the paper and page
			// number while page 3 keeps them as they are.
			int evenPageMultiplier = _pageContext.Page % 2 == 0 ? -1 : 1;
			paperImage.rectTransform.localScale = new(evenPageMultiplier, 1, 1);
			pageIndexText.rectTransform.localScale = new(evenPageMultiplier, 1, 1);

			title.text = _pageContext.healthType.ToString();

			// Blocks from a previous context set are removed before new ones are added.
			foreach (CategorySymptomsBlock oldBlock in _spawnedBlocks)
			{
				// Unity's null check is also true for blocks that were already destroyed
				// elsewhere, so those are skipped.
				if (oldBlock == null) continue;
				// Destroy only takes effect at the end of the frame, so the block is deactivated
				// first to drop it from this frame's layout.
				oldBlock.gameObject.SetActive(false);
				Destroy(oldBlock.gameObject);
			}
			_spawnedBlocks.Clear();
			foreach (IllnessCategorySymptom illnessCategorySymptom in GameModulesHandler.GameModules
				         .GetModule<TreatmentModule>().SymptomsDatabase.illnessCategorySymptoms
				         .Where(x => x.argIllnessCategory.IllnessHealthType == _pageContext.healthType))
			{
				CategorySymptomsBlock symptomsBlock =
					Instantiate(categorySymptomsBlockTemplate, categorySymptomBlocksContainer);
				_spawnedBlocks.Add(symptomsBlock);
				symptomsBlock.SetCategory(illnessCategorySymptom.argIllnessCategory);
				symptomsBlock.gameObject.SetActive(true);
			}

			// The note stays hidden unless a tutorial note exists under the key "category_"
			// followed by the health type name.
			tutorialText.gameObject.SetActive(false);

			if (GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>().codexTutorial
			                      .TryGetTutorialNote($"category_{_pageContext.healthType}", out CodexTutorialNote note))
			{
				tutorialText.gameObject.SetActive(true);
				tutorialText.text = note.noteText;
			}

			// Using the container's child count as the index moves the note to the last position
			// when it sits inside that container.
			tutorialText.transform.SetSiblingIndex(categorySymptomBlocksContainer.childCount);

			categorySymptomBlocksContainer.LayoutRebuildNTimes(3);
		}
	}
}
