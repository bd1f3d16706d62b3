namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// Represents the current phase of import operation
    /// </summary>
    public enum ImportPhase
    {
        /// <summary>
        /// Import has not started
        /// </summary>
        NotStarted = 0,
        
        /// <summary>
        /// Downloading asset from URL
        /// </summary>
        Downloading = 1,
        
        /// <summary>
        /// Validating asset format and integrity
        /// </summary>
        Validating = 2,
        
        /// <summary>
        /// Importing asset into Unity
        /// </summary>
        Importing = 3,
        
        /// <summary>
        /// Cleaning up temporary files
        /// </summary>
        Cleanup = 4,
        
        /// <summary>
        /// Import completed
        /// </summary>
        Completed = 5
    }
}
