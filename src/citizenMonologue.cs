/*
 * Shows a speech bubble with a line of text, fading it in and raising it while the player is
 * within one unit and fading it out again afterwards. OnTriggerEnter picks the line, places the
 * bubble and resets text and background to fully transparent. Update then moves a shared
 * lerpFactor between 0 and 1 that drives both the alpha and the height.
 */
using UnityEngine;

[System.Serializable]
public class citizenMonologue : MonoBehaviour {
	
	[HideInInspector()]
    public Color textColor = new Color(1, 1, 1, 0);
	[HideInInspector()]
    public string[] text;
	[HideInInspector()]
    public Transform player;
	[HideInInspector()]
    public Transform bubble;
	[HideInInspector()]
    public tk2dSprite bgSprite;
	[HideInInspector()]
    public tk2dTextMesh textMesh;
	
	private Color bubbleColor = new Color(0.04f, 0.04f, 0.04f, 0);
	private bool playerNear;
	private float lerpFactor;
	private float oldlerpFactor;
	
	public virtual void OnTriggerEnter(Collider other) {
		float dist = Vector3.Distance(player.position, transform.position);
		// If the player is already within one unit when the trigger fires, nothing is reset and no
		// new line is chosen.
		if (dist < 1) return;
        playerNear = true;
        bubble.position = new Vector3(transform.position.x, (transform.position.y + 0.7f), bubble.position.z);
        // text needs at least one entry; the int Random.Range excludes its upper bound, so any
        // index from 0 to Length - 1 can be picked.
        if (text.Length > 1) {
            textMesh.text = text[Random.Range(0, text.Length)];
        } else {
            textMesh.text = text[0];
        }
        textMesh.color = textColor;
        bgSprite.color = bubbleColor;
    }

    public virtual void OnTriggerExit(Collider other) {
        playerNear = false;
    }

    public virtual void Update() {
        // Once the player has left and the bubble has fully faded, Update does no work.
        if (!playerNear && (lerpFactor == 0)) return;
        float dist = Vector3.Distance(player.position, transform.position);
        if (dist < 1) {
            // At 10 per second, a full fade in or out takes 0.1 s.
            lerpFactor += Time.deltaTime * 10;
        } else {
            lerpFactor -= Time.deltaTime * 10;
        }
        lerpFactor = Mathf.Clamp01(lerpFactor);
        // Frames where the clamped factor has not changed skip recoloring and the mesh Commit.
        if (oldlerpFactor == lerpFactor) return;
        oldlerpFactor = lerpFactor;
        Color textMeshColor = textMesh.color;
        textMeshColor.a = Mathf.Lerp(0, 1, lerpFactor);
        textMesh.color = textMeshColor;
        Color bgColor = bgSprite.color;
        bgColor.a = textMesh.color.a;
        bgSprite.color = bgColor;
        textMesh.Commit();
        Vector3 bubblePos = bubble.position;
        // The bubble rises from 0.7 to 0.8 above the citizen as it fades in; at lerpFactor 0.5 it
        // sits 0.75 above.
        bubblePos.y = Mathf.Lerp(transform.position.y + 0.7f, transform.position.y + 0.8f, lerpFactor);
        bubble.position = bubblePos;
    }

    public virtual void Main() {
    }
}
