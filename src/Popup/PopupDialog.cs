/*
 * Base class for NGUI popups that close with a reverse tween and report the close through a
 * dismiss callback, plus static helpers that lift a popup's widget and panel depths above those
 * already in the scene. Dismiss sets the dismiss flag before the tweens run backwards, so the next
 * AnimationFinish call fires the callback instead of the layer fix-up.
 */
using UnityEngine;
using System;

namespace Popup
{
    public class PopupDialog : MonoBehaviour
    {
        public delegate void DialogDidDismissDelegate(PopupDialog dialog);

        protected bool dismiss;

        /// <summary>
        /// Starts as an empty delegate so invoking it needs no null check; Create factories such as
        /// PractiscMorePopup's add the caller's callback with +=.
        /// </summary>
        protected DialogDidDismissDelegate dismissCallback = (PopupDialog dialog) => { };

        static DialogDidDismissDelegate acn;

        public void Dismiss()
        {
			dismiss = true;
			
			if(this==null) return;
			
            // Buttons are cleared and disabled so no further clicks send messages while the popup
            // closes.
            var btns = GetComponentsInChildren<UIButtonMessage>();
            foreach (var btn in btns)
            {
                btn.functionName = string.Empty;
                btn.enabled = false;
            }
            
            var tween = GetComponentInChildren<TweenScale>();
            tween.PlayReverse();
            // Not every popup has a TweenAlpha; the empty catch absorbs the failure when none is
            // found.
            try
            {
                var alpha = GetComponentInChildren<TweenAlpha>();
                alpha.PlayReverse();
            }
            catch { }
        }
		
        public virtual void AnimationFinish()
        {
            if (dismiss)
            {
                dismissCallback(this);
            }
            else
            {
                // Correct touch bug.
                var transforms = this.GetComponentsInChildren<Transform>();
                // Moves every child onto the popup's own layer.
                Array.ForEach(transforms, (child) => child.gameObject.layer = this.gameObject.layer);
                transforms = null;
                
                GC.Collect();
            }
        }
        protected static void NormalizeDepths(PopupDialog popup)
        {
            NormalizeWidgetDepths(popup);
            NormalizePanelDepths(popup);
        }
		
        static void NormalizeWidgetDepths(PopupDialog popup)
        {
            // FindObjectsOfType sees only active widgets, the popup's own active ones included,
            // while the popup's widgets are collected with inactive ones too. The depth of the
            // last widget in sort order plus one is added to each, e.g. last depth 7 gives an
            // offset of 8, so a popup widget at depth 2 moves to 10.
            var widgets = new System.Collections.Generic.List<UIWidget>(Component.FindObjectsOfType<UIWidget>());
            if (widgets.Count > 0)
            {
                widgets.Sort(UIWidget.PanelCompareFunc);
                var maxDepth = widgets[widgets.Count - 1].depth + 1;
                var popupWidgets = popup.GetComponentsInChildren<UIWidget>(true);
                Array.ForEach(popupWidgets, (widget) => widget.depth += maxDepth);
            }
        }
		
        static void NormalizePanelDepths(PopupDialog popup)
        {
            // Same offset scheme for panels, using UIPanel.CompareFunc for the order.
            var panels = new System.Collections.Generic.List<UIPanel>(Component.FindObjectsOfType<UIPanel>());
            if (panels.Count > 0)
            {
                panels.Sort(UIPanel.CompareFunc);
                var maxDepth = panels[panels.Count - 1].depth + 1;
                var popupPanels = popup.GetComponentsInChildren<UIPanel>(true);
                Array.ForEach(popupPanels, (panel) => panel.depth += maxDepth);
            }
        }
		

        /// <summary>
        /// Overloads taking a GameObject apply the same depth shift to that object's hierarchy.
        /// </summary>
        public static void NormalizeDepths(GameObject popup)
        {
            NormalizeWidgetDepths(popup);
            NormalizePanelDepths(popup);
        }
        static void NormalizeWidgetDepths(GameObject popup)
        {
            var widgets = new System.Collections.Generic.List<UIWidget>(Component.FindObjectsOfType<UIWidget>());
            if (widgets.Count > 0)
            {
                widgets.Sort(UIWidget.PanelCompareFunc);
                var maxDepth = widgets[widgets.Count - 1].depth + 1;
                var popupWidgets = popup.GetComponentsInChildren<UIWidget>(true);
                Array.ForEach(popupWidgets, (widget) => widget.depth += maxDepth);
            }
        }
        static void NormalizePanelDepths(GameObject popup)
        {
            var panels = new System.Collections.Generic.List<UIPanel>(Component.FindObjectsOfType<UIPanel>());
            if (panels.Count > 0)
            {
                panels.Sort(UIPanel.CompareFunc);
                var maxDepth = panels[panels.Count - 1].depth + 1;
                var popupPanels = popup.GetComponentsInChildren<UIPanel>(true);
                Array.ForEach(popupPanels, (panel) => panel.depth += maxDepth);
            }
        }
    }
}
