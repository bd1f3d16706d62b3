/*
 * Exposes the currently selected FeedbackState as a read-only property.
 */
namespace ALVERIX.SolvaZo.UI { 
public interface IFeedbackSelecter {
    FeedbackState Selected { get; }
}

}
