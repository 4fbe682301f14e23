/*
 * Sets up a level and watches the player. Start runs a staged sequence spread over frames: it
 * creates music if none persists and imports the UI, camera and cursor prefabs. It then spawns the
 * player at a portal and brings up portals, enemies, lasers, mines, electric zones and citizens.
 * Next it sets levelReady and plays either a cinematic or the level intro. Update kills the player
 * once they leave the level limits plus a 4-unit margin. The static flags are shared by every
 * instance and reset by Awake and Start.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class levelManager : MonoBehaviour
{
	public string levelId;

	public string areaName;
	public string districtName;

	public Vector2 levelXLimits;

	public Vector2 levelYLimits;

	public bool cinematicOnStart;
	public string cinematicName;

	public string normalMusic;
	public string glitchMusic;
	public string ambientMusic;

	[NonSerialized]
	public static bool glitchMode;

	[NonSerialized]
	public static bool isGlitching;

	/// <summary>
	/// Stays false from Awake until the end of the Start sequence, so other code can tell when
	/// setup has finished.
	/// </summary>
	[NonSerialized]
	public static bool levelReady;

	private UILocalize BipperMessage;

	private UpdateLabelTypewriter BipperUpdate;

	private GameObject player;

	/// <summary>
	/// The default limits give a 20 by 20 area centred on the origin.
	/// </summary>
	public levelManager()
	{
		areaName = "Level00Name";
		districtName = "Level00Description";
		levelXLimits = new Vector2(-10f, 10f);
		levelYLimits = new Vector2(-10f, 10f);
	}

	static levelManager()
	{
	}

	public virtual void OnDrawGizmos()
	{
		// With X limits (-10, 10), the centre is 0 and the size is 20. The second cube is 0.1
		// larger, which draws a doubled outline.
		float centerX = (levelXLimits.x + levelXLimits.y) / 2f;
		float sizeX = levelXLimits.y - levelXLimits.x;
		float centerY = (levelYLimits.x + levelYLimits.y) / 2f;
		float sizeY = levelYLimits.y - levelYLimits.x;
		Vector3 center = new Vector3(centerX, centerY, 0f);
		Vector2 sizeXY = new Vector2(sizeX, sizeY);
		Gizmos.color = Color.white;
		Gizmos.DrawWireCube(center, new Vector3(sizeXY.x, sizeXY.y, 1f));
		Gizmos.DrawWireCube(center, new Vector3(sizeXY.x + 0.1f, sizeXY.y + 0.1f, 1f));
	}

	public virtual void Awake()
	{
		levelReady = false;
	}

	public virtual IEnumerator Start()
	{
		GameObject music = GameObject.FindGameObjectWithTag("Music");
		// The music object survives scene loads, so a later level finds it by tag. In that case
		// MakeMusic is skipped and this level's music names are ignored.
		if (!music) StartCoroutine_Auto(MakeMusic());
		glitchMode = false;
		isGlitching = false;
		GameObject localisation = GameObject.Find("_Localization");
		if (!localisation) ImportPrefab("Localisation/_Localization");
		GameObject nguiSystem = ImportPrefab("Prefabs/Utilities/_UIRoot");
		StartCoroutine_Auto(FindDynamicLabelsAndLocalize(nguiSystem));
		ImportPrefab("Prefabs/Utilities/_CameraSystem");
		// Each bare yield gives the prefabs instantiated so far a frame to initialise before the
		// next step relies on them.
		yield return null;
		// This coroutine is started but not awaited. Because it waits a frame before
		// instantiating, the player field stays null for that frame, which is why Update checks
		// for null.
		StartCoroutine_Auto(SpawnPlayer(playerscript.lastPortalID));
		yield return null;
		ImportPrefab("Prefabs/Utilities/_VirtualCursorManager");
		yield return null;
		StartCoroutine_Auto(FindAndActivePortals());
		// Unlike the portal coroutine, these are awaited in order, and each spends one frame per
		// spawner found.
		yield return StartCoroutine_Auto(FindAndCreateEnemies());
		yield return StartCoroutine_Auto(FindAndCreateLasers());
		yield return StartCoroutine_Auto(FindAndCreateMines());
		yield return StartCoroutine_Auto(FindAndCreateElectricZones());
		yield return null;
		// Runs only after the laser creation loop has finished.
		RunLasers();
		yield return null;
		// Citizens receive player.transform, so this must come after SpawnPlayer has assigned the
		// player, several frames earlier.
		StartCoroutine_Auto(FindAndCreateCitizens());
		yield return null;
		levelReady = true;
		yield return null;
		if (cinematicOnStart) Cinematic();
		else UserInterfaceManager.UIroot.SendMessage("LevelIntro");
	}

	public virtual GameObject ImportPrefab(string pathName)
	{
		GameObject original = Resources.Load(pathName) as GameObject;
		// The copy is placed at the prefab's own stored position, not at the origin.
		return (GameObject)Instantiate(original, original.transform.position, Quaternion.identity);
	}

	public virtual IEnumerator MakeMusic()
	{
		GameObject music = new GameObject("_MusicManager");
		music.tag = "Music";
		// Exactly three sources are added, and musicManager.Start maps them in component order to
		// normal, glitch and ambient.
		for (int i = 0; i < 3; i++)
		{
			AudioSource audio = (AudioSource)music.AddComponent(typeof(AudioSource));
			audio.playOnAwake = false;
			audio.loop = true;
		}
		musicManager musicScript = (musicManager)music.AddComponent(typeof(musicManager));
		musicScript.originalMusic = Resources.Load("Sounds/Musics/" + normalMusic) as AudioClip;
		musicScript.glitchedMusic = Resources.Load("Sounds/Musics/" + glitchMusic) as AudioClip;
		musicScript.ambient = Resources.Load("Sounds/Ambients/" + ambientMusic) as AudioClip;
		// Two frames pass so that musicManager.Start has assigned musicNormal and musicGlitch
		// before Play is called on them. Both start at the volume 0 that Start sets, and ambient
		// is not played here.
		yield return null;
		yield return null;
		musicScript.musicNormal.Play();
		musicScript.musicGlitch.Play();
		DontDestroyOnLoad(music);
	}

	public virtual void ShowMessage()
	{
		// The fields are filled by FindDynamicLabelsAndLocalize. Calling this earlier throws a
		// NullReferenceException.
		BipperMessage.enabled = true;
		BipperUpdate.enabled = true;
	}

	public virtual IEnumerator FindDynamicLabelsAndLocalize(GameObject UItoLocalize)
	{
		// These paths must match the _UIRoot prefab's hierarchy. Transform.Find returns null for a
		// missing child, and the chained call then throws.
		UILocalize areaLabel = (UILocalize)UItoLocalize
			.transform.Find("Panel-HUD/Center/AreaLabel")
			.gameObject.GetComponent(typeof(UILocalize));
		UILocalize districtLabel = (UILocalize)UItoLocalize
			.transform.Find("Panel-HUD/Center/DistrictLabel")
			.gameObject.GetComponent(typeof(UILocalize));
		BipperMessage = (UILocalize)UItoLocalize
			.transform.Find("Panel-HUD/Bottom/Bipper")
			.gameObject.GetComponent(typeof(UILocalize));
		BipperUpdate = (UpdateLabelTypewriter)BipperMessage.gameObject.GetComponent(typeof(UpdateLabelTypewriter));
		areaLabel.key = areaName;
		districtLabel.key = districtName;
		// The keys are set first, and Localize runs a frame later.
		yield return null;
		areaLabel.Localize();
		districtLabel.Localize();
	}

	public virtual void Update()
	{
		Vector3 pos;
		if (player != null && player.tag == "Player")
		{
			pos = player.transform.position;
			// With X limits (-10, 10), the player dies below -14 or above 14. The check repeats
			// every frame while the object is tagged Player.
			if (
				pos.x < levelXLimits.x - 4f ||
				pos.x > levelXLimits.y + 4f ||
				pos.y < levelYLimits.x - 4f ||
				pos.y > levelYLimits.y + 4f
			)
				player.SendMessage("FireDie");
		}
	}

	public virtual IEnumerator SpawnPlayer(int portalID)
	{
		Vector3 spawnPoint = Vector3.zero;
		float spawnDirection = 0f;
		// If no portal's sharedID matches, the spawn falls back to the last portal iterated, with
		// a direction of 0. With no portals at all, the spawn is at the origin.
		GameObject[] portals = GameObject.FindGameObjectsWithTag("Portal");
		foreach (GameObject go in portals)
		{
			portalScript portalScript = (portalScript)go.GetComponent(typeof(portalScript));
			if (portalScript.sharedID == playerscript.lastPortalID)
			{
				spawnPoint = go.transform.position + new Vector3(portalScript.spawn.x, portalScript.spawn.y, 0.05f);
				// A positive spawn X faces the player right (1), and zero or negative faces left
				// (-1).
				if (portalScript.spawn.x > 0) spawnDirection = 1f;
				else spawnDirection = -1f;
				break;
			}
			spawnPoint = go.transform.position + new Vector3(portalScript.spawn.x, portalScript.spawn.y, 0.05f);
		}
		yield return null;
		playerscript.startDirection = spawnDirection;
		playerscript.isActive = true;
		player = Instantiate(Resources.Load("Prefabs/IA/Player"), spawnPoint, Quaternion.identity) as GameObject;
		player.name = "Player";
	}

	public virtual IEnumerator FindAndCreateEnemies()
	{
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("EnemySpawn");
		if (enemies.Length == 0) yield break;
		foreach (GameObject go in enemies)
		{
			enemySpawn enemySpawner = (enemySpawn)go.GetComponent(typeof(enemySpawn));
			enemySpawner.CreateEnemy();
			// Yielding after each spawn spreads the creation cost over frames.
			yield return null;
		}
	}

	public virtual IEnumerator FindAndCreateLasers()
	{
		GameObject[] lasers = GameObject.FindGameObjectsWithTag("LaserSpawn");
		if (lasers.Length == 0) yield break;
		foreach (GameObject go in lasers)
		{
			laserSpawn laserSpawner = (laserSpawn)go.GetComponent(typeof(laserSpawn));
			laserSpawner.StartCoroutine_Auto(laserSpawner.CreateLaser());
			yield return null;
		}
	}

	public virtual IEnumerator FindAndCreateElectricZones()
	{
		GameObject[] electrics = GameObject.FindGameObjectsWithTag("electricZone");
		if (electrics.Length == 0) yield break;
		foreach (GameObject go in electrics)
		{
			// The tile width follows the zone sprite's X scale. For example, a scale of 3 gives 96
			// by 64.
			float scale = ((tk2dSprite)go.GetComponent(typeof(tk2dSprite))).scale.x;
			GameObject elecSprite = new GameObject("elecSprite");
			elecSprite.transform.parent = go.transform;
			elecSprite.transform.localPosition = new Vector3(0f, 0f, -1f);
			elecSprite.transform.localRotation = Quaternion.identity;
			tk2dTiledSprite tile = elecSprite.AddComponent(typeof(tk2dTiledSprite)) as tk2dTiledSprite;
			tk2dSpriteCollectionData spriteCollection = Resources.Load(
				"Sprites/FX-Sprites Data/FX-Sprites", typeof(tk2dSpriteCollectionData)
			) as tk2dSpriteCollectionData;
			tile.SetSprite(spriteCollection, spriteCollection.GetSpriteIdByName("electricGround01"));
			tile.dimensions = new Vector2(scale * 32f, 64f);
			tk2dSpriteAnimator animator = elecSprite.AddComponent(typeof(tk2dSpriteAnimator)) as tk2dSpriteAnimator;
			tk2dSpriteAnimation animCollection = Resources.Load("Sprites/Anims/FX-Animations", typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
			animator.Library = animCollection;
			animator.Play("electricGround");
			// A random start time between 0 and 0.5 keeps separate zones from animating in
			// lockstep.
			animator.PlayFrom(UnityEngine.Random.Range(0f, 0.5f));
			yield return null;
		}
	}

	public virtual IEnumerator FindAndCreateMines()
	{
		GameObject[] mines = GameObject.FindGameObjectsWithTag("MineSpawn");
		if (mines.Length == 0) yield break;
		foreach (GameObject go in mines)
		{
			mineSpawn mineSpawner = (mineSpawn)go.GetComponent(typeof(mineSpawn));
			mineSpawner.CreateMine();
			yield return null;
		}
	}

	public virtual void RunLasers()
	{
		GameObject[] lasers = GameObject.FindGameObjectsWithTag("LaserSpawn");
		if (lasers.Length == 0) return;
		foreach (GameObject go in lasers)
		{
			laserScript script = (laserScript)go.GetComponent(typeof(laserScript));
			script.Run();
		}
	}

	public virtual IEnumerator FindAndCreateCitizens()
	{
		GameObject[] citizens = GameObject.FindGameObjectsWithTag("CitizenSpawn");
		// No bubble is created when the level has no citizens.
		if (citizens.Length == 0) yield break;
		CreateCitizenBubble();
		yield return null;
		// One shared bubble, found by tag after a frame, is handed to every citizen along with its
		// sprite and text children.
		Transform bubble = GameObject.FindGameObjectWithTag("bubble").transform;
		tk2dSprite bubbleBgSprite = (tk2dSprite)bubble.Find("BgSprite").GetComponent(typeof(tk2dSprite));
		tk2dTextMesh bubbleTextMesh = (tk2dTextMesh)bubble.Find("TextMesh").GetComponent(typeof(tk2dTextMesh));
		yield return null;
		foreach (GameObject citizen in citizens)
		{
			citizenSpawn citizenSpawner = (citizenSpawn)citizen.GetComponent(typeof(citizenSpawn));
			citizenSpawner.StartCoroutine_Auto(citizenSpawner.CreateCitizen(
				bubble, bubbleBgSprite, bubbleTextMesh,
				player.transform
			));
			yield return null;
		}
	}
	
	public virtual IEnumerator FindAndActivePortals()
	{
		GameObject[] portals = GameObject.FindGameObjectsWithTag("Portal");
		if(portals.Length == 0) yield break;
		foreach(GameObject go in portals)
		{
			portalScript portalScr = (portalScript)go.GetComponent(typeof(portalScript));
			portalScr.ActivePortal();
			yield return null;
		}
	}

	public virtual void CreateCitizenBubble()
	{
		GameObject bubble = new GameObject("_Bubble");
		bubble.tag = "bubble";
		// Sets the bubble's world z to -5.
		int depth = -5;
		Vector3 position = bubble.transform.position;
		position.z = depth;
		bubble.transform.position = position;
		bubble.AddComponent(typeof(citizenBubble));
	}

	public virtual void Cinematic()
	{
		GameObject cinematicManager = Instantiate(
			Resources.Load("Prefabs/Utilities/CinematicManager"),
			Vector3.zero,
			Quaternion.identity
		) as GameObject;
		// The cinematic manager receives the name of the cinematic to load through SendMessage.
		cinematicManager.SendMessage("LoadCinematic", cinematicName);
	}

	[ContextMenu("GenerateNewLevelID")]
	public virtual void GenerateLevelID()
	{
		// Random.Range with integers excludes the upper bound, so each index falls in 0..35. Six
		// picks give 36^6, or 2,176,782,336, possible IDs, and none is checked against existing
		// levels.
		string symbols = "0123456789abcdefghijklmnopqrstuvwxyz";
		string id = string.Empty;
		for (int i = 0; i < 6; i++)
		{
			id += symbols[UnityEngine.Random.Range(0, symbols.Length)];
		}
		levelId = id;
	}

	public virtual void Main()
	{
	}
}
