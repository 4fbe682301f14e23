/*
 * Drives a boost effect from boostIntensity, which Lerp clamps to the range 0 to 1. Each frame it
 * sets the alpha of two light sprites, scrolls the bump map of the front distortion material, and
 * rewrites the vertex alpha of both distortion meshes. Start caches four named children and the
 * front mesh's original colors, which are the full-boost alphas. ThisCameraTarget and DropPlayer
 * point the static camera target at this object or at the Player.
 */
using UnityEngine;

[System.Serializable]
public class t : MonoBehaviour
{
	public float boostIntensity;
	
	private tk2dSprite mainLightF;
	private tk2dSprite mainLightB;
	
	private MeshFilter distortF;
	private MeshFilter distortB;
	
	private Color[] startColors;
	
	private Material material;
	private float offset;
	
	
	public virtual void Start()
	{
		mainLightF = transform.Find("mainLightF").GetComponent(typeof(tk2dSprite)) as tk2dSprite;
		mainLightB = transform.Find("mainLightB").GetComponent(typeof(tk2dSprite)) as tk2dSprite;
		distortF = transform.Find("distortF").GetComponent(typeof(MeshFilter)) as MeshFilter;
		distortB = transform.Find("distortB").GetComponent(typeof(MeshFilter)) as MeshFilter;
		// Reading renderer.material gives distortF its own material instance, so the scrolling
		// touches only that renderer.
		material = distortF.renderer.material;
		// Captured once; these per-vertex alphas are the values Update blends toward at full
		// boost.
		startColors = distortF.mesh.colors;
	}

    public virtual void Update()
    {
		Color frontColor = mainLightF.color;
		// Alpha runs from 0.2 at no boost to 1 at full boost; for example, boostIntensity 0.5
		// gives 0.6.
		frontColor.a = Mathf.Lerp(0.2f, 1f, boostIntensity);
		mainLightF.color = frontColor;
		Color backColor = mainLightB.color;
		backColor.a = Mathf.Lerp(0.2f, 1f, boostIntensity);
		mainLightB.color = backColor;
		// The scroll speed goes from 0.5 to 4 units per second; at boost 0.5 it is 2.25 per
		// second.
		offset += Mathf.Lerp(Time.deltaTime * 0.5f, Time.deltaTime * 4, boostIntensity);
		material.SetTextureOffset("_BumpMap", new Vector2(0, offset));
		// A new array is built each frame with white RGB and alpha blended from 0.2 toward the
		// stored start alpha. Both meshes receive it, so distortB needs the same vertex count as
		// distortF.
		Color[] colors = new Color[startColors.Length];
		for (int i = 0; i < startColors.Length; i++)
		{
			colors[i] = Color.white;
			colors[i].a = Mathf.Lerp(0.2f, startColors[i].a, boostIntensity);
		}
		distortF.mesh.colors = colors;
		distortB.mesh.colors = colors;
    }

    public virtual void ThisCameraTarget()
    {
        cameraSystem.target = transform;
    }

    /// <summary>
    /// Does nothing if no Player exists. Otherwise it unparents the Player, sets the static active
    /// flag and points the camera back at it.
    /// </summary>
    public virtual void DropPlayer()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (!player)
        {
            return;
        }
        player.transform.parent = null;
        playerscript.isActive = true;
        cameraSystem.target = GameObject.FindGameObjectWithTag("Player").transform;
    }
}
