/*
 * Holds the outcome of feedback validation: whether it passed, which error occurred, the
 * translated message and, for length errors, the character count.
 */
namespace ALVERIX.SolvaZo.UI
{
    public class FeedbackValidationResult
    {
        public bool Success { get; }
        
        public FeedbackValidationError Error { get; }
        
        public string Message { get; }
        
        public int CharacterCount { get; }

        /// <summary>
        /// The success case: Message stays null and CharacterCount stays 0, so callers show the
        /// message only on failure.
        /// </summary>
        public FeedbackValidationResult()
        {
            Success = true;
            Error = FeedbackValidationError.None;
        }

        public FeedbackValidationResult(bool success, FeedbackValidationError error)
        {
            Success = success;
            Error = error;
            // The message is built from the error, so the error must be one of the mapped values.
            Message = FeedbackValidationErrorMessage.Create(error);
        }

        public FeedbackValidationResult(bool success, FeedbackValidationError error, int characterCount)
        {
            Success = false;
            Error = error;
            CharacterCount = characterCount;
            Message = FeedbackValidationErrorMessage.Create(error, characterCount);
        }
    }
}
