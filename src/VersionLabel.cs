/*
 * Builds a major.minor.build string from the running assembly's version and stores it in the
 * static __versionText. It shows that string after prefixText on a UILabel on the same object, if
 * one is there.
 */
using UnityEngine;
using System.Reflection;

public class VersionLabel : MonoBehaviour {

    [SerializeField]
    private string prefixText = "Version: ";
	public static string __versionText;

    void Start()
    {
        string Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        string[] split = Version.Split(new char[] { '.' });
		__versionText = split[0] + "." + split[1] + "." + split[2];
        UILabel label = GetComponent<UILabel>();
		if (label)
		{
            label.text = prefixText + __versionText;
		}
    }
}
