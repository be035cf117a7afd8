/*
 * Moves the main player from a touch joystick or from keys. When OnPress gets a press whose touch
 * begins inside the pad radius during play, it records that finger id, shows the pad and knob, and
 * sets the static showcontrol flag. UpdateObj then runs updatecontrol on each call. That method
 * follows only that finger, clamps the knob to the pad radius, and turns the knob offset into dx,
 * dy and a heading for mainplayer.move. Ending the tracked touch clears finger and showcontrol.
 * UpdateObjWeb is a separate keyboard path.
 */
using UnityEngine;

public class NGUIINputControl : MonoBehaviour
{
    public string tagger = "UIPanel";
    public static bool showcontrol = false;
    private int finger = -1;
    private float keyRate = 150.0f;
    private Vector3 oldpos = new Vector3(0, 0, 0);
    private bool isdown = false;
    private float rayRange = 250000f;
    private int mouseButton = 0;
    public float inputraduis = 3.0f;
    private float steerScale = 12.0f;
    private Vector3 oldBnpos = new Vector3(0, 0, 0);
    public Camera cam = null;
    public GameObject contorlpad = null;
    public GameObject contorlbn = null;
    public MainGameUiHandler uiHandler;
    public bool freepad = false;
    private float angle;

    public static NGUIINputControl instance = null;

    void Awake()
    {
        // Static access point; whichever instance wakes last is the one kept.
        instance = this;
    }
    void Start()
    {

    }
    /// <summary>
    /// Casts a ray from the screen point and returns true only when it hits within inputraduis
    /// world units of the pad centre; hit holds the raycast result either way.
    /// </summary>
    bool isInsidepad(Vector3 screenPos, out RaycastHit hit)
    {
        Ray ray = cam.ScreenPointToRay(screenPos);
        // int.MinValue has only bit 31 set, so the ray can hit only objects on layer 31.
        int mask = int.MinValue;
        if (Physics.Raycast(ray, out hit, rayRange, mask))
        {
            Vector3 padOffset = new Vector3(0, 0, 0);
            padOffset = hit.point - contorlpad.transform.position;
            float endpointdistance = padOffset.magnitude;

            if (endpointdistance < inputraduis)
            {
                return true;
            }
        }
        return false;
    }
    void OnPress(bool pressed)
    {
        if (PlayerControl.instance.mainplayer == null)
        {
            return;
        }

        if (!PlayerControl.instance.mainplayer.alive)
        {
            contorlpad.SetActive(false);
            contorlbn.SetActive(false);
            showcontrol = false;
            return;
        }

        // Checks every current touch, not only the one that caused this press.
        int tapcount = 1;
        tapcount = Input.touchCount;
        Debug.Log("tapCount" + tapcount);
        for (int i = 0; i < tapcount; i++)
        {
            Vector3 screenPos = (Vector3)Input.GetTouch(i).position;
            Debug.Log("onPress" + i);
            RaycastHit hit;
            if (pressed && isInsidepad(screenPos, out hit))
            {
                // A control session starts only on a touch's first frame, with no UI button held
                // and the game in Playing status.
                if (Input.GetTouch(i).phase == TouchPhase.Began && !uiHandler.isButtonPressing &&
                Ingame.GameManager.instance.statusCurr == Ingame.GameManager.Status.Playing)
                {
                    showcontrol = true;
                    contorlpad.SetActive(true);
                    contorlbn.SetActive(true);
                    finger = Input.GetTouch(i).fingerId;

                    contorlbn.transform.position = new Vector3(hit.point.x, hit.point.y, hit.point.z);
                    // Replaces the position just set: the knob ends centred on the pad's local
                    // position, 0.02 lower in local z.
                    contorlbn.transform.localPosition = new Vector3(contorlpad.transform.localPosition.x,
                        contorlpad.transform.localPosition.y, contorlpad.transform.localPosition.z - 0.02f);
                }
            }
            else if (!pressed)
            {
                // Only the tracked finger, in its Ended phase, ends the session; the pad stays
                // visible and the knob is hidden.
                if (finger == Input.GetTouch(i).fingerId)
                {
                    if (Input.GetTouch(i).phase == TouchPhase.Ended)
                    {
                        showcontrol = false;
                        contorlpad.SetActive(true);
                        contorlbn.SetActive(false);
                        finger = -1;
                    }
                }
            }
        }

    }
    /// <summary>
    /// On each axis the later key wins, so S beats W and D beats A. W alone gives dy negative,
    /// atan2 -90° and keyAngle 0; D alone gives keyAngle 90; with no key, move still runs with 0, 0
    /// and 90.
    /// </summary>
    public void UpdateObjWeb(float dt)
    {
        float dx = 0;
        float dy = 0;
        float keyAngle = 0;
        DebugText.Log(" before dt: " + dt);

        {
            if (Input.GetKey(KeyCode.W))
            {
                dy = -PlayerControl.instance.mainplayer.currentspeed * dt * keyRate;
            }
            if (Input.GetKey(KeyCode.S))
            {
                dy = (PlayerControl.instance.mainplayer.currentspeed * dt * keyRate);
            }
            if (Input.GetKey(KeyCode.A))
            {
                dx = -PlayerControl.instance.mainplayer.currentspeed * dt * keyRate;
            }
            if (Input.GetKey(KeyCode.D))
            {
                dx = (PlayerControl.instance.mainplayer.currentspeed * dt * keyRate);
            }
            float atan = Mathf.Atan2(dy, dx);
            keyAngle = atan * 180 / Mathf.PI + 90;
            PlayerControl.instance.mainplayer.move(dx, dy, keyAngle);
        }
    }
    public void UpdateObj(float dt)
    {
        if (PlayerControl.instance.mainplayer == null)
        {
            return;
        }
        // Steering runs before the alive check, though updatecontrol itself skips a dead player.
        updatecontrol();

        if (!PlayerControl.instance.mainplayer.alive)
        {
            contorlpad.SetActive(false);
            contorlbn.SetActive(false);
            return;
        }
    }
    void updatecontrol()
    {
        if (PlayerControl.instance.mainplayer == null || !PlayerControl.instance.mainplayer.alive
            || MazeGenerator.instance.isPause())
        {
            return;
        }
        if (showcontrol)
        {

            Vector3 screenPos = Vector3.zero;

            screenPos = Input.mousePosition;

            int tapcount = 0;
            for (int i = 0; i < Input.touchCount; ++i)
                if (finger == Input.GetTouch(i).fingerId)
                {
                    screenPos = (Vector3)Input.GetTouch(i).position;
                    tapcount++;
                    break;
                }
            // Nothing moves while the tracked finger is absent from the current touches.
            if (tapcount == 0)
            {
                return;
            }

            Ray ray = cam.ScreenPointToRay(screenPos);
            RaycastHit hit;
            int mask = int.MinValue;
            if (Physics.Raycast(ray, out hit, rayRange, mask))
            {
                Vector3 padOffset = new Vector3(0, 0, 0);
                padOffset = hit.point - contorlpad.transform.position;
                float endpointdistance = padOffset.magnitude;
                if (endpointdistance < inputraduis)
                {
                    contorlbn.transform.position = new Vector3(hit.point.x, hit.point.y, hit.point.z);
                    contorlbn.transform.localPosition = new Vector3(contorlbn.transform.localPosition.x,
                        contorlbn.transform.localPosition.y, contorlbn.transform.localPosition.z - 0.02f);
                }
                else
                {
                    Vector3 padOrigin = contorlpad.transform.position;
                    // Puts the knob on the line from pad origin to the hit, inputraduis away:
                    // origin + (hit - origin)·r/d. With r 3, origin x 0 and hit x 6, d is 6 and x
                    // becomes 3; z comes from the hit.
                    Vector3 movepoint = new Vector3((padOrigin.x * (endpointdistance - inputraduis) + hit.point.x * inputraduis) / endpointdistance,
                        (padOrigin.y * (endpointdistance - inputraduis) + hit.point.y * inputraduis) / endpointdistance, hit.point.z);

                    contorlbn.transform.position = movepoint;
                    contorlbn.transform.localPosition = new Vector3(contorlbn.transform.localPosition.x,
                        contorlbn.transform.localPosition.y, contorlbn.transform.localPosition.z - 0.02f);
                    // Steering then uses the knob's clamped offset, not the raw touch point.
                    padOffset = movepoint - contorlpad.transform.position;
                }
                float dx = padOffset.x * steerScale;
                // A screen-up offset becomes negative dy, matching the W key; an offset of (0, 1)
                // gives dy -12 and angle 0.
                float dy = -padOffset.y * steerScale;
                float atan = Mathf.Atan2(dy, dx);
                angle = atan * 180 / Mathf.PI + 90;

                // Nonzero components under 0.25 in size are raised to ±0.25, so a small tilt still
                // moves at least that much on its axis; zero stays zero, and angle was taken
                // before this.
                float limit = 0.25f;
                if (dx < 0 && dx > -limit)
                    dx = -limit;
                if (dx > 0 && dx < limit)
                    dx = limit;
                if (dy < 0 && dy > -limit)
                    dy = -limit;
                if (dy > 0 && dy < limit)
                    dy = limit;

                PlayerControl.instance.mainplayer.move(dx, dy, angle);
            }
        }

    }
}
