using System;
using System.Collections.Generic;
using Primavera;

namespace Da
{
    public static class Helpers
    {
        /// <summary>Hands out ids 0, 1, 2 … to keys in the order they are first seen.</summary>
        public sealed class AutoIncrementDictionary<T>
        {
            internal readonly Dictionary<T, int> ids = new();
            /// <summary>The keys by id.</summary>
            internal readonly List<T> keys = new();

            public int GetOrIncrement(T key)
            {
                if (!ids.TryGetValue(key, out var id))
                {
                    id = keys.Count;
                    ids.Add(key, id);
                    keys.Add(key);
                }
                return id;
            }
        }

        /// <summary>A constraint in minutes from the base date; no constraint maps to (None, 0).</summary>
        internal static (ConstraintType, int) mapActivityConstraint(DateTime baseDate, ActivityConstraint constraint)
        {
            return constraint.Type == ConstraintType.None || constraint.Date.IsNone
                ? (ConstraintType.None, 0)
                : (constraint.Type, toMinutes(baseDate, constraint.Date.Value));
        }

        internal static int toMinutes(DateTime baseDate, DateTime date) => (int)Math.Round((date - baseDate).TotalMinutes);

        internal static XerParser.ProjectInfo convertToProjectInfo(Types.ProjectInfoSDA info) => new XerParser.ProjectInfo(info.filePath);
    }
}
