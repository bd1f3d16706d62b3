/*
 * Names the feedback validation outcomes: none, a missing required field, or an exceeded text or
 * image limit.
 */
namespace ALVERIX.SolvaZo.UI {
    public enum FeedbackValidationError {
        None,
        RequiredFieldMissing,
        ExceedsCharacterLimit,
        ExceedsImageSizeLimit,
    }

}
