/*
 * Character-select button built at runtime by Create, which loads a prefab, attaches this
 * component, wires the button messages and starts a scale-in tween. Press, release and click are
 * ignored until the tween finishes and calls OnAnimationFinish.
 */
using UnityEngine;

public class MainGameCharactSelectButton : MainGameButton {
    public const string NAME_PREFIX = "CharacterButton_";

    private BoxCollider boxCollider;

    private PLAYERID _charId;
    public PLAYERID charId {
        get {
            return _charId;
        }
        private set {
            _charId = value;
        }
    }

    private bool _selected;
    public bool selected {
        get {
            return _selected;
        }
        private set {
            _selected = value;
        }
    }

    /// <summary>
    /// Width and height come from the collider's x and y extent.
    /// </summary>
    public Vector2 size {
        get {
            return new Vector2(boxCollider.size.x, boxCollider.size.y);
        }
    }

    #region ButtonHandle
    protected override void ButtonHandleClick(GameObject gameObject) {
        if (gameObject == this.gameObject && !animating) {
            callback(this, ButtonEvent.Click);
        }
    }

    protected override void ButtonHandlePress(GameObject gameObject) {
        if (gameObject == this.gameObject && !animating) {
            callback(this, ButtonEvent.Press);
        }
    }

    protected override void ButtonHandleRelease(GameObject gameObject) {
        if (gameObject == this.gameObject && !animating) {
            callback(this, ButtonEvent.Release);
        }
    }
    #endregion


    #region Animation

    /// <summary>
    /// This starts true, so input during the scale-in is dropped; only OnAnimationFinish clears it.
    /// </summary>
    private bool animating = true;

    private void OnAnimationFinish() {
        animating = false;
    }
    #endregion

    /// <summary>
    /// Create button
    /// </summary>
    public static MainGameCharactSelectButton Create(PLAYERID charId, bool selected, GameObject parent, ButtonEvenDelegate callback) {
        // The prefab path carries the character number and state. A charId whose value is 3 loads
        // btn_char_3_selected when selected and btn_char_3 otherwise. A missing prefab makes
        // Create return null.
        var prefab = Resources.Load<GameObject>(string.Format("UI/MainGame/Character/btn_char_{0}{1}", (int)charId, (selected) ? "_selected" : string.Empty));
        if (prefab == null) {
            return null;
        }

        var obj = NGUITools.AddChild(parent, prefab);
        // Concatenating the enum uses its name, not its number.
        obj.name = NAME_PREFIX + charId;
        var button = obj.AddComponent<MainGameCharactSelectButton>();
        button.boxCollider = (BoxCollider)obj.collider;
        button.charId = charId;
        button.selected = selected;
        button.callback += callback;
        SetupButtonHandler(obj);

        // The button grows from zero to full scale over 0.2 seconds, and the tween's finish event
        // turns input on.
        TweenScale scaleTween = obj.AddComponent<TweenScale>();
        scaleTween.from = Vector3.zero;
        scaleTween.to = Vector3.one;
        scaleTween.duration = 0.2f;
        scaleTween.tweenGroup = 1;
        EventDelegate ed = new EventDelegate(button.OnAnimationFinish);
        scaleTween.onFinished.Add(ed);

        return button;
    }
}
