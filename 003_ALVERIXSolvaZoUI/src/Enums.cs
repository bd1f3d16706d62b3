/*
 * Defines two pane orientations and three choices: Ok, Cancel and Alt.
 */
namespace ALVERIX.SolvaZo.UI { 
public enum PaneType {
    Vertical,
    Horizontal,
}

public enum SelectionsWhenSkip {
    Ok,
    Cancel,
    Alt
}

}
