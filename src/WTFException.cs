/*
 * Exception type that only passes its message to the base Exception.
 */
using System;

public class WTFException : Exception
{
    public WTFException(string message) : base(message)
    {
    }
}
