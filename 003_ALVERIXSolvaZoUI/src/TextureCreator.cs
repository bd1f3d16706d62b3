/*
 * Collects the distinct Texture2D objects used by the renderers' materials and puts each one's
 * image bytes into its own buffer view. For each texture it adds an ImageChunk, a TextureChunk and
 * a Sampler, so the three lists grow together. The bytes come straight from the asset file for
 * .png and .jpg and are re-encoded as PNG otherwise, and the file path is found through the
 * editor's AssetDatabase. FindTexture maps a texture back to the buffer view index recorded for it
 * once ReadTexture has run.
 */
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;
using ALVERIX.SolvaZo.AssetGenerator;
using UnityEngine.Rendering;

namespace ALVERIX.SolvaZo.UI
{
	public class TextureCreator
	{
		private readonly Dictionary<Texture, int> _texIndies = new Dictionary<Texture, int>();

		public List<TextureChunk> Textures => _textures;
		public List<ImageChunk> Images => _images;
		public List<Sampler> Sampleres => _sampleres;

		private readonly List<TextureChunk> _textures = new List<TextureChunk>();
		private readonly List<ImageChunk> _images = new List<ImageChunk>();
		private readonly List<Sampler> _sampleres = new List<Sampler>();
	
		private readonly SkinnedMeshRenderer[] _renderers;

		public TextureCreator(SkinnedMeshRenderer[] renderers)
		{
			_renderers = renderers;
		}

		public void ReadTexture(BufferViewManager manager)
		{
			foreach (SkinnedMeshRenderer render in _renderers)
			{
				foreach (Material material in render.sharedMaterials)
				{
					if (material == null) continue;
					string[] propertyNames = material.GetTexturePropertyNames();

					foreach (string propName in propertyNames)
					{
						// Empty slots and non-2D textures fail the pattern match and are skipped;
						// the dictionary check keeps a texture used by several materials or
						// properties to a single entry.
						if (material.GetTexture(propName) is Texture2D tex)
						{
							if (tex != null && !_texIndies.ContainsKey(tex))
							{
								GetTextureData(tex, out byte[] data, out string type);

								// なぜかAddBufferをしないと参照がエラーを吐く
								manager.AddBuffer(data);
								// The image's view is the last buffer view after the add, and that
								// same number is stored for the dictionary and for the texture's
								// source and sampler.
								int bufferViewIndex = manager.BufferViews.Count - 1;
								ImageChunk imageChunk = new ImageChunk()
								{
									bufferView = bufferViewIndex,
									mimeType = type,
									name = tex.name,
								};

								_images.Add(imageChunk);
								_texIndies.Add(tex, bufferViewIndex);
							
								_textures.Add(new TextureChunk(){source = bufferViewIndex, sampler = bufferViewIndex});
								_sampleres.Add(new Sampler()
								{
									magFilter = 9729,
									minFilter = 9729,
									wrapS = 10497,
									wrapT = 10497,
								});
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The extension match is case-sensitive, so ".PNG" or ".jpeg" falls to the default branch
		/// and is encoded from the texture's pixels.
		/// </summary>
		private void GetTextureData(Texture2D tex, out byte[] data, out string mimeType)
		{
			string path = AssetDatabase.GetAssetPath(tex);
			switch (Path.GetExtension(path))
			{
				case ".png":
					data = File.ReadAllBytes(path);
					mimeType = "image/png";
					break;
				case ".jpg":
					data = File.ReadAllBytes(path);
					mimeType = "image/jpeg";
					break;
				case ".tga":
					data = RecreateTga(tex);
					mimeType = "image/png";
					break;
				default:
					data = ImageConversion.EncodeToPNG(tex);
					mimeType = "image/png";
					break;
			}
		}
		
		/// <summary>
		/// Copies the pixels into a new texture of the same size and encodes that copy as PNG.
		/// </summary>
		private byte[] RecreateTga(Texture2D tex)
		{
			Texture2D saveTex = new Texture2D(tex.width, tex.height);
			Color[] colors = tex.GetPixels();
			saveTex.SetPixels(colors);
			saveTex.Apply();

			byte[] newTex = ImageConversion.EncodeToPNG(saveTex);
			
			return newTex;
		}
		
		/// <summary>
		/// Returns -1 for a texture that ReadTexture did not store.
		/// </summary>
		public int FindTexture(Texture2D tex)
		{
			if (_texIndies.ContainsKey(tex))
			{
				return _texIndies[tex];
			}
			else
			{
				return -1;
			}
		}
	}
}
