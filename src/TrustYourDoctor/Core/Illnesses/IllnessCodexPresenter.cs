/*
 * Connects IllnessCodexModel to IllnessCodexView: page changes go to the view, filter changes
 * recompute the matching illness categories, and bookmark clicks from the codex event bus jump the
 * model to the spread holding that page. Init and Dispose must be paired so all three
 * subscriptions are removed.
 */
using System;
using System.Linq;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Runtime;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using MiteZa.GameModules;

namespace TrustYourDoctor.Core.Illnesses
{
    public class IllnessCodexPresenter : IDisposable
    {
        private readonly IllnessCodexModel _model;
        private readonly IllnessCodexView _view;
        
        public IllnessCodexPresenter(IllnessCodexModel argModel, IllnessCodexView argView)
        {
            _model = argModel;
            _view = argView;
        }

        public void Init()
        {
            _model.OnPagesSet += HandlePageSet;
            _model.OnFilterChanged += OnFilterChanged;
            
            // Pushes the current spread to the view right after subscribing, so it starts in sync.
            _model.SetActivePages();

            GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.OnBookmarkClicked += OnBookmarkClicked;
        }

        private void OnBookmarkClicked(int argBookmarkPage)
        {
            // Bookmarks map to the spread containing the page: 4 gives (4,5), and 5 also gives
            // (4,5).
            if (argBookmarkPage % 2 == 0)
            {
                _model.SetPages(new Vector2Int(argBookmarkPage, argBookmarkPage + 1));
                return;
            }
            _model.SetPages(new Vector2Int(argBookmarkPage - 1, argBookmarkPage));
        }

        public void Dispose()
        {
            _model.OnPagesSet -= HandlePageSet;
            _model.OnFilterChanged -= OnFilterChanged;
            
            GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.OnBookmarkClicked -= OnBookmarkClicked;
        }

        /// <summary>
        /// An illness matches when its symptoms hold every filtered symptom, so an empty filter
        /// shows them all.
        /// </summary>
        private void OnFilterChanged()
        {
            // Keeps database order; the view gets the argIllnessCategory of each matching entry.
            var illnesses = GameModulesHandler.GameModules.GetModule<TreatmentModule>().SymptomsDatabase.illnessCategorySymptoms
                .Where(x => _model.filteredSymptoms.All(x.symptoms.Contains))
                .Select(x => x.argIllnessCategory)
                .ToArray();
            _view.ShowIllnesses(illnesses);
        }
        
        private void HandlePageSet(Vector2Int argPages)
        {
            _view.OnPageChanged(argPages);
        }

        public void StartAnimation()
        {
            // While false, SetPages ignores bookmark jumps.
            _model.canChange = false;
        }

        public void EndAnimation()
        {
            _model.canChange = true;
        }
    }
}
