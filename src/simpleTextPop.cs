/*
 * Shows a random localized citizen line on this object while a collider is inside its trigger, and
 * hides it on exit.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class simpleTextPop : MonoBehaviour
{
    public string citizenSpeach;
    [HideInInspector]
    public string[] texts;
    private CitizenContainer citizensCollection;
    private tk2dTextMesh newTextMesh;

    public virtual void Start()
    {
        // Forces z to 0.1 while keeping x and y.
        transform.position = new Vector3(transform.position.x, transform.position.y, 0.1f);
        newTextMesh = (tk2dTextMesh)gameObject.AddComponent(typeof(tk2dTextMesh));

        tk2dFontData dinBold = (tk2dFontData)Resources.Load("Fonts/dinBoldIt12px data", typeof(tk2dFontData));//load data
        newTextMesh.formatting = true;
        newTextMesh.wordWrapWidth = 100;
        newTextMesh.maxChars = 180;
        newTextMesh.LineSpacing = -0.05f;
        newTextMesh.font = dinBold;
        newTextMesh.anchor = TextAnchor.MiddleCenter;

        texts = LoadMultipleText();
        // Random.Range with ints excludes the upper bound, so any index from 0 to Length - 1 can
        // be picked.
        newTextMesh.text = texts[Random.Range(0, texts.Length)];

        newTextMesh.scale = new Vector3(1, 1, 1);
        newTextMesh.color = new Color(1, 1, 1, 0.3f);
        newTextMesh.Commit(); // This makes the settings applicable
        // The text stays hidden until OnTriggerEnter enables the renderer.
        renderer.enabled = false;
    }

    public virtual void OnTriggerEnter()
    {
        // A new line is drawn only when there is more than one to choose from, and it can repeat
        // the current one.
        if (texts.Length > 1) newTextMesh.text = texts[Random.Range(0, texts.Length)];
        newTextMesh.Commit();
        renderer.enabled = true;
    }

    public virtual void OnTriggerExit()
    {
        renderer.enabled = false;
    }

    public virtual string[] LoadMultipleText()
    {
        Array lines = new Array();
        citizensCollection = CitizenContainer.Load(Resources.Load("XML/Citizens") as TextAsset);
        foreach (citizenXml npc in citizensCollection.citizens)
        {
            // Matches by substring, so every entry whose speachName contains citizenSpeach is
            // collected; an empty citizenSpeach matches all.
            if (npc.speachName.Contains(citizenSpeach))
                if (PlayerPrefs.GetString("Language", "English") == "French")
                {
                    lines.Add(npc.fr);
                }
                else
                {
                    lines.Add(npc.eng);
                }
        }
        return lines.ToBuiltin(typeof(string)) as string[];
    }

    public virtual void Main()
    {
    }

}
