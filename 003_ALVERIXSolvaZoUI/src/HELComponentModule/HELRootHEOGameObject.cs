using System.Threading.Tasks;
using HEOExporter.HEO;
using UnityEngine;

namespace HELMediator.HELComponentModule
{
    /// <summary>
    /// A GameObject tree taken for HEO export, with the Draco settings it is written with.
    /// </summary>
    public class HELRootHEOGameObject
    {
        public GameObject Root { get; private set; }
        public HEODracoSettings DracoSettings { get; private set; }

        public static Task<HELRootHEOGameObject> Create(GameObject root, HEODracoSettings dracoSettings)
        {
            return Task.FromResult(new HELRootHEOGameObject { Root = root, DracoSettings = dracoSettings });
        }
    }
}
