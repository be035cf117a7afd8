/*
 * Draws a column of five immediate-mode GUI buttons, and each one fires a single request on the
 * shared RAMClient.instance and logs the result. The four Cal helpers size and place the button
 * rects as fractions of the camera's pixel rectangle, so the layout scales with the viewport.
 * Every callback treats a null response as failure and logs "error"; otherwise it logs the
 * response as JSON.
 */
using UnityEngine;
using Connection;
using ResponseLocal;

public class ClientDemoScene : MonoBehaviour {
    private static RAMClient.CheckUserExistResponse ciur;
    private static RAMClient.GetServerListResponse gslr;
    private static RAMClient.CreateUserResponse cur;
    private static RAMClient.LoginResponse lr;
    private static RAMClient.SelectServerResponse ssr;

    /// <summary>
    /// Converts a fraction of the camera's pixel width to pixels; for an 800-pixel-wide camera,
    /// 0.5f gives 400.
    /// </summary>
    private float WidthCal(float value)
    {

        return (base.camera.pixelRect.width) * value;
    }

    private float HeightCal(float value)
    {

        return (base.camera.pixelRect.height) * value;
    }

    /// <summary>
    /// Adds the camera rect's x offset so positions stay inside a viewport that doesn't start at
    /// the screen's left edge; with x = 100 and width 800, 0.01f gives 108.
    /// </summary>
    private float XCal(float value)
    {
        return (base.camera.pixelRect.x) + WidthCal(value);
    }

    private float YCal(float value)
    {
        return (base.camera.pixelRect.y) + HeightCal(value);
    }

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnGUI()
    {
        // uiY is a fraction of camera height; each button is 0.1 tall and uiY steps by 0.11,
        // leaving a 0.01 gap, so the five buttons start at 0, 0.11, 0.22, 0.33 and 0.44.
        float uiY = 0.0f;
        // One Rect is reused for all buttons; only its y changes between them, so x, width and
        // height stay the same.
        Rect MyButtonRect = new Rect(XCal(0.01f), YCal(uiY), WidthCal(0.5f), HeightCal(0.1f));

        if (GUI.Button(MyButtonRect, "Check user exist"))
        {
            string userName = "demo_user";
            // The request is asynchronous; this lambda runs later, when the response arrives, not
            // during this OnGUI pass.
            RAMClient.instance.CheckUserExist(userName,
                (response) =>
                {
                    if (response != null)
                    {
                        Debug.Log(response.ToJsonStr());
                    }
                    else
                    {
                        Debug.Log("error");
                    }
                });
        }

        uiY += 0.11f;
        MyButtonRect.y = YCal(uiY);

        if (GUI.Button(MyButtonRect, "Get Server List"))
        {
            RAMClient.instance.GetServerList(
                (response) =>
                {
                    if (response != null)
                    {
                        Debug.Log(response.ToJsonStr());
                    }
                    else
                    {
                        Debug.Log("error");
                    }
                });
        }

        uiY += 0.11f;
        MyButtonRect.y = YCal(uiY);

        if (GUI.Button(MyButtonRect, "Create user"))
        {
            RAMClient.instance.CreateUser("demo_user", "PASSWORD_PLACEHOLDER",
                (response) =>
                {
                    if (response != null)
                    {
                        Debug.Log(response.ToJsonStr());
                    }
                    else
                    {
                        Debug.Log("error");
                    }
                });
        }

        uiY += 0.11f;
        MyButtonRect.y = YCal(uiY);

        if (GUI.Button(MyButtonRect, "Login user"))
        {
            RAMClient.instance.Login("demo_user", "PASSWORD_PLACEHOLDER",
                (response) =>
                {
                    if (response != null)
                    {
                        Debug.Log(response.ToJsonStr());
                    }
                    else
                    {
                        Debug.Log("error");
                    }
                });
        }

        uiY += 0.11f;
        MyButtonRect.y = YCal(uiY);

        if (GUI.Button(MyButtonRect, "Select Server"))
        {
            // Selects server 2; the callback only logs the outcome, and nothing here stores the
            // chosen server.
            RAMClient.instance.SelectServer(2,
                (response) =>
                {
                    if (response != null)
                    {
                        Debug.Log(response.ToJsonStr());
                    }
                    else
                    {
                        Debug.Log("error");
                    }
                });
        }
    }
}
