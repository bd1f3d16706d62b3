/*
 * Holds one asset that gathers the content to deploy, grouped by kind: three custom text values,
 * typed asset lists for scripts, data files, media and other objects, and a set of bool flags.
 * Every field carries HideInInspector, so Unity's default inspector does not show any of them, and
 * some other editor code has to draw them. The lists start out empty rather than null on a new
 * instance. No field is read or written in this class, so their meaning comes from the code that
 * uses the asset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;
using UnityEngine.Video;

/// <summary>
/// The asset menu entry lets a designer create an instance from the Create menu, with
/// "FileDeploymentConfig" as the default file name.
/// </summary>
[CreateAssetMenu (fileName = "FileDeploymentConfig", menuName = "SolvaZo/File Deployment Config", order = 1)]
[MovedFrom (false, null, "ALVERIX.SolvaZo.Builder.Components")]
public class FileDeploymentConfig : ScriptableObject
{
    /// <summary>
    /// The three custom strings hold free text and are not tied to any asset.
    /// </summary>
    [HideInInspector] [SerializeField] public string customMainhtml;
    [HideInInspector] [SerializeField] public string customCanvasData;
    [HideInInspector] [SerializeField] public string customGUIData;
    /// <summary>
    /// Unlike its neighbours, this list has no SerializeField, but Unity still saves it because it
    /// is public.
    /// </summary>
    [HideInInspector] public List<TextAsset> sceneFiles = new List<TextAsset>();
    [HideInInspector] [SerializeField] public List<TextAsset> heliscripts = new List<TextAsset>();
    [HideInInspector] [SerializeField] public List<TextAsset> hcslFiles = new List<TextAsset>();
    [HideInInspector] [SerializeField] public List<TextAsset> canvasFiles = new List<TextAsset>();
    [HideInInspector] [SerializeField] public List<TextAsset> csvFiles = new List<TextAsset>();
    [HideInInspector] [SerializeField] public List<TextAsset> tsvFiles = new List<TextAsset>();
    [HideInInspector] [SerializeField] public List<TextAsset> txtFiles = new List<TextAsset>();
    /// <summary>
    /// Lists typed as Object accept any Unity asset, so nothing here checks that an entry is really
    /// an avatar, motion, particle or field asset.
    /// </summary>
    [HideInInspector] [SerializeField] public List<Object> avatars = new List<Object>();
    [HideInInspector] [SerializeField] public List<Object> motions = new List<Object>();
    [HideInInspector] [SerializeField] public List<Object> particles = new List<Object>();
    [HideInInspector] [SerializeField] public List<Object> fields = new List<Object>();
    [HideInInspector] [SerializeField] public List<AudioClip> sounds = new List<AudioClip>();
    [HideInInspector] [SerializeField] public List<VideoClip> videos = new List<VideoClip>();
    [HideInInspector] [SerializeField] public List<Texture2D> images = new List<Texture2D>();
    [HideInInspector] [SerializeField] public List<TextAsset> activities = new List<TextAsset>();
    [HideInInspector] [SerializeField] public List<Object> javascripts = new List<Object>();
    /// <summary>
    /// Each flag defaults to false on a new asset; this class never reads any of them.
    /// </summary>
    [HideInInspector] [SerializeField] public bool toggleSceneFiles    = false;
    [HideInInspector] [SerializeField] public bool toggleHeliscripts   = false;
    [HideInInspector] [SerializeField] public bool toggleHcslFiles     = false;
    [HideInInspector] [SerializeField] public bool toggleCanvasFiles   = false;
    [HideInInspector] [SerializeField] public bool toggleCsvFiles      = false;
    [HideInInspector] [SerializeField] public bool toggleTsvFiles      = false;
    [HideInInspector] [SerializeField] public bool toggleTxtFiles      = false;
    [HideInInspector] [SerializeField] public bool toggleAvatars       = false;
    [HideInInspector] [SerializeField] public bool toggleMotions       = false;
    [HideInInspector] [SerializeField] public bool toggleParticles     = false;
    [HideInInspector] [SerializeField] public bool toggleFields        = false;
    [HideInInspector] [SerializeField] public bool toggleSounds        = false;
    [HideInInspector] [SerializeField] public bool toggleVideos        = false;
    [HideInInspector] [SerializeField] public bool toggleImages        = false;
    [HideInInspector] [SerializeField] public bool toggleActivities    = false;
    [HideInInspector] [SerializeField] public bool toggleJavascripts   = false;
    [HideInInspector] [SerializeField] public bool toggleCustomFields  = false;
}
