using UnityEngine;
using System.Reflection;

public class LogBuildVersion : MonoBehaviour {

	void Start() {
	
		string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
		string[] splitVer = version.Split(new char[] { '.' });
		string iosver = splitVer[0] + "." + splitVer[1] + "." + splitVer[2];
		
		print ("Build version: " + iosver);
	}
	
}
