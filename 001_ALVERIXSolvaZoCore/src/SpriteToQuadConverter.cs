/*
 * Adds a GameObject menu command that builds an unlit, transparent quad from each selected
 * object's SpriteRenderer, textured with the sprite's source texture. ValidateProcess enables the
 * command only when the login check passes and at least one selected object has a sprite. It also
 * clears isRunning, which Process sets, so repeated Process calls before the next validation do
 * nothing. CreateQuad saves a material asset next to the texture and sizes the quad from the image
 * file's pixel size divided by pixels per unit.
 */
using System.IO;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
  public static class SpriteToQuadConverter
  {
    /// <summary>
    /// Set by Process and cleared only by ValidateProcess, so Process runs its loop once per
    /// validation.
    /// </summary>
    private static bool isRunning;

    [LocalizedMenuItem("GameObject/", "CreateQuadFromSprite_Title", "", true, 20)]
    private static bool ValidateProcess()
    {
      if (!LoginManager.getLogin())
        return false;
      isRunning = false;
      foreach (Transform transform in Selection.transforms)
      {
        SpriteRenderer component = transform.GetComponent<SpriteRenderer>();
        // One selected object with a sprite is enough to enable the command.
        if (component != null && component.sprite != null)
          return true;
      }
      return false;
    }

    [LocalizedMenuItem("GameObject/", "CreateQuadFromSprite_Title", "", false, 20)]
    private static void Process()
    {
      if (isRunning)
        return;
      isRunning = true;
      foreach (Transform transform in Selection.transforms)
      {
        SpriteRenderer component = transform.GetComponent<SpriteRenderer>();
        // Objects with a renderer but no sprite are filtered out inside CreateQuad.
        if (component != null)
          SpriteToQuadConverter.CreateQuad(component);
      }
    }

    private static void CreateQuad(SpriteRenderer spriteRenderer)
    {
      var sprite = spriteRenderer.sprite;
      if (sprite == null)
        return;
      Texture2D texture = sprite.texture;
      var texturePath = AssetDatabase.GetAssetPath(texture);
      // Pixels per unit come from the texture's import settings, not from the sprite asset.
      float pixelsPerUnit =
        ((TextureImporter) AssetImporter.GetAtPath(texturePath)).spritePixelsPerUnit;
      // Example: "Assets/Art/hero.png" gives nameStart 11, filePath "Assets/Art/" and fileName
      // "hero".
      int nameStart = texturePath.LastIndexOf('/') + 1;
      string filePath = texturePath.Substring(0, nameStart);
      string fileName = texturePath.Substring(nameStart, texturePath.LastIndexOf('.') - nameStart);
      // The file is decoded again so the size is that of the image on disk, not the imported
      // texture; the temporary texture is destroyed right after.
      Texture2D texture2D = new Texture2D(0, 0);
      ImageConversion.LoadImage(texture2D, File.ReadAllBytes(texturePath));
      Vector2 textureSize = new Vector2(texture2D.width, texture2D.height);
      Object.DestroyImmediate(texture2D);
      string path = filePath + "Materials";
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
        // The new folder is imported so the AssetDatabase can create the material asset inside it.
        AssetDatabase.ImportAsset(path);
      }

      Material material = new Material(Shader.Find("Unlit/Transparent"))
      {
        mainTexture = texture
      };
      AssetDatabase.CreateAsset(material, path + "/" + fileName + ".mat");
      GameObject gameObject = GameObject.CreatePrimitive(PrimitiveType.Quad);
      gameObject.name = spriteRenderer.name + "_Quad";
      // The primitive's collider is removed so the quad is visual only.
      Object.DestroyImmediate(gameObject.GetComponent<MeshCollider>());
      gameObject.GetComponent<MeshRenderer>().material = material;
      if (spriteRenderer.transform.parent != null)
        gameObject.transform.SetParent(spriteRenderer.transform.parent);
      gameObject.transform.SetPositionAndRotation(
        spriteRenderer.transform.position,
        spriteRenderer.transform.rotation);
      // Example: a 512x256 image at 100 pixels per unit with sprite scale (2, 1) gives quad scale
      // (10.24, 2.56, 1).
      gameObject.transform.localScale = new Vector3(textureSize.x / pixelsPerUnit * spriteRenderer.transform.localScale.x,
        textureSize.y / pixelsPerUnit * spriteRenderer.transform.localScale.y, 1f);
      Debug.Log("Create Completed. : " + gameObject.name);
      Undo.RegisterCreatedObjectUndo(gameObject, "Create New GameObject");
    }
  }
}
