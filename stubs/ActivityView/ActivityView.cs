// Stand-in for the device's share sheet: it keeps and logs what it was given to share.
using UnityEngine;

public static class ActivityView
{
	public static string lastText, lastSubject;
	public static byte[] lastImage;

	public static void Share(string text, string subject, byte[] image, uint length, string url)
	{
		lastText = text;
		lastSubject = subject;
		lastImage = image;
		Debug.Log("Share sheet: " + subject + " / " + text + " (" + length + " bytes of image)");
	}
}
