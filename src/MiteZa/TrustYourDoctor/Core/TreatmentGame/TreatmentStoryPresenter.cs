/*
 * Keeps a treatment story view in step with its model. Initialize subscribes to the model's
 * slot-change event, each change is forwarded to the view's UpdateSlot, and Dispose unsubscribes.
 * Each Initialize call adds one subscription, so it should be paired with one Dispose.
 */
using System;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public class TreatmentStoryPresenter : IDisposable
    {
        private readonly TreatmentStoryModel model;
        private readonly TreatmentStoryView view;
        
        public TreatmentStoryPresenter(TreatmentStoryModel argModel, TreatmentStoryView argTreatmentStoryView)
        {
            model = argModel;
            view = argTreatmentStoryView;
        }

        public void Initialize()
        {
            model.OnSlotChanged += OnTreatmentSlotChanged;
        }

        public void Dispose()
        {
            model.OnSlotChanged -= OnTreatmentSlotChanged;
        }

        void OnTreatmentSlotChanged(int argIndex, TreatmentSlot argSlot)
        {
            view.UpdateSlot(argIndex, argSlot);
        }
    }
}
