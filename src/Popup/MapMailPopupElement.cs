/*
 * Displays one row of the mail list: a message label plus a "new" icon. Create clones the row
 * prefab under the given parent, stores the read flag and text, and raises the row's widget depths
 * above other widgets in the scene. Unity calls Start after Create has returned, so Start sees the
 * flag that Create stored and shows the icon only for unread rows.
 */
using UnityEngine;

namespace Popup
{
    public class MapMailPopupElement : MonoBehaviour
    {
        public const string LOCATION = "UI/Popup/popup_mapmail_element";

        bool _alreadyRead = false;

        [SerializeField] private UISprite newIcon;

        [SerializeField] private UILabel label;

        public bool alreadyRead
        {
            get
            {
                return _alreadyRead;
            }
            private set
            {
                _alreadyRead = value;
            }
        }

        void Start()
        {
            newIcon.gameObject.SetActive(!alreadyRead);
        }

        public static MapMailPopupElement Create(GameObject parent, string message, bool alreadyRead)
        {
            GameObject prefab = Resources.Load<GameObject>(LOCATION);

            // Returns null when the row prefab cannot be loaded from Resources.
            if (prefab == null)
                return null;
            else
            {
                GameObject clone = NGUITools.AddChild(parent, prefab);
                MapMailPopupElement element = clone.GetComponent<MapMailPopupElement>();
                element.alreadyRead = alreadyRead;
                element.label.text = message;
                NormalizeWidgetDepths(element);

                return element;
            }
        }

        /// <summary>
        /// Collects the active UIWidgets in the scene, minus this row's own widgets (inactive
        /// children included), and sorts them with PanelCompareFunc. It then adds the last widget's
        /// depth + 1 to every child of the row. If that depth is 12, child depths 0 and 1 become 13
        /// and 14.
        /// </summary>
        static void NormalizeWidgetDepths(MapMailPopupElement element)
        {
            System.Collections.Generic.List<UIWidget> widgets = new System.Collections.Generic.List<UIWidget>(Object.FindObjectsOfType<UIWidget>());
            UIWidget[] children = element.GetComponentsInChildren<UIWidget>(true);

            System.Array.ForEach(children, delegate(UIWidget child)
                {
                    widgets.Remove(child);
                });

            // If the row's widgets are the only ones, their depths stay unchanged.
            if (widgets.Count > 0)
            {
                widgets.Sort(UIWidget.PanelCompareFunc);
                int maxDepth = widgets[widgets.Count - 1].depth + 1;

                System.Array.ForEach(children, delegate(UIWidget child)
                    {
                        child.depth += maxDepth;
                    });
            }
        }
    }
}
