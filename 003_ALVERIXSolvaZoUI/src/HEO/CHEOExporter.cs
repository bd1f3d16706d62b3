/*
 * Checks that there is an object to export, awaits HEOExporterInternal.Export with the root's
 * Draco settings, and turns the returned pair into a Result. Each call adds exactly one entry: a
 * log entry carrying the written path on success, or an error entry otherwise.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using HEOExporter.HEO;
using HELMediator.HELComponentModule;

namespace HEOExporter
{
    /// <summary>
    /// Exports a HELRootHEOGameObject to an HEO file and reports the outcome as status lists.
    /// </summary>
    public static class CHEOExporter
    {
        /// <summary>
        /// result is a label, name is the object, param is the path, and original is the message.
        /// </summary>
        public class Status
        {
            public string result;
            public string name;
            public string param;
            public string original;
        }

        public class Result
        {
            public bool Success;
            public List<Status> ErrorList = new List<Status>();
            public List<Status> WarnList = new List<Status>();
            public List<Status> LogList = new List<Status>();
        }

        public static async Task<Result> Export(HELRootHEOGameObject root, string path)
        {
            var result = new Result();
            // A null wrapper or a destroyed GameObject gives an error without touching the disk,
            // and Success stays false.
            if (root?.Root == null)
            {
                result.ErrorList.Add(new Status { result = "Error", name = "root", param = path, original = "No object to export." });
                return result;
            }
            // On success, written is the same path that was passed in.
            var (success, written) = await HEOExporterInternal.Export(root.Root, path, root.DracoSettings);
            result.Success = success;
            if (success) result.LogList.Add(new Status { result = "Exported", name = root.Root.name, param = written, original = "" });
            else result.ErrorList.Add(new Status { result = "Error", name = root.Root.name, param = path, original = "The HEO file could not be written." });
            return result;
        }
    }
}
