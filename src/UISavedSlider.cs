/*
 * Saves a UISlider's value in PlayerPrefs under the slider object's name. Enabling loads it,
 * defaulting to 1, and remembers it for Reset; disabling saves it. Each slider change is forwarded
 * as a float to notifyObject through func.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
[AddComponentMenu("Game/UI/Saved Slider")]
public class UISavedSlider : MonoBehaviour {

	private UISlider slider;
	public GameObject notifyObject;
	public string func;
	private float originalValue = 1.0f;
	
	void Awake() {
		slider = this.GetComponent<UISlider>();
		EventDelegate.Add(slider.onChange, OnChange);
		// An empty func falls back to "OnChange", so notifyObject receives that message name.
		if ( func == string.Empty ) func = "OnChange";
	}
	
	void OnChange() {
		if ( notifyObject != null && func != string.Empty ) {
			notifyObject.SendMessage( func, slider.value );
		}
	}
	
	void OnDisable() {		
		/* Update player prefs */
		PlayerPrefs.SetFloat(slider.name, slider.value); 
	}
	
	void OnEnable()	{
		if ( PlayerPrefs.HasKey(slider.name) ) {
			// Clamping brings a stored value outside the slider's range back into it, e.g. 1.3
			// becomes 1.
			slider.value = Mathf.Clamp(PlayerPrefs.GetFloat(slider.name), 0, 1);
		} else {
			slider.value = 1.0f;
		}
		originalValue = slider.value;
	}
	
	void SetValue( float val ) {
		slider.value = val;
	}

	void Reset()
	{
		// The editor also calls Reset when the component is added, before Awake sets slider.
		if ( slider != null ) {
			slider.value = originalValue;
		}
	}
}
