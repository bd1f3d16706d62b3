/*
 * Builds the VRM extension block for an export from Unity skinned mesh renderers, an animator, and
 * the material and node creators. Create fills fixed metadata, then adds blend shape groups,
 * material properties and, for humanoid avatars, a bone-to-node map. Material properties are read
 * back from the untyped dictionaries MaterialCreator built, so its ReadMaterial needs to have run
 * before Create, or the list stays empty. Bone node indices come from NodeCreator.FindIndexByName.
 */
using System;
using System.Collections.Generic;
using AG = ALVERIX.SolvaZo.AssetGenerator;

namespace ALVERIX.SolvaZo.UI
{
	public class ExtensionChunkCreator
	{
		public             ExtensionChunkCreator( UnityEngine.SkinnedMeshRenderer[] renderers ) => _renderers = renderers;
		private readonly   UnityEngine.SkinnedMeshRenderer[] _renderers;
		public const string Title = "Vケットちゃん1号";

		/// <summary>
		/// name defaults to Title and becomes the metadata title; createdDate is the local time of
		/// the call, formatted by the current culture.
		/// </summary>
		public AG.Extensions Create( MaterialCreator mats, UnityEngine.Animator anim, NodeCreator node,
			string       name = Title )
		{
			var extensionsChunk = new AG.Extensions();
			extensionsChunk.VRM = new AG.Extensions.VRMChunk
			{
				specVersion     = "0.0",
				exporterVersion = "UniVRM-0.62.0",
				meta = new Dictionary<string, object>()
				{
					{ "allowedUserName", "OnlyAuthor" },
					{ "author", "Author" },
					{ "commercialUssageName", "Disallow" },
					{ "contactInformation", "" },
					{ "createdDate", DateTime.Now.ToString() },
					{ "description", "Description" },
					{ "licenseName", "Redistribution_Prohibited" },
					{ "otherPermissionUrl", "" },
					{ "reference", "" },
					{ "title", name },
					{ "version", "1.0" },
					{ "texture", -1 },
					{ "sexualUssageName", "Disallow" },
					{ "violentUssageName", "Disallow" },
				}
			};

			// Each setter writes a different member of the same VRM chunk: blendShapeMaster,
			// materialProperties and humanoid.
			SetBlendShapeMaster( extensionsChunk );
			SetMaterialChunk( extensionsChunk, mats );
			SetHumanoid( extensionsChunk, anim, node );

			return extensionsChunk;
		}

		private void SetHumanoid( AG.Extensions extensionsChunk, UnityEngine.Animator anim, NodeCreator node )
		{
			var avatar = anim.avatar;
			// A non-humanoid avatar leaves vrm.humanoid unset.
			if ( !avatar.isHuman ) return;
			var vrm   = extensionsChunk.VRM;
			var descr = avatar.humanDescription;
			vrm.humanoid = new AG.Extensions.Humanoid
			{
				armStretch        = descr.armStretch,
				feetSpacing       = descr.feetSpacing,
				hasTranslationDoF = descr.hasTranslationDoF,
				legStretch        = descr.legStretch,
				lowerArmTwist     = descr.lowerArmTwist,
				lowerLegTwist     = descr.lowerLegTwist,
				upperArmTwist     = descr.upperArmTwist,
				upperLegTwist     = descr.upperLegTwist,
				humanBones        = new List<AG.Extensions.Humanoid.HumanBone>(),
			};
			foreach ( var bone in descr.human )
			{
				// Each bone is matched to a node by its Unity transform name, and its humanName is
				// turned into the VRM bone name through InvMaps.
				var node1 = node.FindIndexByName( bone.boneName );
				var human = new AG.Extensions.Humanoid.HumanBone
				{
					bone = AG.HumanBone2String.InvMaps[bone.humanName],
					node = node1,
					useDefaultValues = true,
				};
				vrm.humanoid.humanBones.Add( human );
			}
		}

		private void SetMaterialChunk( AG.Extensions extensionsChunk, MaterialCreator mats )
		{
			var vrm = extensionsChunk.VRM;
			vrm.materialProperties = new List<AG.Extensions.MaterialProperty>();
			// The keys read here must match those MaterialCreator writes: name, renderQueue and
			// shader as flat entries, plus one nested dictionary per property group.
			foreach ( var materialProperty in mats.MaterialProperties )
			{
				// renderQueue is unboxed with a direct cast, which works because MaterialCreator
				// stores it as an int.
				var mat = new AG.Extensions.MaterialProperty()
				{
					floatProperties = ReadDict<float>( materialProperty["floatProperties"] ),
					keywordMap      = ReadDict<bool>( materialProperty["keywordMap"] ),
					name            = materialProperty["name"] as string,
					renderQueue     = ( int ) materialProperty["renderQueue"],
					shader          = materialProperty["shader"] as string,
					tagMap          = ReadDict<string>( materialProperty["tagMap"] ),
					textureProperties = ReadDict<int>( materialProperty["textureProperties"] ),
					vectorProperties  = ReadDict<float[]>( materialProperty["vectorProperties"] ),
				};
				vrm.materialProperties.Add( mat );
			}
		}

		/// <summary>
		/// Copies an untyped dictionary into a typed one by casting each key to string and each
		/// value to T. Values must already be boxed T, because the unboxing cast does no
		/// conversion; for example, an int stored where float is expected fails.
		/// </summary>
		private Dictionary<string, T> ReadDict<T>( object v )
		{
			Dictionary<string, T> dict = new Dictionary<string, T>();
			var                   map  = v as System.Collections.IDictionary;
			foreach ( var key in map.Keys )
			{
				var name  = key as string;
				var value = ( T )map[key];
				dict.Add( name, value );
			}

			return dict;
		}

		#region Extensionsシーン
		/// <summary>
		/// Makes one blend shape group for each blend shape of every renderer. The group is named
		/// after the shape and binds only that shape, at the renderer's current weight.
		/// </summary>
		private void SetBlendShapeMaster( AG.Extensions extensionsChunk )
		{
			var vrm = extensionsChunk.VRM;
			var bsm = new AG.Extensions.BlendShapeMaster();
			// Counts renderers rather than materials: the bind's mesh value is the renderer's
			// position in _renderers, so the first renderer's shapes bind mesh 0 and the second's
			// bind mesh 1.
			var materialIndex = 0;
			foreach ( var skinnedMeshRenderer in _renderers )
			{
				var mesh       = skinnedMeshRenderer.sharedMesh;
				var blendShapeCount = mesh.blendShapeCount;
				for ( var i = 0; i < blendShapeCount; i++ )
				{
					var name   = mesh.GetBlendShapeName( i );
					var weight = skinnedMeshRenderer.GetBlendShapeWeight( i );
					var bind   = new AG.Extensions.BlendShapeMaster.BlendShapeGroup.Bind
					{
						mesh   = materialIndex,
						index  = i,
						weight = weight
					};
					var group = new AG.Extensions.BlendShapeMaster.BlendShapeGroup
					{
						name       = name,
						presetName = name,
						binds = new List<AG.Extensions.BlendShapeMaster.BlendShapeGroup.Bind>() { bind },
					};
					bsm.blendShapeGroups.Add( group );
				}

				materialIndex++;
			}

			vrm.blendShapeMaster = bsm;
		}
		#endregion
	}
}
