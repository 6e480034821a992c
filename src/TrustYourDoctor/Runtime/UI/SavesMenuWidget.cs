/*
 * Draws the save history as a tree of pooled slot widgets joined by pooled line widgets, and lets
 * the player play or delete saves from it. Each time a context is set, both pools are released and
 * a coroutine lays out the nodes depth-first, one per frame. Deleting a save saves global data and
 * rebuilds the tree. The deletion event hides the widget once no saves remain. Playing hides the
 * widget and runs the continue-game action for that node.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.MiteZa.Misc;
using MiteZa.Core;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.UI;
using TrustYourDoctor.MainMenu;
using TrustYourDoctor.Runtime.SaveMap;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class SavesMenuWidget : Widget , INavigationIntiator
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private RectTransform content;

        [Header("Pool")]
        [SerializeField] private Pool<SaveSlotUI> saveSlotsPool;
        [SerializeField] private Pool<SaveLineUI> linesPool;

        /// <summary>
        /// Set to the first placed slot after layout, and later to the play button of whichever
        /// slot is selected. Navigation starts from here.
        /// </summary>
        private Behaviour selected;
        
        public Behaviour FirstSelectableObject => selected;
        
        protected override void OnActivate()
        {
            GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().OnSaveSlotDeleted += OnSaveDeleted;
            GameModulesHandler.GlobalModules.GetModule<InputModule>().UINavigation.RegisterNavigator(this);
        }

        protected override void OnDeactivate()
        {
            GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().OnSaveSlotDeleted -= OnSaveDeleted;
            GameModulesHandler.GlobalModules.GetModule<InputModule>().UINavigation.UnregisterNavigator(this);
        }

        protected override void OnContextSet()
        {
            closeButton.onClick.AddListener(() =>
            {
                var uiManager = GameModulesHandler.GlobalModules.GetModule<UIModule>();
                uiManager.widgetCommand.Undo();
            });
            UpdateSavesTree();
        }

        private void UpdateSavesTree()
        {
            saveSlotsPool.ReleaseAll();
            linesPool.ReleaseAll();
            // The rebuild runs as a coroutine, so the tree appears over several frames rather than
            // at once.
            StartCoroutine(EPlaceSlots());
        }

        private IEnumerator EPlaceSlots()
        {
            // Waits one frame after the pools are released before placing anything.
            yield return null;
            Dictionary<SaveNode, SaveSlotUI> slotUis = new Dictionary<SaveNode, SaveSlotUI>();
            var savesMap = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>();
            int row = 0;
            int maxColumn = 0;
            Vector2 nodeSize = (saveSlotsPool.Prefab.transform as RectTransform).rect.size;
            Stack<SaveNode> stack = new Stack<SaveNode>();

            // Roots have parentId -1. Pushing them in reverse means the first root in the list is
            // popped first, and children are pushed the same way. Every parent is placed before
            // its children, so its slot is already in slotUis when the line is drawn.
            var rootNodes = savesMap.saveNodes.Where(x => x.parentId == -1).Reverse();
            stack.AddRange(rootNodes);
            
            while (stack.Count > 0)
            {
                SaveNode saveNode = stack.Pop();
                // A node met a second time is skipped, so it is placed only once.
                if (!slotUis.ContainsKey(saveNode))
                {
                    var slotsArray = savesMap.saveNodes.Where(x => x.parentId == saveNode.id).Reverse().ToArray();
                    stack.AddRange(slotsArray);
                    
                    SaveSlotUI spawned = saveSlotsPool.GetNext();
                    spawned.Initialize(this, saveNode);
                    slotUis.Add(saveNode, spawned);
                        
                    RectTransform nodeRectTransform = spawned.transform as RectTransform;
                    // The column comes from the day, and the row only advances after a leaf. Take
                    // a day-1 root with day-2 children A and B: the root and A share row 0, A is a
                    // leaf so the row becomes 1, and B goes on row 1. The first child of a branch
                    // stays on its parent's row, and each later sibling starts a new row.
                    nodeRectTransform.anchoredPosition = new Vector2((saveNode.day - 1) * (nodeSize.x + 50), -row * (nodeSize.y + 20));

                    if (slotsArray.Length == 0)
                    {
                        row++;
                    }

                    if (saveNode.day > maxColumn)
                    {
                        maxColumn = saveNode.day;
                    }
                    
                    // Waits a frame before drawing the line, and each node costs one frame.
                    yield return null;
                    

                    var parent = savesMap.saveNodes.FirstOrDefault(x => x.id == saveNode.parentId);
                    if (parent != null)
                    {
                        RectTransform parentRectTransform = slotUis[parent].transform as RectTransform;

                        // Moves both corners from the top-left to the centre of the slot, so the
                        // line runs from the parent's centre to the child's centre.
                        Vector2 offset = new Vector2(nodeSize.x / 2, nodeSize.y / -2);
                        Vector2 position = nodeRectTransform.anchoredPosition + offset;
                        Vector2 parentPosition = parentRectTransform.anchoredPosition + offset;
                        Vector2 size = position - parentPosition;
                        SaveLineUI line = linesPool.GetNext();
                        line.SetRect(parentPosition, size);
                        line.ConfigureLine();
                        // Sibling index 0 draws the line behind all the slots.
                        line.transform.SetSiblingIndex(0);
                    }
                }
            }
            // Each day column is as wide as a node plus 50, and each row is as high as a node plus
            // 20, matching the spacing used to place the slots.
            content.sizeDelta = new Vector2(maxColumn * nodeSize.x + (maxColumn * 50), row * nodeSize.y + (row * 20));
            selected = saveSlotsPool.used[0];
        }

        private void OnSaveDeleted()
        {
            if (GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().HasAnySaves == false)
            {
                GameModulesHandler.GlobalModules.GetModule<UIModule>().HideWidget(key);
            }
        }

        public void Delete(SaveNode saveNode)
        {
            GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().DoDelete(saveNode);
            // Global save data is written before the tree is rebuilt, so the rebuild reads the map
            // after the deletion.
            SaveUtils.SaveGlobal();
            UpdateSavesTree();
        }

        public async void Play(SaveNode argSaveNode)
        {
            // The widget is hidden before the continue action is awaited.
            GameModulesHandler.GlobalModules.GetModule<UIModule>().HideWidget(key);
            ContinueGameActionContainer applyButtonActionContainer =
                new ContinueGameActionContainer(argSaveNode);
            await applyButtonActionContainer.RunTask();
        }

        public void SetSelected(Behaviour selected)
        {
            this.selected = selected;
        }

        public void OnMoveToBack()
        {
        }

        public void OnMoveToFront()
        {
        }
    }
}
