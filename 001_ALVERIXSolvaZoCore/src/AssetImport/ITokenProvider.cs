namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// Interface for providing authentication tokens
    /// </summary>
    public interface ITokenProvider
    {
        /// <summary>
        /// Gets the Bearer token for API authentication
        /// </summary>
        /// <returns>The current Bearer token, or null if not available</returns>
        string GetBearerToken();
    }
}
