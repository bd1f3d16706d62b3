/*
 * Lists five feedback categories, numbered 0 to 4.
 */
namespace ALVERIX.SolvaZo.UI {
public enum FeedbackState {
    Confirmation    = 0,
    Trouble         = 1,
    Improvement     = 2,
    BugReport       = 3,
    Other           = 4,
}

}
