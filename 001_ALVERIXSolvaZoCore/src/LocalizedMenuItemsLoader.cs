/*
 * Builds the localized menu by reflection over every type in every loaded assembly. In the
 * logged-in state it registers every LocalizedMenuItemAttribute method except the login item, then
 * the create-object entries, then one entry per tutorial sample; in the logged-out state it
 * registers only the login item. Items are queued in MenuLocalizationManager without forceUpdate
 * and shown by one Update at the end. Add does not check for duplicates, so running an initializer
 * twice without RemoveAll registers each item twice.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEditor.PackageManager.UI;
using UnityEngine;
namespace ALVERIX.SolvaZo.Core
{
    public static class LocalizedMenuItemsLoader
    {
        public static void InitializeHEOCreativeObjectAtLoggedInState()
        {
            foreach (var heoType in AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.GetTypes()).Where(type => type.GetCustomAttribute<LocalizedCreateMenuObjectAttribute>() != null))
            {
                var attribute = heoType.GetCustomAttribute<LocalizedCreateMenuObjectAttribute>();
                // With no custom method, the entry assigns CREATIVE_TYPE and only then calls
                // CreateHEOObject, which reads it.
                if (attribute.CustomMethodName == "")
                {
                    MenuLocalizationManager.Add(attribute.MenuPath, TranslationDatabase.GetTranslation(attribute.Name), attribute.Shortcut, false, attribute.Priority, () =>
                    {
                        // heoType is a foreach variable, so each lambda captures its own type.
                        LocalizedCreateMenuObjectAttribute.CREATIVE_TYPE = heoType;
                        LocalizedCreateMenuObjectAttribute.CreateHEOObject();
                    });
                }
                else
                {
                    var methodName = attribute.CustomMethodName;
                    // Looked up as a static method, public or not; if it is missing, method is
                    // null and the entry does nothing. Invoke passes no arguments, so the method
                    // must take none.
                    var method = heoType.GetMethod(methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic |
                                                                System.Reflection.BindingFlags.Public);
                    MenuLocalizationManager.Add(attribute.MenuPath, TranslationDatabase.GetTranslation(attribute.Name), attribute.Shortcut, false, attribute.Priority, () =>
                    {
                        method?.Invoke(null, null);
                    });
                }
            }
        }
        
        public static void InitializeCustomMenuItemsAtLoggedInState()
        {
            // Collects every static method, public or not, that carries
            // LocalizedMenuItemAttribute.
            var methodsWithCustomAttribute = AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.GetTypes())
                .SelectMany(type => type.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic |
                                                    System.Reflection.BindingFlags.Public))
                .Where(method => method.GetCustomAttributes(typeof(LocalizedMenuItemAttribute), false).Length > 0).ToArray();
                

            //Open the LocalizedMenuItems attirbute method
            for (var i = 0; i < methodsWithCustomAttribute.Length; i++)
            {
                var method = methodsWithCustomAttribute[i];
                var attribute = (LocalizedMenuItemAttribute)method.GetCustomAttributes(typeof(LocalizedMenuItemAttribute), false).First();
                // The login item is registered only by InitializeCustomMenuItemsAtLoggedOutState.
                if (attribute.Name == "LoginSystem_Login")
                    continue;

                if (attribute.Name == "BuildOption_MenuLabel")
                {
                    // The checkmark shows whether the EnableAutoClearCache user setting has any
                    // value; CreateDelegate requires the method to be static, void and
                    // parameterless.
                    bool isCheck = !string.IsNullOrEmpty(EditorUserSettings.GetConfigValue("EnableAutoClearCache"));
                    Action executeMethod = (Action)Delegate.CreateDelegate(typeof(Action), method);
                    MenuLocalizationManager.Add(attribute.MenuPath, TranslationDatabase.GetTranslation(attribute.Name), attribute.Shortcut, isCheck, attribute.Priority,
                        executeMethod, null, false);
                    continue;
                }
                else if (attribute.Name == "BuildOption_CanvasMenuLabel")
                {
                    bool isCheck = !string.IsNullOrEmpty(EditorUserSettings.GetConfigValue("EnableCanvasEmpty"));
                    Action executeMethod = (Action)Delegate.CreateDelegate(typeof(Action), method);
                    MenuLocalizationManager.Add(attribute.MenuPath, TranslationDatabase.GetTranslation(attribute.Name), attribute.Shortcut, isCheck, attribute.Priority,
                        executeMethod, null, false);
                    continue;
                }

                // A method that does not return bool becomes a plain command: each click first
                // records the item name in analytics and then runs the method. attribute is
                // declared inside the loop, so each lambda keeps its own.
                if(method.ReturnType != typeof(bool))
                {
                    Action executeMethod = () => {
                        AnalyticsCounterData.CounterToolbar(attribute.Name);
                        method.Invoke(null, null);
                    };
                    MenuLocalizationManager.Add(attribute.MenuPath, TranslationDatabase.GetTranslation(attribute.Name), attribute.Shortcut, attribute.IsChecked, attribute.Priority,
                        executeMethod, null, false);
                    continue;
                }

                // A bool method is treated as a validator, and its command is the method on the
                // same type whose name has "Validate" removed: ValidateOpenWindow pairs with
                // OpenWindow. Replace removes every occurrence of the word.
                var validateMethod = (Func<bool>)Delegate.CreateDelegate(typeof(Func<bool>), method);

                //Find the actual method
                var methodName = method.Name.Replace("Validate", "");
                var actualMethod = method.DeclaringType.GetMethod(methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic |
                                                                             System.Reflection.BindingFlags.Public);
                // A validator with no matching command method gets no menu entry.
                if (actualMethod != null)
                {
                    var executeMethod = (Action)Delegate.CreateDelegate(typeof(Action), actualMethod);
                    MenuLocalizationManager.Add(attribute.MenuPath, TranslationDatabase.GetTranslation(attribute.Name), attribute.Shortcut, attribute.IsChecked, attribute.Priority,
                        executeMethod,
                        validateMethod, false);
                }
            }
            
            InitializeHEOCreativeObjectAtLoggedInState();

            foreach (var sample in LearningImpoter.TutorialSamples)
            {
                // Each sample gets an entry under the translated tutorials submenu at priority
                // 136; clicking it imports the sample by its display name.
                MenuLocalizationManager.Add("SolvaZo/"+TranslationDatabase.GetTranslation("Tutorials_MenuLabel")+"/ ", sample.displayName, "", false, 126 + 10, () =>  ImportTutorial(sample.displayName), null, false);
            }

            // This single Update makes every item queued above visible at once.
            MenuLocalizationManager.Update();
        }

        private static void ImportTutorial(string target)
        {
            LearningImpoter.ImportTutorial(target);
        }

        public static void InitializeCustomMenuItemsAtLoggedOutState()
        {
            var methodsWithCustomAttribute = AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.GetTypes())
                .SelectMany(type => type.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic |
                                                    System.Reflection.BindingFlags.Public))
                .Where(method => method.GetCustomAttributes(typeof(LocalizedMenuItemAttribute), false).Length > 0).ToArray();

            foreach (var method in methodsWithCustomAttribute)
            {
                // Stays null, so the login item is added without a validator.
                Func<bool> validateMethod = null;

                var attribute = (LocalizedMenuItemAttribute)method.GetCustomAttributes(typeof(LocalizedMenuItemAttribute), false).First();
                
                // Only the login item is registered in this state.
                if(attribute.Name != "LoginSystem_Login")
                    continue;

                MenuLocalizationManager.Add(attribute.MenuPath, TranslationDatabase.GetTranslation(attribute.Name), attribute.Shortcut, attribute.IsChecked, attribute.Priority,
                () =>
                {
                    method.Invoke(null,null);
                },
                validateMethod, false);
            }

            MenuLocalizationManager.Update();
        }

        /// <summary>
        /// Clears every queued and registered item, whichever initializer added it.
        /// </summary>
        public static void RemoveAll()
        {
            MenuLocalizationManager.RemoveAll();
        }
    }
}
