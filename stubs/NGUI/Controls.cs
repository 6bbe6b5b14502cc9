// Stand-in for NGUI 2's controls: UIButtonColor, UIButton, UIButtonMessage, UIImageButton,
// UICheckbox, UISlider, UIInput, UIPopupList and UISpriteAnimation. They answer the touch events that UICamera.Tap
// sends (OnPress, OnClick) and keep the value they are set to; checkboxes under a radioButtonRoot
// are one radio group.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Tints its target's widget while pressed.</summary>
public class UIButtonColor : MonoBehaviour
{
    public GameObject tweenTarget;
    public Color pressed = Color.grey;
    public float duration = 0.2f;
    Color? _default;

    /// <summary>The target's colour when the button was set up.</summary>
    public Color defaultColor
    {
        get
        {
            if (_default == null)
            {
                var widget = tweenTarget == null ? null : tweenTarget.GetComponentInChildren<UIWidget>();
                _default = widget != null ? widget.color : Color.white;
            }
            return _default.Value;
        }
        set { _default = value; }
    }

    void Awake() { if (tweenTarget == null) tweenTarget = gameObject; }

    public virtual void OnPress(bool isPressed)
    {
        if (enabled && tweenTarget != null) TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : defaultColor);
    }
}

/// <summary>A button is enabled while its collider is: a disabled one is not hit by taps.</summary>
public class UIButton : UIButtonColor
{
    public bool isEnabled
    {
        get { var c = collider; return c == null || c.enabled; }
        set { (collider ?? gameObject.AddComponent<BoxCollider>()).enabled = value; }
    }

    public override void OnPress(bool isPressed) { if (isEnabled) base.OnPress(isPressed); }
}

/// <summary>Sends the named message to its target when clicked (a scene's way to wire a button).</summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    void OnClick() { if (enabled) (target ?? gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver); }
}

/// <summary>A button that shows one of its sprites on its target for its state.</summary>
public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    public bool isEnabled
    {
        get { var c = collider; return c == null || c.enabled; }
        set
        {
            (collider ?? gameObject.AddComponent<BoxCollider>()).enabled = value;
            Show(value ? normalSprite : disabledSprite);
        }
    }

    void Show(string sprite) { if (target != null && !string.IsNullOrEmpty(sprite)) target.spriteName = sprite; }

    void OnEnable() { Show(isEnabled ? normalSprite : disabledSprite); }
    void OnHover(bool isOver) { if (isEnabled) Show(isOver ? hoverSprite : normalSprite); }
    void OnPress(bool pressed) { if (isEnabled) Show(pressed ? pressedSprite : normalSprite); }
}

/// <summary>A checkbox: a click toggles it; a change of state calls onStateChange. The checkboxes
/// under a radioButtonRoot that name it are a radio group: checking one unchecks the others, and
/// a checked one is not unchecked by a click or by setting it.</summary>
public class UICheckbox : MonoBehaviour
{
    public delegate void OnStateChange(bool state);

    public bool startsChecked = true;
    public Transform radioButtonRoot;
    public OnStateChange onStateChange;
    bool _checked;

    public bool isChecked
    {
        get { return _checked; }
        set
        {
            if (_checked == value || (radioButtonRoot != null && !value)) return;
            Set(value);
            if (radioButtonRoot == null) return;
            foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
                if (other != this && other.radioButtonRoot == radioButtonRoot && other._checked) other.Set(false);
        }
    }

    void Set(bool value)
    {
        _checked = value;
        if (onStateChange != null) onStateChange(value);
    }

    void Awake() { _checked = startsChecked; }
    void OnClick() { if (enabled) isChecked = !isChecked; }
}

public class UISlider : MonoBehaviour
{
    public delegate void OnValueChange(float val);

    public OnValueChange onValueChange;
    /// <summary>The size of the slider's foreground at full value.</summary>
    public Vector2 fullSize = Vector2.zero;
    [SerializeField] float rawValue = 1f;

    /// <summary>While selected, the left and right arrow keys move it an eighth (NGUI's step without numberOfSteps).</summary>
    void OnKey(KeyCode key)
    {
        if (key == KeyCode.LeftArrow) sliderValue -= 0.125f;
        else if (key == KeyCode.RightArrow) sliderValue += 0.125f;
    }

    /// <summary>From 0 to 1; a change calls onValueChange.</summary>
    public float sliderValue
    {
        get { return rawValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == rawValue) return;
            rawValue = v;
            if (onValueChange != null) onValueChange(v);
        }
    }
}

/// <summary>A text field: while selected it takes the typed keys (Input.inputString) and tells its
/// object OnInputChanged(this); Return ends the input.</summary>
public class UIInput : MonoBehaviour
{
    [SerializeField] string mText = "";
    public bool selected;

    public string text { get { return mText; } set { mText = value ?? ""; } }

    void OnSelect(bool isSelected) { selected = isSelected; }

    void Update()
    {
        string typed = Input.inputString;
        if (!selected || string.IsNullOrEmpty(typed)) return;
        foreach (char c in typed)
        {
            if (c == '\b') { if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1); }
            else if (c == '\n' || c == '\r') selected = false;
            else mText += c;
        }
        SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>A list to choose from; a change of selection calls onSelectionChange. A click opens
/// the list: a child "Drop-down List" with one label an item, named after its item; a click on one
/// selects it and closes the list.</summary>
public class UIPopupList : MonoBehaviour
{
    GameObject _list;

    void OnClick()
    {
        if (_list != null) { Object.Destroy(_list); _list = null; return; }
        _list = new GameObject("Drop-down List");
        _list.transform.parent = transform;
        _list.layer = gameObject.layer;
        foreach (var item in items)
        {
            var label = new GameObject(item).AddComponent<UILabel>();
            label.transform.parent = _list.transform;
            label.gameObject.layer = gameObject.layer;
            label.text = item;
            label.gameObject.AddComponent<Item>().list = this;
        }
    }

    class Item : MonoBehaviour
    {
        public UIPopupList list;
        void OnClick() { list.selection = GetComponent<UILabel>().text; list.OnClick(); }
    }

    public delegate void OnSelectionChange(string item);

    public UIFont font;
    public List<string> items = new List<string>();
    public OnSelectionChange onSelectionChange;
    [SerializeField] string mSelection;

    public string selection
    {
        get { return mSelection; }
        set
        {
            if (mSelection == value) return;
            mSelection = value;
            if (onSelectionChange != null) onSelectionChange(value);
        }
    }
}

/// <summary>Shows the atlas's sprites whose names start with namePrefix, in name order, one a frame
/// at framesPerSecond, on the object's sprite.</summary>
public class UISpriteAnimation : MonoBehaviour
{
    public int framesPerSecond = 30;
    public string namePrefix = "";
    public bool loop = true;
    int _index;
    float _time;
    bool _playing = true;

    List<string> Frames()
    {
        var sprite = GetComponent<UISprite>();
        if (sprite == null || sprite.atlas == null) return new List<string>();
        return sprite.atlas.GetListOfSprites().Where(n => n.StartsWith(namePrefix)).OrderBy(n => n, System.StringComparer.Ordinal).ToList();
    }

    /// <summary>Plays again from the first frame.</summary>
    public void Reset()
    {
        _index = 0;
        _time = 0f;
        _playing = true;
        var frames = Frames();
        if (frames.Count > 0) GetComponent<UISprite>().spriteName = frames[0];
    }

    void Update()
    {
        if (!_playing || framesPerSecond <= 0) return;
        var frames = Frames();
        if (frames.Count < 2) return;
        _time += Time.deltaTime;
        for (float rate = 1f / framesPerSecond; _time >= rate; _time -= rate)
        {
            if (++_index < frames.Count) continue;
            if (loop) _index = 0;
            else { _index = frames.Count - 1; _playing = false; break; }
        }
        GetComponent<UISprite>().spriteName = frames[Mathf.Min(_index, frames.Count - 1)];
    }
}
