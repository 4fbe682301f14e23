/*
 * Builds a speech bubble at runtime and keeps it readable as the camera zooms. Awake creates two
 * children, a background sprite and a text mesh, and starts both fully transparent. Update
 * rescales the whole bubble from the camera's orthographic size.
 */
using System;
using UnityEngine;

[Serializable]
public class citizenBubble : MonoBehaviour
{
    private Camera mainCam;

    private Transform thisTransform;

    private tk2dSprite bgSprite;

    private tk2dTextMesh textMesh;

    public virtual void Awake()
    {
        mainCam = Camera.main;
        // levelManager.FindAndCreateCitizens looks these children up by the names "BgSprite" and
        // "TextMesh", so renaming either breaks that lookup.
        GameObject bgGameObject = new GameObject("BgSprite");
        bgGameObject.transform.parent = transform;
        bgGameObject.transform.localPosition = new Vector3(0f, 0f, 0.25f);
        bgSprite = (tk2dSprite)bgGameObject.AddComponent(typeof(tk2dSprite));
        tk2dSpriteCollectionData spriteCollection = Resources.Load("Sprites/Env00-Basics Data/Env00-Basics", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        bgSprite.SetSprite(spriteCollection, spriteCollection.GetSpriteIdByName("UI-dial-bubbleExtended"));
        Color color = bgSprite.color;
        // An alpha of zero hides the background until other code raises it. The text colour gets
        // the same treatment below.
        color.a = 0f;
        bgSprite.color = color;
        GameObject textGameObject = new GameObject("TextMesh");
        textGameObject.transform.parent = transform;
        textGameObject.transform.localPosition = new Vector3(0f, 0.85f, 0f);
        textMesh = (tk2dTextMesh)textGameObject.AddComponent(typeof(tk2dTextMesh));
        tk2dFontData fontData = (tk2dFontData)Resources.Load("Fonts/dinBold12px data", typeof(tk2dFontData));
        textMesh.font = fontData;
        textMesh.text = "...";
        textMesh.anchor = TextAnchor.MiddleCenter;
        textMesh.formatting = true;
        // Wrapping at 172 with a cap of 150 characters bounds how far the bubble's text can grow.
        textMesh.wordWrapWidth = 172;
        textMesh.LineSpacing = -0.05f;
        textMesh.maxChars = 150;
        Color textColor = textMesh.color;
        textColor.a = 0f;
        textMesh.color = textColor;
        textMesh.Commit();
    }

    public virtual void Update()
    {
        // The camera is fetched only once, in Awake. If no camera was tagged MainCamera at that
        // moment, the bubble never rescales.
        if (mainCam != null)
        {
            // InverseLerp clamps to 0..1, so the scale runs from 1 to 2. For example, with min 5
            // and max 10 the upper bound is 12.5, and a size of 8.75 gives zoom 0.5 and scale 1.5.
            float zoom = Mathf.InverseLerp(cameraSystem.minCamSize, cameraSystem.maxCamSize * 1.25f, mainCam.orthographicSize);
            float scale = 1f + zoom;
            transform.localScale = new Vector3(scale, scale, 1f);
        }
    }

    public virtual void Main()
    {
    }
}
