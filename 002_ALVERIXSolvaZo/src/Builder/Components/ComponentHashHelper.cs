/*
 * Folds the runtime type names of a component array into one order-sensitive hash: it starts at
 * 17, and for each non-null entry it multiplies the running value by 31 and adds the hash of that
 * entry's type name.
 */
using UnityEngine;
using System;

namespace ALVERIX.SolvaZo.Builder.Components
{
	public static class ComponentHashHelper
	{
		private const int HashSeed = 17;
		private const int HashMultiplier = 31;

		public static int CalculateHash(MonoBehaviour[] components)
		{
			if (components == null) throw new ArgumentNullException(nameof(components), "The components array cannot be null.");

			int hash = HashSeed; // 初期のハッシュ値

			foreach (var component in components)
			{
				// componentがnullの場合スキップする
				if (component == null)
				{
					continue; 
				}

				// コンポーネントの型名をハッシュ化し、ハッシュ値に加算
				hash = hash * HashMultiplier + component.GetType().Name.GetHashCode();
			}

			// An empty or all-null array returns the seed, 17. Two components whose types share a
			// name add the same amount.
			return hash;
		}
	}
}
