/*
 * Picks a random id through a chain of fallbacks, so a non-empty input always yields someone. The
 * caller's roll receives the pool size and returns an index, which is clamped into range. For
 * example, alive {3,5} with both already used falls back to {3,5}.
 */
using System;
using System.Collections.Generic;

namespace FellowDroid
{
    /// <summary>
    /// Выбор жертвы: случайный из живых, ещё не выбранных; если таких нет —
    /// из всех живых, затем из всех ещё не выбранных, затем из всех.
    /// -1, если выбирать не из кого.
    /// </summary>
    internal static class Victims
    {
        internal static int Pick(IList<int> alive, IList<int> all, ICollection<int> used, Func<int, int> roll)
        {
            var picks = Free(alive, used);
            if (picks.Count == 0) picks = Copy(alive);
            if (picks.Count == 0) picks = Free(all, used);
            if (picks.Count == 0) picks = Copy(all);
            if (picks.Count == 0) return -1;

            // A roll of 2 for a pool of 2 is clamped to index 1, and a negative roll to 0.
            var idx = roll(picks.Count);
            if (idx < 0) idx = 0;
            if (idx >= picks.Count) idx = picks.Count - 1;
            return picks[idx];
        }

        private static List<int> Free(IList<int> from, ICollection<int> used)
        {
            var result = new List<int>();
            // Null lists count as empty, and a null used set means nobody has been picked yet.
            if (from == null) return result;
            foreach (var id in from)
                if (used == null || !used.Contains(id)) result.Add(id);
            return result;
        }

        private static List<int> Copy(IList<int> from)
        {
            return from == null ? new List<int>() : new List<int>(from);
        }
    }
}
