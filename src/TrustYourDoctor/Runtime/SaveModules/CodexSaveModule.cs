/*
 * Saves the codex. Before each write, GetJsonSaveData copies the illness codex module's plugged-in
 * pages into dynamicallyAddedPages, while bookmarks is written as it stands. BookmarkSaveData
 * flattens a Bookmark's index from the top, sticker index and removability into plain fields. Its
 * parameterless constructor leaves those fields at their defaults.
 */
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.Illnesses;
using UnityEngine.Video;

namespace TrustYourDoctor.Runtime.SaveModules
{
    public class CodexSaveModule : SaveModule
    {
        [UnityEngine.SerializeField]public SerializableDictionary<string, int> dynamicallyAddedPages;
        [UnityEngine.SerializeField]public SerializableDictionary<int, BookmarkSaveData> bookmarks;

        public override string GetJsonSaveData()
        {
            var illnessModule = GameModulesHandler.GameModules.GetModule<IllnessCodexGameModule>();
            dynamicallyAddedPages = new SerializableDictionary<string, int>(illnessModule.PluggedInPages);
            return base.GetJsonSaveData();
        }
    }
    
    [System.Serializable]
    public class BookmarkSaveData
    {
        public int layoutIndex;
        public int stickerIndex;
        public bool isRemovable;
    
        public BookmarkSaveData()
        {
            
        }
    
        public BookmarkSaveData(Bookmark bookmark)
        {
            layoutIndex = bookmark.indexFromTop;
            isRemovable = bookmark.isRemovable;
            stickerIndex = bookmark.stickerIndex;
        }
    }
}
