/*
 * Invokes an event delegate only when it has subscribers, so callers need no null check of their
 * own. Raise works on a null delegate because extension methods are static calls, and the
 * one-argument form passes EventArgs.Empty.
 */
using System;

public static class EventHandlerExtensions
{

    public static void Raise(this EventHandler eventHandler, object sender)
    {
        eventHandler.Raise(sender, EventArgs.Empty);
    }

    public static void Raise(this EventHandler eventHandler, object sender, EventArgs eventArgs)
    {
        EventHandler theHandler = eventHandler;

        if (theHandler != null)
        {
            theHandler(sender, eventArgs);
        }
    }

    public static void Raise<T>(this EventHandler<T> eventHandler, object sender, T eventArgs) where T : EventArgs
    {
        EventHandler<T> theHandler = eventHandler;

        if (theHandler != null)
        {
            theHandler(sender, eventArgs);
        }
    }
}
