namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Results of <see cref="CcVector3d.IsParallelTo(CcVector3d, double)"/>.
    /// </summary>
    public static class CcParallelComparison
    {
        /// <summary>
        /// Vectors point the same way.
        /// </summary>
        public const int Parallel = 1;

        /// <summary>
        /// Vectors are not parallel.
        /// </summary>
        public const int NonParallel = 0;

        /// <summary>
        /// Vectors point opposite ways.
        /// </summary>
        public const int AntiParallel = -1;
    }
}
