/*
 * Keeps the tree of save slots, whose nodes are linked by parentId and loaded from
 * SavesMapSaveModule in Start. When the stored version differs from VERSION, Start deletes every
 * node and its slot file, then writes the global save. CreateNewSaveNode makes a new current node
 * whose game mode comes from CurrentGameMode, so SetGameMode must run first. DoSave then adds that
 * node to saveNodes and writes both its slot and the global save. Deleting a node also walks its
 * descendants, deleting their files before removing them from the list.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Common.Miscellaneous.Version;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.GameModes;
using TrustYourDoctor.Runtime.Modes;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;
using SaveNode = MiteZa.SaveSystem.SaveNode;

namespace TrustYourDoctor.Runtime.SaveMap
{
    public class SavesMapGameModule : GameModule
    {
        public const string VERSION = "v.1.1";

        public List<SaveNode> saveNodes = new();

        public Version savedVersion;
        
        private SaveNode _currentNode = null;
        public SaveNode CurrentNode => _currentNode;

        public bool skipTutorialsThisRun;
        public override void Start()
        {
            var saveModule = SaveUtils.GlobalSave.GetModule<SavesMapSaveModule>();
            
            foreach (var saveNodeDto in saveModule.saveNodeRoots)
            {
                saveNodes.Add(new SaveNode(saveNodeDto));
            }

            savedVersion = string.IsNullOrWhiteSpace(saveModule.version) ? new Version() : new Version(saveModule.version);
            // Any mismatch wipes all slots, including a blank stored version read as an empty
            // Version. ToArray snapshots the list because deletion removes entries from saveNodes.
            if(savedVersion != VERSION)
            {
                foreach (var node in saveNodes.ToArray())
                {
                    DoDeleteWithoutNotification(node);
                }
                savedVersion = new Version(VERSION);
                SaveUtils.SaveGlobal();
            }
        }

        /// <summary>
        /// Scratch queue for a single delete: DeleteInternal fills it and
        /// DoDeleteWithoutNotification drains it.
        /// </summary>
        private Queue<SaveNode> queue;
        public void DoDelete(SaveNode argSaveNode)
        {
            DoDeleteWithoutNotification(argSaveNode);
            OnSaveSlotDeleted?.Invoke();
        }

        /// <summary>
        /// Removal waits until the recursion finishes because DeleteInternal enumerates saveNodes
        /// with Where, and removing entries inside that loop would break the enumeration. For
        /// example, deleting A with child B and grandchild C queues A, B and C, deletes their three
        /// slot files, then removes all three.
        /// </summary>
        private void DoDeleteWithoutNotification(SaveNode argSaveNode)
        {
            queue = new Queue<SaveNode>();

            DeleteInternal(argSaveNode);

            while (queue.Count != 0)
            {
                saveNodes.Remove(queue.Dequeue());
            }
        }

        public GameMode CurrentGameMode { get; private set; }

        /// <summary>
        /// Depth-first: each node's file is deleted before its children are visited.
        /// </summary>
        private void DeleteInternal(SaveNode argSlotToDelete)
        {
            queue.Enqueue(argSlotToDelete);
            Debug.Log("Delete: " + argSlotToDelete.fileName);
            SaveUtils.DeleteSlot(argSlotToDelete.fileName);

            foreach (var node in saveNodes.Where(x => x.parentId == argSlotToDelete.id))
            {
                DeleteInternal(node);
            }
        }

        /// <summary>
        /// The previous mode's End runs before the new mode is built, so an unhandled enum value
        /// throws after that End has already run.
        /// </summary>
        public void SetGameMode(SaveNode.GameMode argGameModeType)
        {
            CurrentGameMode?.End();
            switch (argGameModeType)
            {
                case SaveNode.GameMode.ChillMode:
                    CurrentGameMode = new ChillGameMode();
                    break;
                case SaveNode.GameMode.ClassicMode:
                    CurrentGameMode = new ClassicGameMode();
                    break;
                case SaveNode.GameMode.TimeRushMode:
                    CurrentGameMode = new TimeRushGameMode();
                    break;
                case SaveNode.GameMode.InfinityMode:
                    CurrentGameMode = new InfinityGameMode();
                    break;
                case SaveNode.GameMode.DoNoHarmMode:
                    CurrentGameMode = new DoNoHarmGameMode();
                    break;
                case SaveNode.GameMode.Nightmare:
                    CurrentGameMode = new NightmareGameMode();
                    break;
                default:
                    throw new System.NotImplementedException();
            }
            CurrentGameMode?.Init();
        }

        /// <summary>
        /// Passing null clears the current node without saving.
        /// </summary>
        public void SetCurrentNode(SaveNode argSaveNode)
        {
            _currentNode = argSaveNode;
            if (argSaveNode != null)
            {
                argSaveNode.updateTime = System.DateTime.Now;
                SaveUtils.SaveGlobal();
            }
        }

        public void CreateNewSaveNode()
        {
            // The file name is the absolute hash of the current time in the "f" format. On a
            // clash, a random digit suffix such as "_7" is appended, repeating until no existing
            // node uses the name.
            string fileName = Mathf.Abs(System.DateTime.Now.ToString("f").GetHashCode()).ToString();
            while (saveNodes.FirstOrDefault(x => x.fileName == fileName) != null)
            {
                fileName += $"_{Random.Range(0, 10)}";
            }

            // Built from the current node, which may be null, with an id unique among saveNodes.
            // The node becomes current here but joins saveNodes only when DoSave runs.
            SaveNode newNode = new(_currentNode)
            {
                updateTime = System.DateTime.Now,
                createTime = System.DateTime.Now,
                fileName = fileName,
                gameMode = CurrentGameMode.GameModeType,
                id = saveNodes.GetUniqueId()
            };

            SetCurrentNode(newNode);
        }

        /// <summary>
        /// Requires a current node. AddIfDoesntContain keeps repeated saves of the same node from
        /// duplicating it in the list.
        /// </summary>
        public void DoSave()
        {
            _currentNode.UpdateSlot();
            saveNodes.AddIfDoesntContain(_currentNode);
            SaveUtils.SaveToSlot(_currentNode.fileName, false);
            SaveUtils.SaveGlobal();
        }

        /// <summary>
        /// Lets the first save of a run create its node.
        /// </summary>
        public void DoSaveOrCreateNew()
        {
            if (_currentNode == null)
            {
                CreateNewSaveNode();
            }
            DoSave();
        }

        public void DoDeleteCurrent()
        {
            if (_currentNode == null)
            {
                return;
            }
            DoDeleteWithoutNotification(_currentNode);
            OnSaveSlotDeleted?.Invoke();
        }

        /// <summary>
        /// Raised by DoDelete and DoDeleteCurrent, but not by the version wipe in Start.
        /// </summary>
        public event System.Action OnSaveSlotDeleted;

        public bool HasAnySaves => saveNodes.Count > 0;
    }
}
