/*
 * Boots to the main menu and drives the terminal through simulated clicks and typing. A line typed
 * while the terminal is hidden logs nothing. After F11 shows it, a known command logs its result
 * and an unknown one logs an error.
 */
using System.Linq;
using MiteZa.BririVel;
using UnityEngine;
using Xunit;
using static Game.Tests.Fixture;

namespace Game.Tests
{
    public class TerminalTests
    {
        // the player clicks the terminal's input row, types the line and clicks Run
        private static void TypeAndRun(string line)
        {
            GUI.Click(new Vector2(10, Screen.height - 10));
            GUI.Type(line);
            EngineHost.Step();
            GUI.Click("Run");
            EngineHost.Step();
        }

        [Fact]
        public void F11ShowsTheTerminalWhereATypedCommandRunsAndAnUnknownOneGivesItsError()
        {
            BootToMainMenu(Scenes.EventSystemAndCameraPoint);
            var log = Terminal.instance.Log.messages;
            TypeAndRun("PrintCommandsCount");
            // log is the same list the terminal appends to, so it being empty shows the hidden
            // terminal ran nothing.
            Assert.Empty(log);

            Input.SetKey(KeyCode.F11, true);
            EngineHost.Step();
            Input.SetKey(KeyCode.F11, false);
            TypeAndRun("PrintCommandsCount");
            // The 18 backspaces delete all 18 characters of "PrintCommandsCount", so the second
            // run line is just NoSuchCommand.
            TypeAndRun(new string('\b', 18) + "NoSuchCommand");

            Assert.Equal(new[] { $"Commands count: {Terminal.instance.CommandsHandler.commands.Count}", "Command with name NoSuchCommand not found" },
                log.Select(m => m.message));
            Assert.Equal(Message.Type.Error, log.Last().type);
        }
    }
}
