/*
 * Ordered list of GameModule instances driven by lifecycle calls. Start, Tick, OnGUI and
 * DrawGizmos forward to each module in list order, and Tick skips the modules while paused. Ending
 * is deferred: End only raises a flag, and the next Tick ends every module and empties the list.
 * AddModule raises OnModuleAdded, which AwaitModule uses to hand a module to callers that asked
 * before it existed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using UnityEngine;

namespace MiteZa.GameModules
{
    public class GameModuleContainer
    {
        public bool isPaused;
        public List<GameModule> modules = new List<GameModule>();
        /// <summary>
        /// Set by End and cleared by EndAllModules; it is checked on every Tick, even while paused.
        /// </summary>
        public bool isAboutToEndModules;
        
        public event Action<GameModule> OnModuleAdded;
        public event Action OnModulesInitialized;
        public event Action<GameModule> OnModuleRemoved;

        public void Start()
        {
            modules.ForEach(x => x.Start());
            OnModulesInitialized?.Invoke();
        }

        public void Tick()
        {
            if (!isPaused)
            {
                modules.ForEach(x => x.Tick());
            }

            if (isAboutToEndModules)
            {
                EndAllModules();
            }
        }

        public void OnGUI()
        {
            modules.ForEach(x => x.OnGUI());
        }
        public void DrawGizmos()
        {
            modules.ForEach(x => x.OnDrawGizmos());
        }

        public void End()
        {
            isAboutToEndModules = true;
        }

        /// <summary>
        /// Clears the flag first, then calls End on each module in list order before emptying the
        /// list, so no later Tick reaches them.
        /// </summary>
        private void EndAllModules()
        {
            isAboutToEndModules = false;
            modules.ForEach(x => x.End());
            modules.Clear();
        }
        
        public GameModule AddModule(GameModule gameModule)
        {
            modules.Add(gameModule);
            OnModuleAdded?.Invoke(gameModule);
            return gameModule;
        }
        
        public GameModule AddModule(Type type)
        {
            var gameModule = ScriptableObject.CreateInstance(type) as GameModule;
            modules.Add(gameModule);
            OnModuleAdded?.Invoke(gameModule);
            return gameModule;
        }
        
        public T AddModule<T>() where T : GameModule
        {
            return AddModule(typeof(T)) as T;
        }
        
        /// <summary>
        /// Unlike AddModule, this skips types that do not derive from GameModule, logging an error
        /// for each. It also raises no OnModuleAdded, so AwaitModule callers are not told about
        /// modules added here. Returns the container for chaining.
        /// </summary>
        public GameModuleContainer AddModules(params Type[] types)
        {
            for (var index = 0; index < types.Length; index++)
            {
                var type = types[index];
                if (!type.IsSubclassOf(typeof(GameModule)))
                {
                    Debug.LogError($"type {type.FullName} is not subclass of {typeof(GameModule).FullName}");
                    continue;
                }

                var gameModule = ScriptableObject.CreateInstance(type) as GameModule;
                modules.Add(gameModule);
            }

            return this;
        }
        
        public void EndModule<T>(T module) where T : GameModule
        {
            module.End();
            RemoveModule(module);
        }
        
        /// <summary>
        /// Raises OnModuleRemoved before removal, whether or not the module is actually in the
        /// list.
        /// </summary>
        public void RemoveModule<T>(T module) where T : GameModule
        {
            OnModuleRemoved?.Invoke(module);
            modules.Remove(module);
        }
        
        /// <summary>
        /// Matches with "is", so subclasses of T match too; raises no OnModuleRemoved.
        /// </summary>
        public void RemoveModule<T>() where T : GameModule
        {
            modules.Remove(x => x is T);
        }
        
        /// <summary>
        /// Matches the exact runtime type only, not subclasses, and raises OnModuleRemoved from
        /// inside the predicate when a module matches.
        /// </summary>
        public void RemoveModule(Type type)
        {
            modules.Remove(x =>
            {
                if (x.GetType() == type)
                {
                    OnModuleRemoved?.Invoke(x);
                    return true;
                }

                return false;
            });
        }
        
        public T GetModule<T>() where T : GameModule
        {
            return modules.FirstOrDefault(x => x is T) as T;
        }
        
        public bool TryGetModule<T>(out T module) where T : GameModule
        {
            module = GetModule<T>();
            return module != null;
        }
        
        /// <summary>
        /// The class constraint, unlike GetModule's, lets T be an interface that a module
        /// implements.
        /// </summary>
        public T FindModule<T>() where T : class
        {
            return modules.FirstOrDefault(x => x is T) as T;
        }
        
        public bool TryFindModule<T>(out T module) where T : class
        {
            module = FindModule<T>();
            return module != null;
        }
        
        /// <summary>
        /// Runs the callback at once when a T is already present. Otherwise it subscribes a handler
        /// that fires for the first T passed to OnModuleAdded and then unsubscribes itself.
        /// </summary>
        public void AwaitModule<T>(Action<T> callback) where T : GameModule
        {
            if (TryGetModule<T>(out var existingModule))
            {
                callback(existingModule);
                return;
            }

            // Declared as null first so the lambda can refer to itself when unsubscribing.
            Action<GameModule> onModuleAdded = null;
            onModuleAdded = (argModule) =>
            {
                if (argModule is T module)
                {
                    callback(module);
                    OnModuleAdded -= onModuleAdded;
                }
            };
            OnModuleAdded += onModuleAdded;
        }
    }
}
