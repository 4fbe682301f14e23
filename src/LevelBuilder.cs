/*
 * Builds a random level through coroutines that Main runs one after another: tile holders are
 * grown off objects tagged anchor until maxTileNumber is reached, leftover anchors become walls,
 * and each holder is swapped for a random tile prefab. Entry, exit and objective tiles are then
 * picked, and the camera zooms toward the entry. The shared anchors and tileHolders arrays tie
 * each step to the one before it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LevelBuilder : MonoBehaviour {
	
	public GameObject camBlock;
	public int maxTileNumber;
	public GameObject tileHolderPrefab;
	public GameObject wallexterPrefab;
	public GameObject[] tilesPrefabs;
	public GameObject entryPoint;
	public GameObject exitPoint;
	public GameObject objectivePoint;
	
	private GameObject[] anchors;
	/// <summary>
	/// Counts the holders added after the first one and gives their name suffix; with maxTileNumber
	/// 3 the holders are named -0 through -3.
	/// </summary>
	private int tileNumber;
	private GameObject[] tileHolders;
	/// <summary>
	/// Yaw choices, so each placed tile turns by a whole quarter turn.
	/// </summary>
	private int[] tileEulers = new int[] {0,90,180,270};
	AnimationCurve camcurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
	float camdelay;
	
	
	//called by the system
	public void  Start (){
	}
	
	public IEnumerator CamPreview()
	{
		while(true){
			if(camdelay < 1)
			{
				// At half the frame time per frame, camdelay reaches 1 after about two seconds, by
				// which time the field of view has gone from 120 to 35 and camBlock has moved from
				// the origin to the entry tile.
				camdelay += Time.deltaTime * .5f;
				float camSmooth = camcurve.Evaluate(camdelay);
				Camera.main.fieldOfView = Mathf.Lerp(120, 35, camSmooth);
				camBlock.transform.position = Vector3.Lerp(Vector3.zero, entryPoint.transform.position, camSmooth);
			}
			else yield break;
			yield return new WaitForSeconds(0);
		}
	}
	
	public IEnumerator AddFirstTile()
	{
		while(true)
		{
			Debug.Log("Beginning...");
			yield return new WaitForSeconds(1);
			GameObject newTileHolder = Instantiate(tileHolderPrefab, tileHolderPrefab.transform.position, Quaternion.identity) as GameObject;
			newTileHolder.name = tileHolderPrefab.name + "-0";
			yield break;
		}
	}
	
	public IEnumerator AddTile()
	{
		while(true)
		{
			if(tileNumber < maxTileNumber)
			{
				anchors = GameObject.FindGameObjectsWithTag("anchor");
				GameObject selectedAnchor = anchors[Random.Range(0,anchors.Length)];
				// The new holder sits five units ahead of the chosen anchor and takes its
				// rotation.
				GameObject newTileHolder = Instantiate(tileHolderPrefab, selectedAnchor.transform.position + (selectedAnchor.transform.forward * 5), selectedAnchor.transform.rotation) as GameObject;
				tileNumber ++;
				newTileHolder.name = tileHolderPrefab.name + "-" + tileNumber;
				// Two physics steps pass before the anchors are searched again, which gives
				// trigger callbacks a chance to run for the new holder.
				yield return new WaitForFixedUpdate();
				yield return new WaitForFixedUpdate();
			} else {
				Debug.Log("Level Layout OK!");
				yield break;
			}
		}
	}
	
	public IEnumerator PlaceWall()
	{
		anchors = GameObject.FindGameObjectsWithTag("anchor");
		GameObject wallsGroup = new GameObject("WallsGroup");
		while(true)
		{
			foreach(GameObject a in anchors)
			{
				if(a != null)
				{
					Destroy(a.rigidbody);
					GameObject wall = Instantiate(wallexterPrefab, a.transform.position, a.transform.rotation) as GameObject;
					wall.transform.parent = wallsGroup.transform;
					Destroy(a);
				}
				yield return new WaitForSeconds(Time.deltaTime * .2f);
			}
			Debug.Log("Walls OK!");
			yield break;
		}
	}
	
	
	public IEnumerator ReplaceTile()
	{
		while(true)
		{
			foreach(GameObject a in tileHolders)
			{
				if(a != null)
				{
					GameObject selectedTile = tilesPrefabs[Random.Range(0, tilesPrefabs.Length)];
					int selectedEuler = tileEulers[Random.Range(0, tileEulers.Length)];
					Quaternion newRot = Quaternion.identity;
					newRot.eulerAngles = new Vector3(0, selectedEuler, 0);
					GameObject newTile = Instantiate(selectedTile, a.transform.position, newRot) as GameObject;
					newTile.name = a.name + selectedTile.name;
					Destroy(a);
				}
				yield return new WaitForSeconds(Time.deltaTime);
			}
			Debug.Log("Tiles OK!");
			yield break;
		}
	}
	
	public IEnumerator MissionPoints()
	{
		while(true)
		{
			tileHolders = GameObject.FindGameObjectsWithTag("tile");
			yield return new WaitForSeconds(Time.deltaTime);
			// Entry is the last tile found, exit is one of the last five, and the objective is one
			// of the first five, because the integer Random.Range leaves out its upper bound.
			entryPoint = tileHolders[tileHolders.Length - 1];
			exitPoint = tileHolders[Random.Range(tileHolders.Length-5, tileHolders.Length)];
			objectivePoint = tileHolders[Random.Range(0, 5)];
			Debug.Log("Missions Points OK!");
			yield return new WaitForSeconds(Time.deltaTime);
			yield break;
		}
	}
	
	public IEnumerator FindMatrixRooms()
	{
		while(true)
		{
			yield return new WaitForSeconds(Time.deltaTime);
			yield break;
		}
	}
	
	//called by the system
	public IEnumerator Main ()
	{
		yield return StartCoroutine(AddFirstTile());
		yield return StartCoroutine(AddTile());
		yield return StartCoroutine(PlaceWall());
		// ReplaceTile walks this array, so it is filled here once walls are placed.
		tileHolders = GameObject.FindGameObjectsWithTag("tile");
		yield return StartCoroutine(ReplaceTile());
		yield return StartCoroutine(MissionPoints());
		yield return StartCoroutine(FindMatrixRooms());
		yield return StartCoroutine(CamPreview());
	}
}
