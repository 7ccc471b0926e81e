/*
 * The start: does the host's part for the game's scripts on the engine stand-in. It launches the
 * Android side, loads the build's first scene (PreloadScene), runs frames and takes typed commands
 * from standard input, one a line:
 *   click PATH              a tap on the button at PATH (an active object, "Canvas/PlayButton")
 *   drag PATH x1 y1 x2 y2   press, drag and release through the object's drag handlers
 *   swipe PATH dx           drag a scroll view sideways and let go
 *   touch x y               a finger on the screen
 *   stroke x1 y1 x2 y2      a finger drawn from one point to another
 *   key escape              the back key
 *   wait SECONDS            frames run
 *   show PATH               the object's state
 *   prefs                   the saved PlayerPrefs
 * The program ends at the end of input or when the game quits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using com.unity3d.player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	const int Steps = 6;

	public static void Boot ()
	{
		Host.Reset ();
		Scenes.Register ();
		UnityPlayer.Launch ();
		Host.Start ("PreloadScene");
	}

	public static int Main (string[] args)
	{
		Boot ();
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine ()) != null)
		{
			line = line.Trim ();
			if (line.Length == 0 || line.StartsWith ("#"))
				continue;
			Host.Print ("> " + line);
			try
			{
				Run (line);
			}
			catch (Exception e)
			{
				Host.Print ("? " + e.Message);
			}
		}
		return 0;
	}

	public static void Run (string command)
	{
		string[] w = command.Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		Vector2 middle = new Vector2 (Screen.width / 2f, Screen.height / 2f);
		switch (w [0])
		{
		case "click":
			Click (Target (w [1]));
			break;
		case "drag":
			Drag (Target (w [1]), Point (w, 2), Point (w, 4));
			break;
		case "swipe":
			Drag (Target (w [1]), middle, middle + new Vector2 (Number (w [2]), 0));
			break;
		case "touch":
			Stroke (Point (w, 1), Point (w, 1));
			break;
		case "stroke":
			Stroke (Point (w, 1), Point (w, 3));
			break;
		case "key":
			Input.PressKey ((KeyCode)Enum.Parse (typeof(KeyCode), w [1], true));
			Host.Frame ();
			break;
		case "wait":
			Host.Run (Number (w [1]));
			break;
		case "show":
			Host.Print (Show (w [1]));
			break;
		case "prefs":
			foreach (KeyValuePair<string, object> pref in PlayerPrefs.All ())
				Host.Print (pref.Key + " = " + pref.Value);
			break;
		default:
			Host.Print ("? unknown command " + w [0] + ": click, drag, swipe, touch, stroke, key, wait, show, prefs");
			break;
		}
	}

	static float Number (string word)
	{
		return float.Parse (word, CultureInfo.InvariantCulture);
	}

	static Vector2 Point (string[] words, int first)
	{
		return new Vector2 (Number (words [first]), Number (words [first + 1]));
	}

	static GameObject Target (string path)
	{
		GameObject target = GameObject.Find (path);
		if (target == null)
			throw new ArgumentException ("no active object " + path);
		return target;
	}

	static void Send<T> (GameObject target, PointerEventData data, Action<T, PointerEventData> call) where T : IEventSystemHandler
	{
		Host.Run (() => ExecuteEvents.Execute<T> (target, data, (handler, d) => call (handler, (PointerEventData)d)));
	}

	static EventSystem Events ()
	{
		GameObject events = GameObject.Find ("EventSystem");
		return events == null ? null : events.GetComponent<EventSystem> ();
	}

	public static void Click (GameObject target)
	{
		if (Events () != null)
			Events ().SetSelectedGameObject (target);
		if (target.GetComponent<Button> () == null)
			Host.Print ("? " + target.name + " is not a button");
		Send<IPointerClickHandler> (target, new PointerEventData (Events ()), (h, d) => h.OnPointerClick (d));
		Host.Frame ();
	}

	public static void Drag (GameObject target, Vector2 from, Vector2 to)
	{
		PointerEventData data = new PointerEventData (Events ()) { position = from, pressPosition = from };
		Input.Pointer (from, TouchPhase.Began);
		Send<IPointerDownHandler> (target, data, (h, d) => h.OnPointerDown (d));
		Host.Frame ();
		for (int i = 1; i <= Steps; i++)
		{
			Vector2 point = from + (to - from) * ((float)i / Steps);
			data.delta = point - data.position;
			data.position = point;
			Input.Pointer (point, TouchPhase.Moved);
			if (i == 1)
				Send<IBeginDragHandler> (target, data, (h, d) => h.OnBeginDrag (d));
			Send<IDragHandler> (target, data, (h, d) => h.OnDrag (d));
			Host.Frame ();
		}
		Input.Pointer (to, TouchPhase.Ended);
		Send<IEndDragHandler> (target, data, (h, d) => h.OnEndDrag (d));
		Host.Frame ();
		Host.Frame ();
	}

	// A finger on the screen, not on a button: the event system's selection is let go.
	public static void Stroke (Vector2 from, Vector2 to)
	{
		if (Events () != null)
			Events ().SetSelectedGameObject (null);
		Input.Pointer (from, TouchPhase.Began);
		Host.Frame ();
		for (int i = 1; i <= Steps && from != to; i++)
		{
			Input.Pointer (from + (to - from) * ((float)i / Steps), TouchPhase.Moved);
			Host.Frame ();
		}
		Input.Pointer (to, TouchPhase.Ended);
		Host.Frame ();
		Host.Frame ();
	}

	// Art is named by its path; a painted texture has no name.
	static string Name (Texture texture)
	{
		return texture.name != "" ? texture.name : "painted " + texture.width + "x" + texture.height;
	}

	public static string Show (string path)
	{
		GameObject go = GameObject.Find (path) ?? Host.Find (path);
		if (go == null)
			return "? no object " + path;
		List<string> state = new List<string> { go.name, go.activeInHierarchy ? "active" : go.activeSelf ? "hidden by a parent" : "inactive" };
		state.Add ("position " + go.GetComponent<RectTransform> ().anchoredPosition);
		if (go.GetComponent<Text> () != null)
			state.Add ("text \"" + go.GetComponent<Text> ().text + "\"" + (go.GetComponent<Text> ().enabled ? "" : " (disabled)"));
		if (go.GetComponent<Image> () != null && go.GetComponent<Image> ().sprite != null)
			state.Add ("sprite " + Name (go.GetComponent<Image> ().sprite.texture) + (go.GetComponent<Image> ().enabled ? "" : " (disabled)"));
		if (go.GetComponent<RawImage> () != null && go.GetComponent<RawImage> ().texture != null)
			state.Add ("texture " + Name (go.GetComponent<RawImage> ().texture));
		if (go.GetComponent<Button> () != null && !go.GetComponent<Button> ().interactable)
			state.Add ("not interactable");
		if (go.GetComponent<Scrollbar> () != null)
			state.Add ("value " + go.GetComponent<Scrollbar> ().value.ToString ("0.00", CultureInfo.InvariantCulture));
		if (go.GetComponent<Animator> () != null)
			state.Add ("animator " + (go.GetComponent<Animator> ().GetBool ("IsOpen") ? "open " : "") + go.GetComponent<Animator> ().currentState);
		if (go.GetComponent<ButtonsScript> () != null && go.GetComponent<ButtonsScript> ().itemLockType != "")
			state.Add ((go.GetComponent<ButtonsScript> ().itemUnlocked ? "unlocked " : "locked ") + go.GetComponent<ButtonsScript> ().itemLockType);
		List<string> children = new List<string> ();
		foreach (Transform child in go.transform)
			children.Add (child.name + (child.gameObject.activeSelf ? "" : "(off)"));
		if (children.Count > 0)
			state.Add ("children " + string.Join (", ", children));
		return string.Join (" | ", state);
	}
}
