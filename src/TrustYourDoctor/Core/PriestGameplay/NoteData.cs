/*
 * Holds one localized note entry for a list and converts it to and from a serializable save
 * record. Serialize copies the note and completion flag into the nested _SaveData, and that
 * record's Deserialize builds a new NoteData from the same two fields. GetText translates the note
 * on each call, and GetVisual supplies no sprite.
 */
using MiteZa.Core;
using MiteZa.Core.Localization;
using TrustYourDoctor.Core.ListGiver;
using UnityEngine;

namespace TrustYourDoctor.Core.PriestGameplay 
{
    public class NoteData : ListElementData
    {   
        public LocalizedField note;
        //----------------------------------------------------------------

        public override string GetText()
            => note.GetTranslation();
        //----------------------------------------------------------------


        public override Sprite GetVisual()
            => null;
        //----------------------------------------------------------------

        [System.Serializable]
        private new class _SaveData : ListElementSaveData
        {
            public LocalizedField note;

            public override ListElementData Deserialize()
                => new NoteData
                { 
                    note = note,
                    isComplete = isComplete,
                };
        }//======================================
        //________________________________________________________________

        public override ListElementSaveData Serialize()
            => new _SaveData
            { 
                isComplete = isComplete,
                note = note,
            };
        //----------------------------------------------------------------
     }//====================================================================
}
