// Stand-in for the NGUI widget library: the widgets, popup list, tweens, camera selection and
// localization that the scripts touch. Nothing is drawn; each keeps what the scripts set.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
}

public class UI2DSprite : UIWidget
{
	public Sprite sprite2D;
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback callback;

	public EventDelegate(Callback callback) { this.callback = callback; }

	public static void Add(List<EventDelegate> list, Callback callback) { list.Add(new EventDelegate(callback)); }

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in new List<EventDelegate>(list)) d.callback();
	}
}

public class UIPopupList : UIWidget
{
	/// <summary>The popup whose change is being reported, during its onChange callbacks.</summary>
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string selection;

	// Setting the value reports the change, as choosing an item does.
	public string value
	{
		get { return selection; }
		set
		{
			if (selection == value) return;
			selection = value;
			UIPopupList before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}
}

// A tween that only remembers which way it was last played.
public class UITweener : MonoBehaviour
{
	public int tweenGroup;
	public bool playedForward;

	public void Play(bool forward)
	{
		playedForward = forward;
		enabled = true;
	}

	// Nothing to rewind: the stand-in keeps no tween progress.
	public void Reset() { }
}

public static class UICamera
{
	static GameObject selected;

	// A new selection tells the object that loses it and the one that gains it.
	public static GameObject selectedObject
	{
		get { return selected; }
		set
		{
			if (selected == value) return;
			GameObject was = selected;
			selected = value;
			Notify(was, "OnSelect", false);
			Notify(value, "OnSelect", true);
		}
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}

public static class NGUITools
{
	public static bool GetActive(GameObject go) { return go && go.activeInHierarchy; }
}

public class Localization : MonoBehaviour
{
	public static Localization instance;

	public TextAsset[] languages;
	public string currentLanguage = string.Empty;

	void Awake() { instance = this; }
}
