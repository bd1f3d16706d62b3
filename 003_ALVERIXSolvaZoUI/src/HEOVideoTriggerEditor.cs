/*
 * Draws the Unity inspector for HEOVideoTrigger components. The inspector has a login gate,
 * toggles and fields bound to serialized properties, a choice between an attached VideoClip and a
 * URL string, and an advanced foldout holding two reorderable lists and a thumbnail tool. On each
 * pass it refreshes the serialized object, adds a mesh and renderer to the target if they are
 * missing, and draws every section inside one change check. It writes the edits back only when
 * something changed. A hidden child named PreviewObject carries a VideoPlayer that renders onto
 * the target's own renderer, and the serialized _preview flag decides on every pass whether that
 * child exists. The thumbnail tool stamps a play-button image onto a still image, saves it as a
 * PNG plus a material under Assets, and assigns that material to the targets.
 */
using System;
using System.IO;
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using UnityEngine.Video;
using Debug = UnityEngine.Debug;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Registered as the custom inspector for HEOVideoTrigger and allowed to edit several selected
    /// objects at once, although several methods below read only the first selected target.
    /// </summary>
    [CanEditMultipleObjects]
    [CustomEditor(typeof(HEOVideoTrigger))]
    public class HEOVideoTriggerEditor : CustomBaseEditor
    {
        
        /// <summary>
        /// Serialized handle to the nested _videoTrigger field. Most toggles and the overrides list
        /// are looked up relative to it, while the material, clip, URL and event-map fields sit
        /// directly on the component.
        /// </summary>
        private SerializedProperty _videoTrigger;
        /// <summary>
        /// Lists the override video clips in _videoTrigger._overrides, drawn row by row by
        /// DrawElement, with DrawNoneElement shown when the list is empty.
        /// </summary>
        private ReorderableList _reorderableList;
        /// <summary>
        /// Lists the component's eventMapCoordsList. Adding an entry goes through a selection
        /// window rather than appending a blank element.
        /// </summary>
        private ReorderableList _reorderableListForEventMap;

        /// <summary>
        /// Name used both to create and to find the hidden preview child, so TryInitPreviewObject,
        /// TryDestroyObject and the Preview button all refer to the same object.
        /// </summary>
        private const string _previewObjectName = "PreviewObject";

        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOVideoTrigger_Title");
        protected override string HelpButtonURL_Path => "VKCComponents/VKCNodeVideoTrigger";
        protected override bool IsFooterButtonVisible => false;

        /// <summary>
        /// Both lists depend on _videoTrigger, so it must be found before they are built. The lists
        /// then persist across inspector repaints until the editor is enabled again.
        /// </summary>
        private void OnEnable()
        {
            _videoTrigger = serializedObject.FindProperty("_videoTrigger");  
            SetupReorderableListForOverrides();
            SetupReorderableListForEventMap();
        }

        private void SetupReorderableListForOverrides()
        {            
            var overrideList = _videoTrigger.FindPropertyRelative("_overrides");
            var label = TranslationDatabase.GetTranslation("Overrides_List_Header");
            
            // Fixed 20-pixel rows match the single ObjectField height that DrawElement draws.
            _reorderableList = new(serializedObject, overrideList)
            {
                elementHeight = 20f,
                drawElementCallback = DrawElement,
                drawNoneElementCallback = DrawNoneElement,
                drawHeaderCallback = rect => EditorGUI.LabelField(rect, label)
            };
        }
        
        private void SetupReorderableListForEventMap()
        {            
            var eventMapCoordsList = serializedObject.FindProperty("eventMapCoordsList");
            var label = TranslationDatabase.GetTranslation("HEOVideoTrigger_EventMapCoordsListTitle");
            
            // Row labels N_1, N_2 and so on use the same one-based numbering as the keys written
            // into eventmap, so the row for index 0 matches key "N_1".
            _reorderableListForEventMap = new(serializedObject, eventMapCoordsList)
            {
                drawHeaderCallback = (Rect rect) => EditorGUI.LabelField(rect, label),
                
                drawElementCallback = (rect, index, _, _) =>
                {
                    EditorGUI.indentLevel += 1;
                    var element = _reorderableListForEventMap.serializedProperty.GetArrayElementAtIndex(index);
                    EditorGUI.PropertyField(rect, element, new GUIContent($"N_{index + 1}"), true);
                    EditorGUI.indentLevel -= 1;
                },
                
                elementHeightCallback = (int index) =>
                {
                    // Row height follows the property including its expanded children, so an
                    // opened element gets its full height rather than a single line.
                    var element = _reorderableListForEventMap.serializedProperty.GetArrayElementAtIndex(index);
                    return EditorGUI.GetPropertyHeight(element, true);
                },
                
                onAddCallback = _ =>
                {

                    // Opens a picker for the current videoClip and adds nothing until the window
                    // hands a value back through the callback.
                    var target = (HEOVideoTrigger)this.target;
                    // The callback edits the component directly instead of going through
                    // serializedObject. It then rebuilds the whole eventmap dictionary from the
                    // list, truncating each Vector4 component toward zero and keying it by
                    // one-based position. For example, a third entry of (12.7, 3.2, 40.9, 8)
                    // becomes "N_3" with the values [12, 3, 40, 8].
                    VideoTriggerEventMapSelectionWindow.ShowWindow(target.videoClip, newValue =>
                    {
                        // Add the value to eventMapCoordsList
                        target.eventMapCoordsList.Add(newValue);
                        
                        // eventmap = eventMapCoordsList converted from Vector4 to int arrays
                        target.videoTrigger.eventmap = target.eventMapCoordsList.Select((vector, index) => 
                                new {Key = $"N_{index + 1}", Value = new[] { (int)vector.x, (int)vector.y, (int)vector.z, (int)vector.w }})
                            .ToDictionary(item => item.Key, item => item.Value);
                        
                        // Pulls the direct edit into the serialized view so the list shows the new
                        // entry, and so a later ApplyModifiedProperties does not write stale array
                        // data back over it.
                        serializedObject.Update();
                        
                        // 変更をマーク
                        EditorUtility.SetDirty(target);
                    });
                }
            };
        }
        

        protected override void DrawCustomInspector()
        {
            // ログインチェック
            if(!LoginManager.getLogin())
            {
                // Without a login, only the alert is shown, and the method returns before the
                // serialized object is read or the mesh check runs.
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            
            // Refreshes from the components so that changes made outside the serialized view, such
            // as by the event-map callback, are visible before drawing.
            serializedObject.Update();

            // Runs on every pass before drawing, so the target gets a MeshFilter and a
            // MeshRenderer for the preview player and thumbnail material to draw on.
            CreateMeshIfNull();
            // One change scope spans every section below, so an edit in any of them triggers the
            // single apply at the end.
            using var changed = new EditorGUI.ChangeCheckScope();

            DrawEnableProperty();
            DrawMaterialProperty();
            DrawVideoPathMode();
            DrawPreviewProperty();
            DrawAutoPlayProperty();
            DrawLoopProperty();
            DrawAdvancedOptions();

            if (changed.changed)
            {
                // Writes back the values that the Draw methods assigned to the serialized
                // properties.
                serializedObject.ApplyModifiedProperties();
            }
        }
        
        private void DrawEnableProperty()
        {
            var enableLabel = TranslationDatabase.GetTranslation("HEOVideoTrigger_Enable");
            var enableProperty = _videoTrigger.FindPropertyRelative("_enable");
            enableProperty.boolValue = EditorGUILayout.Toggle(enableLabel, enableProperty.boolValue);
        }
        
        private void DrawMaterialProperty()
        {
            var materialLabel = TranslationDatabase.GetTranslation("HEOVideoTrigger_VideoMaterial");
            var material = serializedObject.FindProperty("videoMaterial");
            material.objectReferenceValue = EditorGUILayout.ObjectField(materialLabel, material.objectReferenceValue, typeof(Material), false);
        }
        
        /// <summary>
        /// Shows the mode label on its own line, then puts the two mode toggles and the matching
        /// clip or URL field side by side in one horizontal row.
        /// </summary>
        private void DrawVideoPathMode()
        {
            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOVideoTrigger_VideoPathMode"));
            using (new GUILayout.HorizontalScope())
            {
                DrawVideoProperties();
            }
        }
        
        private void DrawAutoPlayProperty()
        {
            var autoplayLabel = TranslationDatabase.GetTranslation("HEOVideoTrigger_Autoplay");
            var autoPlay = _videoTrigger.FindPropertyRelative("_autoplay");
            autoPlay.boolValue = EditorGUILayout.Toggle(autoplayLabel, autoPlay.boolValue);
        }
        
        private void DrawLoopProperty()
        {
            var loopLabel = TranslationDatabase.GetTranslation("HEOVideoTrigger_Loop");
            var loop = _videoTrigger.FindPropertyRelative("_loop");
            loop.boolValue = EditorGUILayout.Toggle(loopLabel, loop.boolValue);
        }
        
        private void DrawAdvancedOptions()
        {
            var advancedSettingLabel = TranslationDatabase.GetTranslation("General_AdditionalSettings");
            // The foldout state is a serialized field on the component, so it is stored with each
            // object rather than with the inspector.
            var foldProperty = serializedObject.FindProperty("_foldAdvancedOptions");
            foldProperty.boolValue =
                EditorGUILayout.Foldout(foldProperty.boolValue, advancedSettingLabel);

            if (foldProperty.boolValue)
            {
                EditorGUI.indentLevel++;
                        
                DrawAccessVKCItemObject();

                // The thumbnail tool appears only when clip mode is on and a clip is assigned.
                if (IsClipMode())
                {
                    DrawThumbnailTool();
                }
                
                // The event-map list is drawn above the overrides list, both indented under the
                // foldout.
                _reorderableListForEventMap.DoLayoutList();
                _reorderableList.DoLayoutList();
                
                EditorGUI.indentLevel--;
            }
        }
        
        private void DrawAccessVKCItemObject()
        {
            var isVideoInHEOObjectLabel = TranslationDatabase.GetTranslation("HEOVideoTrigger_IsVideoInHEOObject");
            var isVideoInHEOObjectProp = _videoTrigger.FindPropertyRelative("_isVideoInHEOObject");
            isVideoInHEOObjectProp.boolValue = EditorGUILayout.Toggle(isVideoInHEOObjectLabel, isVideoInHEOObjectProp.boolValue);
            
            if (isVideoInHEOObjectProp.boolValue)
            {
                DrawVKCItemNameProperty();
            }      
        }

        /// <summary>
        /// Returns false in URL mode and also in clip mode while the clip slot is empty.
        /// </summary>
        private bool IsClipMode()
        {
            var isVideoClipAttachable = serializedObject.FindProperty("isVideoClipAttachable").boolValue;
            var videoClip = serializedObject.FindProperty("videoClip").objectReferenceValue;

            return isVideoClipAttachable && videoClip != null;
        }

        private void DrawThumbnailTool()
        {
            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOVideoTrigger_ThumbnailTool"));

            var texture = serializedObject.FindProperty("thumbnailTexture");
            var texture2DLabel = TranslationDatabase.GetTranslation("HEOVideoTrigger_ThumbnailTexture");
            texture.objectReferenceValue = EditorGUILayout.ObjectField(texture2DLabel, texture.objectReferenceValue, typeof(Texture2D), false);
            
            
            var playButtonTexture = serializedObject.FindProperty("playbuttonTexture");
            var playButtonTextureLabel = TranslationDatabase.GetTranslation("HEOVideoTrigger_PlayButtonTexture");
            playButtonTexture.objectReferenceValue = EditorGUILayout.ObjectField(playButtonTextureLabel, playButtonTexture.objectReferenceValue, typeof(Texture2D), false);
                
            // GenerateThumbnailMaterial reads both textures assigned just above, including their
            // pixel data.
            if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOVideoTrigger_GenerateThumbnailMaterial")))
            {
                GenerateThumbnailMaterial();
            }
        }

        private void DrawVKCItemNameProperty()
        {
            var itemNameLabel = TranslationDatabase.GetTranslation("HEOVideoTrigger_TargetObjectName");
            var itemName = _videoTrigger.FindPropertyRelative("_itemname");
            itemName.stringValue = EditorGUILayout.TextField(itemNameLabel, itemName.stringValue);
        }

        /// <summary>
        /// The two toggles act as a pair of radio buttons over one bool. The first shows the flag
        /// and the second shows its inverse, so exactly one of them appears checked.
        /// </summary>
        private void DrawVideoProperties()
        {
            var clipModeLabel = TranslationDatabase.GetTranslation("HEOVideoTrigger_ClipMode");
            var isVideoClipAttachable = serializedObject.FindProperty("isVideoClipAttachable");
            isVideoClipAttachable.boolValue = GUILayout.Toggle(isVideoClipAttachable.boolValue, clipModeLabel);

            var stringModeLabel = TranslationDatabase.GetTranslation("HEOVideoTrigger_StringMode");
            // Example: with clip mode on, the string toggle shows unchecked. Clicking it returns
            // true, which is negated to false and switches to URL mode.
            isVideoClipAttachable.boolValue = !GUILayout.Toggle(!isVideoClipAttachable.boolValue, stringModeLabel);

            // Chooses the field to show from the value just set above, so a mode switch takes
            // effect on the same pass.
            if (serializedObject.FindProperty("isVideoClipAttachable").boolValue)
            {
                DrawVideoClipProperty();
            }
            else
            {
                DrawStringClipProperty();   
            }
        }

        private void DrawVideoClipProperty()
        {
            var videoClip = serializedObject.FindProperty("videoClip");
            videoClip.objectReferenceValue = EditorGUILayout.ObjectField(videoClip.objectReferenceValue, typeof(VideoClip), false);
        }

        private void DrawStringClipProperty()
        {
            var url = serializedObject.FindProperty("videoURL");
            url.stringValue = EditorGUILayout.TextField(url.stringValue);
        }

        private void DrawElement(Rect rect, int index, bool isActive, bool isFocused)
        {
            var elementRect = rect;
            elementRect.height = 20;
            var label = TranslationDatabase.GetTranslation("HEOVideo_Override_File");
            
            // Looks up the element through _videoTrigger rather than through the list's own
            // property; both point at the same _overrides array.
            var element = _videoTrigger.FindPropertyRelative("_overrides").GetArrayElementAtIndex(index);
            var videoClip = element.FindPropertyRelative("videoClip");
            // Only the videoClip field of each override is editable here, and scene objects are
            // not accepted.
            videoClip.objectReferenceValue = EditorGUI.ObjectField(elementRect, label, videoClip.objectReferenceValue, typeof(VideoClip), false);
        }

        private void DrawNoneElement(Rect rect)
        {
            var label = TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty");
            EditorGUI.LabelField(rect, label);
        }

        /// <summary>
        /// Copies the thumbnail and overlays the play button, centred and scaled to one third of
        /// the thumbnail's height. It then saves the result as a PNG with an Unlit/Texture material
        /// beside it and hands that material to the targets.
        /// </summary>
        private void GenerateThumbnailMaterial()
        {
            var texture = serializedObject.FindProperty("thumbnailTexture").objectReferenceValue as Texture2D;
            var playButtonTexture = serializedObject.FindProperty("playbuttonTexture").objectReferenceValue as Texture2D;

            Texture2D mergedTexture = new Texture2D(texture.width, texture.height);
            mergedTexture.SetPixels(texture.GetPixels());

            // Example: a 640×480 thumbnail with a 256×256 button gives resizeHeight 160,
            // scaleFactor 0.625 and resizeWidth 160. The offset is (240, 160), so the button
            // covers x 240–399 and y 160–319.
            int resizeHeight = texture.height / 3;
            float scaleFactor = (float)resizeHeight / playButtonTexture.height;
            int resizeWidth = (int)(playButtonTexture.width * scaleFactor);

            var horizontalCenter = (texture.width - resizeWidth) / 2;
            var verticalCenter = (texture.height - resizeHeight) / 2;

            for (int x = 0; x < resizeWidth; x++)
            {
                for (int y = 0; y < resizeHeight; y++)
                {
                    // Uses nearest-neighbour sampling: each target pixel maps back by dividing by
                    // the scale and truncating. For example, x = 159 reads source column 254 in
                    // the case above.
                    Color playButtonColor = playButtonTexture.GetPixel((int)(x / scaleFactor), (int)(y / scaleFactor));

                    // Fully transparent button pixels leave the thumbnail pixel showing. Any other
                    // alpha replaces the pixel outright, with no blending.
                    if (playButtonColor.a > 0)
                    {
                        mergedTexture.SetPixel(x + horizontalCenter, y + verticalCenter, playButtonColor);
                    }
                }
            }
            
            // Uploads the SetPixel writes so that EncodeToPNG reads the composited pixels.
            mergedTexture.Apply();
            
            var assetPath = EditorUtility.SaveFilePanel(TranslationDatabase.GetTranslation("HEOVideoTrigger_GenerateThumbnailMaterial"), Application.dataPath, "thumbnail.png", "png");
           
            // A cancelled save dialog returns an empty path, and the method stops without writing
            // any file.
            if (string.IsNullOrEmpty(assetPath))
            {
                return;
            }

            // The save panel returns an absolute path. Cutting it at the first "Assets" gives the
            // project-relative form that AssetDatabase.LoadAssetAtPath and CreateAsset take.
            var startIndex = assetPath.IndexOf("Assets");
            assetPath = assetPath.Substring(startIndex, assetPath.Length - startIndex);
            File.WriteAllBytes(assetPath, mergedTexture.EncodeToPNG());
            
            // Imports the new PNG so the asset database can load it as a Texture2D on the next
            // line.
            AssetDatabase.Refresh();
            
            var createTexture = AssetDatabase.LoadAssetAtPath<Texture2D>(assetPath);
            Material thumbnailMaterial = new Material(Shader.Find("Unlit/Texture"));
            thumbnailMaterial.mainTexture = createTexture;

            string fileName = Path.GetFileNameWithoutExtension(assetPath);
            // The material is written next to the PNG with the same base name, so
            // Assets/UI/thumbnail.png gives Assets/UI/thumbnail.mat.
            string materialPath = Path.Combine(Path.GetDirectoryName(assetPath), fileName + ".mat");
            
            AssetDatabase.CreateAsset(thumbnailMaterial, materialPath);

            AssetDatabase.Refresh();

            // Stores the saved material asset in videoMaterial. Each selected target's Renderer,
            // in contrast, receives the in-memory material object through its material property.
            serializedObject.FindProperty("videoMaterial").objectReferenceValue = AssetDatabase.LoadAssetAtPath<Material>(materialPath);

            serializedObject.targetObjects.OfType<MonoBehaviour>().Select(x => x.GetComponent<Renderer>()).ToList().ForEach(x => x.material = thumbnailMaterial);
        }
        
        /// <summary>
        /// Renders the clip into a temporary RenderTexture of the clip's size and seeks to frame
        /// 10. It waits until the player is prepared and the frame counter reaches 10, copies the
        /// render texture into a new Texture2D, and then releases and destroys the render texture.
        /// </summary>
        private Texture2D ExtractThumbnail(VideoClip videoClip)
        {
            VideoPlayer videoPlayer = new VideoPlayer
            {
                playOnAwake = false,
                source = VideoSource.VideoClip,
                clip = videoClip
            };

            RenderTexture renderTexture = new RenderTexture((int)videoClip.width, (int)videoClip.height, 0);
            videoPlayer.targetTexture = renderTexture;
            videoPlayer.Play();

            videoPlayer.frame = 10;
            while (!videoPlayer.isPrepared) { }
            videoPlayer.Pause();

            while (videoPlayer.frame < 10) { }
            
            // ReadPixels copies from whichever RenderTexture is active, so this one is made active
            // just for the copy and reset to null afterward.
            RenderTexture.active = renderTexture;
            Texture2D thumbnail = new Texture2D(renderTexture.width, renderTexture.height);
            thumbnail.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            thumbnail.Apply();

            RenderTexture.active = null;
            videoPlayer.Stop();
            renderTexture.Release();
            DestroyImmediate(renderTexture);

            return thumbnail;
        }
        
        /// <summary>
        /// Fills a missing MeshFilter with the built-in quad mesh and adds a missing MeshRenderer,
        /// leaving existing components as they are.
        /// </summary>
        private void CreateMeshIfNull()
        {
            var parent = ((HEOVideoTrigger)target).gameObject; 
            GameObject primitiveObject = null;
            try
            {
                if (parent.GetComponent<MeshFilter>() == null)
                {
                    // CreatePrimitive builds a whole scene object only to supply the quad mesh.
                    // The finally block destroys it whether or not adding components threw.
                    primitiveObject = GameObject.CreatePrimitive(PrimitiveType.Quad);
                    var meshFilter = parent.AddComponent<MeshFilter>();
                    meshFilter.sharedMesh = primitiveObject.GetComponent<MeshFilter>().sharedMesh;
                }

                if (parent.GetComponent<MeshRenderer>() == null)
                {
                    var meshRenderer = parent.AddComponent<MeshRenderer>() as MeshRenderer;
                    // If videoMaterial is unset, the new renderer gets no material assigned here.
                    var material = (target as HEOVideoTrigger)?.videoMaterial;
                    if(material != null)
                    {
                        meshRenderer.sharedMaterial = material;
                    }
                }
            }
            catch(Exception e)
            {
                // Errors are logged rather than rethrown, so the rest of the inspector still
                // draws.
                Debug.LogError(e);
            }
            finally
            {
                if (primitiveObject != null)
                {
                    DestroyImmediate(primitiveObject);
                }
            }
        }

        private void DrawPreviewProperty()
        {
            // When the target's scene has no root objects, the Preview button is disabled and the
            // preview flag is forced off, so no preview child gets created.
            var isUnPacking = ((HEOVideoTrigger)serializedObject.targetObject).gameObject.scene.rootCount == 0;
            var previewProperty = serializedObject.FindProperty("_preview");
            using (new EditorGUI.DisabledScope(isUnPacking))
            {
                var pressed = GUILayout.Button(TranslationDatabase.GetTranslation("HEOVideTrigger_Preview"));
                if (isUnPacking)
                {
                    previewProperty.boolValue = false;
                }
                else if (pressed)
                {
                    // Setting the flag makes the code below create the player on this same pass if
                    // it is missing. If the child already exists, its clip is reloaded from the
                    // property and restarted from time 0.
                    previewProperty.boolValue = true;
                    var previewTransform = ((HEOVideoTrigger)target).gameObject.transform.Find(_previewObjectName);
                    if (previewTransform)
                    {
                        var newVideoPlayer = previewTransform.GetComponent<VideoPlayer>();
                        var videoClipProperty = serializedObject.FindProperty("videoClip");
                        newVideoPlayer.clip = videoClipProperty.objectReferenceValue as VideoClip; 
                        
                        // 動画の現在時刻を初期化して再生する
                        newVideoPlayer.time = 0;
                        newVideoPlayer.Play();
                    }
                }
            }

            // Runs on every pass, so the serialized flag alone decides whether the preview child
            // exists: true creates it and false destroys it.
            if (previewProperty.boolValue)
                TryInitPreviewObject();
            else
                TryDestroyObject();

            // The warning is shown on every pass, whatever the preview state.
            EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation("HEOVideoTrigger_BufferWarning"), MessageType.Warning);
        }

        private void TryInitPreviewObject()
        {
            var videoTrigger = (HEOVideoTrigger)target;
            var parent = videoTrigger.gameObject;
            // Returns early when the child already exists, so repeated calls on each inspector
            // pass create at most one preview object.
            if (parent.transform.Find(_previewObjectName) != null)
                return;

            var newObject = new GameObject(_previewObjectName);
            newObject.transform.SetParent(parent.transform);
            newObject.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            newObject.transform.localScale = Vector3.one;

            // HideAndDontSave keeps the preview child out of the hierarchy and out of saved
            // scenes.
            const HideFlags hideFlags = HideFlags.HideAndDontSave;
            newObject.hideFlags = hideFlags;

            var newVideoPlayer = newObject.AddComponent<VideoPlayer>();
            newVideoPlayer.clip = videoTrigger.videoClip;
            // MaterialOverride draws video frames into the material of the target's own Renderer,
            // which CreateMeshIfNull adds when missing.
            newVideoPlayer.renderMode = VideoRenderMode.MaterialOverride;
            newVideoPlayer.targetMaterialRenderer = parent.GetComponent<Renderer>();
            newVideoPlayer.skipOnDrop = true;
            newVideoPlayer.playOnAwake = false;
            newVideoPlayer.Play();
        }

        private void TryDestroyObject()
        {
            var targetTransform = ((HEOVideoTrigger)target).gameObject.transform.Find(_previewObjectName);
            // Does nothing when no preview child exists; otherwise playback stops before the child
            // is destroyed.
            if (targetTransform == null)
                return;

            if (targetTransform.TryGetComponent<VideoPlayer>(out var targetVideoPlayer))
                targetVideoPlayer.Stop();

            DestroyImmediate(targetTransform.gameObject);
        }

        /// <summary>
        /// Turns the preview off from outside the inspector GUI. It refreshes the serialized
        /// object, removes the child, then clears _preview and applies it at once so the next pass
        /// does not recreate the player.
        /// </summary>
        public void DeletePreviewObject()
        {
            serializedObject.Update();

            TryDestroyObject();
            
            var preview = serializedObject.FindProperty("_preview");
            preview.boolValue = false;
            serializedObject.ApplyModifiedProperties();
        }
    }
}
