using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// Placeholder that turns itself into a talking citizen of citizenType; levelManager hands it the
/// shared bubble and the player, and the placeholder component removes itself once done.
/// </summary>
[System.Serializable]
public class citizenSpawn : MonoBehaviour
{
	public citizenTypes citizenType;
	// Every XML/Citizens entry whose speachName contains this key is one of the citizen's lines.
	public string citizenSpeach = "";

	public virtual System.Collections.IEnumerator CreateCitizen(Transform bubble, tk2dSprite bgSprite, tk2dTextMesh textMesh, Transform player)
	{
		gameObject.name = "citizen-" + citizenType.ToString();
		gameObject.layer = LayerMask.NameToLayer("Detectors");
		// The trigger reaches past the 1 unit that citizenMonologue fades the bubble in at.
		SphereCollider aCollider = (SphereCollider)gameObject.AddComponent(typeof(SphereCollider));
		aCollider.isTrigger = true;
		aCollider.radius = 1.5f;
		// A kinematic, fully frozen body lets the trigger report contacts without moving.
		Rigidbody aRigidbody = (Rigidbody)gameObject.AddComponent(typeof(Rigidbody));
		aRigidbody.isKinematic = true;
		aRigidbody.useGravity = false;
		aRigidbody.constraints = RigidbodyConstraints.FreezeAll;
		citizenMonologue monologue = (citizenMonologue)gameObject.AddComponent(typeof(citizenMonologue));
		monologue.player = player;
		monologue.bubble = bubble;
		monologue.bgSprite = bgSprite;
		monologue.textMesh = textMesh;
		// Lines in the stored language, as simpleTextPop.LoadMultipleText picks them.
		Array lines = new Array();
		foreach (citizenXml npc in CitizenContainer.Load(Resources.Load("XML/Citizens") as TextAsset).citizens)
			if (npc.speachName.Contains(citizenSpeach))
				lines.Add(PlayerPrefs.GetString("Language", "English") == "French" ? npc.fr : npc.eng);
		monologue.text = lines.ToBuiltin(typeof(string)) as string[];
		yield return null;
		// Removes only this placeholder component; the citizen stays.
		Destroy(this);
	}
}
