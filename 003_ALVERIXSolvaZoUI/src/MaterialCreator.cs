/*
 * Reads the distinct materials of a set of skinned mesh renderers into glTF-style material chunks
 * plus VRM-style property dictionaries, using the editor-only ShaderUtil. ReadMaterial visits the
 * renderers and their material slots in order, skipping empty slots and materials already seen, so
 * each material appears once, at the index FindMaterial later returns. For each material it fills
 * one chunk and one dictionary; the dictionary's top-level keys are the default values and the
 * named property groups that ExtensionChunkCreator reads back. Texture indices come from
 * TextureCreator.FindTexture.
 */
using System.Collections;
using System.Collections.Generic;
using MonoMod.Utils;
using UnityEngine;
using UnityEditor;
using AG=ALVERIX.SolvaZo.AssetGenerator;


// ReSharper disable once CheckNamespace
namespace ALVERIX.SolvaZo.UI
{
	public class MaterialCreator
	{
		/// <summary>
		/// Maps each processed material to its position in _materials and _materialProperties; both
		/// lists grow together, so the same index addresses either.
		/// </summary>
		private readonly Dictionary<Material, int> _matIndies = new Dictionary<Material, int>();

		private readonly List<AG.MaterialChunk> _materials = new List<AG.MaterialChunk>();
		public List<AG.MaterialChunk> Materials => _materials;

		private readonly List<IDictionary> _materialProperties = new List<IDictionary>();
		public List<IDictionary> MaterialProperties => _materialProperties;

		private readonly SkinnedMeshRenderer[] _renderers;

		public MaterialCreator(SkinnedMeshRenderer[] renderers) => _renderers = renderers;

		public void ReadMaterial( TextureCreator creator )
		{
			foreach ( var renderer in _renderers )
			{
				foreach ( var sharedMaterial in renderer.sharedMaterials )
				{
					if ( sharedMaterial ==         null ) continue;
					// A material shared by several renderers or slots keeps its first index and is
					// not read again.
					if ( _matIndies.ContainsKey( sharedMaterial ) ) continue;
					// alphaMode takes the material's RenderType tag text, and doubleSided is true
					// only when _CullMode exists and is 0; missing properties fall back to a
					// cutoff of 0 and single-sided.
					var materialChunk = new AG.MaterialChunk
					{
						name                 = sharedMaterial.name,
						alphaCutoff          = sharedMaterial.HasProperty( "_Cutoff" ) ? sharedMaterial.GetFloat( "_Cutoff" ) : 0,
						alphaMode            = sharedMaterial.GetTag( "RenderType", false ),
						doubleSided          = sharedMaterial.HasProperty( "_CullMode" ) ? sharedMaterial.GetInt( "_CullMode" ) == 0 : false,
						pbrMetallicRoughness = new AG.MaterialChunk.PbrMetallicRoughness(),
					};
					SetPbrMetallicRoughness( materialChunk.pbrMetallicRoughness, sharedMaterial, creator );
					
					_materials.Add( materialChunk );
					// Recorded after the Add, so Count - 1 is the new chunk's index: the first
					// material gets 0.
					_matIndies.Add(sharedMaterial, _materials.Count - 1);
					var dict = new Dictionary<string, object>();
					// Each helper's top-level entries are merged into one dictionary. One helper
					// gives the flat name, renderQueue and shader entries, and each of the others
					// gives a single key holding a nested dictionary, so the keys do not collide.
					dict.AddRange( SetDefaultValue( sharedMaterial ) );
					dict.AddRange( SetFloatProperties( sharedMaterial ) );
					dict.AddRange( SetKeyMap( sharedMaterial ) );
					dict.AddRange( SetVectorProperties( sharedMaterial ) );
					dict.AddRange( SetTagProperties( sharedMaterial ) );
					dict.AddRange( SetTexturePreperties(creator, sharedMaterial ) );
					_materialProperties.Add( dict );
				}
			}
		}

		private void SetPbrMetallicRoughness(AG.MaterialChunk.PbrMetallicRoughness pbrMetallicRoughness, Material material, TextureCreator creator)
		{
			// Without a _Color property the base color is opaque white.
			pbrMetallicRoughness.baseColorFactor = material.HasProperty( "_Color" ) ? AG.BinaryHelper.ToArray( material.GetColor( "_Color" ) ) : new float[] { 1, 1, 1, 1 };
			var mainTex = new Dictionary<string, object>();
			// Only a Texture2D counts; with none, baseColorTexture is an empty dictionary rather
			// than null.
			var tex = material.GetTexture( "_MainTex" ) as Texture2D;
			if ( tex != null )
			{
				var extensions = new Dictionary<string, object>();
				mainTex.Add("extensions",extensions);

				var index = creator.FindTexture(tex);
				mainTex.Add( "index", index );
				mainTex.Add( "texCoord", 0 );
				// The main texture's tiling offset and scale go into a KHR_texture_transform
				// entry, with rotation fixed at 0 and texture coordinate set 0.
				var khr_texture_transform = new Dictionary<string, object>();
				extensions.Add( "KHR_texture_transform", khr_texture_transform ); 
				var textureOffset = material.GetTextureOffset( "_MainTex" );
				var textureScale  = material.GetTextureScale( "_MainTex" );
				khr_texture_transform.Add( "offset", AG.BinaryHelper.ToArray( textureOffset ) );
				khr_texture_transform.Add( "scale", AG.BinaryHelper.ToArray( textureScale ) );
				khr_texture_transform.Add( "rotation", 0 );
				khr_texture_transform.Add( "texCoord", 0 );
			}
			pbrMetallicRoughness.baseColorTexture = mainTex;
		}

		private IDictionary SetDefaultValue(Material mat)
		{
			var dictionary = new Dictionary<string, object>();
			dictionary.Add( "name", mat.name );
			dictionary.Add( "renderQueue", mat.renderQueue );
			dictionary.Add( "shader", mat.shader.name );
			return dictionary;
		}

		private IDictionary SetTagProperties( Material mat )
		{
			var dictionary = new Dictionary<string, string>();
			var dict = new Dictionary<string, Dictionary<string, string>>();
			var shader = mat.shader;
			// Only the tags GetShaderTagsName lists are checked, and tags that are empty or unset
			// are left out of tagMap.
			foreach ( var tag in GetShaderTagsName(shader) )
			{
				var tagString = mat.GetTag(tag, false);
				if ( !string.IsNullOrEmpty( tagString ) )
				{
					dictionary.Add(tag, tagString);
				}
			}
			dict.Add( "tagMap", dictionary );
			return dict;
		}

		/// <summary>
		/// Returns the tag names to copy; MToon and every other shader currently get the same
		/// RenderType and Queue list.
		/// </summary>
		string[] GetShaderTagsName(Shader shader)
		{
			if ( shader.name == "VRM/MToon" )
			{
				//現状使ってそうなんでこれでいい
				return new[] {
					"RenderType",
					"Queue"
				};
			}
			return new[] {
					"RenderType",
					"Queue"
			};
		}

		private IDictionary SetVectorProperties( Material material )
		{
			var dict         = new Dictionary<string, Dictionary<string, float[]>>();
			var vectorDict   = new Dictionary<string, float[]>();
			var shader       = material.shader;
			// Walks every shader property in declaration order and keeps only Color and Vector
			// ones, each stored as a float array under the property name.
			var propLength   = ShaderUtil.GetPropertyCount( shader );
			dict.Add( "vectorProperties", vectorDict );
			for ( var index = 0; index < propLength; index++ )
			{
				var name     = ShaderUtil.GetPropertyName( shader, index );
				var propType = ShaderUtil.GetPropertyType( shader, index );
				switch ( propType )
				{
					case ShaderUtil.ShaderPropertyType.Color:
						var color = material.GetColor( name );
						vectorDict.Add( name, AG.BinaryHelper.ToArray( color ) );
						break;
					case ShaderUtil.ShaderPropertyType.Vector:
						var vector = material.GetVector(name);
						vectorDict.Add(name, AG.BinaryHelper.ToArray( vector ) );
						break;

					default:
				 		break;
				}
			}
			return dict;
		}

		private IDictionary SetFloatProperties(Material material)
		{
			var dict         = new Dictionary<string, Dictionary<string, float>>();
			var floatDict    = new Dictionary<string, float>();
			var shader       = material.shader;
			// Only Float properties are copied; Range properties, which ShaderUtil reports as a
			// separate type, fall to the default branch and are skipped.
			var propLength   = ShaderUtil.GetPropertyCount(shader);
			dict.Add( "floatProperties", floatDict );
			for ( var index = 0; index < propLength; index++ )
			{
				var name     = ShaderUtil.GetPropertyName( shader, index );
				var propType = ShaderUtil.GetPropertyType( shader, index );

				switch (propType)
				{
					case ShaderUtil.ShaderPropertyType.Float:
						var floatValue = material.GetFloat(name);
						floatDict.Add( name, floatValue );
						break;
				 	default:
				 		continue;
				}
			}
			return dict;
		}

		private IDictionary SetKeyMap(Material mat)
		{
			var dict = new Dictionary<string, Dictionary<string, bool>>();
			var keyDict = new Dictionary<string, bool>();
			dict.Add( "keywordMap", keyDict );
			// Lists every keyword on the material together with whether IsKeywordEnabled reports
			// it as on.
			foreach ( var s in mat.shaderKeywords )
			{
				if ( mat.IsKeywordEnabled( s ) )
				{
					keyDict.Add( s, true );
				}
				else keyDict.Add( s, false );
			}
			return dict;
		}

		/// <summary>
		/// Returns the index ReadMaterial assigned, or -1 for null or for a material it never read.
		/// </summary>
		public int FindMaterial( Material material )
		{
			if(material != null && _matIndies.ContainsKey( material )){
				return _matIndies[material];
			}
			return -1;
		}

		private IDictionary SetTexturePreperties( TextureCreator creator, Material material )
		{
			var dict       = new Dictionary<string, Dictionary<string, int>>();
			var floatDict  = new Dictionary<string, int>();
			dict.Add( "textureProperties", floatDict );
			// Only texture slots holding a Texture2D get an entry, mapped to the index from
			// creator.FindTexture; empty slots are skipped.
			var names = material.GetTexturePropertyNames();
			foreach ( var name in names )
			{
				var tex = material.GetTexture( name ) as Texture2D;
				if ( tex == null ) continue;
				var index = creator.FindTexture( tex );
				floatDict.Add( name, index );
			}
			return dict;
		}

        

    }
}
