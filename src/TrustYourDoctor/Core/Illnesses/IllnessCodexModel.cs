/*
 * Holds the codex book state: the pair of page indices shown as a spread and the set of symptoms
 * used to filter illnesses, raising events when either changes. Spreads move two pages at a time,
 * and IllnessCodexPresenter listens to page and filter events and sets canChange around
 * animations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime;
using UnityEngine;
using MiteZa.GameModules;

namespace TrustYourDoctor.Core.Illnesses
{
    [Serializable]
    public class IllnessCodexModel
    {
        public event Action OnFilterChanged;
        public event Action<Vector2Int> OnPagesSet;
        
        /// <summary>
        /// Left and right page of the open spread; starts at (0,1) and the step methods move both
        /// by 2.
        /// </summary>
        public Vector2Int activePages = new(0, 1);

        public HashSet<Symptom> filteredSymptoms = new ();

        public bool canChange = true;

        public event Action<Symptom> OnFilterSymptomAdded;
        public event Action<Symptom> OnFilterSymptomRemoved;
        public event Action<string[]> OnIndicatorsChanged;

        #region Book

        public void SetActivePages()
        {
            OnPagesSet?.Invoke(activePages);
        }

        public void SetPages(Vector2Int argPages)
        {
            // Ignored while canChange is false, which the presenter's StartAnimation sets.
            if (!canChange)
            {
                return;
            }
            activePages = argPages;
            SetActivePages();
        }

        #endregion
        
        public void SetNextPage()
        {
            var codexModule = GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>();
            // Stops when the next left page would not exist: with 7 pages, (4,5) moves to (6,7),
            // then 8 >= 7 blocks; y may point past the last page.
            if (activePages.x + 2 >= codexModule.PagesCount)
            {
                return;
            }
            activePages.x += 2;
            activePages.y += 2;
            SetActivePages();
        }

        public void SetPreviousPage()
        {
            if (activePages.x - 2 < 0)
            {
                return;
            }
            activePages.x -= 2;
            activePages.y -= 2;
            SetActivePages();
        }

        public void ClearFilter()
        {
            filteredSymptoms.Clear();
            FilterChanged();
        }

        public void ToggleFilterSymptom(Symptom argSymptom)
        {
            if (filteredSymptoms.Contains(argSymptom))
            {
                bool removedSuccess = filteredSymptoms.Remove(argSymptom);
                if (removedSuccess)
                {
                    OnFilterSymptomRemoved?.Invoke(argSymptom);
                }
            }
            else
            {
                bool addedSuccess = filteredSymptoms.Add(argSymptom);
                if (addedSuccess)
                {
                    OnFilterSymptomAdded?.Invoke(argSymptom);
                }
            }
            
            // Raised on every toggle, after the specific added or removed event.
            FilterChanged();
        }

        public void AddFilter(Symptom argSymptom)
        {
            // An already present symptom changes nothing but still raises OnFilterChanged;
            // OnFilterSymptomAdded is not raised here.
            filteredSymptoms.Add(argSymptom);
            FilterChanged();
        }
        
        private void FilterChanged()
        {
            OnFilterChanged?.Invoke();
        }
    }
}
