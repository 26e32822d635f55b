/*
 * Maps named buttons to lists of key codes, and named axes to pairs of those buttons, in static
 * dictionaries behind a singleton. A button query is true when any of its keys matches, in the
 * manner of Unity's Input. Each GetAxis call eases an axis between -1 and 1 from its two buttons.
 * Bindings are saved to PlayerPrefs as one string, and LoadKeyMap replaces only the buttons that
 * string holds, so buttons registered earlier by DefaultButtons keep their keys when they were not
 * saved.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class RBInput
{
	private bool _isLoaded;
	
	public class Axis
	{
		public string name;
		public string positiveButton; // the button to read when positive
		public string negativeButton; // the button to red when negative
		/// <summary>
		/// Smoothed output kept between calls and changed only inside GetAxis.
		/// </summary>
		public float value;
		public bool inputDown;
		/// <summary>
		/// Lerp rate per second: each GetAxis call moves value by smooth × deltaTime of the
		/// remaining gap.
		/// </summary>
		public float smooth = 5;
		public bool autoCenter = true; // return to center after button release
	}
	
	private RBInput()
	{
		
	}
	private static readonly RBInput instance = new RBInput();
	
	/// <summary>
	/// Static, so every caller shares one set of bindings; the instance itself holds only the
	/// loaded flag.
	/// </summary>
	private static Dictionary<string, List<KeyCode>> buttonMap = new Dictionary<string, List<KeyCode>>();
	private static Dictionary<string, Axis> axisMap = new Dictionary<string, Axis>();
	
	public static RBInput Instance
	{
	    get
	    {
	        return instance;
	    }
	}
	
	public static bool isLoaded
	{
		get
		{
			return instance._isLoaded;
		}
	}
	
	public static void DefaultButtons()
	{
		AddButton("Move", KeyCode.Mouse0);
		AddButton("Rotate Camera", KeyCode.Mouse1);
		AddButton("Game Help", KeyCode.F1);
		
		AddButton("Stop", KeyCode.X);
		AddButton("Target Nearest", KeyCode.Tab);
		// A button may list several keys; any one of them triggers it.
		AddButton("Select", KeyCode.Return, KeyCode.E);
			AddButton("Cancel", KeyCode.Escape);
		AddButton("Build", KeyCode.B);
		
		AddButton("Down", KeyCode.S, KeyCode.DownArrow);
		AddButton("Up", KeyCode.W, KeyCode.UpArrow);
		AddButton("Left", KeyCode.A, KeyCode.LeftArrow);
		AddButton("Right", KeyCode.D, KeyCode.RightArrow);
		
		AddButton("Weapon Unarmed", KeyCode.Alpha1);
		AddButton("Weapon Melee", KeyCode.Alpha2);
		AddButton("Weapon Ranged", KeyCode.Alpha3);
		
		AddButton("Map Zoom In", KeyCode.LeftBracket);
		AddButton("Map Zoom Out", KeyCode.RightBracket);
		AddButton("Screenshot", KeyCode.F12, KeyCode.SysReq);
		
		AddButton("Powder Keg", KeyCode.V);
		AddButton("Call for Help", KeyCode.H);
		
		// Axes refer to buttons by name, so remapping Down or Up also changes Vert.
		AddAxis("Vert", "Down", "Up");
		AddAxis("Horz", "Left", "Right");
	}
	
	public static void RemoveAllButtons()
	{
		buttonMap.Clear();
	}
	
	public static void RemapButtonSlot(string button, int slot, KeyCode key)
	{
		if(!buttonMap.ContainsKey(button))
		{
			return;
		}

		// A slot past the end appends instead, e.g. slot 5 on a one-key button becomes slot 1.
		if(buttonMap[button].Count > slot)
		{
			buttonMap[button][slot] = key;
		}
		else
		{
			buttonMap[button].Add(key);
		}
	}
	
	public static void RemapButtons(string button, params KeyCode[] keys)
	{
		if(buttonMap.ContainsKey(button))
		{
			buttonMap.Remove(button);
		}
		List<KeyCode> keyList = new List<KeyCode>(keys);
		buttonMap.Add(button, keyList);
	}
	
	// add key to button
	public static void AddButton(string button, params KeyCode[] keys)
	{
		List<KeyCode> keysToAdd = new List<KeyCode>(keys);
		
		if(buttonMap.ContainsKey(button))
		{
			foreach(KeyCode key in keysToAdd)
			{
				// Keys already bound are skipped here, but a new button stores the given list as
				// is, duplicates included.
				if(buttonMap[button].Contains(key) == false)
				{
					buttonMap[button].Add(key);
				}
			}
		}
		else
		{
			buttonMap.Add(button, keysToAdd);
		}
	}
	
	// remove key from button
	public static void RemoveButton(string button, params KeyCode[] keys)
	{
		if(buttonMap.ContainsKey(button))
		{
			// With no keys given the whole button goes; otherwise only the listed keys, which can
			// leave an empty entry.
			if(keys.Length == 0)
			{
				buttonMap.Remove(button);
			}
			else
			{
				foreach(KeyCode key in keys)
				{
					if(buttonMap[button].Contains(key) == true)
					{
						buttonMap[button].Remove(key);
					}
				}
			}
		}
	}
	
	// check for any key down related to button
	public static bool GetButton(string button)
	{
		if(buttonMap.ContainsKey(button))
		{
			foreach(KeyCode key in buttonMap[button])
			{
				if(Input.GetKey(key))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	// check for any key down pressed this frame
	public static bool GetButtonDown(string button)
	{
		if(buttonMap.ContainsKey(button))
		{
			foreach(KeyCode key in buttonMap[button])
			{
				if(Input.GetKeyDown(key))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	public static bool GetButtonUp(string button)
	{
		if(buttonMap.ContainsKey(button))
		{
			foreach(KeyCode key in buttonMap[button])
			{
				if(Input.GetKeyUp(key))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	public static string[] GetButtonsArray()
	{
		string[] array = new string[buttonMap.Keys.Count];
		int index = 0;
		
		foreach(string key in buttonMap.Keys)
		{
			array[index++] = key;
		}
		
		return array;
	}
	
	public static KeyCode[] GetButtonKeyCodes(string button)
	{
		if(buttonMap.ContainsKey(button))
		{
			return buttonMap[button].ToArray();
		}
		
		// An unknown button gives a one-element array holding default(KeyCode), which is
		// KeyCode.None.
		return new KeyCode[1];
	}
	
	public static void SaveKeyMap()
	{
		// format: $button:$key1|$key2,
		// button names can't have : or , in name
		
		string mapString = string.Empty;
		int index1 = 0;
		
		foreach(string key in buttonMap.Keys)
		{
			// Keyless buttons are not written, so after a reload they keep whatever bindings they
			// had before loading.
			if(buttonMap[key].Count == 0)
			{
				continue;
			}
			
			if(index1++ > 0)
			{
				mapString += ",";
			}
			
			mapString += key + ":";
			
			int index2 = 0;
			
			foreach(KeyCode keyCode in buttonMap[key])
			{
				if(index2++ > 0)
				{
					mapString += "|";
				}
				
				// An enum's GetHashCode yields its underlying integer, so this writes the key's
				// numeric code.
				mapString += keyCode.GetHashCode().ToString();
			}
		}
		
		PlayerPrefs.SetString("KeyMap", mapString);
		PlayerPrefs.Save();
	}
	
	public static void LoadKeyMap()
	{
		string mapString = PlayerPrefs.GetString("KeyMap");
		
		// With nothing saved the map is left untouched and isLoaded stays false.
		if(mapString == string.Empty)
		{
			return;
		}
		
		
		
		string[] buttonKeys = mapString.Split(",".ToCharArray());

		// The first pass removes every saved button already present, so the second pass can Add
		// them without a duplicate-key error.
		foreach(string buttonKey in buttonKeys)
		{
			string[] buttonKeyValue = buttonKey.Split(":".ToCharArray());

			// remove this button from the map first
			if(buttonMap.ContainsKey(buttonKeyValue[0]) && buttonKeyValue[1].Length > 0)
			{
				buttonMap.Remove(buttonKeyValue[0]);
			}
		}
		
		foreach(string buttonKey in buttonKeys)
		{
			string[] buttonKeyValue = buttonKey.Split(":".ToCharArray());

			if(buttonKeyValue == null || buttonKeyValue.Length < 2 ||
				buttonKeyValue[1] == string.Empty)
			{
				continue;
			}
			
			List<KeyCode> keyCodeList = new List<KeyCode>();
			string[] keys = buttonKeyValue[1].Split("|".ToCharArray());
			
			foreach(string keyString in keys)
			{
				// Each number is cast straight back to KeyCode, reversing SaveKeyMap; text that is
				// not a number makes int.Parse throw.
				int keyInt = int.Parse(keyString);
				
				keyCodeList.Add((KeyCode)keyInt);
			}
			
			buttonMap.Add(buttonKeyValue[0], keyCodeList);
		}
		
		instance._isLoaded = true;
	}
	
	public static string FindButton(KeyCode findKey)
	{
		// Returns the first button holding the key, in dictionary order, or an empty string if
		// none does.
		foreach(string button in buttonMap.Keys)
		{
			foreach(KeyCode key in buttonMap[button])
			{
				if(key == findKey)
				{
					return button;
				}
			}
		}
		
		return string.Empty;
	}
	
	public static string GetButtonText(string button)
	{
		KeyCode[] keys = GetButtonKeyCodes(button);
		
		// Only the first bound key is shown: "Alpha1" shows as "1" and "Mouse0" as "Mouse left
		// click". A button left with no keys shows as "None", as an unknown one does.
		string text = keys.Length > 0 ? keys[0].ToString() : KeyCode.None.ToString();
		text = text.Replace("Alpha", string.Empty);
		
		text = text.Replace("Mouse0", "Mouse left click");
		text = text.Replace("Mouse1", "Mouse right click");
		text = text.Replace("Mouse2", "Mouse middle click");
		
		return text;
	}
	
	public static void AddAxis(string axisName, string negativeButton, string positiveButton)
	{
		Axis axis = new Axis(); 
		
		axis.name = axisName;
		axis.positiveButton = positiveButton;
		axis.negativeButton = negativeButton;
		
		// Adding an axis again replaces it, resetting value, smooth and autoCenter to their
		// defaults.
		if(axisMap.ContainsKey(axisName))
		{
			RemoveAxis(axisName);
		}
		
		axisMap.Add(axisName, axis);
	}
	
	public static void ModifyAxis(string axisName, float smooth, bool autoCenter)
	{
		if(!axisMap.ContainsKey(axisName))
		{
			return;
		}
		
		Axis axis = axisMap[axisName];

		axis.smooth = smooth;
		axis.autoCenter = autoCenter;
	}
	
	public static void RemoveAxis(string axisName)
	{
		if(axisMap.ContainsKey(axisName))
		{
			axisMap.Remove(axisName);
		}
	}
		
	public static float GetAxis(string axisName)
	{
		if(!axisMap.ContainsKey(axisName))
		{
			return 0.0f;
		}
		
		Axis axis = axisMap[axisName];
		
		if(axis == null)
		{
			return 0.0f;
		}
		
		float neg = GetButton(axis.negativeButton) ? -1.0f : 0.0f;
		float pos = GetButton(axis.positiveButton) ? 1.0f : 0.0f;

		if(pos == 1.0f || neg < 0.0f)
		{
			axis.inputDown = true;
		}
		else
		{
			axis.inputDown = false;
		}

		// Holding both buttons eases toward 0; holding neither eases toward 0 only with
		// autoCenter, otherwise the value stays where it was.
		if(pos == 1.0f && neg == 0.0f)
		{
			// At smooth 5 and 60 fps t is about 0.083, so from 0 the value reaches about 0.083
			// after one frame and 0.16 after two.
			axis.value = Mathf.Lerp(axis.value, 1.0f, axis.smooth * Time.deltaTime);
		}
		else if(neg == -1.0f && pos == 0.0f)
		{
			axis.value = Mathf.Lerp(axis.value, -1.0f, axis.smooth * Time.deltaTime);
		}
		else if(pos == 1.0f && neg < 0.0f)
		{
			axis.value = Mathf.Lerp(axis.value, 0.0f, axis.smooth * Time.deltaTime);
		}
		else if(pos == 0.0f && neg == 0.0f && axis.autoCenter == true)
		{
			axis.value = Mathf.Lerp(axis.value, 0.0f, axis.smooth * Time.deltaTime);
		}

		axis.value = Mathf.Clamp(axis.value, -1.0f, 1.0f);
		
		return axis.value;
	}
	
	/// <summary>
	/// Returns the live Axis object, so changes made to it affect later GetAxis calls.
	/// </summary>
	public static Axis ReadAxis(string axisName)
	{
		if(!axisMap.ContainsKey(axisName))
		{
			return null;
		}
		
		return axisMap[axisName];
	}
}
