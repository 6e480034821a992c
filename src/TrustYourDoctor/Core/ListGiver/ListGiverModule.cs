/*
 * Keeps a history of keyed lists and tells views when they change. AddList appends to the latest
 * list when the key matches it, ignoring case; otherwise it disposes the latest list's elements
 * and starts a new list. OnListUpdated carries true when the content changed and false when only
 * the language changed. Complete marks an element done and raises OnComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using MiteZa.GameModules;

namespace TrustYourDoctor.Core.ListGiver
{
    public abstract class ListGiverModule : GameModule
    {
        public event Action<bool> OnListUpdated;

        public event Action<ListElementData> OnComplete;

        /// <summary>
        /// Not assigned in this class; it must be set before GetData, GetAllLists or AddList are
        /// used.
        /// </summary>
        protected List<ListData> listData;


        public List<ListData> GetAllLists()
        {
            return listData;
        }

        protected ListData CurrentList => listData.LastOf();

        /// <summary>
        /// A null, empty or whitespace key returns the latest list, or null when there are none.
        /// Any other key returns the first list whose key matches, ignoring case.
        /// </summary>
        public ListData GetData(string key = null)
        {
            if (string.IsNullOrWhiteSpace(key))
           {
               if (listData.Count != 0) return CurrentList;
               return null;
           } 
            return listData.FirstOrDefault(n => n.paperKey.Equals(key, StringComparison.OrdinalIgnoreCase));
        }
        public override void Start()
        {
            GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().OnLanguageUpdated += OnLanguageChanged;
        }

        public override void End()
        {
            if (GameModulesHandler.GlobalModules.TryGetModule(out LocalizationModule module))
                module.OnLanguageUpdated -= OnLanguageChanged;
        }
        
        protected void AddList(IEnumerable<ListElementData> newData,string key)
        {
            if (listData.Count == 0 || !CurrentList.paperKey.Equals(key, StringComparison.OrdinalIgnoreCase))
            {
                var paperData = new ListData(key)
                {
                    paperData = new List<ListElementData>(newData)
                };

                if (listData.Count != 0)
                {
                    // The replaced list stays in the history, but its elements are disposed.
                    foreach (var oldData in CurrentList.paperData) oldData.Dispose();
                }
                
                listData.Add(paperData);
            }
            else
            {
                CurrentList.paperData.AddRange(newData);
            }
            InvokeListUpdated(true);
        }
        
  
        private void OnLanguageChanged()
        {
            // False tells views to rewrite their existing slots instead of rebuilding them.
            InvokeListUpdated(false);
        }

   

        public virtual void Complete(ListElementData data)
        {
            data.isComplete = true;
            OnComplete?.Invoke(data);
        }

        protected void InvokeListUpdated(bool newData)
        {
            OnListUpdated?.Invoke(newData);
        }
    }
}
