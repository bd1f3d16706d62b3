using System.Collections.Generic;
using ALVERIX.SolvaZo.FileManagement.Extensions.BlendShapeMaster;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// The part of a VRM file's JSON chunk the SDK reads: extensions.VRM.blendShapeMaster, the
    /// avatar's facial expressions.
    /// </summary>
    public class VRMChunk
    {
        public VRMChunkExtensions extensions;
    }

    public class VRMChunkExtensions
    {
        public VRMExtension VRM;
    }

    public class VRMExtension
    {
        public BlendShapeMaster blendShapeMaster;
    }

    public class BlendShapeMaster
    {
        public List<BlendShapeGroup> blendShapeGroups;
    }
}
