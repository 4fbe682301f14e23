using UnityEngine;

[System.Serializable]
public class fog : MonoBehaviour {
	
	public GameObject fogObj;
	public tk2dSprite[] fogSubObjs;

	//called by the system
	public void  Start (){
		
	}
	
	//called by the system
	public void  Update (){
		
	}
	
	/// <summary>
	/// Sets every fog sprite's alpha to 0 and leaves its RGB as it was.
	/// </summary>
	public void  Show (){
		print("Show");
		foreach(tk2dSprite sprite in fogSubObjs)
		{
			Color col = sprite.color;
			col.a = 0;
			
			sprite.color = col;
		}
	}
	
	/// <summary>
	/// Sets every fog sprite's alpha to 1 and leaves its RGB as it was.
	/// </summary>
	public void  Hide (){
		print("Hide");
		foreach(tk2dSprite sprite in fogSubObjs)
		{
			Color col = sprite.color;
			col.a = 1;
			
			sprite.color = col;
		}
	}
	
	//called by the system
	public void  Main (){
		
	}
}
