namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// Represents the file format type from DalnevikCloud API
    /// </summary>
    public enum CloudFileType
    {
        /// <summary>
        /// No file type or unknown
        /// </summary>
        None = 0,

        /// <summary>
        /// HEO file
        /// </summary>
        HEO = 1,

        /// <summary>
        /// HRM file
        /// </summary>
        HRM = 2,

        /// <summary>
        /// VRM file
        /// </summary>
        VRM = 3,
        
        /// <summary>
        /// VRM Animation file
        /// </summary>
        VRMA = 4,

        /// <summary>
        /// GLB (Binary GLTF) format
        /// </summary>
        GLB = 5,

        /// <summary>
        /// FBX format
        /// </summary>
        FBX = 6,

        /// <summary>
        /// MP3 audio format
        /// </summary>
        MP3 = 7,
        
        /// <summary>
        /// These values continue the explicit numbering from above. Changing them would remap any
        /// stored or transmitted values.
        /// </summary>
        OGG = 8,
        
        WAV = 9,
        
        PNG = 10,
        
        JPG = 11,
        
        JPEG = 12,
        
        MP4 = 13,
        
        HEM = 14,
        
        HEP = 15,
        
        HS = 16,
        
        JS = 17,
        
        /// <summary>
        /// Unknown is separate from None, which is 0, so an unrecognized format can be told apart
        /// from no file type at all.
        /// </summary>
        Unknown = 18
    }
}
