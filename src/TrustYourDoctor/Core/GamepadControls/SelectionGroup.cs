/*
 * Serializable gamepad navigation for one group of selectables, with an array of entry points for
 * each compass direction. MoveSelection searches breadth-first from the current selection's
 * targets in the pressed direction, or from the group's own array when nothing is selected. It
 * stops at the first object that accepts selection. An accepting object either becomes
 * CurrentSelectable or, when it declines to be stood on, is activated in place. The
 * CurrentSelectable setter is the single place that calls OnDeselect on the old object and
 * OnSelect on the new one.
 */
using MiteZa.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace TrustYourDoctor.Core.GamepadControls
{
    [Serializable]
    public class SelectionGroup
    {
        [SerializeField] private GamepadSelectableObject[] northSelectables;
        [SerializeField] private GamepadSelectableObject[] westSelectables;
        [SerializeField] private GamepadSelectableObject[] southSelectables;
        [SerializeField] private GamepadSelectableObject[] eastSelectables;
        
        private GamepadSelectableObject _currentSelectable;

        public GamepadSelectableObject CurrentSelectable
        {
            get => _currentSelectable;
            private set
            {
                // Assigning the same object again skips the deselect and select pair.
                if (_currentSelectable == value) return;
                _currentSelectable?.OnDeselect();
                _currentSelectable = value;
                _currentSelectable?.OnSelect();
            }
        }

        public void MoveSelection(SelectionDirection direction)
        {
            var selectables = GetInitialSelectionGroup(direction);

            // No targets in this direction clears the selection instead of keeping the old one.
            if (selectables.IsNullOrEmpty())
            {
                CurrentSelectable = null;
                return;
            }
            
            Queue<GamepadSelectableObject> selectablesQueue = new Queue<GamepadSelectableObject>(selectables);
            // Visited set, so cycles in the target graph cannot loop forever.
            HashSet<GamepadSelectableObject> checkedSelectable = new HashSet<GamepadSelectableObject>();
            
            while (selectablesQueue.Count > 0)
            {
                var selectable = selectablesQueue.Dequeue();
                
                // Skips null or destroyed entries and objects already tried.
                if (!selectable || checkedSelectable.Contains(selectable))
                {
                    continue;
                }
                
                // Example: current is A and its East targets are [B, C]. B refuses and enqueues
                // its East target D, so the queue becomes C, D. If C accepts with standOn true, it
                // becomes current and D is never checked.
                if (selectable.TryToSelect(out bool standOn))
                {
                    Debug.Log($"Select {selectable.gameObject.name}, stand: {standOn}", selectable.gameObject);
                    // standOn false activates the object but leaves the current selection
                    // unchanged.
                    if (standOn)
                    {
                        CurrentSelectable = selectable;
                    }
                    else selectable.OnActivate();

                    return;
                }
                
                Debug.Log($"Could not select {selectable.gameObject.name}", selectable.gameObject);
                checkedSelectable.Add(selectable);

                var nextQueue = selectable.GetSelectionTargets(direction);
                if (nextQueue.IsNullOrEmpty())
                {
                    continue;
                }

                foreach (var nextTarget in nextQueue)
                {
                    selectablesQueue.Enqueue(nextTarget);
                }
            }

            // Every reachable candidate refused, so the selection is cleared.
            CurrentSelectable = null;
        }

        public void MoveSelectionTo(GamepadSelectableObject selectable)
        {
            // Null clears the selection.
            if (selectable == null)
            {
                CurrentSelectable = null;
                return;
            }

            // A refusal here keeps the current selection, unlike MoveSelection, which clears it.
            if (!selectable.TryToSelect(out var standOn))
            {
                return;
            }

            if (standOn)
            {
                CurrentSelectable = selectable;
            }
            else selectable.OnActivate();
        }

        public void ActivateCurrent()
        {
            CurrentSelectable?.OnActivate();
        }

        private GamepadSelectableObject[] GetInitialSelectionGroup(SelectionDirection direction)
        {
            // When something is selected, its own neighbours replace the group's arrays as the
            // starting set.
            if (CurrentSelectable)
            {
                return CurrentSelectable.GetSelectionTargets(direction);
            }

            return GetSelectionTargets(direction);
        }
        
        private GamepadSelectableObject[] GetSelectionTargets(SelectionDirection direction)
        {
            // Unknown directions give null, which MoveSelection treats as having no targets.
            return direction switch
            {
                SelectionDirection.North => northSelectables,
                SelectionDirection.West => westSelectables,
                SelectionDirection.South => southSelectables,
                SelectionDirection.East => eastSelectables,
                _ => null
            };
        }
    }
}
