/*
 * Attribute giving a method a command name and argument-count bounds, with MaxArgCount defaulting
 * to -1 and MinArgCount to 0.
 */
using System;

[System.AttributeUsage(System.AttributeTargets.Method)]
public class CommandAttribute : Attribute
{
    private int maxArgCount = -1;
    private int minArgCount = 0;

    public CommandAttribute(string argName)
    {
        Name = argName;
    }

    public int MinArgCount { get => minArgCount; set => minArgCount = value; }
    public int MaxArgCount { get => maxArgCount; set => maxArgCount = value; }

    public string Name { get; set; }
}
