using System;
using UnityEngine;

namespace MiteZa.SaveSystem
{
	[Serializable]
	public abstract class SaveModule
	{
		/// <summary>
		/// Called when a new save data is created
		/// </summary>
		public virtual void New() { }
		
		/// <summary>
		/// Called when an existing save data is imported
		/// </summary>
		public virtual void Continue() { }
		
		/// <summary>
		/// Called when the entire save data is started up
		/// </summary>
		public virtual void Start() { }
		
		/// <summary>
		/// Use the Start method instead.
		/// Save modules are data containers! They don't care about being ticked.
		/// This doesn't do anything on it's own. It's also the last method on the call stack that still gets called.
		/// </summary>
		[Obsolete("Save modules are data containers! They are no longer ticked")]
		public virtual void Tick() {}
		
		/// <summary>
		/// Called when we transition to another scene and the module needs to clean up it's references
		/// </summary>
		public virtual void End() { }

		/// <summary>
		/// Called when we save the game
		/// </summary>
		public virtual string GetJsonSaveData()
		{
			// Uses Unity's JsonUtility, so only fields Unity can serialize are written.
			return JsonUtility.ToJson(this);
		}

		/// <summary>
		/// Used by <see cref="SaveData"/> during the loading process 
		/// <paramref name="name"/> - The name of the type spawned from this class instance under <see cref="SaveModule.GetJsonSaveData"/>
		/// <paramref name="content"/> - This is a json of a data class. Basically any SaveModule. 
		/// <see cref="SaveModule.GetJsonSaveData"/> simply tries to serialize itself into a json and returns it.
		/// </summary>
		/// <returns>
		/// SaveModule if the name refers to some type in the game, null otherwise
		/// </returns>
		public static SaveModule FromJson(string name, string content)
		{
			// Name refers to the type of the module (data class) returned by type.
			Type type = Type.GetType(name);

			// In case the type is not found, we skip this module
			if (type == null) return null;

			// Json is just a bunch of serialized variables which we are storing in our module (a data class).
			// So result here is just an instance of that data class. But since this is SaveModule, it returns it.
			return JsonUtility.FromJson(content, type) as SaveModule;
		}

		/// UnityEngine.GUI related. Not used in the production
		[Obsolete("Save modules are data containers! They are no longer ticked OnGUI")]
		public virtual void OnGUI()
		{
		}
	}
}
