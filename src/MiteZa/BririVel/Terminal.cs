/*
 * One global terminal owns the message log, the command handler and the command history, and
 * static methods reach them through the stored instance. RunCommand records the raw line and
 * splits it on spaces. It then looks up the first word as the command key, checks the argument
 * count against that command's limits, and wraps each remaining word in a CommandArgument before
 * handing off. Both static methods do nothing while no instance exists.
 */
using System;
using System.Linq;

namespace MiteZa.BririVel
{
    public class Terminal
    {
        public static Terminal instance;

        public ConsoleLog Log { get; }
        public CommandsHandler CommandsHandler { get; }
        public CommandsHistory CommandsHistory { get; }
        
        public Terminal()
        {
            // No member here clears instance, so constructing a second Terminal throws.
            if (instance != null)
            {
                throw new Exception("Instance of console is created");
            }

            instance = this;
            Log = new ConsoleLog(20);
            CommandsHandler = new CommandsHandler();
            CommandsHistory = new CommandsHistory(10);
        }

        public static void AddMessage(string argMessage, Message.Type argMessageType = Message.Type.Log)
        {
            instance?.Log.AddMessage(argMessage, argMessageType);
        }

        public static void RunCommand(string argLine)
        {
            if (instance == null)
            {
                return;
            }

            //добавляем команду в историю
            instance.CommandsHistory.AddCommandToHistory(argLine);
            
            //получаем аргументы из строки
            var lineArgs = argLine.Split(' ');
            // Splitting on single spaces keeps empty words: "give  5" with two spaces gives the
            // key "give" and the arguments "" and "5".
            var commandKey = lineArgs[0];

            //проверяем что хендлер содержит данную команду
            if (!instance.CommandsHandler.TryGetCommandInfo(commandKey, out var commandInfo))
            {
                AddMessage($"Command with name {commandKey} not found", Message.Type.Error);
                return;
            }
            
            //проверяем, что указан правильное число аргументов
            var lineArguments = lineArgs.Skip(1).ToArray();
            // Example: "give apple 5" leaves two arguments, which pass only when minArgCount ≤ 2 ≤
            // maxArgCount.
            if (commandInfo.maxArgCount < lineArguments.Length ||
                commandInfo.minArgCount > lineArguments.Length)
            {
                AddMessage($"Arguments count in not valid", Message.Type.Error);
                return;
            }

            //приводим аргументы к типу CommandArgument
            var commandArgs = new CommandArgument[lineArguments.Length];
            for (int i = 0; i < commandArgs.Length; i++)
            {
                commandArgs[i] = new CommandArgument{StringValue = lineArguments[i]};
            }

            //подаем команду в CommandHandler
            instance.CommandsHandler.RunCommand(commandKey, commandArgs);
        }
    }
}
