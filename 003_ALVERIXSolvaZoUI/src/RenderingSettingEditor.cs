/*
 * Draws a Unity inspector for RenderingSetting components that edits rendering options through the
 * serialized "_rendering" property, plus a list of scene components ordered by priority.
 * DrawCustomInspector runs on each inspector repaint. When LoginManager reports no login, it stops
 * early with an alert; otherwise it draws each option group. Some values are written through
 * serializedObject, and editor-only colors are copied straight into the target's float arrays.
 * Between BeginChangeCheck and EndChangeCheck, many fields apply as soon as they change and the
 * rest apply at the end. A button imports a whole Rendering object from clipboard JSON, and
 * GetPriorityList rebuilds and sorts _Items on every draw before each row is drawn and edited.
 */
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Builder;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using System.Text.RegularExpressions;
using ALVERIX.SolvaZo.Core;
using System.Collections.Generic;
using System.Linq;
using System;
using Newtonsoft.Json;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Inspector for RenderingSetting. Title, help path and icon come from overrides of
    /// AWorldSettingEditor, which calls DrawCustomInspector to draw the body.
    /// </summary>
    [CustomEditor(typeof(RenderingSetting))]
    public class RenderingSettingEditor : AWorldSettingEditor
    {
        protected override string ComponentTitle { get { return TranslationDatabase.GetTranslation("RenderSetting_Title"); } }
        protected override string HelpButtonURL_Path { get { return "DalnevikCloudSettings/RenderingSettings"; } }

        /// <summary>
        /// Stored shadow-type strings, matched by index to the translated popup labels built in
        /// DrawCustomInspector, so both arrays must keep the same order and length.
        /// </summary>
        private static readonly string[] _shadowType = new string[] { "round", "normalshadowmap" };
        /// <summary>
        /// Popup choices for the IBL diffuse and specular sizes. The chosen entry is parsed with
        /// int.Parse, so every entry must be a valid integer string.
        /// </summary>
        private static readonly string[] _mipmapSize = new string[] { "512", "256", "128", "64" };
        /// <summary>
        /// Reorderable views over the IBL path arrays. They are created lazily by
        /// WorldSettingRenderingIBLHelper.InitIBLlist the first time the IBL section needs them.
        /// </summary>
        private ReorderableList _iblDiffuseList;
        private ReorderableList _iblSpecularList;
        /// <summary>
        /// Components listed in the priority panel, rebuilt and re-sorted by GetPriorityList on
        /// every inspector draw.
        /// </summary>
        private List<IItem> _Items;
        public override void Awake() => DrawIcon = true;

        protected override void DrawCustomInspector()
        {
            // Nothing below is drawn or edited until a login is present.
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            var data = target as RenderingSetting;

            EditorGUI.BeginChangeCheck();
            // Pulls the target's current values into serializedObject before any field reads them,
            // so the "old" values captured below are current.
            serializedObject.Update();

            var rs = serializedObject.FindProperty("_rendering");
            var pbr = rs.FindPropertyRelative("pbr");
            // The value is captured before drawing so a toggle can be applied immediately, rather
            // than only at EndChangeCheck. The same capture, draw, compare, apply pattern repeats
            // for most fields below.
            bool old_pbr = pbr.boolValue;
            DrawProperty("HEOWorldSetting_Rendering_PBR", pbr);
            if (old_pbr != pbr.boolValue)
            {
                serializedObject.ApplyModifiedProperties();
            }

            //レンダリングの背景色
#pragma warning disable CS0618 // 型またはメンバーが旧型式です
            data.rendering.bgColorInEditor = EditorGUILayout.ColorField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_BGColor"), data.rendering.bgColorInEditor);
#pragma warning restore CS0618 // 型またはメンバーが旧型式です
            // The picked color is written straight to the target object, not through
            // serializedObject. Only r, g and b are copied into bgcolor[0..2]; alpha is dropped.
            data.rendering.bgcolor[0] = data.rendering.bgColorInEditor.r;
            data.rendering.bgcolor[1] = data.rendering.bgColorInEditor.g;
            data.rendering.bgcolor[2] = data.rendering.bgColorInEditor.b;

            // allowSceneObjects is true, so a Light from the open scene can be assigned; the
            // choice is stored on the target's LightInEditor.
            var light = data.LightInEditor = EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_LightSettings"), data.LightInEditor, typeof(Light), true) as Light;

            //太陽光の強さ
            var lightintensity = rs.FindPropertyRelative("lightintensity");
            float old_light_intensity = lightintensity.floatValue;
            DrawProperty("HEOWorldSetting_Rendering_LightIntensity", lightintensity);
            if(old_light_intensity != lightintensity.floatValue) serializedObject.ApplyModifiedProperties();

            //ライトマップの強さ
            var lightmapintensity = rs.FindPropertyRelative("lightmapintensity");
            // Unlike its neighbours, this value has no immediate apply; it is written by the
            // ApplyModifiedProperties after EndChangeCheck.
            DrawProperty("HEOWorldSetting_Rendering_LightmapIntensity", lightmapintensity);


            //環境光の色
            var ambientcolor = serializedObject.FindProperty("AmbientColor");
            // AmbientColor is looked up on the serialized object root, not under "_rendering".
            DrawProperty("HEOWorldSetting_Rendering_AmbientColor", ambientcolor);

            //フェードイン
            var fadeintime = rs.FindPropertyRelative("fadeintime");
            float old_fadeintime = fadeintime.floatValue;
            DrawProperty("HEOWorldSetting_Rendering_FadeInTime", fadeintime);
            if (old_fadeintime != fadeintime.floatValue) serializedObject.ApplyModifiedProperties();

            GUILayout.Space(20);

            //影タイプ
            string[] shadowTypeLabels = new string[]{
                TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_ShadowType_Round"),
                TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_ShadowType_NormalShadowMap")
            };

            var shadowtypeindex = rs.FindPropertyRelative("shadowTypeIndex");
            string shadowTypeLabel = TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_ShadowType");
            // The popup returns an index into shadowTypeLabels. The matching entry of _shadowType
            // is then stored in "shadowtype", so the index and the string stay in step; for
            // example, index 1 stores "normalshadowmap".
            shadowtypeindex.intValue = EditorGUILayout.Popup(shadowTypeLabel, shadowtypeindex.intValue, shadowTypeLabels);
            rs.FindPropertyRelative("shadowtype").stringValue = _shadowType[shadowtypeindex.intValue];

            //影のゆがみ
            var shadowbias = rs.FindPropertyRelative("shadowbias");
            var old_shadowbias = shadowbias.floatValue;
            DrawProperty("HEOWorldSetting_Rendering_ShadowBias", shadowbias);
            if (old_shadowbias != shadowbias.floatValue) serializedObject.ApplyModifiedProperties();

            //影の範囲（半径）
            var shadowareasize = rs.FindPropertyRelative("shadowareasize");
            float old_shadowareasize = shadowareasize.floatValue;
            DrawProperty("HEOWorldSetting_Rendering_ShadowAreaSize", shadowareasize);
            if (old_shadowareasize != shadowareasize.floatValue) serializedObject.ApplyModifiedProperties();

            //影のぼかし
            var shadowfadesize = rs.FindPropertyRelative("shadowfadesize");
            float old_shadowfadesize = shadowfadesize.floatValue;
            DrawProperty("HEOWorldSetting_Rendering_ShadowFadeSize", shadowfadesize);
            if (old_shadowfadesize != shadowfadesize.floatValue) serializedObject.ApplyModifiedProperties();

            GUILayout.Space(20);

            //視体積の近
            var projectionnear = rs.FindPropertyRelative("projectionnear");
            float old_projectionnear = projectionnear.floatValue;
            DrawProperty("HEOWorldSetting_Rendering_ProjectionNear", rs.FindPropertyRelative("projectionnear"));
            if (old_projectionnear != projectionnear.floatValue) serializedObject.ApplyModifiedProperties();

            //視体積の遠
            var projectionfar = rs.FindPropertyRelative("projectionfar");
            float old_projectionfar = projectionfar.floatValue;
            DrawProperty("HEOWorldSetting_Rendering_ProjectionFar", rs.FindPropertyRelative("projectionfar"));
            if (old_projectionfar != projectionfar.floatValue) serializedObject.ApplyModifiedProperties();

            //視体積の角度
            var projectiondeg = rs.FindPropertyRelative("projectiondeg");
            float old_projectiondeg = projectiondeg.floatValue;
            DrawProperty("HEOWorldSetting_Rendering_ProjectionDegree", rs.FindPropertyRelative("projectiondeg"));
            if (old_projectiondeg != projectiondeg.floatValue) serializedObject.ApplyModifiedProperties();

            GUILayout.Space(20);

            //Bloom
            var bloom = rs.FindPropertyRelative("bloom");
            var bloom_use = bloom.FindPropertyRelative("_use");
            bool old_bloom_use = bloom_use.boolValue;
            DrawProperty("HEOWorldSetting_Rendering_Bloom", bloom_use);
            if (old_bloom_use != bloom_use.boolValue) serializedObject.ApplyModifiedProperties();
            // Bloom's sub-fields follow the toggle's value after it was drawn, so they appear in
            // the same repaint that turns bloom on.
            if (bloom_use.boolValue)
            {
                using (new EditorGUI.IndentLevelScope())
                {
                    var bloom_intensity = bloom.FindPropertyRelative("_intensity");
                    float old_bloomintensity = bloom_intensity.floatValue;
                    DrawProperty("HEOWorldSetting_Rendering_Bloom_Intensity", bloom_intensity);
                    if (old_bloomintensity != bloom_intensity.floatValue) serializedObject.ApplyModifiedProperties();
                    var bloom_threshold = bloom.FindPropertyRelative("_threshold");
                    float old_bloom_threshold = bloom_threshold.floatValue;
                    DrawProperty("HEOWorldSetting_Rendering_Bloom_Threshold", bloom_threshold);
                    if (old_bloom_threshold != bloom_threshold.floatValue) serializedObject.ApplyModifiedProperties();
                }
            }

            //LightScattering
            var lightscattering = rs.FindPropertyRelative("lightscattering");
            var lightscattering_use = lightscattering.FindPropertyRelative("_use");
            bool old_lightscattering_use = lightscattering_use.boolValue;
            DrawProperty("HEOWorldSetting_Rendering_LightScattering", lightscattering_use);
            if (old_lightscattering_use != lightscattering_use.boolValue) serializedObject.ApplyModifiedProperties();
            if (lightscattering_use.boolValue)
            {
                using (new EditorGUI.IndentLevelScope())
                {
                    var lightscattering_betar = lightscattering.FindPropertyRelative("_betar");
                    float old_lightscattering_betar = lightscattering_betar.floatValue;
                    DrawProperty("HEOWorldSetting_Rendering_LightScattering_Betar", lightscattering.FindPropertyRelative("_betar"));
                    if (old_lightscattering_betar != lightscattering_betar.floatValue) serializedObject.ApplyModifiedProperties();
                    var lightscattering_betam = lightscattering.FindPropertyRelative("_betam");
                    float old_lightscattering_betam = lightscattering_betam.floatValue;
                    DrawProperty("HEOWorldSetting_Rendering_LightScattering_Betam", lightscattering.FindPropertyRelative("_betam"));
                    if (old_lightscattering_betam != lightscattering_betam.floatValue) serializedObject.ApplyModifiedProperties();
                    var lightscattering_g = lightscattering.FindPropertyRelative("_g");
                    float old_lightscattering_g = lightscattering_g.floatValue;
                    DrawProperty("HEOWorldSetting_Rendering_LightScattering_G", lightscattering.FindPropertyRelative("_g"));
                    if (old_lightscattering_g != lightscattering_g.floatValue) serializedObject.ApplyModifiedProperties();
                    var lightscattering_distance = lightscattering.FindPropertyRelative("_distance");
                    float old_lightscattering_distance = lightscattering_distance.floatValue;
                    DrawProperty("HEOWorldSetting_Rendering_LightScattering_Distance", lightscattering.FindPropertyRelative("_distance"));
                    if (old_lightscattering_distance != lightscattering_distance.floatValue) serializedObject.ApplyModifiedProperties();
#pragma warning disable CS0618 // 型またはメンバーが旧型式です
                    // The sun and light colors follow the same path as the background color. The
                    // editor color is written directly on the target, and its r, g, b are copied
                    // into the three-element float array.
                    data.rendering.lightscattering.lightColorInEditor = EditorGUILayout.ColorField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_LightScattering_LightColor"), data.rendering.lightscattering.lightColorInEditor);
#pragma warning restore CS0618 // 型またはメンバーが旧型式です
                    data.rendering.lightscattering.lightcolor[0] = data.rendering.lightscattering.lightColorInEditor.r;
                    data.rendering.lightscattering.lightcolor[1] = data.rendering.lightscattering.lightColorInEditor.g;
                    data.rendering.lightscattering.lightcolor[2] = data.rendering.lightscattering.lightColorInEditor.b;
#pragma warning disable CS0618 // 型またはメンバーが旧型式です
                    data.rendering.lightscattering.sunColorInEditor = EditorGUILayout.ColorField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_LightScattering_SunColor"), data.rendering.lightscattering.sunColorInEditor);
#pragma warning restore CS0618 // 型またはメンバーが旧型式です
                    data.rendering.lightscattering.suncolor[0] = data.rendering.lightscattering.sunColorInEditor.r;
                    data.rendering.lightscattering.suncolor[1] = data.rendering.lightscattering.sunColorInEditor.g;
                    data.rendering.lightscattering.suncolor[2] = data.rendering.lightscattering.sunColorInEditor.b;
                }
            }

            //IBL
            var ibl = rs.FindPropertyRelative("ibl");

            var ibl_use = ibl.FindPropertyRelative("_use");
            // The lists are rebuilt when either is missing or has lost its backing list, then
            // reused on later repaints.
            if (_iblDiffuseList == null || _iblSpecularList == null || _iblDiffuseList.list == null || _iblSpecularList.list == null)
                WorldSettingRenderingIBLHelper.InitIBLlist(serializedObject, out _iblDiffuseList, out _iblSpecularList);
            bool old_ibl_use = ibl_use.boolValue;
            DrawProperty("HEOWorldSetting_Rendering_IBL", ibl_use);
            if (old_ibl_use != ibl_use.boolValue) serializedObject.ApplyModifiedProperties();
            if (ibl_use.boolValue)
            {
                using (new EditorGUI.IndentLevelScope())
                {
                    var ibldiffsizeindex = ibl.FindPropertyRelative("_ibldiffuseIndex");
                    string labeltext = TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_IBL_Diffuse_Size");
                    int oldibldiffsizeIndex = ibldiffsizeindex.intValue;
                    // The index is stored, and the matching pixel size is derived from it; for
                    // example, index 2 selects "128", so "_ibldiffusesize" becomes 128.
                    ibldiffsizeindex.intValue = EditorGUILayout.Popup(labeltext, ibldiffsizeindex.intValue, _mipmapSize);
                    if (oldibldiffsizeIndex != ibldiffsizeindex.intValue) serializedObject.ApplyModifiedProperties();
                    var ibldiffsize = ibl.FindPropertyRelative("_ibldiffusesize");
                    // The index is read again after the apply above, so the stored size always
                    // matches the stored index.
                    ibldiffsize.intValue = int.Parse(_mipmapSize[ibl.FindPropertyRelative("_ibldiffuseIndex").intValue]);

                    var iblspecsizeindex = ibl.FindPropertyRelative("_iblspecularIndex");
                    var iblspecsize = ibl.FindPropertyRelative("_iblspecularsize");
                    string specularlabeltext = TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_IBL_Specular_Size");
                    int oldiblspecsizeindex = iblspecsizeindex.intValue;
                    iblspecsizeindex.intValue = EditorGUILayout.Popup(specularlabeltext, iblspecsizeindex.intValue, _mipmapSize);
                    if (oldiblspecsizeindex != iblspecsizeindex.intValue) serializedObject.ApplyModifiedProperties();
                    iblspecsize.intValue = int.Parse(_mipmapSize[iblspecsizeindex.intValue]);

                    var iblmipmapcount = ibl.FindPropertyRelative("_iblspecularmipmapcount");
                    // The slider keeps the mipmap count between 0 and 10, so the specular list is
                    // held between 0 and 60 entries.
                    iblmipmapcount.intValue = EditorGUILayout.IntSlider(new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_IBL_Specular_Mipmap_Count")), iblmipmapcount.intValue, 0, 10);
                    var newCount = iblmipmapcount.intValue;

                    //要素数が違ったら配列を補正する
                    if (newCount * 6 != _iblSpecularList.count)
                    {
                        if (newCount * 6 < _iblSpecularList.count)
                        {
                            _iblSpecularList.serializedProperty.arraySize = newCount * 6;
                        }
                        else
                        {
                            // The loop starts at 0 but only acts past the current count. Existing
                            // entries keep their paths, and each new one is filled with
                            // CUBEMAP_SPECULAR_PATH.
                            for (var i = 0; i < newCount * 6; i++)
                            {
                                if (i >= _iblSpecularList.count)
                                {
                                    _iblSpecularList.serializedProperty.InsertArrayElementAtIndex(i);
                                    _iblSpecularList.serializedProperty.GetArrayElementAtIndex(i).stringValue = WorldSettingRenderingIBLHelper.CUBEMAP_SPECULAR_PATH;
                                }
                            }
                        }
                        // Applied at once so the ReorderableList drawn below sees the resized
                        // array.
                        serializedObject.ApplyModifiedProperties();
                    }

                    // Both lists are drawn only while IBL is enabled.
                    _iblDiffuseList.DoLayoutList();
                    _iblSpecularList.DoLayoutList();
                }
            }

            //SSAO
            var ssao = rs.FindPropertyRelative("ssao");
            var ssao_use = ssao.FindPropertyRelative("use");
            bool oldssao_use = ssao_use.boolValue;
            DrawProperty("HEOWorldSetting_Rendring_SSAO", ssao_use);
            // Unlike bloom, the SSAO sub-fields follow the value read before the toggle was drawn,
            // so they show or hide on the next repaint after a change. Tone map and depth of field
            // below use the same order.
            if (oldssao_use)
            {
                using (new EditorGUI.IndentLevelScope())
                {
                    // These Slider overloads write straight into the serialized property and keep
                    // it inside the given range; for example, radius stays between 0.1 and 1.0.
                    EditorGUILayout.Slider(ssao.FindPropertyRelative("radius"), 0.1f, 1.0f, TranslationDatabase.GetTranslation("HEOWorldSetting_Rendring_SSAO_Radius"));
                    EditorGUILayout.Slider(ssao.FindPropertyRelative("selfshadowcounter"), 0f, 1f, TranslationDatabase.GetTranslation("HEOWorldSetting_Rendring_SSAO_SelfShadowCounter"));
                    EditorGUILayout.Slider(ssao.FindPropertyRelative("attenuation"), 0f, 3f, TranslationDatabase.GetTranslation("HEOWorldSetting_Rendring_SSAO_Attenuation"));
                    EditorGUILayout.Slider(ssao.FindPropertyRelative("minz"), 0f, 0.1f, TranslationDatabase.GetTranslation("HEOWorldSetting_Rendring_SSAO_minz"));
                    EditorGUILayout.Slider(ssao.FindPropertyRelative("colbleed"), 0f, 0.4f, TranslationDatabase.GetTranslation("HEOWorldSetting_Rendring_SSAO_ColBleed"));
                    EditorGUILayout.Slider(ssao.FindPropertyRelative("aoratio"), 0.25f, 5f, TranslationDatabase.GetTranslation("HEOWorldSetting_Rendring_SSAO_AORatio"));
                    var hsp = ssao.FindPropertyRelative("hsp");
                    DrawProperty("HEOWorldSetting_Rendring_SSAO_HSP", hsp);
                    var fakebloom = ssao.FindPropertyRelative("fakebloom");
                    DrawProperty("HEOWorldSetting_Rendring_SSAO_FakeBloom", fakebloom);
                }
            }

            //ToneMap
            var tonemap = rs.FindPropertyRelative("tonemap");
            var tonemap_use = tonemap.FindPropertyRelative("use");
            bool oldTonemap_use = tonemap_use.boolValue;
            DrawProperty("HEOWorldSetting_Rendering_ToneMap", tonemap_use);
            if (oldTonemap_use)
            {
                using (new EditorGUI.IndentLevelScope())
                {
                    var gttonemap = tonemap.FindPropertyRelative("gttonemap");
                    var peakluminance = gttonemap.FindPropertyRelative("peakluminance");
                    DrawProperty("HEOWorldSetting_Rendering_ToneMap_PeakLuminance", peakluminance);
                    var contrast = gttonemap.FindPropertyRelative("contrast");
                    DrawProperty("HEOWorldSetting_Rendering_ToneMap_Contrast", contrast);
                    var linearstart = gttonemap.FindPropertyRelative("linearstart");
                    DrawProperty("HEOWorldSetting_Rendering_ToneMap_LinearStart", linearstart);
                    var linearlength = gttonemap.FindPropertyRelative("linearlength");
                    DrawProperty("HEOWorldSetting_Rendering_ToneMap_LinearLength", linearlength);
                    var blacktightness = gttonemap.FindPropertyRelative("blacktightness");
                    DrawProperty("HEOWorldSetting_Rendering_ToneMap_BlackTightness", blacktightness);
                    var blacklowerlimit = gttonemap.FindPropertyRelative("blacklowerlimit");
                    DrawProperty("HEOWorldSetting_Rendering_ToneMap_BlackLowerLimit", blacklowerlimit);
                }
            }

            //DepthOfField
            var dof = rs.FindPropertyRelative("dof");
            var use = dof.FindPropertyRelative("use");
            bool oldUse = use.boolValue;
            DrawProperty("HEOWorldSetting_Rendering_DOF_DOF", use);
            if (oldUse)
            {
                using (new EditorGUI.IndentLevelScope())
                {
                    EditorGUILayout.Slider(dof.FindPropertyRelative("focus"), 0f, 1f, TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_DOF_Focus"));
                    EditorGUILayout.Slider(dof.FindPropertyRelative("blur"), 0f, 1f, TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_DOF_Blur"));
                }
            }

            //UseLightColorForMtoon
            var mtoonflag = rs.FindPropertyRelative("mtoonuselightcolor");
            DrawProperty("HEOWorldSetting_Rendring_MtoonUseLightColor", mtoonflag);

            // This field and the toggle above have no immediate apply; the final
            // ApplyModifiedProperties at the end of the method writes them.
            var fpsthreshold = rs.FindPropertyRelative("autolowresfpsthreshold");
            DrawProperty("HEOWorldSetting_Rendring_AutoLowresFpsThreshold", fpsthreshold);

            // Replaces the whole "_rendering" value from clipboard text; see
            // ImportRenderingSettingsFromClipboardJson.
            if (GUILayout.Button(TranslationDatabase.GetTranslation("RenderingJsonImport_WindowOpen"))) ImportRenderingSettingsFromClipboardJson();

            // The priority list is rebuilt on every draw, so priority edits made through the
            // buttons below reorder the rows on the next repaint.
            GetPriorityList();
            GUI.backgroundColor = Color.white;
            using (new EditorGUILayout.VerticalScope(GUI.skin.box))
            {
                GUILayout.Label(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_PriorityList"));
                for (var i = 0; i < _Items.Count; i++)
                {
                    DrowPriorityListElement(i);
                    // A thin box separates groups. For example, priorities 0, 0, 1 get one
                    // separator, between the second and third rows.
                    if (i + 1 < _Items.Count && _Items[i].Priority != _Items[i + 1].Priority)
                        GUILayout.Box("", GUILayout.ExpandWidth(true), GUILayout.Height(2));
                }
            }

            // This catches any GUI change made since BeginChangeCheck and writes the values that
            // had no immediate apply.
            if (EditorGUI.EndChangeCheck())
            {
                serializedObject.ApplyModifiedProperties();
            }
        }
        /// <summary>
        /// Reads clipboard text, takes the object assigned to "rendering", and replaces the
        /// serialized "_rendering" value with it. The user sees a success dialog or a failure
        /// dialog either way.
        /// </summary>
        private void ImportRenderingSettingsFromClipboardJson()
        {
            try
            {
                // With Multiline, ^ and $ match at line bounds, and . does not cross a newline, so
                // the whole object must sit on one line. For example, the line "rendering":
                // {"pbr":true} captures {"pbr":true}. A comma after the closing brace stops the
                // match, because only whitespace may follow it.
                var match = Regex.Match(GUIUtility.systemCopyBuffer.Trim(), "^\\s*\"rendering\"\\s*:\\s*({.*})\\s*$", RegexOptions.Multiline);
                var importedValue = match.Groups[1].Value; 
                var rendering = JsonConvert.DeserializeObject<Rendering>(importedValue);
                // Editor-only values are refreshed from the imported data before the object is
                // stored.
                rendering.UpdateEditorOnlyValues();
                // boxedValue swaps in the entire deserialized object at once, replacing every
                // field under "_rendering".
                serializedObject.FindProperty("_rendering").boxedValue = rendering;
                serializedObject.ApplyModifiedProperties();
                var successMessage = TranslationDatabase.GetTranslation("RenderingJsonImport_Success");
                EditorUtility.DisplayDialog("Rendering JSON Importer", successMessage, "OK");
            }
            catch (Exception e)
            {
                // Any failure in matching, parsing or assigning lands here. The exception is
                // logged to the console and a failure dialog is shown; the serialized object is
                // left without an apply.
                Debug.LogException(e);
                var errorMessage = TranslationDatabase.GetTranslation("RenderingJsonImport_Failure");
                EditorUtility.DisplayDialog("Rendering JSON Importer", errorMessage, "OK");
            }
        }

        /// <summary>
        /// Orders two transforms by hierarchy position. Both are walked up one parent per step in
        /// lockstep until they share a parent, whose sibling indices then decide. It returns 0 when
        /// either is null or the two are the same transform.
        /// </summary>
        public static int CompareHierarchy(Transform a, Transform b)
        {
            if (a == null || b == null) return 0;

            Transform cur_a = a;
            Transform cur_b = b;

            while (cur_a != null && cur_b != null)
            {
                if (cur_a == cur_b) return 0;

                // For example, two roots both have a null parent, so they are ordered by their
                // scene sibling index.
                if (cur_a.parent == cur_b.parent)
                    return cur_a.GetSiblingIndex().CompareTo(cur_b.GetSiblingIndex());

                // If a reaches the top while b still has a parent, a sorts first, and the reverse
                // on the next line.
                if (cur_a.parent == null) return -1;
                if (cur_b.parent == null) return 1;

                cur_a = cur_a.parent;
                cur_b = cur_b.parent;
            }

            if (cur_a == null && cur_b != null)
                return -1;

            return 1;
        }

        /// <summary>
        /// 設定可能なコンポーネントをすべて取得する
        /// </summary>
        private void GetPriorityList()
        {
            // Finds components implementing IItem and drops any whose GameObject is tagged
            // "EditorOnly".
            var objects = InterfaceFinder.FindObjectsWithInterface<IItem>();
            objects.RemoveAll(n => n.gameObject.CompareTag("EditorOnly"));
            objects.Reverse();
            // The sort is by ascending Priority, with ties broken by CompareHierarchy so equal
            // priorities follow scene order.
            objects.Sort((a, b) =>
            {
                var aInterface = a as IItem;
                var bInterface = b as IItem;

                var priorityCompare = aInterface.Priority.CompareTo(bInterface.Priority);
                if (priorityCompare != 0) return priorityCompare;

                return CompareHierarchy(a.transform, b.transform); 
            });
            // OfType keeps only elements that are IItem, and the result replaces the list drawn by
            // DrawCustomInspector.
            _Items = new List<IItem>(objects.OfType<IItem>());
        }

        /// <summary>
        /// Draws one priority row, with an object field, a priority field and up and down buttons.
        /// Any priority change marks the component dirty so Unity saves it.
        /// </summary>
        private void DrowPriorityListElement(int index)
        {
            using (new EditorGUILayout.HorizontalScope())
            {
                // This field is display only; its returned value is not used.
                EditorGUILayout.ObjectField(_Items[index] as Component, typeof(GameObject), false);
                // HEOBackgroundTexture rows show their priority but cannot edit it in the field;
                // the buttons below still change it.
                if (_Items[index] is HEOBackgroundTexture)
                {
                    EditorGUI.BeginDisabledGroup(true);
                    EditorGUILayout.IntField(_Items[index].Priority, GUILayout.Width(30));
                    EditorGUI.EndDisabledGroup();
                }
                else
                {
                    int priority = EditorGUILayout.IntField(_Items[index].Priority, GUILayout.Width(30));
                    // Negative input is raised to 0, and nothing is written unless the value
                    // differs.
                    priority = priority < 0 ? 0 : priority;
                    if (priority != _Items[index].Priority)
                    {
                        _Items[index].Priority = priority;
                        EditorUtility.SetDirty(_Items[index] as MonoBehaviour);
                    }
                }

                // Up lowers the priority and stops at 0.
                if (GUILayout.Button("↑") && _Items[index].Priority > 0)
                {
                    _Items[index].Priority--;
                    EditorUtility.SetDirty(_Items[index] as MonoBehaviour);
                }
                // Down raises the priority with no upper limit.
                if (GUILayout.Button("↓"))
                {
                    _Items[index].Priority++;
                    EditorUtility.SetDirty(_Items[index] as MonoBehaviour);
                }



            }
        }
    }
}
