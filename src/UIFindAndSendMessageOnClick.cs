/*
 * On click, finds a scene object by objectName and sends it message, adding parm as a string
 * argument when parm is non-empty.
 */
using UnityEngine;

public class UIFindAndSendMessageOnClick : MonoBehaviour {

	public string objectName;
	public string message;
	public string parm;
	
	void OnClick()
	{
		if ( objectName != string.Empty )
		{
			GameObject obj = GameObject.Find (objectName);
			if ( obj != null )
			{
				if ( parm == string.Empty ) {
					obj.SendMessage(message);
				} else {					
					obj.SendMessage(message, parm);
				}
			}
		}
	}
}
