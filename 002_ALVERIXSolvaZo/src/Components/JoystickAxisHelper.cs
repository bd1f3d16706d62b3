/*
 * Adds axis entries to the project's Input Manager asset through the editor's SerializedObject
 * API, so it needs the editor assemblies. AddJoystickAxes and AddJoystickButton each fill an
 * InputAxis with preset values and pass it to AddInputData. AddInputData uses HasAxis to skip
 * names that already exist, appends one element to m_Axes, copies every field into it and writes
 * the change back to the asset.
 */
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Components
{
    public static class JoystickAxisHelper
    {
        /// <summary>
        /// Relative to the project folder, as AssetDatabase paths are.
        /// </summary>
        private static readonly string s_inputManagerPath = "ProjectSettings/InputManager.asset";

        public static void AddJoystickAxes(string name, int axis)
        {
            var axisData = new InputAxis()
            {
                name = name,
                axis = axis,
                type = AxisType.JoystickAxis,
                dead = 0.19f,
                sensitivity = 1,
            };
            AddInputData(axisData);
        }

        public static void AddJoystickButton(string name, int buttonIndex)
        {
            var axisData = new InputAxis()
            {
                name = name,
                positiveButton = $"joystick button {buttonIndex}",
                type = AxisType.KeyOrMouseButton,
                gravity = 1000,
                dead = 0.001f,
                sensitivity = 1000f,
            };
            AddInputData(axisData);
        }

        private static void AddInputData(InputAxis axis)
        {
            // The first asset loaded from InputManager.asset is the object that holds the m_Axes
            // array.
            var inputManager = new SerializedObject( AssetDatabase.LoadAllAssetsAtPath( s_inputManagerPath )[ 0 ] );
            var serPropAxes = inputManager.FindProperty( "m_Axes" );

            // Names are unique keys: calling this again with the same name leaves the existing
            // entry and its old settings untouched.
            if ( HasAxis( axis.name, serPropAxes ) ) return;

            // Increasing the size adds an element that starts as a copy of the previous last one,
            // so each field below has to be set to avoid carrying its values over.
            serPropAxes.arraySize++;
            
            var axisProp = serPropAxes.GetArrayElementAtIndex( serPropAxes.arraySize - 1 );
            
            axisProp.FindPropertyRelative( "m_Name" ).stringValue = axis.name;
            axisProp.FindPropertyRelative( "descriptiveName" ).stringValue = axis.descriptiveName;
            axisProp.FindPropertyRelative( "descriptiveNegativeName" ).stringValue = axis.descriptiveNegativeName;
            axisProp.FindPropertyRelative( "negativeButton" ).stringValue = axis.negativeButton;
            axisProp.FindPropertyRelative( "positiveButton" ).stringValue = axis.positiveButton;
            axisProp.FindPropertyRelative( "altNegativeButton" ).stringValue = axis.altNegativeButton;
            axisProp.FindPropertyRelative( "altPositiveButton" ).stringValue = axis.altPositiveButton;
            axisProp.FindPropertyRelative( "gravity" ).floatValue = axis.gravity;
            axisProp.FindPropertyRelative( "dead" ).floatValue = axis.dead;
            axisProp.FindPropertyRelative( "sensitivity" ).floatValue = axis.sensitivity;
            axisProp.FindPropertyRelative( "snap" ).boolValue = axis.snap;
            axisProp.FindPropertyRelative( "invert" ).boolValue = axis.invert;
            axisProp.FindPropertyRelative( "type" ).intValue = (int) axis.type;
            // Converts the 1-based value to the stored 0-based index; axis 4 is written as 3.
            axisProp.FindPropertyRelative( "axis" ).intValue = axis.axis - 1;
            axisProp.FindPropertyRelative( "joyNum" ).intValue = axis.joyNum;

            // Without this the edits stay on the SerializedObject and never reach the asset.
            inputManager.ApplyModifiedProperties();
        }

        /// <summary>
        /// Verify if axisName already exists in serPropAxes
        /// </summary>
        /// <param name="axisName"></param>
        /// <param name="serPropAxes"></param>
        /// <returns>Returns true if an input with the same name exists</returns>
        private static bool HasAxis( string axisName, SerializedProperty serPropAxes )
        {
            // A linear scan over all entries with an exact, case-sensitive name comparison.
            for( int i = 0 ; i < serPropAxes.arraySize ; i++ )
            {
                var axis = serPropAxes.GetArrayElementAtIndex(i);
                
                var name = axis.FindPropertyRelative("m_Name").stringValue;

                if ( name == axisName )
                {
                    return true;
                }
            }
            return false;
        }
    }
}
