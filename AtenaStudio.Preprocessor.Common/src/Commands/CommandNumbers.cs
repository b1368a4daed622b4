using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Number of each command class, keyed by class name; BaseCommand reads its own number here
    /// and UndoableCommand stamps its undo records with it. Every concrete command of this
    /// assembly is numbered from 1 in ordinal name order.
    /// </summary>
    public static class CommandNumbers
    {
        public static readonly Dictionary<string, int> Dictionary = new Dictionary<string, int>();

        static CommandNumbers()
        {
            int number = 1;
            foreach (var type in typeof(BaseCommand).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && typeof(BaseCommand).IsAssignableFrom(t))
                .OrderBy(t => t.Name, StringComparer.Ordinal))
            {
                if (Dictionary.TryAdd(type.Name, number))
                {
                    number++;
                }
            }
        }
    }
}
