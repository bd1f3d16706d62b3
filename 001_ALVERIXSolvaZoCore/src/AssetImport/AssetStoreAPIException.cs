/*
 * A plain Exception subclass whose two constructors pass their arguments unchanged to the base
 * class.
 */
using System;

namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// Asset Store API レスポンスによる例外。
    /// </summary>
    public class AssetStoreAPIException : Exception
    {
        public AssetStoreAPIException(string message) : base(message) { }
        /// <summary>
        /// The wrapped exception becomes InnerException, keeping the underlying failure.
        /// </summary>
        public AssetStoreAPIException(string message, Exception innerException) : base(message, innerException) { }
    }
}
