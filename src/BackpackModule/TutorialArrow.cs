/*
 * Tutorial marker that points an animated arrow at a touch position, with a tappable area and an
 * optional label, and runs a callback once when that area is tapped or Space is pressed. Create
 * spawns the prefab under a parent and sets it up; a tenth of a second after Start, SetLayer moves
 * it onto its own layer and its ancestor panel's depth, picks the screen camera that renders it,
 * and from that camera chooses the arrow's side and the label's position. After firing its
 * callback the marker destroys itself.
 */
using UnityEngine;

namespace BackpackModule { public class TutorialArrow : MonoBehaviour {
    public enum Direction
    {
        NONE,
        LEFT,
        RIGHT
    }

    [SerializeField] 
    private GameObject goPosition;

    [SerializeField] 
    private GameObject goArea;

    [SerializeField] 
    private GameObject goArrow;
    
    [SerializeField]
    private GameObject goLabel;

    [SerializeField]
    private UILabel label;

    /// <summary>
    /// NONE lets the arrow and label side be chosen from where the area sits on screen.
    /// </summary>
    private Direction direction;

    /// <summary>
    /// Starts as a no-op so Create can add to it and invoking it never meets null.
    /// </summary>
    private System.Action callback = delegate {};

    void Start()
    {
        Invoke("SetLayer", 0.1f);
    }

    private void SetLayer()
    {
        int layer = gameObject.layer;
        // Passing true includes inactive children, so parts enabled later also carry the layer.
        Transform[] children = GetComponentsInChildren<Transform>(true);
        System.Array.ForEach(children, child => child.gameObject.layer = layer);

		Transform parent = transform.parent;
		UIPanel parentPanel = parent.GetComponent<UIPanel>();
		// Walks up until a UIPanel is found or the root is passed; parentPanel stays null when no
		// ancestor has one.
		while (parentPanel == null)
		{
			parent = parent.parent;
			if (parent == null)
			{
				break;
			}
			parentPanel = parent.GetComponent<UIPanel>();
		}

        if (parentPanel != null)
        {
            UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
            // Adding the ancestor panel's depth to every widget and to this object's own panel
            // raises the arrow by that much, e.g. a panel at depth 5 moves a widget of depth 2 to
            // 7.
            System.Array.ForEach(widgets, widget => widget.depth += parentPanel.depth);

            GetComponent<UIPanel>().depth += parentPanel.depth;
        }

        Camera[] cameras = FindObjectsOfType<Camera>();
        // First camera whose culling mask includes this layer and that draws to the screen rather
        // than to a render texture; null if none, and then the arrow uses the default animation
        // and the label keeps the prefab's position.
        Camera cam = System.Array.Find(cameras, camera => (camera.cullingMask & (1<<gameObject.layer)) != 0 && camera.targetTexture == null);
        SetArrowAnimation(cam);
        SetLabelPosition(cam);
    }

    private void SetArrowAnimation(Camera cam)
    {
        if (cam != null)
        {
            switch (direction)
            {
                case Direction.LEFT:
                    goArrow.animation.Play("TutorialArrowLeft");
                    break;

                case Direction.RIGHT:
                    goArrow.animation.Play("TutorialArrow");
                    break;

                default:
                    Vector3 worldToViewport = cam.WorldToViewportPoint(goArea.transform.position);
                    // An area in the right half of the viewport (x above 0.5, e.g. 0.7) gets the
                    // left-pointing arrow; otherwise the right-pointing one.
                    if (worldToViewport.x > 0.5f)
                    {
                        goArrow.animation.Play("TutorialArrowLeft");
                    }
                    else
                    {
                        goArrow.animation.Play("TutorialArrow");
                    }
                    break;
            }
        }
        else
        {
            goArrow.animation.Play("TutorialArrow");
        }
    }

    private void SetLabelPosition(Camera cam)
    {
        if (label.text != string.Empty && cam != null)
        {
            Vector3 worldToViewport = cam.WorldToViewportPoint(goArea.transform.position);
            // The label goes 273 units above the area when it is in the lower half of the screen
            // and below it otherwise, then 234 units (312 × 0.75) sideways; e.g. NONE with the
            // area at viewport (0.8, 0.3) gives local position (-234, 273, 0).
            if (worldToViewport.y < 0.5f)
            {
                goLabel.transform.localPosition = Vector3.up * 273;
            }
            else 
            {
                goLabel.transform.localPosition = Vector3.down * 273;
            }

            switch (direction)
            {
                case Direction.LEFT:
                    goLabel.transform.localPosition += Vector3.left * 312 * 0.75f;
                    break;
                case Direction.RIGHT:
                    goLabel.transform.localPosition += Vector3.right * 312 * 0.75f;
                    break;
                default:
                    if (worldToViewport.x > 0.5f)
                    {
                        goLabel.transform.localPosition += Vector3.left * 312 * 0.75f;
                    }
                    else 
                    {
                        goLabel.transform.localPosition += Vector3.right * 312 * 0.75f;
                    }
                    break;
            }           
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Space acts exactly like tapping the area.
            ButtonAreaClicked(goArea);            
        }        

    }

    private void ButtonAreaClicked(GameObject go)
    {
        // Disabling the area's collider before the callback keeps a second tap from firing it
        // again before Destroy takes effect at the end of the frame.
        go.collider.enabled = false;

        callback();

        Destroy(gameObject);
    }

    public static TutorialArrow Create(GameObject parent, Vector3 touchPosition, float areaScale, System.Action callback)
    {
        // The overloads fill in defaults: empty label, single-click trigger and Direction.NONE.
        return Create(parent, touchPosition, areaScale, string.Empty, callback);
    }

    public static TutorialArrow Create(GameObject parent, Vector3 touchPosition, float areaScale, string labelText, System.Action callback)
    {
        return Create(parent, touchPosition, areaScale, labelText, false, callback);
    }

    public static TutorialArrow Create(GameObject parent, Vector3 touchPosition, float areaScale, string labelText, Direction direction, System.Action callback)
    {
        return Create(parent, touchPosition, areaScale, labelText, false, direction, callback);
    }

    public static TutorialArrow Create(GameObject parent, Vector3 touchPosition, float areaScale, string labelText, bool doubleClick, System.Action callback)
    {
        return Create(parent, touchPosition, areaScale, labelText, doubleClick, Direction.NONE, callback);
    }

    public static TutorialArrow Create(GameObject parent, Vector3 touchPosition, float areaScale, string labelText, bool doubleClick, Direction direction, System.Action callback)
    {
        GameObject prefab = Resources.Load<GameObject>("UI/Backpack/TutorialArrow");
        TutorialArrow result = NGUITools.AddChild(parent, prefab).GetComponent<TutorialArrow>();
        // Placed at the parent's world position with unit scale; goPosition is then moved to the
        // touch position in world space.
        result.transform.position = parent.transform.position;
        result.transform.localScale = Vector3.one;

        result.goArea.transform.localScale *= areaScale;
        result.goPosition.transform.position = touchPosition;
        result.label.text = labelText;
        result.direction = direction;
        // doubleClick selects whether the area's UIButtonMessage responds to a double click or a
        // single click.
        if (doubleClick)
        {
            result.goArea.GetComponent<UIButtonMessage>().trigger = UIButtonMessage.Trigger.OnDoubleClick;
        }
        else 
        {
            result.goArea.GetComponent<UIButtonMessage>().trigger = UIButtonMessage.Trigger.OnClick;
        }
        // Added to the no-op, so a null callback still leaves something callable.
        result.callback += callback;

        return result;
    }
}}
