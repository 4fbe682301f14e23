/*
 * Swaps a neon sign for a typed-out citizen line while glitch mode is on and this sign's connector
 * is the one the virtual cursor is on. Start builds a hidden child text mesh holding the localized
 * line from LoadText. Update watches for glitch mode changes, and Typewriter reveals the line one
 * character at a time.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Interference/NeonText")]

public class neonTextScript : MonoBehaviour //Inherits from MonoBehaviour
{
    public string citizenSpeach;
    private string mytext;
    public tk2dSlicedSprite lightSprite;
    public Transform associatedConnector;
    /// <summary>
    /// With 20, Typewriter waits at least 0.05 s between characters, so a 60-character line takes
    /// about 3 s.
    /// </summary>
    private int charsPerSecond = 20;
    private Color lightColor;
    private tk2dSprite neon;
    private tk2dTextMesh textmesh;
    private CitizenContainer citizensCollection;
    private bool oldGlitchMode;

    public void Update()
    {
        if (associatedConnector == null) return;

        if (virtualCursorManager.currentMatrixConnector == associatedConnector)
        {
            // Only changes in glitch mode are acted on, and oldGlitchMode is updated only while
            // this connector is selected, so a toggle made elsewhere is handled when the cursor
            // comes back if the state still differs.
            if (levelManager.glitchMode != oldGlitchMode)
            {
                if (levelManager.glitchMode)
                {
                    lightSprite.color = Color.blue;
                    neon.color = Color.black;
                    textmesh.gameObject.active = true;
                    // Clearing the text lets Typewriter rebuild it from an empty string.
                    textmesh.text = "";
                    StartCoroutine(Typewriter());
                }
                else
                {
                    lightSprite.color = lightColor;
                    // Stopping the running Typewriter and resetting these makes the next one
                    // start alone from the first character with no delay.
                    StopAllCoroutines();
                    offset = 0;
                    nextChar = 0;
                    textmesh.Commit();
                    textmesh.gameObject.active = false;

                    neon.color = Color.white;
                }
                oldGlitchMode = levelManager.glitchMode;
            }
        }
    }
    private int offset;
    private float nextChar;
    /// <summary>
    /// Runs one loop step per frame; a character is appended only once Time.time passes nextChar,
    /// so output is capped both by charsPerSecond and by the frame rate.
    /// </summary>
    public virtual IEnumerator Typewriter() //Javascript functions maps to the System.Collections.IEnumerator type
    {
        while (offset < mytext.Length)
        {
            char charval = mytext[offset];
            if (charval == '\n')
            {
                // A newline is consumed without waiting for the delay and without adding a
                // character.
                textmesh.text = textmesh.text + "";
                textmesh.Commit();
                offset++;
            }
            else
                //else write the next character provided we're ready for it yet ('nextChar' blocks printing until sufficient time has elapsed)
                if (Time.time > nextChar)
                {
                    textmesh.text = textmesh.text + charval;
                    textmesh.Commit();
                    nextChar = Time.time + (1f / charsPerSecond);
                    offset++;
                }

            yield return new WaitForSeconds(0);
        }
    }

    public virtual void Start()
    {
        lightColor = lightSprite.color;

        neon = (tk2dSprite)gameObject.GetComponent(typeof(tk2dSprite));

        GameObject newGo = new GameObject("TextMesh");
        newGo.transform.parent = transform;
        newGo.transform.localPosition = new Vector3(-1.8f, 0.75f, -0.5f);//local position
        newGo.transform.localRotation = Quaternion.identity; //Aligned with parent
        newGo.transform.localScale = Vector3.one;  // Unit Vector aka 1,1,1
        // This local variable shadows the field until the assignment near the end of Start; Update
        // relies on the field being set.
        tk2dTextMesh textmesh = (tk2dTextMesh)newGo.AddComponent(typeof(tk2dTextMesh));

        tk2dFontData dinBold = (tk2dFontData)Resources.Load("Fonts/dinBoldIt12px data", typeof(tk2dFontData));//load data
        textmesh.formatting = true;
        textmesh.anchor = TextAnchor.UpperLeft;
        textmesh.wordWrapWidth = 230;
        textmesh.maxChars = 180;
        textmesh.LineSpacing = -0.05f;
        textmesh.font = dinBold;
        mytext = LoadText();
        // The full text is set here once, while hidden, before Typewriter ever clears it.
        textmesh.text = mytext;
        textmesh.scale = new Vector3(1.5f, 1.5f, 1);
        // Overrides the UpperLeft anchor set above, before the single Commit.
        textmesh.anchor = TextAnchor.MiddleCenter;
        textmesh.color = Color.cyan;
        textmesh.Commit(); // This makes the settings applicable

        this.textmesh = textmesh;
        // Stays hidden until Update sees glitch mode turn on.
        this.textmesh.gameObject.active = false;
    }

    /// <summary>
    /// Returns the first citizen entry whose speachName equals citizenSpeach, in French when the
    /// saved Language preference is French and in English otherwise; returns null if none matches.
    /// </summary>
    public virtual string LoadText()
    {
        string result = null;
        citizensCollection = CitizenContainer.Load(Resources.Load("XML/Citizens") as TextAsset);
        foreach (citizenXml npc in citizensCollection.citizens)
        {
            if (npc.speachName == citizenSpeach)
            {
                if (PlayerPrefs.GetString("Language", "English") == "French")
                {
                    result = npc.fr;
                    break;
                }
                else
                {
                    result = npc.eng;
                    break;
                }
            }
        }
        return result;
    }

    public virtual void Main()
    {
    }
}
