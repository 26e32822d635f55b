/*
 * Keeps a label in step with its UISlider. On every change it shows prefix, a value and suffix.
 * The value is either a customValues entry picked by slider position, or minValue + range ×
 * slider.value, clamped to maxValue and formatted with numberFormat.
 */
using UnityEngine;

[RequireComponent (typeof(UISlider))]
public class UISliderLabel : MonoBehaviour {
    public UILabel label;
    public string numberFormat = "N0";	// N0 => number with no decimals
    
    public float maxValue = 100f;
	public string prefix;
	public string suffix;
		
	public float minValue = 0f;
	public float range = 100f;
	
	public string[] customValues; // a list of values to stand in for the integer range indexes
    
    private UISlider slider;

    void Awake()
    {
		if(label == null)
			label = GetComponentInChildren<UILabel>();
        
	
		slider = GetComponent<UISlider>();

        EventDelegate.Add(slider.onChange, OnChange);
    }
	
	public void OnChange() {
		if ( label == null ) {
			Debug.LogError("Label or slider was null, aborting update.");
			return;
		}
		
		if(customValues.Length > 0) {
			// With four custom values, a slider at 0.5 gives index floor(3 × 0.5) = 1; only 1.0
			// reaches the last entry.
			label.text = prefix + customValues[(int)Mathf.Floor((customValues.Length-1) * slider.value)] + suffix;
		} else {
			// E.g. minValue 0, range 100 and slider 0.25 show 25 with the default N0 format.
			float value = Mathf.Clamp( minValue + range * slider.value, minValue, maxValue );
			label.text = prefix + value.ToString(numberFormat) + suffix;
		}
	}
}
