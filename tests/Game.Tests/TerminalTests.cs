using System.Linq;
using MiteZa.BririVel;
using Xunit;

namespace Game.Tests
{
    public class TerminalTests
    {
        private static Terminal NewTerminal()
        {
            Terminal.instance = null;
            return new Terminal();
        }

        [Fact]
        public void TypedCommandRunsItsRegisteredCommand()
        {
            var terminal = NewTerminal();
            Terminal.RunCommand("PrintCommandsCount");
            var count = terminal.CommandsHandler.commands.Count;
            Assert.Equal($"Commands count: {count}", terminal.Log.messages.Last().message);

            Terminal.RunCommand("Clear");
            Assert.Empty(terminal.Log.messages);
            Assert.Equal(2, terminal.CommandsHistory.HistoryCount);
        }

        [Fact]
        public void UnknownNameAndWrongArgumentCountGiveErrors()
        {
            var terminal = NewTerminal();
            Terminal.RunCommand("NoSuchCommand 1");
            Terminal.RunCommand("Clear extra");

            Assert.Equal(new[] { "Command with name NoSuchCommand not found", "Arguments count in not valid" },
                terminal.Log.messages.Select(m => m.message));
            Assert.All(terminal.Log.messages, m => Assert.Equal(Message.Type.Error, m.type));
        }
    }
}
