/*
 * Keeps a bounded list of entered command lines, oldest first, and drops the oldest line as new
 * lines arrive past the limit passed to the constructor.
 */
using System.Collections.Generic;

namespace MiteZa.BririVel
{
    public class CommandsHistory
    {
        private readonly List<string> commandsHistory = new List<string>();
        private readonly int maxHistoryCount = 10;

        public CommandsHistory(int argMaxHistoryCount)
        {
            maxHistoryCount = argMaxHistoryCount;
        }

        public int HistoryCount => commandsHistory.Count;
        
        public void AddCommandToHistory(string argLine)
        {
            // Trimming happens before the add, and only once the list already holds more than the
            // limit.
            if (commandsHistory.Count > maxHistoryCount)
            {
                commandsHistory.RemoveAt(0);
            }
            
            commandsHistory.Add(argLine);
        }

        public string GetElementAt(int index)
        {
            return commandsHistory[index];
        }
    }
}
