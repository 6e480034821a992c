/*
 * Holds a save's list of SaveModule objects and passes the lifecycle calls (New, Continue, Start,
 * Tick, End, OnGUI) to every module in list order. It also turns the whole set into one JSON
 * string and back. Each module is stored as its assembly-qualified type name plus its own JSON, so
 * loading can recreate the concrete type; entries whose type no longer resolves are dropped. The
 * slot id comes from the SaveInfoModule in the list. After LoadSaveData the caller still has to
 * call Continue and then Start, as SaveManager does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MiteZa.SaveSystem
{
	[Serializable]
	public class SaveData : IGetId
	{
		/// <summary>
		/// SerializeReference lets Unity keep the concrete subclass of each entry rather than
		/// serializing every entry as the abstract base.
		/// </summary>
		[SerializeReference] public List<SaveModule> modules = new();

		public int Id
		{
			// Reads the first SaveInfoModule in the list; with none present GetModule returns null
			// and this throws a NullReferenceException.
			get => this.GetModule<SaveInfoModule>().slotId;
			set => throw new NotSupportedException();
		}

		public void New()
		{
			modules.ForEach(x => x.New());
		}

		public void Continue()
		{
			modules.ForEach(x => x.Continue());
		}

		public void Tick()
		{
			modules.ForEach(x => x.Tick());
		}

		public void End()
		{
			modules.ForEach(x => x.End());
			// The list is emptied once every module has ended, so this SaveData holds no modules
			// afterwards.
			modules.Clear();
		}

		public void AddModules<T>(IEnumerable<T> modules, bool @continue = false) where T : SaveModule
		{
			foreach (var module in modules)
			{
				AddModule(module, @continue);
			}
		}
		
		/// <summary>
		/// Doesn't invoke Start.
		/// </summary>
		public T AddModule<T>(bool @continue) where T : SaveModule, new()
		{
			if (@continue && HasModule<T>(out T result))
				return result;

			result = new T();
			modules.Add(result);
			if (@continue) result.New(); // Initial setup is done only for newly created modules.
			
			return result;
		}

		/// <summary>
		/// Doesn't invoke Start.
		/// </summary>
		public T AddModule<T>(T argSaveModule, bool @continue = false) where T : SaveModule
		{
			// With @continue, the first existing module that is an instance of the argument's
			// runtime type (subclasses included) is returned, and the argument is not added.
			if (@continue && modules.FirstOrDefault(argSaveModule.GetType().IsInstanceOfType) is T result)
				return result;

			modules.Add(argSaveModule);
			if (@continue) argSaveModule.New();

			return argSaveModule;
		}

		public T GetModule<T>() where T : SaveModule
		{
			return modules.FirstOrDefault(x => x is T) as T;
		}

		/// <summary>
		/// Unlike GetModule, T is only constrained to a class, so a module can be found through an
		/// interface it implements.
		/// </summary>
		public T FindModule<T>() where T : class
		{
			return modules.FirstOrDefault(x => x is T) as T;
		}

		public void RemoveModule<T>() where T : SaveModule
		{
			// Builds a new list, which drops every module of type T or a subclass of it.
			modules = modules.Where(x => !(x is T)).ToList();
		}
		
		public bool HasModule<T>()
		{
			return modules.Any(x => x is T);
		}

		private bool HasModule<T>(out T saveModule) where T : SaveModule
		{
			saveModule = this.GetModule<T>();
			return saveModule != null;
		}

		public void OnGUI()
		{
			foreach (var saveModule in modules)
			{
				saveModule.OnGUI();
			}
		}

		public string GetJsonSaveData()
		{
			GameSaveDataSerialized gameSaveData = new GameSaveDataSerialized();

			for (int i = 0; i < modules.Count; i++)
			{
				SaveModule saveModule = modules[i];
				gameSaveData.Add(
					// We save the assembly qualified name since it contains the whole scope and module assembly where the type comes from, that allows us to deserialize the data in an expected way.
					saveModule.GetType().AssemblyQualifiedName,
					saveModule.GetJsonSaveData()
				);
			}
			
			return JsonUtility.ToJson(gameSaveData);
		}

		public void LoadSaveData(string data)
		{
			// The previous modules are replaced without End being called on them.
			modules = new List<SaveModule>();
			var serializedGameSaveData = JsonUtility.FromJson<GameSaveDataSerialized>(data);

			foreach (var module in serializedGameSaveData.modules)
			{
				var newModule = SaveModule.FromJson(module.name, module.content);
				if (newModule != null) modules.Add(newModule);
			}
		}

		public void Start()
		{
			modules.ForEach(x => x.Start());
		}

		/// <summary>
		/// JsonUtility only serializes an object at the top level, so the module entries are
		/// wrapped in this class.
		/// </summary>
		[Serializable]
		class GameSaveDataSerialized
		{
			public List<TypeAndContent> modules = new List<TypeAndContent>();

			public void Add(string name, string content)
			{
				modules.Add(new TypeAndContent { name = name, content = content });
			}
		}
	}
}
