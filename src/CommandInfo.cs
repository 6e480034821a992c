/*
 * Pairs a command's delegate with the argument-count bounds copied from its CommandAttribute.
 */
using System;

public class CommandInfo
{
    public Action<CommandArgument[]> proc;
    public int minArgCount;
    public int maxArgCount;

    public CommandInfo(int argMinArgCount, int argMaxArgCount)
    {
        minArgCount = argMinArgCount;
        maxArgCount = argMaxArgCount;
    }
}
