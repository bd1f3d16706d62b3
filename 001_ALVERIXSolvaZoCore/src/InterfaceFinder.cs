/*
 * Returns every loaded Component that implements T, found by testing each component in the open
 * scenes against T.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    public static class InterfaceFinder
    {
        public static List<Component> FindObjectsWithInterface<T>() where T : class //Because inheritance is class only
        {
            var interfaceObject = new List<Component>();

            // FindObjectsOfType skips inactive objects, so components on disabled GameObjects are
            // not returned.
            var components = Object.FindObjectsOfType<Component>();
            foreach (var component in components)
            {
                if (component is T)
                    interfaceObject.Add(component);
            }

            return interfaceObject;
        }
    }
}
