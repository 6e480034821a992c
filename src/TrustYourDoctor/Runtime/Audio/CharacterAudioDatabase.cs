/*
 * Picks FMOD dialogue event references for characters. A possessing creature's speak sounds come
 * first, then the Manipulator creature's when lockPatientSpeechSound is set. Otherwise a path is
 * built from the character's gender folder and dialogueSoundPath, plus a suffix chosen by word
 * count or by treatment outcome, and the resolved reference is cached by that path.
 */
using System.Collections.Generic;

using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;

using FMODUnity;

using TrustYourDoctor.Character;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.Core.Possession;
using TrustYourDoctor.Core.PatientAcceptance;


namespace TrustYourDoctor.Runtime.Audio
{
	public class CharacterAudioDatabase
	{
		/// <summary>
		/// Keyed by full event path; entries are added on first lookup and never removed.
		/// </summary>
		private Dictionary<string, EventReference> cachedAudio;

		/// <summary>
		/// Checked only after the possession check, and takes effect only if a creature registered
		/// as "Manipulator" exists.
		/// </summary>
		public bool lockPatientSpeechSound;

		private static string BaseEventString => "event:/Dialogue V3.1";

		public CharacterAudioDatabase()
		{
			cachedAudio = new Dictionary<string, EventReference>();
		}

		public EventReference GetTextSound(string text, CharacterModel characterModel)
		{
			var possessionModule = GameModulesHandler.GameModules.GetModule<PossessionModule>();
			if (possessionModule.PossessingCreature)
			{
				return possessionModule.PossessingCreature.speakSounds;
			}
			if (lockPatientSpeechSound && GameModulesHandler.GameModules.GetModule<CreaturesModule>()
				    .TryGetCreature("Manipulator", out ManipulatorCreature creature))
			{
				return creature.creatureInfo.speakSounds;
			}

			var path = GetSoundFolderPath((characterModel).CharacterInfo);
			// Buckets by ApproxWordCount: 4 gives "3 words", 6 gives "5 words", and 7 or more
			// gives "7 words".
			return GetEventRef(path + (text.ApproxWordCount() switch { < 5 => "3 words", < 7 => "5 words", _ => "7 words" }));
		}

		/// <summary>
		/// Skips the possession and Manipulator overrides; the path must already end with a slash
		/// because the suffix is appended directly.
		/// </summary>
		public EventReference GetTextSound(string text, string path)
		{
			return GetEventRef(path + ((text.ApproxWordCount()) switch { < 5 => "3 words", < 7 => "5 words", _ => "7 words" }));
		}

		public EventReference GetTreatmentSound(PatientModel patientModel)
		{	
			var possessionModule = GameModulesHandler.GameModules.GetModule<PossessionModule>();
			if (possessionModule.PossessingCreature)
			{
				return possessionModule.PossessingCreature.speakSounds;
			}
			if (lockPatientSpeechSound && GameModulesHandler.GameModules.GetModule<CreaturesModule>()
				    .TryGetCreature("Manipulator", out ManipulatorCreature creature))
			{
				return creature.creatureInfo.speakSounds;
			}
			
			// A TreatmentScore of 0 or below selects "Affiled"; anything above 0 selects "Healed".
			return GetEventRef(GetSoundFolderPath((patientModel).CharacterInfo) +
			                   ((patientModel).TreatmentModel.TreatmentScore <= 0 ? "Affiled" : "Healed"));
		}

		private EventReference GetEventRef(string path)
		{
			if (cachedAudio.TryGetValue(path, out var audio))
				return audio;

			audio = RuntimeManager.PathToEventReference(path);
			cachedAudio.Add(path, audio);

			return audio;
		}

		private static string GetSoundFolderPath(CharacterInfoObject characterInfo)
		{
			// Any gender other than Female maps to the Male folder; Female with dialogueSoundPath
			// X gives "event:/Dialogue V3.1/Female/X/".
			return BaseEventString + "/" + (characterInfo.characterGender == Gender.Female ? "Female" : "Male") + "/" +
			       characterInfo.dialogueSoundPath + "/";
		}
	}
}
