/*
 * Generic view that mirrors the latest list of a ListGiverModule into pooled ListItem slots. It
 * subscribes and draws at once in Start, and it unsubscribes in OnDestroy if the module still
 * exists. A fresh-data update releases every slot and fills one per element. A language update
 * rewrites the slots in use, index by index, and a completion only refreshes the strikethrough.
 */
using MiteZa.Extensions;
using MiteZa.GameModules;
using com.MiteZa.Misc;
using TrustYourDoctor.Runtime.ListPaper;
using UnityEngine;
using UnityEngine.UI;


namespace TrustYourDoctor.Core.ListGiver
{
    public abstract class ListViewBase<T>:MonoBehaviour where T:ListGiverModule
    {
       [SerializeField]
       protected Pool<ListItem> pool;

       protected T GetModule()=>GameModulesHandler.GameModules.GetModule<T>();

       protected virtual void Start()
       {
           var module = GetModule();
           module.OnListUpdated += OnListUpdated;
           module.OnComplete += OnTaskComplete;
           OnListUpdated(true);
       }

       protected  void OnDestroy()
       {
           if (GameModulesHandler.GameModules.TryGetModule(out T module))
           {
               module.OnListUpdated -= OnListUpdated;
               module.OnComplete -= OnTaskComplete;
           }
       }

       protected virtual void OnTaskComplete(ListElementData element)
       {
           CheckStrikeThrough();
       }

       protected virtual void OnListUpdated(bool freshData)
       {
           void SetSlotData(ListItem slot, ListElementData data)
           {
               slot.SetImage(data.GetVisual());
               slot.SetItemText(data.GetText());
               slot.StrikethroughText(data.isComplete);
           }
           var data =  GetModule().GetData();
           if (data == null) return;
           
           if (freshData)
           {
               pool.ReleaseAll();

               foreach (var something in data.paperData)
               {
                   SetSlotData(pool.GetNext(), something);
               }
           }
           else
           {
               // Slot i gets element i, which relies on pool.used listing slots in the order they
               // were filled during the fresh pass.
               for (int i=0;i<pool.used.Count;i++)
               {
                   SetSlotData(pool.used[i], data.paperData[i]);
               }
               
           }
           
       }

       protected virtual void CheckStrikeThrough()
       {
           var mod = GetModule().GetData();
           if (mod == null) return;
           // Counts over the list's elements but indexes the used slots, so the slots must match
           // the elements one to one.
           for (int i=0;i< mod.paperData.Count;i++)
           {
               pool.used[i].StrikethroughText(mod.paperData[i].isComplete);
           }
       }
   }
}
