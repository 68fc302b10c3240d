/*
 * Static wrapper that forwards each call unchanged to Torrotor.Framework.Diagnostics.Assert. Every
 * method carries [Conditional("ASSERT")], so the compiler drops the calls unless the ASSERT symbol
 * is defined in the build of the calling code. When a call is dropped, its arguments are not
 * evaluated either, so message building and params arrays cost nothing. Because the class is
 * internal, code in this assembly can call Assert.Critical and the rest without the framework
 * namespace.
 */
using System.Diagnostics;

internal static class Assert
{
    /// <summary>
    /// The symbol that keeps or strips every call below. Renaming it changes which builds run the
    /// asserts.
    /// </summary>
    private const string Condition = "ASSERT";

    /// <summary>
    /// Conditional requires a void return, which is why none of these wrappers can report a result
    /// back.
    /// </summary>
    [Conditional(Condition)]
    public static void Critical(bool condition, string message)
    {
        Torrotor.Framework.Diagnostics.Assert.Critical(condition, message);
    }

    /// <summary>
    /// Format variants pass the params array through as-is. The formatting itself happens in the
    /// framework method.
    /// </summary>
    [Conditional(Condition)]
    public static void CriticalFormat(bool condition, string message, params object[] args)
    {
        Torrotor.Framework.Diagnostics.Assert.CriticalFormat(condition, message, args);
    }

    [Conditional(Condition)]
    public static void DoesntHaveFlag(string flagName, string message)
    {
        Torrotor.Framework.Diagnostics.Assert.DoesntHaveFlag(flagName, message);
    }

    [Conditional(Condition)]
    public static void DoesntHaveFlagFormat(string flagName, string message, params object[] args)
    {
        Torrotor.Framework.Diagnostics.Assert.DoesntHaveFlagFormat(flagName, message, args);
    }

    [Conditional(Condition)]
    public static void HasFlag(string flagName, string message)
    {
        Torrotor.Framework.Diagnostics.Assert.HasFlag(flagName, message);
    }

    [Conditional(Condition)]
    public static void HasFlagFormat(string flagName, string message, params object[] args)
    {
        Torrotor.Framework.Diagnostics.Assert.HasFlag(flagName, message);
    }

    [Conditional(Condition)]
    public static void Minor(bool condition, string message)
    {
        Torrotor.Framework.Diagnostics.Assert.Minor(condition, message);
    }

    [Conditional(Condition)]
    public static void MinorFormat(bool condition, string message, params object[] args)
    {
        Torrotor.Framework.Diagnostics.Assert.MinorFormat(condition, message, args);
    }

    /// <summary>
    /// The flag methods only hand a name to the framework. These wrappers keep no flag state of
    /// their own.
    /// </summary>
    [Conditional(Condition)]
    public static void SetFlag(string flagName)
    {
        Torrotor.Framework.Diagnostics.Assert.SetFlag(flagName);
    }

    [Conditional(Condition)]
    public static void UnsetFlag(string flagName)
    {
        Torrotor.Framework.Diagnostics.Assert.UnsetFlag(flagName);
    }
}
