/*
 * Builds a name-to-command table by reflection when constructed and runs commands from it by name.
 * The constructor scans every type in the executing assembly for static methods that carry
 * CommandAttribute and take exactly one CommandArgument[] parameter. Each match is wrapped in a
 * CommandInfo with the attribute's argument bounds. RunCommand looks the name up directly and does
 * not check those bounds; HasCommand and TryGetCommandInfo answer whether a name exists without
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MiteZa.BririVel;

public class CommandsHandler
{
    public Dictionary<string, CommandInfo> commands = new Dictionary<string, CommandInfo>();

    public CommandsHandler()
    {
        InitializeCommands();
    }

    private void InitializeCommands()
    {
        foreach (var type in Assembly.GetExecutingAssembly().GetTypes())
        {
            var flags = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            foreach (var method in type.GetMethods(flags))
            {
                var attribute = Attribute.GetCustomAttribute(method, typeof(CommandAttribute)) as CommandAttribute;
                if (attribute != null)
                {
                    var parameters = method.GetParameters();
                    // A null name is stored under the empty string.
                    string attributeName = attribute.Name ?? "";

                    if (parameters.Length == 1 && parameters[0].ParameterType == typeof(CommandArgument[]))
                    {
                        // CreateDelegate throws ArgumentException if the method's return type is
                        // not void.
                        var del = (Action<CommandArgument[]>)Delegate.CreateDelegate(typeof(Action<CommandArgument[]>), method);
                        AddCommand(attributeName, del, attribute.MinArgCount, attribute.MaxArgCount);
                    }
                }
            }
        }
    }

    private void AddCommand(string argCommandName, 
        Action<CommandArgument[]> argProc, 
        int argAttributeMinArgCount, 
        int argAttributeMaxArgCount)
    {
        // Dictionary.Add throws on a duplicate name, so two commands with the same name abort
        // construction.
        commands.Add(argCommandName, 
            new CommandInfo(argAttributeMinArgCount, 
                argAttributeMaxArgCount)
            {proc = argProc});
    }

    public void RunCommand(string argCommandName, CommandArgument[] argArguments)
    {
        // An unknown name throws KeyNotFoundException here.
        Action<CommandArgument[]> command = commands[argCommandName].proc;
        command?.Invoke(argArguments);
    }

    public bool HasCommand(string argCommandName)
    {
        return commands.ContainsKey(argCommandName);
    }

    public bool TryGetCommandInfo(string argCommandName, out CommandInfo outCommandInfo)
    {
        outCommandInfo = null;
        if (!HasCommand(argCommandName)) return false;

        outCommandInfo = commands[argCommandName];
        return true;
    }

    /// <summary>
    /// Registered by the same scan as any other command, because it is static and carries the
    /// attribute.
    /// </summary>
    [Command("PrintCommandsCount", MinArgCount = 0, MaxArgCount = 0)]
    public static void PrintCommandsCount(CommandArgument[] argArguments)
    {
        Terminal.AddMessage($"Commands count: {Terminal.instance.CommandsHandler.commands.Count}",
            Message.Type.Log);
    }

    [Command("Clear", MinArgCount = 0, MaxArgCount = 0)]
    public static void ClearTerminal(CommandArgument[] argArguments)
    {
        Terminal.instance.Log.messages.Clear();
    }
}
