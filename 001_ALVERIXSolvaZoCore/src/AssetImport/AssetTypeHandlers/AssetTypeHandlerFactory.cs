/*
 * Maps asset-type strings to handler classes and builds a new handler instance on each request.
 * Registration stores a Type under the string the handler reports as AssetType, after checking
 * that it can be built with a parameterless constructor. Lookups and discovery first run a
 * one-time setup that registers ActivityImportHandler. Clear empties the map and resets that flag,
 * so the next lookup registers the built-in handler again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ALVERIX.SolvaZo.Core.AssetImport.AssetTypeHandlers
{
    /// <summary>
    /// Static factory for creating asset type handlers
    /// </summary>
    public static class AssetTypeHandlerFactory
    {
        /// <summary>
        /// Keyed by exact asset-type string; registering the same key again replaces the earlier
        /// type.
        /// </summary>
        private static readonly Dictionary<string, Type> HandlerTypes = new Dictionary<string, Type>();
        /// <summary>
        /// Stays false until Initialize finishes; Clear sets it back to false.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// Create a handler for a specific asset type
        /// </summary>
        public static IAssetTypeHandler CreateHandler(string assetType)
        {
            EnsureInitialized();

            // Uses the default case-sensitive string comparison; a null assetType throws here,
            // outside the try.
            if (HandlerTypes.TryGetValue(assetType, out var handlerType))
            {
                try
                {
                    // A constructor failure is logged and returns null, the same result as an
                    // unregistered type.
                    return (IAssetTypeHandler)Activator.CreateInstance(handlerType);
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError($"Failed to create handler for asset type '{assetType}': {ex.Message}");
                    return null;
                }
            }

            UnityEngine.Debug.LogWarning($"No handler registered for asset type: {assetType}");
            return null;
        }

        /// <summary>
        /// Create a handler that can handle a specific file
        /// </summary>
        public static IAssetTypeHandler CreateHandlerForPath(string assetPath)
        {
            EnsureInitialized();

            // The first handler whose CanHandle returns true wins, in the dictionary's enumeration
            // order rather than any priority; each candidate is constructed only to run this test.
            foreach (var kvp in HandlerTypes)
            {
                try
                {
                    var handler = (IAssetTypeHandler)Activator.CreateInstance(kvp.Value);
                    if (handler.CanHandle(assetPath))
                    {
                        return handler;
                    }
                }
                catch (Exception ex)
                {
                    // A failing handler is skipped and the search continues with the next one.
                    UnityEngine.Debug.LogError($"Error checking handler {kvp.Key}: {ex.Message}");
                }
            }

            // Returned when no registered handler accepts the path, including when the map is
            // empty.
            return null;
        }

        /// <summary>
        /// Register a handler type
        /// </summary>
        public static void RegisterHandlerType<T>() where T : IAssetTypeHandler, new()
        {
            // The instance exists only to read AssetType; this path does not run
            // EnsureInitialized, so a later first lookup still adds the built-in handler and
            // overwrites any entry with the same key.
            var tempHandler = new T();
            RegisterHandlerType(tempHandler.AssetType, typeof(T));
        }

        /// <summary>
        /// Register a handler type by its Type
        /// </summary>
        public static void RegisterHandlerType(string assetType, Type handlerType)
        {
            // All three checks run before the map is touched, so a rejected type leaves existing
            // registrations unchanged.
            if (!typeof(IAssetTypeHandler).IsAssignableFrom(handlerType))
            {
                throw new ArgumentException($"Type {handlerType.Name} does not implement IAssetTypeHandler");
            }

            if (handlerType.IsAbstract || handlerType.IsInterface)
            {
                throw new ArgumentException($"Type {handlerType.Name} must be a concrete class");
            }

            // Ensure the type has a parameterless constructor
            var constructor = handlerType.GetConstructor(Type.EmptyTypes);
            if (constructor == null)
            {
                throw new ArgumentException($"Type {handlerType.Name} must have a parameterless constructor");
            }

            HandlerTypes[assetType] = handlerType;
        }

        /// <summary>
        /// Get all registered asset types
        /// </summary>
        public static string[] GetRegisteredAssetTypes()
        {
            EnsureInitialized();
            // Returns a copied array, so later registrations do not change it.
            return HandlerTypes.Keys.ToArray();
        }

        /// <summary>
        /// Check if a handler type is registered
        /// </summary>
        public static bool IsHandlerTypeRegistered(string assetType)
        {
            EnsureInitialized();
            return HandlerTypes.ContainsKey(assetType);
        }

        /// <summary>
        /// Clear all registered handlers
        /// </summary>
        public static void Clear()
        {
            HandlerTypes.Clear();
            // The next lookup re-registers the built-in handler; DiscoverHandlers is not re-run.
            _initialized = false;
        }

        /// <summary>
        /// Discover and register handlers from assemblies
        /// </summary>
        public static void DiscoverHandlers()
        {
            // Built-ins are registered first, so a discovered handler reporting the same AssetType
            // replaces them; only assemblies already loaded at this moment are scanned.
            EnsureInitialized();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                try
                {
                    var types = assembly.GetTypes()
                        .Where(t => !t.IsAbstract && !t.IsInterface)
                        .Where(t => typeof(IAssetTypeHandler).IsAssignableFrom(t))
                        .Where(t => t.GetConstructor(Type.EmptyTypes) != null);

                    foreach (var type in types)
                    {
                        try
                        {
                            // Constructed only to read AssetType; a failure here skips just this
                            // type.
                            var handler = (IAssetTypeHandler)Activator.CreateInstance(type);
                            RegisterHandlerType(handler.AssetType, type);
                        }
                        catch (Exception ex)
                        {
                            UnityEngine.Debug.LogWarning($"Failed to register handler type {type.Name}: {ex.Message}");
                        }
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // Only this exception is caught per assembly; that assembly's handlers are all
                    // skipped.
                    UnityEngine.Debug.LogWarning($"Failed to load types from assembly {assembly.GetName().Name}: {ex.Message}");
                }
            }
        }

        private static void EnsureInitialized()
        {
            if (!_initialized)
            {
                Initialize();
            }
        }

        private static void Initialize()
        {
            // Register built-in handlers
            RegisterHandlerType<ActivityImportHandler>();

            // Set only after registration succeeds, so a failure leaves the flag false and the
            // next call retries.
            _initialized = true;
        }
    }
}
