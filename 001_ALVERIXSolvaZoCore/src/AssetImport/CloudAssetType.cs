namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// Represents the type of asset from DalnevikCloud API
    /// </summary>
    public enum CloudAssetType
    {
        /// <summary>
        /// No Type
        /// </summary>
        None = 0,

        /// <summary>
        /// 3D model files (HEO, HRM, VRM, GLB, FBX, etc.)
        /// </summary>
        Model = 1,

        /// <summary>
        /// Audio files (MP3, WAV, OGG, etc.)
        /// </summary>
        Audio = 2,

        /// <summary>
        /// Image files (PNG, JPG, etc.)
        /// </summary>
        Image = 3,

        /// <summary>
        /// Video files (MP4, etc.)
        /// </summary>
        Video = 4,

        /// <summary>
        /// Particle effects
        /// </summary>
        Particle = 5,

        /// <summary>
        /// Animation files
        /// </summary>
        Animation = 6,

        /// <summary>
        /// Material files
        /// </summary>
        Material = 7,

        /// <summary>
        /// Script/Code files
        /// </summary>
        Script = 8,

        /// <summary>
        /// Other asset types
        /// </summary>
        Other = 9
    }
}
