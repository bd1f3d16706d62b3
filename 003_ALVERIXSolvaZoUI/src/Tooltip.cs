/*
 * Shows a tooltip label at the mouse after it has hovered a control for one second. Hovering a
 * rect with new tooltip text restarts the timer, and once the time has passed the label is drawn
 * while the mouse stays in the last hovered rect. All state is static, so every caller shares one
 * tooltip.
 */
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public static class Tooltip
    {
        private static Rect lastRect;
        private static string lastTooltip;
        private static double tooltipTimer;
        private const double TooltipTime = 1;

        public static void TextTooltip(Rect controlRect, string tooltip)
        {
            if (controlRect.Contains(Event.current.mousePosition))
            {
                if (lastTooltip != tooltip)
                {
                    lastTooltip = tooltip;
                    // The timer restarts only when the text changes, so the same tooltip shows at
                    // once when hovered again.
                    tooltipTimer = EditorApplication.timeSinceStartup + TooltipTime;
                }

                lastRect = controlRect;
            }

            if (!string.IsNullOrEmpty(lastTooltip) &&
                EditorApplication.timeSinceStartup >= tooltipTimer && lastRect.Contains(Event.current.mousePosition))
            {
                Vector2 mousePos = Event.current.mousePosition;
                // The width is 12 px per character, so a 10-character tooltip is 120 by 28 px.
                GUI.Label(new Rect(mousePos.x, mousePos.y, lastTooltip.Length * 12, 28), lastTooltip,
                    GUI.skin.GetStyle("Tooltip"));
            }
        }
    }
}
