/*
 * An immutable console message: its text plus a severity, which the terminal GUI shows as white,
 * red or yellow.
 */
namespace MiteZa.BririVel
{
    public class Message
    {
        public enum Type
        {
            Log,
            Error,
            Warning
        }
        
        public Message(string argMessage, Type argType)
        {
            message = argMessage;
            type = argType;
        }

        public readonly string message;
        public readonly Type type;
    }
}
