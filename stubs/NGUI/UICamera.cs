// Stand-in for NGUI: UICamera, the UI input camera. Its eventReceiverMask (and being enabled)
// decides which objects get input; the static Click/Press/DoubleClick/Drag are how the host and tests
// touch an object.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public LayerMask eventReceiverMask = -1;

    public static void Click(GameObject go)
    {
        Send(go, "OnClick", null);
    }

    public static void DoubleClick(GameObject go)
    {
        Send(go, "OnDoubleClick", null);
    }

    public static void Press(GameObject go, bool pressed)
    {
        Send(go, "OnPress", pressed);
    }

    public static void Drag(GameObject go, Vector2 delta)
    {
        Send(go, "OnDrag", delta);
    }

    static void Send(GameObject go, string message, object arg)
    {
        if (go == null || !go.activeInHierarchy || !Accepts(go))
        {
            return;
        }
        if (arg == null)
        {
            go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }

    // The nearest UICamera above the object decides, else the first under its root; with none,
    // nothing blocks.
    static bool Accepts(GameObject go)
    {
        UICamera cam = null;
        for (Transform t = go.transform; t != null && cam == null; t = t.parent)
        {
            cam = t.GetComponent<UICamera>();
        }
        if (cam == null)
        {
            cam = go.transform.root.GetComponentInChildren<UICamera>();
        }
        if (cam == null)
        {
            return true;
        }
        return cam.enabled && cam.gameObject.activeInHierarchy && (cam.eventReceiverMask.value & (1 << go.layer)) != 0;
    }
}
