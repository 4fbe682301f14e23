/*
 * Builds rain visuals from authored zones and splash points at start, and provides editor helpers
 * to change those lists. Start sets z to 0.75 and runs three coroutines: one merges a quad per
 * zone into this object's mesh, one builds a background quad around the level limits on a separate
 * object at z 7, and one spawns animated splash sprites as children. Update watches the freeze and
 * glitch flags and sets _Speed on both shared rain materials when either changes. OnDrawGizmos
 * draws zones and points in edit mode, highlighting the selection that the Add and Remove methods
 * keep current.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Builds the rain meshes for the authored weather zones, a background rain plane covering the level,
/// and animated rain splashes at the authored weather points.
/// </summary>

public class weatherMaster : MonoBehaviour
{
	/// <summary>
	/// Used as vertex colour on both rain meshes and as the tint of every splash sprite.
	/// </summary>
	public Color color = new Color(0.56f, 0.68f, 0.85f, 1f);

	/// <summary>
	/// Rain zones: x, y = bottom-left corner, z = width, w = height.
	/// </summary>

	public Vector4[] weatherZones;

	/// <summary>
	/// Positions of the rain splashes.
	/// </summary>

	public Vector2[] weatherPoints;

	/// <summary>
	/// -1 means nothing selected; AddZone and AddPoint use the selection as the template for the
	/// new entry.
	/// </summary>
	public int selectedZone = -1;
	public int selectedPoint = -1;

	private GameObject backWeather;
	/// <summary>
	/// Last seen flag values, so the material speeds are written only on the frame a flag changes.
	/// </summary>
	private bool oldFrozen;
	private bool oldGlitchMode;

	void OnDrawGizmos ()
	{
		if (Application.isPlaying) return;

		if (weatherZones != null)
		{
			for (int i = 0; i < weatherZones.Length; i++)
			{
				Vector4 zone = weatherZones[i];
				// Zones store a corner and size, so the cube is centred: zone (2, 3, 4, 2) gives
				// centre (4, 4) and size (4, 2).
				Vector3 center = new Vector3(zone.x + zone.z / 2, zone.y + zone.w / 2, 0f);
				Vector3 size = new Vector3(zone.z, zone.w, 0.2f);

				if (i == selectedZone)
				{
					Gizmos.color = Color.magenta;
					Gizmos.DrawWireCube(center, size);
					Gizmos.color = new Color(1f, 0f, 1f, 0.4f);
					Gizmos.DrawCube(center, size);
				}
				else
				{
					Gizmos.color = new Color(0f, 1f, 1f, 0.2f);
					Gizmos.DrawWireCube(center, size);
					Gizmos.color = new Color(0f, 1f, 1f, 0.2f);
					Gizmos.DrawCube(center, size);
				}
			}
		}

		if (weatherPoints != null)
		{
			for (int i = 0; i < weatherPoints.Length; i++)
			{
				Vector2 point = weatherPoints[i];

				if (i == selectedPoint)
				{
					Gizmos.color = Color.magenta;
					Gizmos.DrawWireSphere(new Vector3(point.x, point.y, 0f), 0.4f);
				}
				else
				{
					Gizmos.color = new Color(0f, 1f, 1f, 0.2f);
					Gizmos.DrawWireSphere(new Vector3(point.x, point.y, 0f), 0.4f);
				}
			}
		}
	}

	void Start ()
	{
		Vector3 pos = transform.position;
		// The splash sprites reuse this z.
		pos.z = 0.75f;
		transform.position = pos;

		StartCoroutine(CreateWeatherMesh0());
		StartCoroutine(CreateWeatherMesh1());
		StartCoroutine(CreateWeatherPoints());
	}

	void Update ()
	{
		// Freeze and glitch write the same two speeds, so when both change in one frame the glitch
		// state decides.
		if (UserInterfaceManager.isFrozen != oldFrozen)
		{
			if (UserInterfaceManager.isFrozen)
			{
				GetComponent<Renderer>().sharedMaterial.SetFloat("_Speed", 0.1f);
				backWeather.GetComponent<Renderer>().sharedMaterial.SetFloat("_Speed", 0.2f);
			}
			else
			{
				GetComponent<Renderer>().sharedMaterial.SetFloat("_Speed", 20f);
				backWeather.GetComponent<Renderer>().sharedMaterial.SetFloat("_Speed", 40f);
			}
			oldFrozen = UserInterfaceManager.isFrozen;
		}

		if (levelManager.glitchMode != oldGlitchMode)
		{
			if (levelManager.glitchMode)
			{
				GetComponent<Renderer>().sharedMaterial.SetFloat("_Speed", 0.1f);
				backWeather.GetComponent<Renderer>().sharedMaterial.SetFloat("_Speed", 0.2f);
			}
			else
			{
				GetComponent<Renderer>().sharedMaterial.SetFloat("_Speed", 20f);
				backWeather.GetComponent<Renderer>().sharedMaterial.SetFloat("_Speed", 40f);
			}
			oldGlitchMode = levelManager.glitchMode;
		}
	}

	/// <summary>
	/// Builds one quad per weather zone and combines them into the mesh of this object.
	/// </summary>

	IEnumerator CreateWeatherMesh0 ()
	{
		MeshFilter filter = gameObject.AddComponent<MeshFilter>();
		gameObject.AddComponent<MeshRenderer>();
		GetComponent<Renderer>().material = Resources.Load("Materials/Weather/rain") as Material;

		List<Mesh> zoneMeshes = new List<Mesh>();
		Mesh mesh = new Mesh();
		mesh.Clear();

		foreach (Vector4 zone in weatherZones)
		{
			Vector2 origin = new Vector2(transform.position.x, transform.position.y);
			Mesh zoneMesh = new Mesh();

			// Vertices are made relative to this object's x and y because the mesh sits on this
			// transform: origin (5, 0) and zone (2, 3, 4, 2) give (-3, 3), (1, 3), (1, 5), (-3,
			// 5), counter-clockwise from the bottom-left.
			Vector3 v1 = new Vector3(zone.x, zone.y, 0f) - (Vector3)origin;
			Vector3 v2 = new Vector3(zone.x + zone.z, zone.y, 0f) - (Vector3)origin;
			Vector3 v3 = new Vector3(zone.x + zone.z, zone.y + zone.w, 0f) - (Vector3)origin;
			Vector3 v4 = new Vector3(zone.x, zone.y + zone.w, 0f) - (Vector3)origin;

			zoneMesh.vertices = new Vector3[] { v1, v2, v3, v4 };
			zoneMesh.triangles = new int[] { 0, 1, 2, 2, 3, 0 };

			Color32[] zoneColors = new Color32[zoneMesh.vertices.Length];
			Vector2[] zoneUvs = new Vector2[zoneMesh.vertices.Length];

			for (int v = 0; v < zoneMesh.vertices.Length; v++)
			{
				zoneColors[v] = color;
				// Texture coordinates equal local position, one texture unit per world unit, so
				// the pattern keeps its scale whatever the zone size.
				zoneUvs[v] = new Vector2(zoneMesh.vertices[v].x, zoneMesh.vertices[v].y);
			}

			zoneMesh.colors32 = zoneColors;
			zoneMesh.uv = zoneUvs;
			zoneMeshes.Add(zoneMesh);

			// Builds one zone per frame.
			yield return null;
		}

		Mesh[] meshes = zoneMeshes.ToArray();
		CombineInstance[] combine = new CombineInstance[meshes.Length];

		for (int i = 0; i < meshes.Length; i++)
		{
			combine[i].mesh = meshes[i];
			// Identity, as the vertices are already in this object's local space.
			combine[i].transform = Matrix4x4.identity;
		}

		mesh.CombineMeshes(combine);
		mesh.RecalculateNormals();

		yield return null;

		// The rain becomes visible only after every zone is merged.
		filter.mesh = mesh;
	}

	/// <summary>
	/// Builds the background rain plane covering the level limits.
	/// </summary>

	IEnumerator CreateWeatherMesh1 ()
	{
		backWeather = new GameObject("WEATHERBACK");
		backWeather.transform.position = Vector3.zero;

		MeshFilter filter = backWeather.AddComponent<MeshFilter>();
		backWeather.AddComponent<MeshRenderer>();
		backWeather.GetComponent<Renderer>().material = Resources.Load("Materials/Weather/rainBack") as Material;

		levelManager level = GameObject.FindGameObjectWithTag("Level").GetComponent<levelManager>();
		// backWeather already exists by this point, so Update can use it even when the mesh is
		// never built.
		if (!level) yield break;

		Mesh mesh = new Mesh();
		mesh.Clear();

		// levelXLimits.x and .y serve as left and right edges and levelYLimits.x and .y as bottom
		// and top, each padded by 10 units; corners run clockwise from the top-left.
		Vector3 v1 = new Vector3(level.levelXLimits.x - 10, level.levelYLimits.y + 10, 0f);
		Vector3 v2 = new Vector3(level.levelXLimits.y + 10, level.levelYLimits.y + 10, 0f);
		Vector3 v3 = new Vector3(level.levelXLimits.y + 10, level.levelYLimits.x - 10, 0f);
		Vector3 v4 = new Vector3(level.levelXLimits.x - 10, level.levelYLimits.x - 10, 0f);

		mesh.vertices = new Vector3[] { v1, v2, v3, v4 };
		mesh.triangles = new int[] { 0, 1, 2, 2, 3, 0 };

		Color32[] zoneColors = new Color32[mesh.vertices.Length];
		Vector2[] zoneUvs = new Vector2[mesh.vertices.Length];

		for (int v = 0; v < mesh.vertices.Length; v++)
		{
			zoneColors[v] = color;
			zoneUvs[v] = new Vector2(mesh.vertices[v].x, mesh.vertices[v].y);
		}

		mesh.colors32 = zoneColors;
		mesh.uv = zoneUvs;

		yield return null;

		mesh.RecalculateNormals();

		yield return null;

		filter.mesh = mesh;

		Vector3 pos = backWeather.transform.position;
		// Pushed to z 7 after the mesh is set, behind the zone rain at 0.75.
		pos.z = 7f;
		backWeather.transform.position = pos;
	}

	/// <summary>
	/// Creates an animated rain splash at every weather point.
	/// </summary>

	IEnumerator CreateWeatherPoints ()
	{
		foreach (Vector2 point in weatherPoints)
		{
			GameObject rainSplash = new GameObject("rainSplash");
			rainSplash.transform.position = new Vector3(point.x, point.y, transform.position.z);
			rainSplash.transform.parent = transform;

			tk2dSprite sprite = rainSplash.AddComponent<tk2dSprite>();
			// Both resources are loaded again for every point.
			tk2dSpriteCollectionData spriteCollection = Resources.Load("Sprites/FX-Sprites Data/FX-Sprites", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
			sprite.SetSprite(spriteCollection, spriteCollection.GetSpriteIdByName("rainSplash01"));
			sprite.color = color;

			tk2dSpriteAnimator animator = rainSplash.AddComponent<tk2dSpriteAnimator>();
			tk2dSpriteAnimation animCollection = Resources.Load("Sprites/Anims/FX-Animations", typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
			animator.Library = animCollection;
			animator.Play("rainSplash");
			// A random start in the first 0.4 seconds keeps the splashes from playing in step.
			animator.PlayFrom(Random.Range(0f, 0.4f));

			yield return null;
		}
	}

	public void AddZone ()
	{
		// Copies the array since it cannot grow; with no selection a 1x1 zone at the origin is
		// added, otherwise a copy of the selected zone shifted by one unit on x and y, and the new
		// zone becomes selected.
		List<Vector4> zones = weatherZones == null ? new List<Vector4>() : new List<Vector4>(weatherZones);

		if (selectedZone < 0)
			zones.Add(new Vector4(0f, 0f, 1f, 1f));
		else
			zones.Add(weatherZones[selectedZone] + new Vector4(1f, 1f, 0f, 0f));

		weatherZones = zones.ToArray();
		selectedZone = weatherZones.Length - 1;
	}

	public void RemoveZone ()
	{
		if (selectedZone < 0)
		{
			Debug.Log("aucune zone selectionnée");
		}
		else
		{
			// Removal shifts later indices down, so the selection is cleared rather than kept.
			List<Vector4> zones = new List<Vector4>(weatherZones);
			zones.RemoveAt(selectedZone);
			weatherZones = zones.ToArray();
			selectedZone = -1;
		}
	}

	public void AddPoint ()
	{
		// Same pattern as AddZone: a new point at the origin, or the selected point shifted by (1,
		// 1), then selected.
		List<Vector2> points = weatherPoints == null ? new List<Vector2>() : new List<Vector2>(weatherPoints);

		if (selectedPoint < 0)
			points.Add(new Vector2(0f, 0f));
		else
			points.Add(weatherPoints[selectedPoint] + new Vector2(1f, 1f));

		weatherPoints = points.ToArray();
		selectedPoint = weatherPoints.Length - 1;
	}

	public void RemovePoint ()
	{
		if (selectedPoint < 0)
		{
			Debug.Log("aucun point selectionné");
		}
		else
		{
			// Removal clears the selection, as in RemoveZone.
			List<Vector2> points = new List<Vector2>(weatherPoints);
			points.RemoveAt(selectedPoint);
			weatherPoints = points.ToArray();
			selectedPoint = -1;
		}
	}
}
