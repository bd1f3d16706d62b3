/*
 * Types whose fields Json.NET writes with snake_case names. The queue file holds a list of entries
 * whose shared is_group flag tells whether a file field or group_name, export_path and files
 * follow. The settings file holds batch_types.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ALVERIX.SolvaZo.UI
{
    [Serializable]
    public class CompressibleDto
    {
        [JsonProperty("is_group")] public bool isGroup;
    }

    [Serializable]
    public class SingleFileDto : CompressibleDto
    {
        [JsonProperty("file")] public string file;
    }

    [Serializable]
    public class FileGroupDto : CompressibleDto
    {
        [JsonProperty("group_name")] public string groupName;
        [JsonProperty("export_path")] public string exportPath;
        [JsonProperty("files")] public List<string> files;
    }

    [Serializable]
    public class SettingsDto
    {
        [JsonProperty("batch_types")] public List<string> batchTypes;
    }
}
