// Stand-in for the NGUI UI kit: widgets, tweens, button, grid, panels, spring panel, NGUITools, UILocalize and Localization.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    /// <summary>
    /// Alpha is a field apart from color here, so setting one leaves the other unchanged; in NGUI,
    /// alpha reads and writes the alpha of color.
    /// </summary>
    public float alpha = 1f;
    public Color color = Color.white;
    public int depth;
}

public class UILabel : UIWidget
{
    public string text;
}

public class UISprite : UIWidget
{
    public string spriteName;
}

/// <summary>Moves tweenFactor between 0 and 1 over duration seconds of unscaled time, then stops.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float tweenFactor;
    /// <summary>Set by the scene: told callWhenFinished when the tween ends.</summary>
    public GameObject eventReceiver;
    public string callWhenFinished;
    bool forward = true;

    public void Play(bool forward)
    {
        this.forward = forward;
        enabled = true;
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    public void ResetToBeginning()
    {
        tweenFactor = forward ? 0f : 1f;
        OnUpdate(tweenFactor);
    }

    /// <summary>
    /// The tween here runs once and linearly from the current factor, while NGUI's tweener also
    /// applies its animation curve, start delay and loop or ping-pong style.
    /// </summary>
    void Update()
    {
        float step = duration > 0f ? Time.unscaledDeltaTime / duration : 1f;
        tweenFactor = Mathf.Clamp(tweenFactor + (forward ? step : -step), 0f, 1f);
        OnUpdate(tweenFactor);
        if (tweenFactor == (forward ? 1f : 0f))
        {
            enabled = false;
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>Applies the tween at factor (0 = from, 1 = to).</summary>
    protected abstract void OnUpdate(float factor);
}

public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;

    protected override void OnUpdate(float f)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null)
            w.color = new Color(from.r + (to.r - from.r) * f, from.g + (to.g - from.g) * f,
                                from.b + (to.b - from.b) * f, from.a + (to.a - from.a) * f);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void OnUpdate(float f) { transform.localPosition = from + (to - from) * f; }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void OnUpdate(float f) { transform.localScale = from + (to - from) * f; }
}

public class UIButton : MonoBehaviour
{
    /// <summary>
    /// This is a plain field here, and changing it changes nothing, whereas NGUI's isEnabled turns
    /// the button's collider and state on or off.
    /// </summary>
    public bool isEnabled = true;
    public GameObject tweenTarget;
    public Color defaultColor = Color.white, pressed = Color.white, disabledColor = Color.white;
    public float duration = 0.2f;
}

public class UIButtonScale : MonoBehaviour { }

public class UIScrollView : MonoBehaviour { }

public class UIPanel : MonoBehaviour
{
    public Vector4 finalClipRegion;
}

public class UIAnchor : MonoBehaviour
{
    public Vector2 relativeOffset;
}

/// <summary>Lays its active children out in a row, cellWidth apart.</summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public bool repositionNow;

    /// <summary>
    /// Active children are placed in one row along x only, while NGUI's grid also offers vertical
    /// arrangement, items per line, cell height and sorting.
    /// </summary>
    public void Reposition()
    {
        int n = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf)
                child.localPosition = new Vector3(n++ * cellWidth, 0f, 0f);
        }
    }

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }
}

/// <summary>Springs its object's localPosition to target, in unscaled time.</summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        float t = 1f - (float)System.Math.Exp(-strength * Time.unscaledDeltaTime);
        Vector3 p = transform.localPosition;
        p = p + (target - p) * t;
        Vector3 d = target - p;
        if (d.x * d.x + d.y * d.y + d.z * d.z < 0.0001f)
        {
            p = target;
            enabled = false;
        }
        transform.localPosition = p;
    }
}

public static class NGUITools
{
    /// <summary>
    /// No layer or rotation is set on the child here, while NGUI's AddChild also gives it the
    /// parent's layer and an identity rotation.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        return go;
    }
}

/// <summary>Puts the localized text for key on the UILabel beside it.</summary>
public class UILocalize : MonoBehaviour
{
    public string key;

    void OnEnable() { Localize(); }
    void Start() { Localize(); }

    void Localize()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null && !string.IsNullOrEmpty(key)) label.text = Localization.Get(key);
    }
}

/// <summary>
/// The strings of Resources/Localization (CSV: KEY,English,Portuguese,...) in the language saved
/// under PlayerPrefs "Language" (English by default). A missing key answers the key itself.
/// </summary>
public static class Localization
{
    static string[] languages;
    static Dictionary<string, string[]> table;
    static string language;
    static int column;

    public static string Get(string key)
    {
        if (table == null) Load();
        string lang = PlayerPrefs.GetString("Language", "English");
        if (lang != language)
        {
            language = lang;
            column = System.Array.IndexOf(languages, lang);
        }
        string[] row;
        if (!table.TryGetValue(key, out row)) return key;
        string s = column > 0 && column < row.Length ? row[column] : "";
        if (s == "" && row.Length > 1) s = row[1];
        return s == "" ? key : s;
    }

    static void Load()
    {
        TextAsset asset = Resources.Load("Localization") as TextAsset;
        List<string[]> rows = ParseCsv(asset == null ? "" : asset.text);
        languages = rows.Count > 0 ? rows[0] : new string[0];
        table = new Dictionary<string, string[]>();
        for (int i = 1; i < rows.Count; i++)
            if (rows[i][0] != "") table[rows[i][0]] = rows[i];
    }

    // Fields may be double-quoted (commas and line breaks inside, "" for a quote); a written \n is a newline.
    static List<string[]> ParseCsv(string text)
    {
        List<string[]> rows = new List<string[]>();
        List<string> fields = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i <= text.Length; i++)
        {
            char c = i < text.Length ? text[i] : '\n';
            if (quoted)
            {
                if (c != '"') field.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                else quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == ',' || c == '\n')
            {
                fields.Add(field.ToString().Replace("\\n", "\n"));
                field.Clear();
                if (c == '\n')
                {
                    if (fields.Count > 1 || fields[0] != "") rows.Add(fields.ToArray());
                    fields.Clear();
                }
            }
            else if (c != '\r') field.Append(c);
        }
        return rows;
    }
}
