/*
 * Passes its text to UITooltip.ShowText when the tooltip shows, with literal backslash-n pairs
 * turned into line breaks, and passes null otherwise.
 */
using UnityEngine;

public class ToolTipText : MonoBehaviour {
	
	public string text;
	
	public void OnTooltip(bool show) {
		if ( show && text != string.Empty ) {
			UITooltip.ShowText(text.Replace("\\n", "\n"));
		} else {
			UITooltip.ShowText(null);
		}
	}
}
