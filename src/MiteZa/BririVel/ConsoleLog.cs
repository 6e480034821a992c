/*
 * Stores console messages in arrival order and limits growth by removing the oldest message before
 * each add once the count exceeds the limit.
 */
using System.Collections.Generic;

namespace MiteZa.BririVel
{
    public class ConsoleLog
    {
        private readonly int maxMessages;

        /// <summary>
        /// Public and mutable; the terminal GUI iterates this list directly.
        /// </summary>
        public readonly List<Message> messages = new List<Message>();

        public ConsoleLog(int argMaxMessages)
        {
            maxMessages = argMaxMessages;
        }

        public void AddMessage(string argMessage, Message.Type argType)
        {
            if (messages.Count > maxMessages)
            {
                messages.RemoveAt(0);
            }   

            messages.Add(new Message(argMessage, argType));
        }
    }
}
