/*
 * Command contract: execute with any number of arguments, then redo or undo it.
 */
namespace MibeFen.com.MiteZa.Common.Miscellaneous
{
    public interface ICommand
    {
        void Execute(params Argument[] argArguments);
        void Redo();
        void Undo();
    }
}
