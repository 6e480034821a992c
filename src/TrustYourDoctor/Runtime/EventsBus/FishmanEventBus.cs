/*
 * Reports a character turning into a fishman and a fishman being healed, each passing that
 * character's CharacterInfoObject; raising without subscribers does nothing.
 */
using System;
using TrustYourDoctor.Character;

namespace TrustYourDoctor.Runtime.EventsBus
{
	public class FishmanEventBus
	{
		public event Action<CharacterInfoObject> OnCharacterBecameFishman;
		public event Action<CharacterInfoObject> OnFishmanHealed;
		
		
		public void InvokeCharacterBecameFishman(CharacterInfoObject character) => OnCharacterBecameFishman?.Invoke(character);
		public void InvokeFishmanHealed(CharacterInfoObject character) => OnFishmanHealed?.Invoke(character);
	
	}
}
