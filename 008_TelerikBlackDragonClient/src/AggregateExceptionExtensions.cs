/*
 * Extension helpers for AggregateException. Both flatten nested aggregates first, so Has finds a T
 * (or a subclass) at any depth, and GetExceptionMessages joins every leaf message, one per line.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class AggregateExceptionExtensions
{
    public static bool Has<T>(this AggregateException exception) where T : Exception
    {
        return exception != null && exception.Flatten().InnerExceptions.OfType<T>().Any();
    }

    public static string GetExceptionMessages(this AggregateException exception)
    {
        return string.Join(Environment.NewLine,
            exception.Flatten().InnerExceptions.Select(ex => ex.Message));
    }
}
