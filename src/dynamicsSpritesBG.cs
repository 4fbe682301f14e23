/*
 * Spawns background clouds and ships as children of this object at a repeating interval. Awake
 * loads the prefabs from Resources into the arrays, replacing any inspector values, and adds 0.1–1
 * s of random jitter to the interval. Main starts one loop for each enabled kind. While the UI is
 * frozen or glitch mode is on, a loop skips spawning but keeps waiting.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class dynamicsSpritesBG : MonoBehaviour
{
	public bool spawnClouds;
	public GameObject[] clouds;
	public bool spawnShips;
	public GameObject[] ships;
	public float spawnTimeInSec=10f;
	
	public virtual void Awake () {
		this.spawnTimeInSec += Random.Range (0.1f, 1f);
		
		if (spawnClouds) {
			Object tmpPrefab1 = Resources.Load ("Prefabs/BG-Dynamics/Env00-cloud00");
			Object tmpPrefab2 = Resources.Load ("Prefabs/BG-Dynamics/Env00-cloud01");
			Object tmpPrefab3 = Resources.Load ("Prefabs/BG-Dynamics/Env00-cloud02");
			UnityScript.Lang.Array tmpListC = new UnityScript.Lang.Array (new object[]{tmpPrefab1, tmpPrefab2, tmpPrefab3});
			this.clouds = tmpListC.ToBuiltin (typeof(GameObject)) as GameObject[];
		}
		
		
		if (spawnShips) {
			Object tmpPrefab1 = Resources.Load ("Prefabs/BG-Dynamics/Env00-ship00");
			UnityScript.Lang.Array tmpListS = new UnityScript.Lang.Array (new object[]{tmpPrefab1});
			this.ships = tmpListS.ToBuiltin (typeof(GameObject)) as GameObject[];		
		}
	}
	
	
	public virtual System.Collections.IEnumerator SpawnCloud () {
       while (true) 
       {   
			if (!UserInterfaceManager.isFrozen && !levelManager.glitchMode) {
				// Clouds appear 0–10 units above the spawner at a z that is 0.5–1.5 units lower.
				Vector3 randomNewPos = this.transform.position + new Vector3(0, Random.Range(0f,10f), Random.Range(-0.5f, -1.5f));
				// The int Random.Range excludes the upper bound, so every array element can be
				// picked.
				GameObject newCloud = (GameObject) GameObject.Instantiate (this.clouds[Random.Range(0, this.clouds.Length)], randomNewPos, Quaternion.identity);
				newCloud.transform.parent = this.transform;
			}
			
			// Clouds spawn at once and then after every interval.
			yield return new WaitForSeconds (this.spawnTimeInSec);
       }
    }
	
	
	public virtual System.Collections.IEnumerator SpawnShip () {
       while (true) 
       {   
   			// Ships wait first, so the first ship appears one interval after the loop starts.
   			yield return new WaitForSeconds (this.spawnTimeInSec);
			
			if (!UserInterfaceManager.isFrozen && !levelManager.glitchMode) {
				Vector3 randomNewPos = this.transform.position + new Vector3(0, Random.Range(0f,10f), Random.Range(-0.5f, .5f));
				GameObject newShip = (GameObject) GameObject.Instantiate (this.ships[Random.Range(0, this.ships.Length)], randomNewPos, Quaternion.identity);
				newShip.transform.parent = this.transform;
			}


       }
    }
	
	public virtual System.Collections.IEnumerator Main () {
		// Clouds run as a separate coroutine, while Main yields on the ship loop and stays
		// suspended for as long as it runs.
		if (spawnClouds)
			StartCoroutine_Auto(SpawnCloud());
		if (spawnShips)
			yield return StartCoroutine_Auto(SpawnShip());	
	}
}
