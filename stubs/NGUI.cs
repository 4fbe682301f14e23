// Stand-in for NGUI (UIWidget, UIPanel, UISprite, UILabel, UIFont, UIAnchor, UICamera, Localization...), written from the calls in src/.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public Transform cachedTransform { get { return transform; } }
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
}

public class UISprite : UIWidget { }

public class UIFilledSprite : UISprite
{
	public float fillAmount = 1f;
}

public class UILabel : UIWidget
{
	public string text = "";
	public UIFont font;
	public int lineWidth;
	public int maxLineCount;
	public bool supportEncoding = true;
	public UIFont.SymbolStyle symbolStyle = UIFont.SymbolStyle.Uncolored;
}

// Every character advances charWidth times the font size; a label scaled to the font's pixel size
// thus wraps lineWidth / scale local units at lineWidth pixels.
public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None, Uncolored }
	public float charWidth = 0.5f;

	// Greedy wrap on spaces at maxWidth (0: no limit); words longer than a line are cut; at most maxLineCount lines (0: any).
	public string WrapText(string text, float maxWidth, int maxLineCount, bool encoding, SymbolStyle symbolStyle)
	{
		int n = maxWidth > 0 ? Math.Max(1, (int)(maxWidth / charWidth)) : int.MaxValue;
		var lines = new List<string>();
		foreach (string para in (text ?? "").Split('\n'))
		{
			string line = "";
			foreach (string w0 in para.TrimEnd('\r').Split(' '))
			{
				string w = w0, cand = line.Length == 0 ? w : line + " " + w;
				if (cand.Length <= n) { line = cand; continue; }
				if (line.Length > 0) lines.Add(line);
				for (; w.Length > n; w = w.Substring(n)) lines.Add(w.Substring(0, n));
				line = w;
			}
			lines.Add(line);
		}
		if (maxLineCount > 0 && lines.Count > maxLineCount) lines.RemoveRange(maxLineCount, lines.Count - maxLineCount);
		return string.Join("\n", lines);
	}
}

public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset;
}

public class UICheckbox : MonoBehaviour { }

public class UICamera : MonoBehaviour
{
	public static GameObject selectedObject;
	public static GameObject hoveredObject;
	public bool useMouse = true;
	public bool useController = true;
}

// One instance, kept through scene loads; a later copy removes itself. Starts in the stored
// PlayerPrefs "Language" (else startingLanguage).
public class Localization : MonoBehaviour
{
	static Localization mInst;
	public static Localization instance { get { return mInst; } }
	public string startingLanguage = "English";
	public TextAsset[] languages;
	string mLanguage;
	Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	void Awake()
	{
		if (mInst != null && mInst != this) { Destroy(gameObject); return; }
		mInst = this;
		DontDestroyOnLoad(gameObject);
		currentLanguage = PlayerPrefs.GetString("Language", startingLanguage);
	}

	void OnDestroy() { if (mInst == this) mInst = null; }

	// Loads the language asset of that name ("key = value" lines) and relocalizes the UILocalize of active objects; an unknown name changes nothing.
	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			if (value == mLanguage || languages == null) return;
			TextAsset asset = Array.Find(languages, a => a != null && a.name == value);
			if (asset == null) return;
			mDictionary.Clear();
			foreach (string line in asset.text.Split('\n'))
			{
				int i = line.IndexOf('=');
				if (i > 0) mDictionary[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim().Replace("\\n", "\n");
			}
			mLanguage = value;
			foreach (UILocalize l in FindObjectsOfType(typeof(UILocalize))) l.OnLocalize(this);
		}
	}

	public string Get(string key)
	{
		string v;
		return key != null && mDictionary.TryGetValue(key, out v) ? v : key;
	}
}

// Puts the current language's text for key (or, with no key, for the label's own text) into its UILabel.
public class UILocalize : MonoBehaviour
{
	public string key;

	void Start() { Localize(); }
	internal void OnLocalize(Localization loc) { Localize(); }

	public void Localize()
	{
		Localization loc = Localization.instance;
		UILabel label = GetComponent<UILabel>();
		if (loc == null || label == null) return;
		if (string.IsNullOrEmpty(key)) key = label.text;
		if (!string.IsNullOrEmpty(key)) label.text = loc.Get(key);
	}
}
