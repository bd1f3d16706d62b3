using System;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// Marks a class as an action that the action picker lists under its category. MaxCount 0
    /// means no limit on how many of that action one list may hold.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ActionAttribute : Attribute
    {
        public string ActionType;
        public string ActionCategory = "";
        public int MaxCount = 0;

        /// <summary>
        /// The translated label of the action type.
        /// </summary>
        public string ShowLabel => TranslationDatabase.GetTranslation("HEOActionLabel_" + ActionType);

        /// <summary>
        /// Text the picker's search matches: the action type and its translated label.
        /// </summary>
        public string ShowSearchTag => ActionType + " " + ShowLabel;

        public ActionAttribute(string actionType)
        {
            ActionType = actionType;
        }
    }
}
