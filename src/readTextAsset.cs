/*
 * Reads room coordinates from a file of x/y lines into the rooms array and writes them back out
 * one per line, with helpers to create or delete the output folder and file. Read uses the
 * txtMatrices folder and the name of the all asset, while Write uses the Matrices folder and the
 * name of writeTextAsset, so Write needs rooms filled first.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class room{
	public float x;
	public float y;
}

[System.Serializable]
public class readTextAsset : MonoBehaviour {
	
	//a reference to the path to get the file we need to parse
	public TextAsset all;
	//the textAsset we want to write
	public TextAsset writeTextAsset;
	public room[] rooms;
	
	//called by the system
	public void  Start (){
		
	}
	
	public void  Read (){
		StreamReader SR = new StreamReader(Application.dataPath + "/txtMatrices/" + all.name + ".txt");
		string SRString = SR.ReadToEnd();
		SR.Close();
		string[] lines = SRString.Split(new char[] {'\n'});
		
		rooms = new room[lines.Length];
		for(int i = 0; i < lines.Length; i++)
		{
			// Each line is split at the slash, so "3/4" gives x 3 and y 4.
			string[] data = lines[i].Split(new char[] {'/'});
			rooms[i] = new room();
			rooms[i].x = float.Parse(data[0]);
			rooms[i].y = float.Parse(data[1]);
			
			print("room" + i + " : x" + data[0] + " y" + data[1]);
		}
		
	}
	
	public void  Write (){
		StreamWriter SW = new StreamWriter(Application.dataPath + "/Matrices/" + writeTextAsset.name + ".txt");
		
		foreach(room r in rooms)
			SW.WriteLine(r.x + "/" + r.y);
		SW.Close();
	}
	
	public void  CreateDirectory (){
		if(!Directory.Exists(Application.dataPath + "/Matrices")) Directory.CreateDirectory(Application.dataPath + "/Matrices");
	}
	
	public void  DeleteDirectory (){
		if(!Directory.Exists(Application.dataPath + "/Matrices")) return;
		// The recursive delete removes the folder along with every file in it.
		Directory.Delete(Application.dataPath + "/Matrices", true);
	}
	
	public void  Delete (){
		File.Delete(Application.dataPath + "/Matrices/" + writeTextAsset.name + ".txt");
	}
	
	//called by the system
	public void  Main (){
		
	}
}
