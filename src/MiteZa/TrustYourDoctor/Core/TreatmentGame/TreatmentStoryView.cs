/*
 * Lays out one pooled slot row per model slot, numbered from 1, and connects a fresh presenter so
 * later slot changes repaint single rows. Initialize can be called again for a new model: it
 * releases the pool, rebuilds the rows and disposes the previous presenter.
 */
using System.Linq;
using com.MiteZa.Misc;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public class TreatmentStoryView : MonoBehaviour
    {
        [SerializeField] Pool<TreatmentStorySlotView> treatmentStorySlotPool;
        TreatmentStoryPresenter argPresenter;
        
        public void Initialize(TreatmentStoryModel argModel)
        {
            // Releases every row first so repeated Initialize calls do not stack rows.
            treatmentStorySlotPool.ReleaseAll();
            for (int i = 0; i < argModel.maxSlots; i++)
            {
                treatmentStorySlotPool.GetNext().SetIndex(i + 1);
                // Moves the newly taken row to sibling position i, so on-screen order matches slot
                // index whatever order the pool hands rows out in.
                treatmentStorySlotPool.used.Last().transform.SetSiblingIndex(i);
            }
            // Drops the old model subscription before subscribing to the new model.
            argPresenter?.Dispose();
            argPresenter = new TreatmentStoryPresenter(argModel, this);
            argPresenter.Initialize();

            // Only slots already filled are painted now. Later fills arrive through the presenter.
            for (int i = 0; i < argModel.UsedSlots; i++)
                UpdateSlot(i, argModel.GetSlot(i));
        }
        private void OnDisable()
        {
            // After a disable, the view gets no slot updates until Initialize runs again.
            argPresenter?.Dispose();
        }
        public void UpdateSlot(int argIndex, TreatmentSlot argSlot)
        {
            // argIndex must be below maxSlots, since only that many rows were taken from the pool.
            treatmentStorySlotPool.used[argIndex].SetTreatmentSlot(argSlot);
        }
    }
}
