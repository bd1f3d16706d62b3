using System.Collections.Generic;

namespace ALVERIX.SolvaZo.FileManagement.Extensions.BlendShapeMaster
{
    /// <summary>
    /// One VRM expression: its preset name and the blend shape weights it sets. mesh indexes the
    /// model's meshes, index the blend shape, weight runs 0 to 100.
    /// </summary>
    public class BlendShapeGroup
    {
        public string name;
        public string presetName;
        public List<BlendShapeBind> binds;
    }

    public class BlendShapeBind
    {
        public int mesh;
        public int index;
        public float weight;
    }
}
