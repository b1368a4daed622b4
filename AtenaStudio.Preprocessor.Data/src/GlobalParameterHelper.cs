using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.GlobalParameters;

namespace AtenaStudio.Preprocessor.Data
{
    /// <summary>
    /// Helper static class for working with <see cref="GlobalParameter"/> class.
    /// </summary>
    public static class GlobalParameterHelper
    {
        /// <summary>
        /// Returns all global parameters that contain (maybe not directly) any parameter in the given <paramref name="parameters"/> collection.
        /// </summary>
        /// <param name="parameters"> Parameters to look for </param>
        /// <returns> Enumerable collection of parameters </returns>
        public static IEnumerable<GlobalParameter> FindAllParametersContainedIn(IEnumerable<GlobalParameter> parameters)
        {
            // Reset all params so they are not marked as visited (this method is run on DataCenter so its basically global out parameter)
            foreach (var p in DataCenter.Instance.GlobalParameters)
            {
                // The flags live on the shared DataCenter parameters, so each call clears every
                // flag first; stale flags would hide parameters from this search.
                p.WasVisited = false;
            }
            // Mark all params we are searching for as visited, because params do not depend on themselves
            foreach (var param in parameters)
            {
                // Pre-marked inputs are never added to the result, even when one input is
                // reachable from another.
                param.WasVisited = true;
            }

            // Each found parameter is added at most once, because its flag is set when it is first
            // taken off the queue.
            var containedParameters = new List<GlobalParameter>();
            var queue = new Queue<GlobalParameter>();

            // BFS adds each visited node to the queue, so it will search for all dependent params for each param we pass in
            foreach (var param in parameters)
            {
                // The queue is empty again when each input starts, so each traversal begins from
                // that input alone. Example: with A→B→C and inputs {A}, the result is B and then
                // C.
                queue.Enqueue(param);

                while (queue.Count > 0)
                {
                    var q = queue.Dequeue();

                    // Usually the param does not mark itself as visited, but on the first iteration its already marked
                    if (q == param || !q.WasVisited)
                    {
                        // we dont want to add the same param thats contained
                        if (q != param)
                            containedParameters.Add(q);

                        q.WasVisited = true;

                        foreach (var d in q.DependentParameters)
                        {
                            queue.Enqueue(d);
                        }
                    }
                }
            }

            return containedParameters;
        }
    }
}
