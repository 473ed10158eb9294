// Stand-in for Internet Reachability Verifier (global namespace): reports the network as verified, since every service it guards here is a local stand-in.
using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour
{
	public enum Status
	{
		NetVerified
	}

	private static InternetReachabilityVerifier instance;

	static InternetReachabilityVerifier()
	{
		Engine.Resetting += () => instance = null;
	}

	/// <summary>The scene's verifier; made (and kept across scenes) on first use when the scene has none.</summary>
	public static InternetReachabilityVerifier Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<InternetReachabilityVerifier>();
				if (instance == null)
				{
					GameObject go = new GameObject("InternetReachabilityVerifier");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<InternetReachabilityVerifier>();
					Debug.Log("[InternetReachabilityVerifier] net verified");
				}
			}
			return instance;
		}
	}

	public Status status { get { return Status.NetVerified; } }
}
