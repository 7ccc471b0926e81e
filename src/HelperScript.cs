/*
 * Adds extension methods that wrap a string in Unity rich-text tags for colored, sized, bold or
 * italic log output. It also keeps a static reference to the scene's LogText component.
 */
using UnityEngine;
using UnityEngine.UI;

public static class StringLoggingExtensions
{
	public static string Colored(this string message, Colors color)
	{
		// The enum member's name becomes the tag's color value.
		return string.Format("<color={0}>{1}</color>", color.ToString(), message);
	}

	public static string Colored(this string message, string colorCode)
	{
		return string.Format("<color={0}>{1}</color>", colorCode, message);
	}

	public static string Sized(this string message, int size)
	{
		return string.Format("<size={0}>{1}</size>", size, message);
	}

	public static string Bold(this string message)
	{
		return string.Format("<b>{0}</b>", message);
	}

	public static string Italics(this string message)
	{
		return string.Format("<i>{0}</i>", message);
	}
}

public class HelperScript : MonoBehaviour {

	public static Text LogText;

	void Start () {
		// LogText needs an object named LogText with a Text component and stays null until this
		// Start runs.
		LogText = GameObject.Find ("LogText").GetComponent<Text> ();
	}
}
