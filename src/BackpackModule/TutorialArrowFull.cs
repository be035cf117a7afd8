/*
 * Full-size variant of the tutorial marker: it points an animated arrow at a touch position with a
 * scalable area and a label of chosen font size, fires a callback once on tap or Space, and then
 * destroys itself. Create always uses Direction.NONE, so the arrow side and label placement come
 * from where the area sits on screen, judged through the camera that SetLayer finds a tenth of a
 * second after Start. The Space hotkey is ignored while a MazeGenerator instance exists with
 * hotkeys switched off.
 */
using UnityEngine;

namespace BackpackModule { public class TutorialArrowFull : MonoBehaviour {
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

    private Direction direction;

    private System.Action callback = delegate {};

    void Start()
    {
        Invoke("SetLayer", 0.1f);
    }

    private void SetLayer()
    {
        int layer = gameObject.layer;
        Transform[] children = GetComponentsInChildren<Transform>(true);
        // Includes inactive children, so every part of the marker shares this object's layer.
        System.Array.ForEach(children, child => child.gameObject.layer = layer);

		Transform parent = transform.parent;
		UIPanel parentPanel = parent.GetComponent<UIPanel>();
		// Stops at the first ancestor with a UIPanel, or leaves parentPanel null after passing the
		// root.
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
            // Shifts every widget and this panel up by the ancestor panel's depth, e.g. depth 3
            // under a panel at 10 becomes 13.
            System.Array.ForEach(widgets, widget => widget.depth += parentPanel.depth);

            GetComponent<UIPanel>().depth += parentPanel.depth;
        }

        Camera[] cameras = FindObjectsOfType<Camera>();
        // Uses the first on-screen camera (no render texture) whose culling mask covers this
        // layer; null when none matches.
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
                    // With Create always passing NONE, this viewport test decides the arrow: x
                    // above 0.5 points left, otherwise right.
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
            // The label sits 273 units above an area in the lower half of the screen, below it
            // otherwise, then shifts sideways by 312 times its own x scale, e.g. a scale of 0.5
            // gives 156 units toward the screen centre.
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
                    goLabel.transform.localPosition += Vector3.left * 312 * goLabel.transform.localScale.x;
                    break;
                case Direction.RIGHT:
                    goLabel.transform.localPosition += Vector3.right * 312 * goLabel.transform.localScale.x;
                    break;
                default:
                    if (worldToViewport.x > 0.5f)
                    {
                        goLabel.transform.localPosition += Vector3.left * 312 * goLabel.transform.localScale.x;
                    }
                    else 
                    {
                        goLabel.transform.localPosition += Vector3.right * 312 * goLabel.transform.localScale.x;
                    }
                    break;
            }           
        }
    }

    void Update()
    {
        // Space is skipped only when a MazeGenerator exists and its hotkeys are off; with no
        // MazeGenerator it always works.
        if (MazeGenerator.instance != null && MazeGenerator.hotkeyactive == false)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            ButtonAreaClicked(goArea);            
        }        
    }

    private void ButtonAreaClicked(GameObject go)
    {
        // The collider goes off before the callback so the area cannot trigger twice before the
        // deferred Destroy.
        go.collider.enabled = false;

        callback();

        Destroy(gameObject);
    }

    public static TutorialArrowFull Create(GameObject parent, Vector3 touchPosition, float areaScale, string labelText, System.Action callback)
    {
        // Default font size of 30.
        return Create(parent, touchPosition, areaScale, 30, labelText, callback);
    }

    public static TutorialArrowFull Create(GameObject parent, Vector3 touchPosition, float areaScale, int fontSize, string labelText, System.Action callback)
    {
        GameObject prefab = Resources.Load<GameObject>("UI/Backpack/TutorialArrowFull");
        TutorialArrowFull result = NGUITools.AddChild(parent, prefab).GetComponent<TutorialArrowFull>();
        // Positioned at the world origin, not at the parent's position.
        result.transform.position = Vector3.zero;
        result.transform.localScale = Vector3.one;

        result.goArea.transform.localScale *= areaScale;
        // goPosition as a whole is scaled by areaScale, in addition to goArea's own scaling,
        // before being moved to the touch position.
        result.goPosition.transform.localScale = Vector3.one * areaScale;
        result.goPosition.transform.position = touchPosition;
        result.label.text = labelText;
        result.label.fontSize = fontSize;
        result.direction = Direction.NONE;
               
        result.callback += callback;

        return result;
    }

}}
