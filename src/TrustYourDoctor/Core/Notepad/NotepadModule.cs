/*
 * Declares a game module type that adds nothing to GameModule.
 */
namespace TrustYourDoctor.Core.Notepad
{
    using MiteZa.GameModules;

    public class NotepadModule : GameModule
    {

    }
}
