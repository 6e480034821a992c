/*
 * Fills a container with one localized line per symptom of the configured illness category, read
 * from the treatment module's symptoms database. A line can also carry an indicator key and filter
 * data, and the parent codex page is asked to refresh whenever the list is built or shown.
 */
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI.CodexPageWidgets
{
	public class CategorySymptomsListView : MonoBehaviour
	{
		[SerializeField] private IllnessCategory illnessCategory;
		[SerializeField] private RectTransform container;
		[SerializeField] private LocalizedText textTemplate;

		public IllnessCategory IllnessCategory => illnessCategory;

		private void Start()
		{
			// First throws if the database holds no entry for this category.
			foreach (Core.Symptoms.Symptom symptom in GameModulesHandler.GameModules.GetModule<TreatmentModule>()
				         .SymptomsDatabase.illnessCategorySymptoms
				         .First(x => x.argIllnessCategory == illnessCategory).symptoms)
			{
				LocalizedText generatedText = Instantiate(textTemplate, container);
				generatedText.gameObject.SetActive(true);

				if (generatedText.gameObject.TryGetComponent(out IndicatorBase indicatorBase))
				{
					indicatorBase.SetIndicatorKey(symptom.SymptomName.key);
				}

				// A line that is a filter button filters the book by its symptom.
				if (generatedText.gameObject.TryGetComponent(out SymptomCodexFilterButton filterButton))
				{
					filterButton.SetData(symptom);
				}

				generatedText.SetField(symptom.SymptomName);
			}

			GetComponentInParent<CodexPageWidget>().OnUpdate();
		}

		public void SetShown(bool argShown)
		{
			gameObject.SetActive(argShown);
			// Passing true lets the parent page be found even while it is inactive.
			GetComponentInParent<CodexPageWidget>(true).OnUpdate();
		}
	}
}
