/*
 * Keeps the window's queue and its two toggles in PlayerPrefs under flat keys built by BuildKey.
 * Items are stored by 1-based position. A group uses GroupName, ExportPath and numbered File keys,
 * and a single file uses one SingleFile key, with both kinds sharing the same position numbering.
 * Save first deletes the previous run of items, scanning positions until the first gap, and then
 * writes the new ones. Load reads positions in the same order until neither kind of key is
 * present. Save and Load therefore depend on positions being contiguous from 1.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public static class WindowState
    {
        private const string KeySeparator = "_";
        
        private static class Keys
        {
            //             ROOT
            public const string Main = "ComplexCompressor";
            
            //              OBJECTS
            public const string Queue = "Queue";
            public const string Group = "Group";
            public const string GroupName = "GroupName";
            public const string ExportPath = "ExportPath";
            public const string File = "File";
            public const string SingleFile = "SingleFile";
            
            //              SETTINGS
            public const string Settings = "Settings";
            public const string RemovingFlagState = "RemovingFlagState";
            public const string FoldoutState = "FoldoutState";
        }

        /// <summary>
        /// String fragments are used as they are. Any other fragment is read as a (string, int)
        /// tuple and written as name-number. For example, Queue, (Group, 2), (File, 3) gives
        /// ComplexCompressor_Queue_Group-2_File-3. A fragment that is neither string nor tuple
        /// becomes (null, 0) and is written as -0.
        /// </summary>
        private static string BuildKey(params object[] keyFragments)
        {
            return string.Join(KeySeparator, new List<string>() { Keys.Main }.Concat(keyFragments.Select(fragment => (fragment is string text ? text : $"{(fragment as (string, int)?).GetValueOrDefault().Item1}-{$"{(fragment as (string, int)?).GetValueOrDefault().Item2}"}"))));
        }

        public static void Save(List<CompressorTarget> items, bool removingFlag, bool foldoutState)
        {
            // Old keys must go first. When the new list is shorter, leftover positions would
            // otherwise be loaded back as extra items.
            for (var index = 0;; index++)
            {
                // Only the GroupName key marks a stored group. Its ExportPath and numbered File
                // keys are deleted along with it.
                if (PlayerPrefs.HasKey(BuildKey(new object[]{Keys.Queue, (Keys.Group, index + 1), Keys.GroupName})))
                {
                    PlayerPrefs.DeleteKey(BuildKey(new object[]{Keys.Queue, (Keys.Group, index + 1), Keys.GroupName}));
                    PlayerPrefs.DeleteKey(BuildKey(new object[]{Keys.Queue, (Keys.Group, index + 1), Keys.ExportPath}));
                    // File keys are deleted from 1 upward until the first missing number.
                    for (var fileIndex = 0; PlayerPrefs.HasKey(BuildKey(new object[]{Keys.Queue, (Keys.Group, index + 1), (Keys.File, fileIndex + 1)})); fileIndex++)
                    {
                        PlayerPrefs.DeleteKey(BuildKey(new object[]{Keys.Queue, (Keys.Group, index + 1), (Keys.File, fileIndex + 1)}));
                    }
                    continue;
                }

                if (PlayerPrefs.HasKey(BuildKey(new object[]{Keys.Queue, (Keys.SingleFile, index + 1)})))
                {
                    PlayerPrefs.DeleteKey(BuildKey(new object[]{Keys.Queue, (Keys.SingleFile, index + 1)}));
                    continue;
                }

                // The first position with neither kind of key ends the scan.
                break;
            }
            
            for (var index = 0; index < items.Count; index++)
            {
                if (items[index].isGroup)
                {
                    // Null strings are stored as empty strings. A group with no files stores only
                    // its name and export path.
                    PlayerPrefs.SetString(BuildKey(new object[]{Keys.Queue, (Keys.Group, index + 1), Keys.GroupName}), items[index].groupName ?? string.Empty);
                    PlayerPrefs.SetString(BuildKey(new object[]{Keys.Queue, (Keys.Group, index + 1), Keys.ExportPath}), items[index].exportPath ?? string.Empty);
                        
                    for (var fileIndex = 0; fileIndex < items[index].files.Count; fileIndex++)
                    {
                        PlayerPrefs.SetString(BuildKey(new object[]{Keys.Queue, (Keys.Group, index + 1), (Keys.File, fileIndex + 1)}), items[index].files[fileIndex] ?? string.Empty);
                    }
                    continue;
                }
                
                // A single item at position n writes SingleFile-n, so numbering stays tied to the
                // item's place in the list.
                PlayerPrefs.SetString(BuildKey(new object[]{Keys.Queue, (Keys.SingleFile, index + 1)}), items[index].path ?? string.Empty);
            }

            // Booleans are stored as 0 or 1 ints, because PlayerPrefs has no bool type.
            PlayerPrefs.SetInt(BuildKey(new object[] { Keys.Settings, Keys.RemovingFlagState }), System.Convert.ToInt32(removingFlag));
            PlayerPrefs.SetInt(BuildKey(new object[] { Keys.Settings, Keys.FoldoutState }), System.Convert.ToInt32(foldoutState));
        }

        public static (List<CompressorTarget>, bool, bool) Load()
        {
            List<CompressorTarget> items = new List<CompressorTarget>();
            var removingFlag = false;
            var foldoutState = false;
            
            for (var index = 0; ; index++)
            {
                // The group check comes first, so a position that has both kinds of key loads as a
                // group.
                if (PlayerPrefs.HasKey(BuildKey(new object[]{Keys.Queue, (Keys.Group, index + 1), Keys.GroupName})))
                {
                    var group = new CompressorTarget()
                    {
                        isGroup = true,
                        groupName = PlayerPrefs.GetString(BuildKey(new object[]{Keys.Queue, (Keys.Group, index + 1), Keys.GroupName})),
                        exportPath = PlayerPrefs.GetString(BuildKey(new object[]{Keys.Queue, (Keys.Group, index + 1), Keys.ExportPath}))
                    };
                
                    // Files are read until the first missing number, so a gap hides every file
                    // after it.
                    for (var fileIndex = 0; ; fileIndex++)
                    {
                        if (!PlayerPrefs.HasKey(BuildKey(new object[]{Keys.Queue, (Keys.Group, index + 1), (Keys.File, fileIndex + 1)}))) break;
                        
                        group.files.Add(PlayerPrefs.GetString(BuildKey(new object[]{Keys.Queue, (Keys.Group, index + 1), (Keys.File, fileIndex + 1)})));
                    }

                    items.Add(group);
                    continue;
                }

                if (PlayerPrefs.HasKey(BuildKey(new object[]{Keys.Queue, (Keys.SingleFile, index + 1)})))
                {
                    var fileTarget = new CompressorTarget()
                    {
                        isGroup = false,
                        path = PlayerPrefs.GetString(BuildKey(new object[]{Keys.Queue, (Keys.SingleFile, index + 1)}))
                    };
                    
                    items.Add(fileTarget);
                    continue;
                }

                break;
            }

            // An absent setting key falls back to 0, which reads as false.
            removingFlag = System.Convert.ToBoolean(PlayerPrefs.GetInt(BuildKey(new object[] { Keys.Settings, Keys.RemovingFlagState }), System.Convert.ToInt32(false)));
            foldoutState = System.Convert.ToBoolean(PlayerPrefs.GetInt(BuildKey(new object[] { Keys.Settings, Keys.FoldoutState }), System.Convert.ToInt32(false)));

            return (items, removingFlag, foldoutState);
        }
    }
}
