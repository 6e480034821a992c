/*
 * Codex page whose anomaly gives every physical symptom block a random anomaly sprite. The
 * original sprites are saved so ending the anomaly can restore them by index. The saved array is
 * cleared after restoring, so a second end call does nothing.
 */
using System;
using UnityEngine;
using MiteZa.Extensions;
using TrustYourDoctor.Core.Illnesses;

namespace TrustYourDoctor.Runtime.UI.CodexPageWidgets
{
    public class PhysicalAnomalyCodexPage : CodexPageWidget, IAnomalyPage
    {
        [SerializeField] private Transform physicalSymptomBlocksContainer;
        [SerializeField] private Sprite[] anomalyImagesForBlocks;

        // Stores the sprites of the blocks before anomaly set.
        [NonSerialized] private Sprite[] ogSprites;

        public void BeginAnomaly()
        {
            if (!physicalSymptomBlocksContainer) return;
            
            var symptomBlocks = physicalSymptomBlocksContainer.GetComponentsInChildren<PhysicalSymptomBlock>();
            if (symptomBlocks.Length == 0)
            {
                Debug.LogError("HUH???");
                return;
            }

            // Originals are saved in child order, and EndAnomaly restores them in that order, so
            // the blocks must stay in the same order in between.
            ogSprites = new Sprite[symptomBlocks.Length];
            for (int i = 0; i < ogSprites.Length; i++)
            {
                ogSprites[i] = symptomBlocks[i].SymptomImage.sprite;
            }

            foreach (var symptomBlock in symptomBlocks)
            {
                // Each block draws independently, so several blocks can show the same anomaly
                // sprite.
                symptomBlock.SymptomImage.sprite = anomalyImagesForBlocks.RandomElement();
            }
            
            OnUpdate();
        }

        public void EndAnomaly()
        {
            Debug.Log("end");
            // Nothing to restore if BeginAnomaly saved no sprites or the container is missing.
            if (ogSprites.IsNullOrEmpty() || !physicalSymptomBlocksContainer) return;
            Debug.Log("end 1");
            var symptomBlocks = physicalSymptomBlocksContainer.GetComponentsInChildren<PhysicalSymptomBlock>();
            for (int i = 0; i < symptomBlocks.Length; i++)
            {
                symptomBlocks[i].SymptomImage.sprite = ogSprites[i];
            }

            ogSprites = null;
            OnUpdate();
        }
    }
    
}
