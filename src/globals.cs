using UnityEngine;

public class Globals
{
	// Pulled from Info.plist, can't rename here :/
	public static int saveVersion = 7; // <- And here. :/
	public static string AppleBundleID_Lite = "APPLE_APP_ID_LITE";
	public static string AppleBundleID_Full = "APPLE_APP_ID_FULL";
	public static string AppleBundleID_WW2 = "APPLE_APP_ID_WW2";
	
	// Store Settings
	public static bool isAmazonBuild { get { return false; } }
	public static bool isNookBuild { get { return false; } }
	public static bool isChromeBuild { get { return false; } }
	public static bool isRetailBuild { get { return true; } }
	public static bool isBFGBuild { get { return true; } }
	public static bool isFullGameUnlocked { get { return false; } }
	public static bool isLimitedBuild { get { return false; } }
	/// <summary>
	/// The retail PC build keeps progress in SaveData's encrypted file and settings in its config file.
	/// </summary>
	public static bool isLORVOZABuild { get { return true; } }
	/// <summary>
	/// This is derived only from the Amazon and Nook flags, so it reads true even while the retail
	/// flag is also true.
	/// </summary>
	public static bool isGoogleBuild { get { return !isAmazonBuild && !isNookBuild; } }
}
