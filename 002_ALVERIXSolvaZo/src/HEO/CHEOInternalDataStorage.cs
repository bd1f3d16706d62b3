using System;
using System.Collections.Generic;

namespace HEOExporter.HEO
{
    /// <summary>
    /// Values a component hands to the HEO exporter, stored in the file by key as they are.
    /// </summary>
    [Serializable]
    public class CHEOInternalDataStorage
    {
        public Dictionary<string, object> Values = new Dictionary<string, object>();
    }
}
