/*
 * Turns a validation error into display text by looking up a translation key for that error. The
 * character-limit error also gets the offending count and a translated unit appended.
 */
using System.Collections.Generic;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.UI
{
    public static class FeedbackValidationErrorMessage
    {
        /// <summary>
        /// Every error passed to Create must be a key here. Any other value, such as None, makes
        /// the lookup throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<FeedbackValidationError, string> s_map = new Dictionary<FeedbackValidationError, string>()
        {
            {FeedbackValidationError.RequiredFieldMissing, "FEEDBACK_CONFIRMATION_ERROR"},
            {FeedbackValidationError.ExceedsCharacterLimit, "FEEDBACK_CHARACTER_LIMIT_ERROR"},
            {FeedbackValidationError.ExceedsImageSizeLimit, "FEEDBACK_IMAGE_SIZE_LIMIT_ERROR"},
        };
        public static string Create(FeedbackValidationError error)
        {
            // The count is only used for the character-limit error, so zero is passed.
            return Create(error, 0);
        }
        
        public static string Create(FeedbackValidationError error, int characterCount)
        {
            if (error != FeedbackValidationError.ExceedsCharacterLimit)
            {
                return TranslationDatabase.GetTranslation(s_map[error]);
            }

            var rowString = TranslationDatabase.GetTranslation(s_map[error]);
            var unitString = TranslationDatabase.GetTranslation("FEEDBACK_CHARACTER_UNIT");
            // A count of 5001 yields the translated text followed by "(5001", the unit and ")".
            return $"{rowString}({characterCount}{unitString})";
        }
    }
}
