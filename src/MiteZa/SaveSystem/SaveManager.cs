/*
 * When the game module starts, a missing global save is created and set up with New, while an
 * existing one is loaded and Continued; Start runs in both cases. End saves the global save before
 * ending it.
 */
using MiteZa.GameModules;

namespace MiteZa.SaveSystem
{
	public class SaveManager : GameModule
	{
		public override void Start()
		{
			if (!SaveUtils.GlobalExist())
			{
				SaveUtils.GlobalSave = new SaveData();
				SaveUtils.AddGlobalModules(false);

				SaveUtils.GlobalSave.New();
				SaveUtils.GlobalSave.Start();
			}
			else
			{
				SaveUtils.LoadGlobal();

				SaveUtils.GlobalSave.Continue();
				SaveUtils.AddGlobalModules(true);

				SaveUtils.GlobalSave.Start();
			}

			SaveUtils.DeleteOldDirectories();
		}

		public override void End()
		{
			SaveUtils.SaveGlobal();
			SaveUtils.GlobalSave.End();
		}
	}
}
