/*
 * Collects accessor chunks in creation order and later turns them into AssetGenerator accessor
 * objects. CreateAccessors appends one chunk and returns a group that pairs it with its list
 * index, so callers can refer to the accessor by position. ToAccessorChunks copies every chunk
 * field by field, in the same order, so those indices stay valid.
 */
using System.Collections.Generic;
using AG = ALVERIX.SolvaZo.AssetGenerator;

// ReSharper disable once CheckNamespace
namespace ALVERIX.SolvaZo.UI
{
	public class AccessorsManager
	{
		public int Count => Accessors.Count;

		public List<AccessorsChunk> Accessors { get; private set; } = new List<AccessorsChunk>();

		public int IndexOf( AccessorsChunk accessor ) => Accessors.IndexOf( accessor );

		public AccessorsGroup CreateAccessors( AccessorsChunk.ComponentType componentType,
			AccessorsChunk.Type type,
			int bufferView,
			int count,
			int byteOffset = 0 )
		{
			// The index is read before the Add below, so it equals the position the new chunk will
			// take; with three chunks already stored it is 3.
			var accessorsIndex = Accessors.Count;
			var chunk          = CreateChunk( componentType, type, bufferView, count, byteOffset );
			var accessors = new AccessorsGroup
			{
				AccessorsIndex = accessorsIndex,
				AccessorsChunk = chunk,
			};
			Accessors.Add( accessors.AccessorsChunk );
			return accessors;
		}

		private static AccessorsChunk CreateChunk(
			AccessorsChunk.ComponentType componentType,
			AccessorsChunk.Type type,
			int bufferView,
			int count,
			int byteOffset )
		{
			// componentType is stored as the enum's integer value and type as the enum member's
			// name text; max and min are left unset here.
			return new AccessorsChunk
			{
				bufferView    = bufferView,
				byteOffset    = byteOffset,
				componentType = ( int ) componentType,
				count         = count,
				type          = type.ToString(),
			};
		}

		/// <summary>
		/// Yields one AG.Accessors per stored chunk in list order, so the index CreateAccessors
		/// returned still addresses the matching entry; max and min are copied as the chunk holds
		/// them.
		/// </summary>
		public List<AG.Accessors> ToAccessorChunks()
		{
			var chunks = new List<AG.Accessors>();
			foreach ( var accessorsChunk in Accessors )
			{
				var acc = ToAccessors( accessorsChunk );
				chunks.Add( acc );
			}

			return chunks;
		}

		private static AG.Accessors ToAccessors( AccessorsChunk chunk )
		{
			var accessor = new AG.Accessors
			{
				bufferView    = chunk.bufferView,
				byteOffset    = chunk.byteOffset,
				componentType = chunk.componentType,
				count         = chunk.count,
				type          = chunk.type,
				max           = chunk.max,
				min           = chunk.min,
			};
			return accessor;
		}
	}
}
