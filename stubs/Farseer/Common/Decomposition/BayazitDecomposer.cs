// Stand-in for Farseer Physics' BayazitDecomposer, written from the game's callers in src/.

using System.Collections.Generic;

namespace Farseer.Common.Decomposition
{
    /// <summary>
    /// Splits an outline into convex pieces; the same as EarclipDecomposer here.
    /// </summary>
    public static class BayazitDecomposer
    {
        public static List<Vertices> ConvexPartition(Vertices vertices)
        {
            return EarclipDecomposer.ConvexPartition(vertices);
        }
    }
}
