/*
 * Loads a cinematic description from a text resource, shows its panels one at a time on
 * alternating left and right anchors, then fades a black panel in. LoadCinematic fills cinePanels
 * from the PanelContainer and calls ComputeNewPanel, which starts ShowNewPanel for the next panel
 * and MoveOldPanels to slide the earlier ones up. Each advance clears canSkip and the any-key
 * prompt, and ShowNewPanel sets them again only after the panel's time has passed, so Update can
 * advance only after that wait. The key press after the last panel runs HidePanels, which ends in
 * FinishedCinematic.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Plays a cinematic made of panels shown one after another, alternating between the left and right anchors.
/// </summary>

public class CinematicPlayer : MonoBehaviour
{
	public string debugCinematic;

	private GameObject anchorLeft;
	private GameObject anchorRight;
	private UIPanel mainPanel;
	private UIPanel blackPanel;
	private GameObject anyKey;
	private bool anchorSide;
	private PanelContainer panelsCollection;
	/// <summary>
	/// Replaced by the data's generalOffset in LoadCinematic.
	/// </summary>
	private int pixelOffset = 300;
	private cinePanel[] cinePanels;
	private int panelIndex;
	private bool canSkip;

	void Start ()
	{
		anyKey = transform.Find("Camera/Panel/AnchorCenter/AnyKey").gameObject;
		anchorLeft = transform.Find("Camera/Panel/AnchorLeft").gameObject;
		anchorRight = transform.Find("Camera/Panel/AnchorRight").gameObject;
		mainPanel = transform.Find("Camera/Panel").gameObject.GetComponent<UIPanel>();
		blackPanel = transform.Find("Camera/BGPanel").gameObject.GetComponent<UIPanel>();

		blackPanel.alpha = 0f;
		anyKey.SetActive(false);

		// Without a Level-tagged object the player runs standalone: it loads the localisation
		// prefab and plays debugCinematic; with a Level present, Start does not begin playback.
		GameObject level = GameObject.FindGameObjectWithTag("Level");
		if (!level)
		{
			Instantiate((GameObject)Resources.Load("Localisation/_Localization", typeof(GameObject)));
			StartCoroutine(LoadCinematic(debugCinematic));
		}
	}

	public IEnumerator LoadCinematic (string cinematicFileName)
	{
		TextAsset cinematicData = Resources.Load("Cinematics/Data/" + cinematicFileName) as TextAsset;

		// With no matching resource, the UI root gets LevelIntro and the player is destroyed
		// before any panel is built.
		if (!cinematicData)
		{
			Debug.Log("There is no cinematic with this name... Destroy Cinematic!");
			UserInterfaceManager.UIroot.SendMessage("LevelIntro");
			Destroy(gameObject);
			yield break;
		}

		panelsCollection = PanelContainer.Load(cinematicData);
		pixelOffset = panelsCollection.generalOffset;
		cinePanels = new cinePanel[panelsCollection.panels.Count];

		for (int i = 0; i < cinePanels.Length; i++)
		{
			cinePanels[i] = new cinePanel();
			cinePanels[i].panel = Resources.Load("Cinematics/Panels/" + panelsCollection.panels[i].name) as GameObject;
			cinePanels[i].zOffset = panelsCollection.panels[i].offset;
			cinePanels[i].time = panelsCollection.panels[i].time;
		}

		yield return new WaitForSeconds(0.5f);

		ComputeNewPanel();
	}

	void Update ()
	{
		if (Input.anyKeyDown && canSkip) ComputeNewPanel();
	}

	public void ComputeNewPanel ()
	{
		// panelIndex equals the length only once every panel has been shown, so this press fades
		// out instead of showing a panel.
		if (panelIndex == cinePanels.Length)
		{
			canSkip = false;
			anyKey.SetActive(false);
			StartCoroutine(HidePanels());
		}
		else
		{
			GameObject anchor = anchorSide ? anchorRight : anchorLeft;

			StartCoroutine(ShowNewPanel(panelIndex, anchor));
			// Receives panelIndex before the increment, so it moves exactly the panels already
			// shown, indices 0 to panelIndex-1.
			StartCoroutine(MoveOldPanels(panelIndex));

			canSkip = false;
			anyKey.SetActive(false);
			anchorSide = !anchorSide;
			panelIndex++;
		}
	}

	public IEnumerator ShowNewPanel (int index, GameObject anchor)
	{
		yield return new WaitForSeconds(0.25f);

		// A missing prefab ends the whole cinematic through the fade, and canSkip stays false.
		if (!cinePanels[index].panel)
		{
			StartCoroutine(HidePanels());
			Debug.Log("Attention, Un panel de la playlist n'a pu être trouvé, Fermeture Cinematic!");
			yield break;
		}

		cinePanels[index].newPanel = (GameObject)Instantiate(cinePanels[index].panel, transform.position, Quaternion.identity);
		cinePanels[index].newPanel.transform.parent = anchor.transform;
		// The data's offset is applied as a negative local z.
		cinePanels[index].newPanel.transform.localPosition = new Vector3(0f, 0f, -cinePanels[index].zOffset);
		cinePanels[index].newPanel.transform.localScale = new Vector3(1f, 1f, 1f);

		yield return new WaitForSeconds(cinePanels[index].time);

		canSkip = true;
		anyKey.SetActive(true);
	}

	/// <summary>
	/// Slides the panels already on screen up by the pixel offset.
	/// </summary>

	public IEnumerator MoveOldPanels (int count)
	{
		if (count > 0)
		{
			float timer = 0f;

			for (int n = 0; n < count; n++)
			{
				// Each panel moves from its current y, so repeated calls stack: with an offset of
				// 300, the first panel goes 0 to 300, then 300 to 600 on the next advance.
				cinePanels[n].lastPos = cinePanels[n].newPanel.transform.localPosition.y;
				cinePanels[n].nextPos = cinePanels[n].lastPos + pixelOffset;
			}

			while (timer <= 1)
			{
				// The timer gains 4 per second, so the slide takes about a quarter second;
				// SmoothStep clamps t, so a last step past 1 still lands on nextPos.
				timer += Time.deltaTime * 4;

				for (int n = 0; n < count; n++)
				{
					Vector3 pos = cinePanels[n].newPanel.transform.localPosition;
					pos.y = Mathf.SmoothStep(cinePanels[n].lastPos, cinePanels[n].nextPos, timer);
					cinePanels[n].newPanel.transform.localPosition = pos;
				}

				yield return null;
			}
		}
	}

	public IEnumerator HidePanels ()
	{
		float timer = 0f;

		while (timer <= 1)
		{
			timer += Time.deltaTime * 4;
			blackPanel.alpha = Mathf.Lerp(0f, 1f, timer);
			yield return null;
		}

		FinishedCinematic();
	}

	public void FinishedCinematic ()
	{
		GameObject level = GameObject.FindGameObjectWithTag("Level");

		if (level)
		{
			// endCall, when set in the data, names the message sent to the UI root; the standalone
			// case sends nothing and only destroys the player.
			if (!string.IsNullOrEmpty(panelsCollection.endCall))
				UserInterfaceManager.UIroot.SendMessage(panelsCollection.endCall);
			else
				UserInterfaceManager.UIroot.SendMessage("ResumeAfterCinematic");
		}

		Destroy(gameObject);
	}
}
