/*
 * Holds one note string, editable in the Inspector; no behavior.
 */
using UnityEngine;

[System.Serializable]
public class note :MonoBehaviour
{

public string myNote; 

	public virtual void Main()
	{
	}
}
