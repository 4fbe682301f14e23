using UnityEngine;
using System.Collections;

//Gives the player a starting item once the player exists
[System.Serializable]
public class ig : MonoBehaviour {
	public GameObject player = null;

	public IEnumerator Start()
	{
		// Polls once per frame until an object tagged "Player" exists.
		yield return StartCoroutine(WaitForPlayer());

		yield return new WaitForSeconds(1);

		// SendMessage logs an error if no component on the player has AddToInventory.
		player.SendMessage("AddToInventory", "Glitcher");
	}

	public IEnumerator WaitForPlayer()
	{
		while(true)
		{			
			player = GameObject.FindGameObjectWithTag("Player");
			if(player) yield break;
			yield return null;
		}
	}
}
