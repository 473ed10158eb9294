// Stand-in for a screenshot plugin (ScreenCapture, CaptureMethod): GetScreenshot hands back a blank texture the size of the screen, since nothing is drawn here.
using UnityEngine;

public enum CaptureMethod
{
	AppCapture_Asynch,
	AppCapture_Synch,
	ReadPixels_Asynch,
	ReadPixels_Synch,
	RenderToTex_Asynch,
	RenderToTex_Synch
}

public class ScreenCapture : MonoBehaviour
{
	public Texture2D GetScreenshot(CaptureMethod method)
	{
		Debug.Log("[ScreenCapture] screenshot (" + method + ")");
		return new Texture2D(Screen.width, Screen.height);
	}
}
