using UnityEngine;

/// <summary>
/// A switch on the main camera for the game's logo on screenshots: MusicControl's F11 enables it when it
/// hides the interface and disables it when it shows the interface again. It draws nothing itself and is
/// disabled at the start.
/// </summary>
public class ScreenLogo : MonoBehaviour {
}
