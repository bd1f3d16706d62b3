using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using UnityEngine.Video;
using ALVERIX.SolvaZo.Core;
using Array = System.Array;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    public class OverridesLayout
    {
        public enum OverRidesType
        {
            Plane = 0,
            Text = 1,
            Audio = 2,
            Video = 3,
            Activity = 4
        }

        private readonly List<IOverRides> _overrides;
        private readonly ReorderableList _reorderableList;
        public ReorderableList reorderableList => _reorderableList;

        public OverridesLayout(List<IOverRides> overRides, OverRidesType overRidesType)
        {
            _overrides = overRides;
            
            switch (overRidesType)
            {
                case OverRidesType.Plane:
                {
                    _reorderableList = new ReorderableList(_overrides, typeof(IOverRides))
                    {
                        elementHeight = 20f,
                        drawElementCallback = DrowElement,
                        drawNoneElementCallback = DrawNoneList,
                        elementHeightCallback = index => _overrides[index].PropertyHeight,
                        drawHeaderCallback = (rect) => EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("Overrides_List_Header"))
                    };
                    _reorderableList.onAddCallback += AddElementPlane;
                    break;
                }
                case OverRidesType.Text:
                {
                    _reorderableList = new ReorderableList(_overrides, typeof(IOverRides))
                    {
                        elementHeight = 20f,
                        drawElementCallback = DrowElement,
                        drawNoneElementCallback = DrawNoneList,
                        elementHeightCallback = index => _overrides[index].PropertyHeight,
                        drawHeaderCallback =  (rect) => EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("Overrides_List_Header"))
                    };
                    _reorderableList.onAddCallback += AddElementText;
                    break;
                }
                case OverRidesType.Audio:
                {
                    _reorderableList = new ReorderableList(_overrides, typeof(IOverRides))
                    {
                        elementHeight = 20f,
                        drawElementCallback = DrowElement,
                        drawNoneElementCallback = DrawNoneList,
                        elementHeightCallback = index => _overrides[index].PropertyHeight,
                        drawHeaderCallback =  (rect) => EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("Overrides_List_Header"))
                    };
                    _reorderableList.onAddCallback += AddElementAudio;
                    break;
                }
                case OverRidesType.Video:
                {
                    _reorderableList = new ReorderableList(_overrides, typeof(IOverRides))
                    {
                        elementHeight = 20f,
                        drawElementCallback = DrowElement,
                        drawNoneElementCallback = DrawNoneList,
                        elementHeightCallback = index => _overrides[index].PropertyHeight,
                        drawHeaderCallback =  (rect) => EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("Overrides_List_Header"))
                    };
                    _reorderableList.onAddCallback += AddElementVideo;
                    break;
                }
                case OverRidesType.Activity:
                {
                    _reorderableList = new ReorderableList(_overrides, typeof(IOverRides), true, true, false,
                        false)
                    {
                        elementHeight = 20f,
                        drawElementCallback = DrowElement,
                        drawNoneElementCallback = DrawNoneList,
                        elementHeightCallback = index => _overrides[index].PropertyHeight,
                        drawHeaderCallback =  (rect) => EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("Overrides_List_Header"))
                    };
                    _reorderableList.onAddCallback += AddElementActivity;
                    break;
                }
            }
        }

        private static readonly Dictionary<string, Type> _fullName2Type = new Dictionary<string, Type>();

        public Type InitType(int index)
        {
            string typestr = _reorderableList.serializedProperty.GetArrayElementAtIndex(index)
                .managedReferenceFullTypename;
            string[] tmparr = typestr.Split(' ');
            string fullName = tmparr[1];

            {
                if (!_fullName2Type.TryGetValue(fullName, out var matchtype)
                    || matchtype == null)
                {
                    var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                    foreach (var assembly in assemblies)
                    {
                        matchtype = assembly.GetType(fullName);
                        if (matchtype != null)
                        {
                            break;
                        }
                    }

                    if (matchtype == null)
                    {
                        Debug.Log($"Type not found: {fullName}");
                    }

                    _fullName2Type[fullName] = matchtype;
                }
            }
            
            return _fullName2Type[fullName];
        }

        public OverridesLayout(OverRidesType overRidesType, SerializedProperty overRideProp)
        {
            _reorderableList = new ReorderableList(overRideProp.serializedObject, overRideProp)
            {
                elementHeight = 20f,
                drawElementCallback = DrowElementSerializedObject,
                drawNoneElementCallback = DrawNoneList,
                elementHeightCallback = HeightCallbackSerializedObject,
                drawHeaderCallback =  (rect) => EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("Overrides_List_Header"))
            };

            switch (overRidesType)
            {
                case OverRidesType.Plane:
                {
                    _reorderableList.onAddCallback += AddElementPlaneSerialized;
                    break;
                }
                case OverRidesType.Text:
                {
                    _reorderableList.onAddCallback += AddElementTextSerialized;
                    break;
                }
                case OverRidesType.Audio:
                {
                    _reorderableList.onAddCallback += AddElementAudioSerialized;
                    break;
                }
                case OverRidesType.Video:
                {
                    _reorderableList.onAddCallback += AddElementVideoSerialized;
                    break;
                }
                case OverRidesType.Activity:
                {
                    _reorderableList.onAddCallback += AddElementActivitySerialized;
                    break;
                }
            }
        }

        private float HeightCallbackSerializedObject(int index)
        {
            Type type = InitType(index);
            if (type == null) return 20;
            OverridesAttribute att = type.GetCustomAttribute<OverridesAttribute>();
            if (att != null)
            {
                return att.PropertyHeight;
            }
            

            return 20;
        }

        private void DrawNoneList(Rect rect)
        {
            EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
        }

        private void AddElementPlaneSerialized(ReorderableList list)
        {
            var parentProp = list.serializedProperty;

            parentProp.InsertArrayElementAtIndex(parentProp.arraySize);

            var currentProp = parentProp.GetArrayElementAtIndex(parentProp.arraySize - 1);
            currentProp.managedReferenceValue = new PlaneOverrides();
        }

        private void AddElementAudioSerialized(ReorderableList list)
        {
            var parentProp = list.serializedProperty;
            parentProp.InsertArrayElementAtIndex(parentProp.arraySize);
            var currentProp = parentProp.GetArrayElementAtIndex(parentProp.arraySize - 1);
            currentProp.managedReferenceValue = new AudioOverrides();
        }

        private void AddElementTextSerialized(ReorderableList list)
        {
            var parentProp = list.serializedProperty;
            parentProp.InsertArrayElementAtIndex(parentProp.arraySize);
            var currentProp = parentProp.GetArrayElementAtIndex(parentProp.arraySize - 1);
            currentProp.managedReferenceValue = new TextOverrides();
        }

        private void AddElementVideoSerialized(ReorderableList list)
        {
            var parentProp = list.serializedProperty;
            parentProp.InsertArrayElementAtIndex(parentProp.arraySize);
            var currentProp = parentProp.GetArrayElementAtIndex(parentProp.arraySize - 1);
            currentProp.managedReferenceValue = new VideoOverrides();
        }

        private void AddElementActivitySerialized(ReorderableList list)
        {
            var parentProp = list.serializedProperty;
            parentProp.InsertArrayElementAtIndex(parentProp.arraySize);
            var currentProp = parentProp.GetArrayElementAtIndex(parentProp.arraySize - 1);
            currentProp.managedReferenceValue = new ActivityOverrides();
        }

        private void AddElementAudio(ReorderableList list)
        {
            _overrides.Add(new AudioOverrides());
        }

        private void AddElementText(ReorderableList list)
        {
            _overrides.Add(new TextOverrides());
        }

        private void AddElementVideo(ReorderableList list)
        {
            _overrides.Add(new VideoOverrides());
        }

        private void AddElementActivity(ReorderableList list)
        {
            _overrides.Add(new ActivityOverrides());
        }

        private void AddElementPlane(ReorderableList list)
        {
            _overrides.Add(new PlaneOverrides());
        }

        private void DrowElementSerializedObject(Rect rect, int index, bool isActive, bool isFocused)
        {
            var currentProp = _reorderableList.serializedProperty.GetArrayElementAtIndex(index);
            Type type = InitType(index);

            if (type == null) return;
            OverridesAttribute att = type.GetCustomAttribute<OverridesAttribute>();

            if (att != null)
            {
                string methodName = att.SerializedMethodName;

                MethodInfo methodInfo = type.GetMethod(methodName,
                    BindingFlags.Public | BindingFlags.Static);

                if (methodInfo != null)
                {
                    methodInfo.Invoke(null, new object[] { currentProp, rect, isActive, isFocused });
                }
            }
        }

        private void DrowElement(Rect rect, int index, bool isActive, bool isFocused)
        {
            _overrides[index].DorwLayout(rect, index, isActive, isFocused, _overrides[index]);
        }
    }

#if UNITY_EDITOR

    [Serializable]
    [Overrides(20, "DorwLayoutSerializedObject", PropertyHeight = 80, SerializedMethodName = "DrowLayoutSerializedObject")]
    public class PlaneOverrides : IOverRides, IExportable
    {
        public string type = "texture";
        public string materialname = "";

        [ExportableField] [JsonIgnore] public Texture2D texture;
        public string filename = "";

        [JsonIgnore] public int PropertyHeight => 80;

        public static void DrowLayoutSerializedObject(SerializedProperty prop, Rect rect, bool isActive,
            bool isFocused)
        {
            new PlaneOverrides().DrowLayoutSerializedObject(prop, rect, isActive, isFocused, null);
        }

        public void DrowLayoutSerializedObject(SerializedProperty prop, Rect rect, bool isActive,
            bool isFocused,
            IOverRides content)
        {
            Rect typerect = new Rect(rect.x, rect.y, rect.width, 20);
            Rect valuerect = new Rect(rect.x, rect.y + typerect.height, rect.width, 60);
            string matLabel = TranslationDatabase.GetTranslation("HEOPlane_Override_Material");
            var matProp = prop.FindPropertyRelative("materialname");
            EditorGUI.PropertyField(typerect, matProp, new GUIContent(matLabel));
            string texLabel = TranslationDatabase.GetTranslation("HEOPlane_Override_Textuer");
            var texProp = prop.FindPropertyRelative("texture");
            EditorGUI.PropertyField(valuerect, texProp, new GUIContent(texLabel));
        }

        public void SetFilePath(bool isUpload)
        {
            filename = PathManager.GeneratePath(texture);
        }

        void IOverRides.DorwLayout(Rect rect, int index, bool isActive, bool isFocused,
            IOverRides content)
        {
            Rect typerect = new Rect(rect.x, rect.y, rect.width, 20);
            Rect valuerect = new Rect(rect.x, rect.y + typerect.height, rect.width, 60);
            materialname = EditorGUI.TextField(typerect,
                TranslationDatabase.GetTranslation("HEOPlane_Override_Material"), materialname);
            texture = (Texture2D)EditorGUI.ObjectField(
                valuerect, TranslationDatabase.GetTranslation("HEOPlane_Override_Textuer"), texture,
                typeof(Texture2D),
                false);
        }
    }

    [Serializable]
    [Overrides(20, "DorwLayoutSerializedObject", PropertyHeight = 20, SerializedMethodName = "DrowLayoutSerializedObject")]
    public class TextOverrides : IOverRides, IExportable
    {
        public string type = "text";
        public string text = "";

        [JsonIgnore]
        int IOverRides.PropertyHeight
        {
            get => 20;
        }

        public void DorwLayout(Rect rect, int index, bool isActive, bool isFocused,
            IOverRides content)
        {
            Rect textrect = new Rect(rect.x, rect.y, rect.width, 20);
            text = EditorGUI.TextField(textrect,
                TranslationDatabase.GetTranslation("HEOTextPlane_Override_Text"), text);
        }

        public static void DrowLayoutSerializedObject(SerializedProperty prop, Rect rect, bool isActive,
            bool isFocused)
        {
            Rect textrect = new Rect(rect.x, rect.y, rect.width, 20);
            string texLabel = TranslationDatabase.GetTranslation("HEOTextPlane_Override_Text");
            var texProp = prop.FindPropertyRelative("text");
            EditorGUI.PropertyField(textrect, texProp, new GUIContent(texLabel));
        }

        public void SetFilePath(bool isUpload)
        {
        }
    }

    [Serializable]
    [Overrides(20, "DorwLayoutSerializedObject", PropertyHeight = 20, SerializedMethodName = "DrowLayoutSerializedObject")]
    public class VideoOverrides : IOverRides, IExportable
    {
        public string type = "video";
        public string nodename = "";

        [ExportableField] [JsonIgnore] public VideoClip videoClip;
        public string filename = "";

        [JsonIgnore] public int PropertyHeight => 20;

        public static void DrowLayoutSerializedObject(SerializedProperty prop, Rect rect, bool isActive,
            bool isFocused)
        {
            new VideoOverrides().DrowLayoutSerializedObject(prop, rect, isActive, isFocused, null);
        }

        public void DrowLayoutSerializedObject(SerializedProperty prop, Rect rect, bool isActive,
            bool isFocused,
            IOverRides content)
        {
            Rect videorect = new Rect(rect.x, rect.y, rect.width, 20);

            string fileLabel = TranslationDatabase.GetTranslation("HEOVideo_Override_File");
            var fileProp = prop.FindPropertyRelative("videoClip");
            EditorGUI.PropertyField(videorect, fileProp, new GUIContent(fileLabel));
        }

        public void inBuildprocess()
        {
        }

        public void SetFilePath(bool isUpload)
        {
            filename = PathManager.GeneratePath(videoClip);
        }

        void IOverRides.DorwLayout(Rect rect, int index, bool isActive, bool isFocused,
            IOverRides content)
        {
            Rect videorect = new Rect(rect.x, rect.y, rect.width, 20);

            videoClip = (VideoClip)EditorGUI.ObjectField(
                videorect, TranslationDatabase.GetTranslation("HEOVideo_Override_File"), videoClip,
                typeof(VideoClip),
                false);
        }
    }
#endif
}
