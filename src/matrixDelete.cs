/*
 * In the editor only, and except for the object named Matrix, removes the destroyed object's name
 * from the dash-separated list in allMatrices.txt and rewrites the file.
 */
using UnityEngine;
using System.Collections;
using System.IO;

[System.Serializable]
[ExecuteInEditMode()]
public class matrixDelete : MonoBehaviour {
	// Call be the system (when used in the editor)
	public void OnDestroy()
	{
		// Return if the game starts
		if(Application.isPlaying) return;
		if(Application.isEditor)
		{
			// Return if this is the matrix root
			if(this.gameObject.name == "Matrix") return;

			RemoveFromMatrices();
			Debug.Log("matrix deleted from allMatrices");
		}
	}
	
	public void RemoveFromMatrices()
	{
		StreamReader SR = new StreamReader(Application.dataPath + "/txtMatrices/allMatrices.txt");
		string SRString = SR.ReadToEnd();
		string[] Rooms = SRString.Split(new char[] {'-'});
		
		UnityScript.Lang.Array newArray = new UnityScript.Lang.Array((IEnumerable)Rooms);
		// Text ending in a dash splits into an empty last entry, which is dropped here; the writer
		// puts the trailing dash back, so "A-B-" without B is written as "A-".
		newArray.Pop();
		
		for(var i = 0; i < newArray.length; i++)
		{
			if((newArray[i] as string) == gameObject.name)
			{
				newArray.RemoveAt(i);
				break;
			}
		}
		SR.Close();
		
		string[] AllData = (string[])newArray.ToBuiltin(typeof(string));
		
		StreamWriter SW = new StreamWriter(Application.dataPath + "/txtMatrices/allMatrices.txt");
		foreach(string str in AllData)
		{
			SW.Write(str + "-");
		}
		SW.Close();
	}
}
