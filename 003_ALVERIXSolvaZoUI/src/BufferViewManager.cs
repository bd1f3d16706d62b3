/*
 * Packs byte arrays back to back into one buffer and records a buffer view for each. AddBuffer
 * gives each view the running offset and then advances it by the array's length, so the views tile
 * the concatenation that Bytes and GetBytes return. Buffers reports a single buffer whose length
 * is the sum of all the arrays.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace ALVERIX.SolvaZo.UI
{
	public class BufferViewManager
	{
		public enum Target
		{
			None               = 0,
			ArrayBuffer        = 34962,
			ElementArrayBuffer = 34963,
		}

		private int _byteOffset = 0;

		public List<AssetGenerator.BufferView> BufferViews = new List<AssetGenerator.BufferView>();


		private readonly List<byte[]> _bytes = new List<byte[]>();


		public byte[] Bytes
		{
			get
			{
				var list = new List<byte>();
				foreach ( var bytes in _bytes ) list.AddRange( bytes );
				return list.ToArray();
			}
		}

		public List<AssetGenerator.Buffer> Buffers
		{
			get
			{
				var list     = new List<AssetGenerator.Buffer>();
				var byteSize = 0;
				foreach ( var bytes in _bytes ) byteSize += bytes.Length;
				var buffer = new AssetGenerator.Buffer
				{
					byteLength = byteSize,
				};
				list.Add( buffer );
				return list;
			}
		}

		public AssetGenerator.BufferView AddBuffer( byte[] bytes, Target target = Target.None )
		{
			// Every view points at buffer index 0, which matches the single buffer that Buffers
			// reports.
			var buffer = new AssetGenerator.BufferView
			{
				buffer     = 0,
				byteLength = bytes.Length,
				byteOffset = _byteOffset,
				target     = ( int ) target,
			};
			// Example: adding arrays of 12 and 8 bytes gives views at offsets 0 and 12, and the
			// next view starts at 20.
			_byteOffset += bytes.Length;
			BufferViews.Add( buffer );
			_bytes.Add( bytes );
			return buffer;
		}

		public byte[] GetBytes()
		{
			var list = new List<byte>();
			foreach ( var bytes in _bytes ) list.AddRange( bytes );
			return list.ToArray();
		}

		public int IndexOf( AssetGenerator.BufferView positionBufferView )
		{
			return BufferViews.IndexOf( positionBufferView );
		}
	}
}
