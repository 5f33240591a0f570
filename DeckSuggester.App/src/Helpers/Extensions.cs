/*
 * Small shared types; ForEach runs an action on each item of any sequence in order, enumerating it
 * once, and an exception from the action ends it.
 */
using System;
using System.Collections.Generic;

namespace DeckSuggester.App.Helpers
{
    public enum HttpMethodType
    {
        Get,
        Post,
        Put
    }

    public interface ISelectable
    {
        Guid Id { get; }
    }

    public static class Extensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}
