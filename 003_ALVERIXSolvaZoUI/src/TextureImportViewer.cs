/*
 * An editor window that finds texture assets and shows their import settings in a sortable table
 * with resizable columns, where the user can edit settings and then apply or revert them. The
 * update button calls GetTextureList, which passes each candidate path through VaridationTexture
 * and turns it into an ImporterDifference via LoadTexture. The entries go to TextureTreeView as an
 * array. A header click runs PressSortButon and then SortLists, which reorders importerDiffList
 * and rebuilds the tree. The window and tree view both hold the itemWidth array, so dragging a
 * header splitter resizes the header and the rows together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditor.IMGUI.Controls;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

namespace ALVERIX.SolvaZo.UI
{
  /// <summary>
  /// Window state is kept in fields between OnGUI passes, so the header drag logic depends on
  /// values set earlier in the same or previous pass.
  /// </summary>
  public class TextureImportViewer : EditorWindow
  {
    #region Serialized Fields
    /// <summary>
    /// Serialized on the window so the tree's selection and expansion persist across assembly
    /// reloads.
    /// </summary>
    [SerializeField]
    private TreeViewState treeViewState;
    /// <summary>
    /// Holds the ignoreFolders prefixes used by VaridationTexture; OnEnable loads or creates it.
    /// </summary>
    [SerializeField]
    private ViewerSettings viewerSettings;
    /// <summary>
    /// One entry per found texture, kept in the current display order; SortLists rewrites each
    /// entry's sortIdx to match its position.
    /// </summary>
    [SerializeField]
    private List<ImporterDifference> importerDiffList = new List<ImporterDifference>();
    #endregion
    #region Drag & Drop
    /// <summary>
    /// Splitter rectangles from the latest header pass, in drawn order; GetControlNum hit-tests
    /// them by that index.
    /// </summary>
    private readonly List<Rect> controlRects = new List<Rect>();
    /// <summary>
    /// Moved to the latest mouse position on each drag event, so every drag step adds only the
    /// movement since the previous event.
    /// </summary>
    private Vector2 mouseDownPosition = Vector2.zero;
    /// <summary>
    /// Index of the splitter pressed on MouseDown, or -1 when none is held.
    /// </summary>
    private int focusedControl = -1;
    #endregion
    #region SerchOptions
    /// <summary>
    /// -1 means no sort column is shown; GetTextureList sets it to the last column (Path).
    /// </summary>
    private int sortItemIdx = -1;
    private bool findSceneTextureOnly = true;
    private bool showOptionalInfo = true;
    #endregion
    /// <summary>
    /// Column widths in pixels, parallel to headerItemNames (15 entries each); header dragging
    /// changes them in place with a 20 px floor.
    /// </summary>
    private readonly int[] itemWidth = new[] { 120, 90, 105, 125, 120, 80, 80, 70, 160, 90, 125, 140, 120, 90, 50 };
    private readonly string[] headerItemNames = new[]
    {
      "Name", "Texture Type", "Non-Power of 2", "Read/Write Enabled", "Generate Mip Maps", "Filter Mode", "Aniso Level", 
      "Max Size", "Use Crunch Compression", "Compression", "Compressor Quality", "Compressed Size(KB)", "Compressed Pixel", "Raw Pixel", "Path"
    };
    /// <summary>
    /// These columns are skipped by name when showOptionalInfo is off.
    /// </summary>
    private readonly string[] headerOptinalInfoItemNames = new[]
    {
      "Compression", "Compressor Quality", "Compressed Size(KB)", "Compressed Pixel"
    };
    /// <summary>
    /// Suffixes accepted by VaridationTexture through EndsWith, which is case-sensitive, so ".PNG"
    /// does not match.
    /// </summary>
    private readonly string[] textureFormats = new[]
    {
      ".png", ".jpg", ".jpeg", // NOTE: Target Type 
    };

    private TextureTreeView treeView;
    private SearchField searchField;
    private Vector2 scrollPosition;
    /// <summary>
    /// Pixel width of the longest path label measured during the last scan; it sizes the Path
    /// column and the horizontal scroll extent.
    /// </summary>
    private float maxPathWidth;
    /// <summary>
    /// Counts the splitters drawn so far in the current header pass.
    /// </summary>
    private int focusedControlCounter;
    /// <summary>
    /// Index of the splitter being dragged in this pass, or -1 when none is.
    /// </summary>
    private int dragArea;
    /// <summary>
    /// Live toggle state; GetTextureList copies it into isLoadRawPixel, so the Raw Pixel column
    /// follows the data from the last scan, not the toggle.
    /// </summary>
    private bool loadRawPixel;
    /// <summary>
    /// Number of entries with pending changes, recounted every OnGUI; it sets the Apply progress
    /// denominator and enables Revert and Apply.
    /// </summary>
    private int dirty;
    private bool isAscendingOrder;
    private bool isLoadRawPixel;
    private bool isNpotOnly;
    /// <summary>
    /// State of the header's select-all checkbox.
    /// </summary>
    private bool isAllTarget;

    [LocalizedMenuItem("SolvaZo/", "TextureImportViewer", "", false, 20)]
    private static void Open()
    {
        var window = GetWindow<TextureImportViewer>(TranslationDatabase.GetTranslation("TextureImportViewer"));
    }
    private void OnEnable()
    {
      // The settings asset lives beside this script: for "Assets/Tools/TextureImportViewer.cs",
      // dirPath is "Assets/Tools/" and the asset is "Assets/Tools/ViewerSettings.asset".
      if (viewerSettings == null)
      {
        var ms = MonoScript.FromScriptableObject(this);
        var basePath = AssetDatabase.GetAssetPath(ms);
        var dirPath = basePath.Substring(0, basePath.LastIndexOf('/') + 1);
        var viewerSettingingPath = dirPath + "ViewerSettings.asset";

        viewerSettings =
            (ViewerSettings)AssetDatabase.LoadAssetAtPath(viewerSettingingPath, typeof(ViewerSettings));
        if (viewerSettings == null)
        {
          viewerSettings = CreateInstance<ViewerSettings>();
          AssetDatabase.CreateAsset(viewerSettings, viewerSettingingPath);

          // VaridationTexture and the ignored-folders property field both iterate this array, so
          // it is made non-null.
          if (viewerSettings.ignoreFolders == null)
          {
            viewerSettings.ignoreFolders = new string[0];
          }
          // to save the ScriptObject
          AssetDatabase.Refresh();
        }
      }

      if (treeViewState == null)
        treeViewState = new TreeViewState();
      // The tree view is rebuilt on every enable from the persisted state and gets the same
      // itemWidth array instance.
      treeView = new TextureTreeView(treeViewState)
      {
        itemWidth = itemWidth
      };
      searchField = new SearchField();
      // Arrow keys in the search field move focus into the tree.
      searchField.downOrUpArrowKeyPressed += treeView.SetFocusAndEnsureSelectedItem;
    }
    private void OnGUI()
    {
      // The scene scan reads dependencies of the saved scene assets, so the user is warned while
      // the active scene has unsaved edits.
      if(findSceneTextureOnly)
      {
        var activeScene = SceneManager.GetActiveScene();
        if (activeScene.isDirty)
        {
          EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation("TextureImportViewer_UnsavedHint"), MessageType.Warning);
        }
      }

        minSize = new Vector2(640f, 40f);
        var dataCount = importerDiffList.Count;
        
        Rect statusRect;
        var lastAreaHeight = 0f;
        // The ignored-folders editor is shown only while the list is empty; its bottom edge,
        // lastAreaHeight, pushes the button row down.
        if (dataCount <= 0)
        {
          var so = new SerializedObject(viewerSettings);
          so.Update();
          var folders = so.FindProperty("ignoreFolders");
          // Changes are written back to the settings asset only when the field was edited.
          EditorGUI.BeginChangeCheck();
          EditorGUILayout.PropertyField(folders, new GUIContent(TranslationDatabase.GetTranslation("TextureImportViewer_IgnoredFolders")));
          if(EditorGUI.EndChangeCheck())
          {
            so.ApplyModifiedProperties();
          }
          var r = GUILayoutUtility.GetLastRect();
          lastAreaHeight = r.y + r.height;
        }

        // statusRect serves as a vertical layout cursor; the toolbar, header and tree sit 20, 40
        // and 70 px below it.
        statusRect = new Rect(0, 0 + lastAreaHeight, 200, 20);
        if (GUI.Button(statusRect, TranslationDatabase.GetTranslation("TextureImportViewer_UpdateTextureList")))
        {
            GetTextureList();
        }

        DrawSearchOptions(statusRect, dataCount);

        // With no data, only the settings, update button and options are drawn.
        if (dataCount <= 0)
        {
            return;
        }

        dirty = 0;
        foreach (var diff in importerDiffList)
        {
            if (diff.hasChanged)
            {
                dirty++;
            }
        }

        // Enabled only when at least one entry is ticked; only the ticked textures are exported.
        EditorGUI.BeginDisabledGroup(!importerDiffList.Any(d => d.IsTarget));
        if (GUI.Button(new Rect(position.width - 440, statusRect.y, 120, 20), TranslationDatabase.GetTranslation("TextureImportViewer_CompressSelected")))
        {
          List<Texture2D> tmpList = new List<Texture2D>();
          foreach (var diff in importerDiffList)
          {
            if(diff.IsTarget)
            {
              tmpList.Add(diff.texture);
            }
          }
          CompressedTextureExporter.Export(tmpList); 
        }
        EditorGUI.EndDisabledGroup();

        EditorGUI.BeginDisabledGroup(importerDiffList.Count == 0);
        // Exports every listed texture, whether it is ticked or not.
        if (GUI.Button(new Rect(position.width - 315, statusRect.y, 100, 20), TranslationDatabase.GetTranslation("TextureImportViewer_CompressAll")))
        {
            List<Texture2D> tmpList = new List<Texture2D>();
            foreach (var diff in importerDiffList)
            {
              tmpList.Add(diff.texture);
            }
            CompressedTextureExporter.Export(tmpList); 
        }
        EditorGUI.EndDisabledGroup();

        // This disabled group runs until after the Apply button, so Revert and Apply are both
        // disabled when nothing has changed.
        EditorGUI.BeginDisabledGroup(dirty == 0);
        if (GUI.Button(new Rect(position.width - 210, statusRect.y, 100, 20), TranslationDatabase.GetTranslation("TextureImportViewer_Revert")))
        {
            for (var i = 0; i < dataCount; i++)
            {
                if (importerDiffList[i].hasChanged)
                {
                    importerDiffList[i].Revert();
                }
            }
            treeView.UpdateList(importerDiffList.ToArray());
        }

        if (GUI.Button(new Rect(position.width - 105, statusRect.y, 100, 20), TranslationDatabase.GetTranslation("TextureImportViewer_Apply")))
        {
            // Each changed entry's edited values are copied onto its TextureImporter, then
            // reimported synchronously before the next entry. Progress is cnt / dirty, so with
            // dirty = 4 the bar shows 0, 0.25, 0.5 and 0.75.
            var cnt = 0;
            for (var i = 0; i < dataCount; i++)
            {
                if (importerDiffList[i].hasChanged)
                {
                    EditorUtility.DisplayProgressBar(TranslationDatabase.GetTranslation("TextureImportViewer_Import"), "", (float)cnt / dirty);
                    cnt++;

                    var referenceImporter = importerDiffList[i].baseImporter;
                    referenceImporter.textureType = importerDiffList[i].TextureType;
                    referenceImporter.isReadable = importerDiffList[i].IsReadable;
                    referenceImporter.mipmapEnabled = importerDiffList[i].MipmapEnabled;
                    referenceImporter.filterMode = importerDiffList[i].FilterMode;
                    referenceImporter.anisoLevel = importerDiffList[i].AnisoLevel;
                    referenceImporter.npotScale = importerDiffList[i].NpotScale;
                    referenceImporter.maxTextureSize = importerDiffList[i].MaxTextureSize;
                    referenceImporter.crunchedCompression = importerDiffList[i].CrunchedCompression;
                    referenceImporter.textureCompression = importerDiffList[i].TextureCompression;
                    referenceImporter.compressionQuality = importerDiffList[i].CompressionQuality;

                    AssetDatabase.ImportAsset(importerDiffList[i].path, ImportAssetOptions.ForceSynchronousImport);
                    importerDiffList[i].Revert();
                    treeView.UpdateList(importerDiffList.ToArray());
                }
            }

            EditorUtility.ClearProgressBar();
        }
        EditorGUI.EndDisabledGroup();

        // The total row width is maxPathWidth plus (width - 5) for each visible column. With every
        // column shown, the widths sum to 1565, minus 75, so the result is 1490 + maxPathWidth.
        // Hiding Raw Pixel removes 85 more.
        var dataWidth = maxPathWidth;
        for (var i = 0; i < headerItemNames.Length; i++)
        {
          // Index 13 is "Raw Pixel", which is only shown if raw sizes were loaded in the last
          // scan.
          if(!isLoadRawPixel && headerItemNames[i] == headerItemNames[13])
          {
            continue;
          }

          if(!showOptionalInfo && headerOptinalInfoItemNames.Contains(headerItemNames[i]))
          {
            continue;
          }

          dataWidth += itemWidth[i] - 5;
        }

        statusRect.y += 20;
        GUILayout.BeginArea(new Rect(0, statusRect.y, position.width, 30));
        EditorGUILayout.BeginHorizontal(EditorStyles.toolbar);
        GUILayout.Label(string.Format(TranslationDatabase.GetTranslation("TextureImportViewer_FoundTexturesCount"), dataCount));
        
        GUILayout.FlexibleSpace();
        // The search field's text is fed to the tree view as its filter each frame.
        treeView.searchString = searchField.OnToolbarGUI(treeView.searchString);
      
        EditorGUILayout.EndHorizontal();
        GUILayout.EndArea();

        statusRect.y += 20;
        // The header area is shifted left by the horizontal scroll offset, so the columns line up
        // with the scrolled tree rows.
        GUILayout.BeginArea(new Rect(-scrollPosition.x, statusRect.y, scrollPosition.x+dataWidth, 30));
        DrawSlidableHeader(statusRect);
        
        GUILayout.EndArea();

        statusRect.y += 30;
        treeView.scrollPosition = scrollPosition;
        treeView.OnGUI(new Rect(0, statusRect.y, position.width, position.height - statusRect.y - 15));

        // This empty scroll view covers the whole window only to supply the horizontal scrollbar.
        // Its content width is dataWidth and its height 0, and the scrollPosition it returns
        // drives both the header and the tree.
        scrollPosition = GUI.BeginScrollView(new Rect(0, 0, position.width, position.height), scrollPosition, new Rect(0, 0, dataWidth, 0));
        GUI.EndScrollView();
    }

    /// <summary>
    /// The toggles are laid out left to right after the update button. Each one's width is clamped
    /// to the window space left, minus 210 px reserved on the right when data exists. Once a toggle
    /// would be narrower than 20 px, it and all later toggles are not drawn. For example, in a 640
    /// px window with data, the first toggle starts at x = 210 and gets at most 220 px.
    /// </summary>
    private void DrawSearchOptions(Rect r, float length)
    {
      var addx = length <= 0 ? 0 : 210;
      r.x += r.width + 10;
      GUIContent label = new GUIContent(TranslationDatabase.GetTranslation("TextureImportViewer_SearchOption_FindSceneTextureOnly"));
      r = new Rect(r.x, r.y, Mathf.Min(GUI.skin.toggle.CalcSize(label).x, position.width - r.x- addx), 20);
      if (r.width < 20)
      {
          return;
      }
      findSceneTextureOnly = GUI.Toggle(r, findSceneTextureOnly, label);
      r.x += r.width + 10;

      label = new GUIContent(TranslationDatabase.GetTranslation("TextureImportViewer_SearchOption_ShowOptionalInfo"));
      r = new Rect(r.x, r.y, Mathf.Min(GUI.skin.toggle.CalcSize(label).x, position.width - r.x - addx), 20);
      if (r.width < 20)
      {
        return;
      }
      showOptionalInfo = GUI.Toggle(r, showOptionalInfo, label);
      // Passed to the tree so the rows hide the same optional columns as the header.
      treeView.showOptionalInfo = showOptionalInfo;
      r.x += r.width + 10;

      label = new GUIContent(TranslationDatabase.GetTranslation("TextureImportViewer_SearchOption_LoadRawPixel"));
      r = new Rect(r.x, r.y, Mathf.Min(GUI.skin.toggle.CalcSize(label).x, position.width - r.x - addx), 20);
      if (r.width < 20)
      {
        return;
      }
      loadRawPixel = GUI.Toggle(r, loadRawPixel, label);
      r.x += r.width + 10;

      label = new GUIContent(TranslationDatabase.GetTranslation("TextureImportViewer_SearchOption_IsNPOTOnly"));
      r = new Rect(r.x, r.y, Mathf.Min(GUI.skin.toggle.CalcSize(label).x, position.width - r.x - addx), 20);
      if (r.width < 20)
      {
        return;
      }
      // NPOT filtering uses the decoded file size, so it is only available with raw pixel loading
      // on.
      EditorGUI.BeginDisabledGroup(!loadRawPixel);
      isNpotOnly = GUI.Toggle(r, isNpotOnly, label);
      EditorGUI.EndDisabledGroup();
    }

    /// <summary>
    /// Draws every visible header cell, then handles the mouse. The cells must be drawn first
    /// because AddHeaderItem sets dragArea, which the MouseDrag branch needs in the same pass.
    /// </summary>
    private void DrawSlidableHeader(Rect r)
    {
      EditorGUILayout.BeginHorizontal(GUI.skin.button, GUILayout.Height(30));
      controlRects.Clear();
      focusedControlCounter = 0;
      dragArea = -1;
      for (var i = 0; i < headerItemNames.Length; i++)
      {
        if(!showOptionalInfo && headerOptinalInfoItemNames.Contains(headerItemNames[i]))
        {
          continue;
        }
        AddHeaderItem(i);
      }

      EditorGUILayout.EndHorizontal();

      var e = Event.current;
      if (e.type == EventType.MouseUp)
      {
        // Releasing the mouse clears the focused splitter and ends the drag.
        focusedControlCounter = -1;
        focusedControl = -1;
        Repaint();
      }
      else if (e.type == EventType.MouseDown)
      {
        mouseDownPosition = e.mousePosition;
        focusedControl = GetControlNum(mouseDownPosition);
        Repaint();
      }
      else if (e.type == EventType.MouseDrag && dragArea > -1)
      {
        // For example, with the press at x = 300 and a drag event at x = 306, the column grows by
        // 6 and the next delta is measured from 306.
        var dt = (int)(e.mousePosition.x - mouseDownPosition.x);
        mouseDownPosition = e.mousePosition;
        itemWidth[dragArea] += dt;
        if (itemWidth[dragArea] < 20)
        {
          itemWidth[dragArea] = 20;
        }

        treeView.itemWidth = itemWidth;
        Repaint();
      }
    }

    /// <summary>
    /// Each column but the last gets a fixed-width clickable label (its width minus 11), then a 3
    /// px resize splitter and a 1 px divider. The last column, Path, takes free width. The sort
    /// arrow is drawn at the label's middle minus 5 px, 10 px down.
    /// </summary>
    private void AddHeaderItem(int itemIdx)
    {
      Rect labelRect;
      float offset;
      if(!isLoadRawPixel && headerItemNames[itemIdx] == headerItemNames[13])
      {
        return;
      }
      if (itemIdx < headerItemNames.Length - 1)
      {
          if (itemIdx == 0)
          {
            bool isToggled = GUILayout.Toggle(isAllTarget, "", GUILayout.Width(16));

            // Entries are only overwritten when the checkbox changes, so single ticks set in the
            // rows survive other frames.
            if(isToggled != isAllTarget)
            {
              foreach (var diff in importerDiffList)
              {
                diff.IsTarget = isToggled;
              }
            }
            isAllTarget = isToggled;
          }

          if (GUILayout.Button(headerItemNames[itemIdx], GUI.skin.label, GUILayout.Width(itemWidth[itemIdx] - 11)))
          {
              PressSortButon(itemIdx);
          }
          labelRect = GUILayoutUtility.GetLastRect();

          // The pressed splitter index is matched here while drawing, so dragArea is set before
          // DrawSlidableHeader reads the mouse event.
          if (focusedControl == focusedControlCounter)
          {
            dragArea = focusedControlCounter;
          }

          EditorGUILayout.LabelField(" ", GUILayout.Width(3));
          var splitterRect = GUILayoutUtility.GetLastRect();
          controlRects.Add(splitterRect);
          EditorGUIUtility.AddCursorRect(splitterRect, MouseCursor.ResizeHorizontal);
          GUI.Box(new Rect(splitterRect.position, new Vector2(1, 20)), "");
          focusedControlCounter++;
          offset = labelRect.width * 0.5f;
      }
      else
      {
        if (GUILayout.Button(headerItemNames[itemIdx], GUI.skin.label))
        {
            PressSortButon(itemIdx);
        }

        labelRect = GUILayoutUtility.GetLastRect();
        // The Path label has free width, so its arrow is centred on the measured path width
        // instead.
        offset = maxPathWidth * 0.5f;
      }

      if (itemIdx == sortItemIdx)
      {
        if (isAscendingOrder)
        {
            EditorGUI.LabelField(new Rect(labelRect.position.x + offset - 5, labelRect.position.y + 10, 20, 20), "▲");
        }
        else
        {
            EditorGUI.LabelField(new Rect(labelRect.position.x + offset - 5, labelRect.position.y + 10, 20, 20), "▼");
        }
      }
    }

    /// <summary>
    /// Clicking the sorted column flips its direction, and a new column starts in descending order.
    /// </summary>
    private void PressSortButon(int itemIdx)
    {
      if (sortItemIdx == itemIdx)
      {
          isAscendingOrder = !isAscendingOrder;
          SortLists(isAscendingOrder, itemIdx);
      }
      else
      {
          isAscendingOrder = false;
          sortItemIdx = itemIdx;
          SortLists(isAscendingOrder, itemIdx);
      }
    }

    /// <summary>
    /// A key array is built for the chosen column, and Array.Sort(keys, items) sorts the entries
    /// ascending by key; descending order reverses the result. For example, the Name key for
    /// "Assets/UI/icon.png" is "icon.png". Bools sort false first, and enums by their underlying
    /// value. Array.Sort is not stable, so entries with equal keys can change order.
    /// </summary>
    private void SortLists(bool ascendingOrder, int itemIdx)
    {
      var listCount = importerDiffList.Count;
      var arrayList = importerDiffList.ToArray();
      if (itemIdx == 0)
      {
          var keys = new string[listCount];
          for (var i = 0; i < listCount; i++)
          {
              keys[i] = arrayList[i].path.Substring(arrayList[i].path.LastIndexOf('/') + 1);
          }
          Array.Sort(keys, arrayList);
      }
      else if (itemIdx == 1)
      {
          var keys = new TextureImporterType[listCount];
          for (var i = 0; i < listCount; i++)
          {
              keys[i] = arrayList[i].baseImporter.textureType;
          }
          Array.Sort(keys, arrayList);
      }
      else if (itemIdx == 2)
      {
          var keys = new TextureImporterNPOTScale[listCount];
          for (var i = 0; i < listCount; i++)
          {
              keys[i] = arrayList[i].baseImporter.npotScale;
          }
          Array.Sort(keys, arrayList);
      }
      else if (itemIdx == 3)
      {
          var keys = new bool[listCount];
          for (var i = 0; i < listCount; i++)
          {
              keys[i] = arrayList[i].baseImporter.isReadable;
          }
          Array.Sort(keys, arrayList);
      }
      else if (itemIdx == 4)
      {
          var keys = new bool[listCount];
          for (var i = 0; i < listCount; i++)
          {
              keys[i] = arrayList[i].baseImporter.mipmapEnabled;
          }
          Array.Sort(keys, arrayList);
      }
      else if (itemIdx == 5)
      {
          var keys = new FilterMode[listCount];
          for (var i = 0; i < listCount; i++)
          {
              keys[i] = arrayList[i].baseImporter.filterMode;
          }
          Array.Sort(keys, arrayList);
      }
      else if (itemIdx == 6)
      {
          var keys = new int[listCount];
          for (var i = 0; i < listCount; i++)
          {
              keys[i] = arrayList[i].baseImporter.anisoLevel;
          }
          Array.Sort(keys, arrayList);
      }
      else if (itemIdx == 7)
      {
          var keys = new int[listCount];
          for (var i = 0; i < listCount; i++)
          {
              keys[i] = arrayList[i].baseImporter.maxTextureSize;
          }
          Array.Sort(keys, arrayList);
      }
      else if (itemIdx == 8)
      {
          var keys = new bool[listCount];
          for (var i = 0; i < listCount; i++)
          {
              keys[i] = arrayList[i].baseImporter.crunchedCompression;
          }
          Array.Sort(keys, arrayList);
      }
      else if (itemIdx == 9)
      {
          var keys = new TextureImporterCompression[listCount];
          for (var i = 0; i < listCount; i++)
          {
              keys[i] = arrayList[i].baseImporter.textureCompression;
          }
          Array.Sort(keys, arrayList);
      }
      else if (itemIdx == 10)
      {
          var keys = new int[listCount];
          for (var i = 0; i < listCount; i++)
          {
              keys[i] = arrayList[i].baseImporter.compressionQuality;
          }
          Array.Sort(keys, arrayList);
      }
      else if (itemIdx == 11)
      {
          var keys = new long[listCount];
          for (var i = 0; i < listCount; i++)
          {
              keys[i] = TextureUtility.GetStorageMemorySizeLong(arrayList[i].texture);
          }
          Array.Sort(keys, arrayList);
      }
      else if (itemIdx == 12)
      {
          var keys = new int[listCount];
          for (var i = 0; i < listCount; i++)
          {
              // Uses the imported texture's size, which can differ from the source file size in
              // column 13.
              keys[i] = arrayList[i].texture.width * arrayList[i].texture.height;
          }
          Array.Sort(keys, arrayList);
      }
      else if (itemIdx == 13)
      {
          var keys = new int[listCount];
          for (var i = 0; i < listCount; i++)
          {
              // rawPixelSize is zero for all entries when raw pixels were not loaded, so this key
              // orders nothing.
              keys[i] = (int)(arrayList[i].rawPixelSize.x*arrayList[i].rawPixelSize.y);
          }
          Array.Sort(keys, arrayList);
      }
      else if (itemIdx == 14)
      {
        var keys = new string[listCount];
        for (var i = 0; i < listCount; i++)
        {
          keys[i] = arrayList[i].path;
        }
        Array.Sort(keys, arrayList);
      }
      else
      {
          // Unknown column indices leave the list and tree untouched.
          return;
      }


      if (!ascendingOrder)
      {
          Array.Reverse(arrayList);
      }

      // The list is replaced with a new object, and each sortIdx is renumbered 0..n-1 to the new
      // order before the tree is rebuilt.
      importerDiffList = new List<ImporterDifference>(arrayList);
      for(var i = 0; i < importerDiffList.Count; i++)
      {
        importerDiffList[i].sortIdx = i;
      }

      treeView.Setup(importerDiffList.ToArray());
    }

    /// <summary>
    /// Returns the index of the first splitter containing pos, counted in drawn order, or -1.
    /// </summary>
    private int GetControlNum(Vector2 pos)
    {
      var cnt = 0;
      foreach (var r in controlRects)
      {
          if (r.Contains(pos))
          {
              return cnt;
          }
          cnt++;
      }
      return -1;
    }

	  private void GetTextureList()
	  {
        // loadRawPixel is copied into isLoadRawPixel here, so the table and LoadTexture use one
        // consistent setting until the next scan.
        importerDiffList.Clear();
        var resultCount = 0;
        maxPathWidth = 0;
        isLoadRawPixel = loadRawPixel;
        if(findSceneTextureOnly)
        {
          // Textures used by several open scenes are added only once. The progress value restarts
          // for each scene because it uses that scene's dependency index.
          var seenPaths = new HashSet<string>();
          for(var j = 0; j < SceneManager.sceneCount; j++)
          {
            var dependences = AssetDatabase.GetDependencies(SceneManager.GetSceneAt(j).path);
            for (int i = 0; i < dependences.Length; i++)
            {
              if (VaridationTexture(dependences[i]) && seenPaths.Add(dependences[i]))
              {
                EditorUtility.DisplayProgressBar(TranslationDatabase.GetTranslation("TextureImportViewer_Find"), "", (float)i / dependences.Length);
                // resultCount rises only for loaded textures, so the ids passed to
                // ImporterDifference run from 0 without gaps.
                if (LoadTexture(dependences[i], resultCount))
                {
                  var width = GUI.skin.label.CalcSize(new GUIContent(dependences[i])).x;
                  if (width > maxPathWidth)
                  {
                      maxPathWidth = width;
                  }
                  resultCount++;
                }
              }
            }
          }
        }
        else
        {
          // Finds every Texture2D under Assets, filtered by the same rules as the scene scan.
          var findGuids = AssetDatabase.FindAssets("t:Texture2D", new[] { "Assets" });
          for (var i = 0; i < findGuids.Length; i++)
          {
            var relativePath = AssetDatabase.GUIDToAssetPath(findGuids[i]);
            if (VaridationTexture(relativePath))
            {
              EditorUtility.DisplayProgressBar(TranslationDatabase.GetTranslation("TextureImportViewer_Find"), "", (float)i / findGuids.Length);
              if(LoadTexture(relativePath, resultCount))
              {
                var width = GUI.skin.label.CalcSize(new GUIContent(relativePath)).x;
                if (width > maxPathWidth)
                {
                    maxPathWidth = width;
                }
                resultCount++;
            }
            }
          }
        }
        EditorUtility.ClearProgressBar();


        // Marks Path as the sorted column, ascending, but does not reorder the list; it stays in
        // the order the textures were found.
        sortItemIdx = headerItemNames.Length - 1;
        isAscendingOrder = true;
        treeView.Setup(importerDiffList.ToArray());
	  }

    /// <summary>
    /// Returns false when the path does not load as a Texture2D, or when NPOT-only is on and the
    /// file is power-of-two.
    /// </summary>
    private bool LoadTexture(string path, int count)
    {
      var tex = (Texture2D)AssetDatabase.LoadAssetAtPath(path, typeof(Texture2D));
      if(tex == null)
      {
        return false;
      }
      var importer = (TextureImporter)AssetImporter.GetAtPath(path);

      var pixelSize = Vector2.zero;
      if(isLoadRawPixel)
      {
        // The file bytes are decoded into a temporary texture to get the source dimensions, which
        // can differ from the imported texture. The temporary texture is destroyed right away.
        var tmp = new Texture2D(0, 0);
        tmp.LoadImage(System.IO.File.ReadAllBytes(path));
        pixelSize = new Vector2(tmp.width, tmp.height);
        DestroyImmediate(tmp);

        //原因を特定できないので、こちらでチェック
        if (isNpotOnly && TextureImportViewerUtil.IsPOT((int)pixelSize.x, (int)pixelSize.y))
        {
          return false;
        }
      }
      importerDiffList.Add(new ImporterDifference(count, path, importer, tex, pixelSize));
      return true;
    }

    /// <summary>
    /// A path is accepted when it starts with "Assets", starts with none of the ignored prefixes,
    /// and ends with a listed extension.
    /// </summary>
    private bool VaridationTexture(string path)
    {
        if(!path.StartsWith("Assets"))
        {
          return false;
        }
        foreach (var item in viewerSettings.ignoreFolders)
        {
            // This is a plain prefix test, so ignoring "Assets/Art" also drops "Assets/ArtOld".
            if (path.StartsWith(item))
            {
              return false;
            }
        }
        foreach (var item in textureFormats)
        {
            if (path.EndsWith(item))
            {
              return true;
            }
        }
        return false;
    }
	}
}
