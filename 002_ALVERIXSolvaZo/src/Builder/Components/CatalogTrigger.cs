using ALVERIX.SolvaZo.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    public class CatalogTrigger
    {
        public string name;

        /// <summary>
        /// Starts as a fresh instance so space reads as 0 without a null check.
        /// </summary>
        public CatalogContents catalog = new CatalogContents();

        [Serializable]
        public class CatalogContents
        {
            public int space;
        }
    }

    [Serializable]
    public class CatalogTriggerWithAction 
    {
        public string name;
        public bool enable = true;

        public CatalogTrigger.CatalogContents catalog = new CatalogTrigger.CatalogContents();
        /// <summary>
        /// This list is marked SerializeReference, like action lists elsewhere, so Unity
        /// keeps the concrete action types here.
        /// </summary>
        [SerializeReference]
        public List<IAction> actions = new List<IAction>();
    }
}
