/*
 * Base for main-game buttons that report press, release and click to one delegate.
 * SetupButtonHandler adds three UIButtonMessage components that send named messages to the object
 * itself. Each handler passes the event on only when the sender is this object.
 */
using UnityEngine;

public abstract class MainGameButton : MonoBehaviour {

    public delegate void ButtonEvenDelegate(MainGameButton item, ButtonEvent buttonEvent);
    public enum ButtonEvent {
        Press,
        Release,
        Click
    }
    /// <summary>
    /// A no-op default lets the handlers invoke callback without a null check; listeners are added
    /// with +=.
    /// </summary>
    protected ButtonEvenDelegate callback = delegate(MainGameButton item, ButtonEvent buttonEvent) { };

    #region ButtonHandle
    protected virtual void ButtonHandleClick(GameObject gameObject) {
        if (gameObject == this.gameObject) {
            callback(this, ButtonEvent.Click);
        }
    }

    protected virtual void ButtonHandlePress(GameObject gameObject) {
        if (gameObject == this.gameObject) {
            callback(this, ButtonEvent.Press);
        }
    }

    protected virtual void ButtonHandleRelease(GameObject gameObject) {
        if (gameObject == this.gameObject) {
            callback(this, ButtonEvent.Release);
        }
    }

    /// <summary>
    /// The function names must match the handler method names, since UIButtonMessage delivers them
    /// as messages by name.
    /// </summary>
    protected static void SetupButtonHandler(GameObject obj) {
        UIButtonMessage msgClick = obj.AddComponent<UIButtonMessage>();
        msgClick.target = obj;
        msgClick.functionName = "ButtonHandleClick";
        msgClick.trigger = UIButtonMessage.Trigger.OnClick;

        UIButtonMessage msgPress = obj.AddComponent<UIButtonMessage>();
        msgPress.target = obj;
        msgPress.functionName = "ButtonHandlePress";
        msgPress.trigger = UIButtonMessage.Trigger.OnPress;

        UIButtonMessage msgRelease = obj.AddComponent<UIButtonMessage>();
        msgRelease.target = obj;
        msgRelease.functionName = "ButtonHandleRelease";
        msgRelease.trigger = UIButtonMessage.Trigger.OnRelease;
    }
    #endregion
}
