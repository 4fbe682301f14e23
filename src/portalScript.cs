/*
 * Draws a portal's trigger and spawn box in the editor, shows a localized label that fades in as
 * the player approaches, and hands scene changes to the UI root when something enters the trigger.
 * ActivePortal must run first: it finds the Player, creates the label and sets isActive, which
 * gates Update.
 */
using UnityEngine;

[System.Serializable]
public class portalScript : MonoBehaviour
{

    public int sharedID; //similar to the scene name but for the portal linked to
    public string connectedScene;
    public string textXML;
    public Vector2 spawn;
    private bool isActive = false;
    private Transform player;
    private tk2dTextMesh textmesh;
    private PortalContainer portalsCollection;

    public virtual void OnDrawGizmos()
    {
        Vector2 boundsCenter = new Vector2(collider.bounds.center.x, collider.bounds.center.y);
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(boundsCenter, new Vector3(collider.bounds.size.x, collider.bounds.size.y, 1));
        // spawn is added as an offset to the world position, ignoring rotation and scale.
        Gizmos.DrawWireCube(transform.position + new Vector3(spawn.x, spawn.y, 0.05f), new Vector3(0.5f, 1.4f, 1));
        Gizmos.color = new Color(0.0f, 1, 1, 0.2f);
        Gizmos.DrawCube(boundsCenter, new Vector3(collider.bounds.size.x, collider.bounds.size.y, 1));
        Gizmos.DrawCube(transform.position + new Vector3(spawn.x, spawn.y, 0.05f), new Vector3(0.5f, 1.4f, 1));
    }

    public virtual void Update()
    {
        if (isActive)
        {
            if (textmesh.transform.renderer.isVisible)
            {
                Vector2 playerPos = new Vector2(player.position.x, player.position.y);
                Vector2 portalPos = new Vector2(transform.position.x, transform.position.y);
                float distToPlayer = Vector2.Distance(playerPos, portalPos);

                // Alpha is only written within 6 units; farther away it keeps its last value.
                if (distToPlayer <= 6)
                {
                    Color fadeColor = textmesh.color;
                    // InverseLerp from 5 to 2 clamps: at 5 or more alpha is 0, at 3.5 it is 0.5,
                    // and at 2 or less it is 1.
                    fadeColor.a = Mathf.InverseLerp(5, 2, distToPlayer);
                    textmesh.color = fadeColor;
                    textmesh.Commit();
                }
            }
        }
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        // Any collider entering sets the ID, even when connectedScene is empty and no scene change
        // follows.
        playerscript.lastPortalID = sharedID;
        if (!string.IsNullOrEmpty(connectedScene))
            if (connectedScene == "mainMenu")
                UserInterfaceManager.UIroot.SendMessage("FadeAndQuit");
            else
                UserInterfaceManager.UIroot.SendMessage("FadeAndLoadScene", connectedScene);
    }

    public virtual void ActivePortal()
    {
        player = (GameObject.FindGameObjectWithTag("Player")).transform;
        GameObject newGo = new GameObject("TextMesh");
        newGo.transform.parent = transform;
        newGo.transform.localPosition = Vector3.zero;
        tk2dTextMesh textmesh = (tk2dTextMesh)newGo.AddComponent(typeof(tk2dTextMesh));

        tk2dFontData dinBold = (tk2dFontData)Resources.Load("Fonts/dinBoldIt12px data", typeof(tk2dFontData));//load data
        textmesh.formatting = true;
        textmesh.wordWrapWidth = 150;
        textmesh.maxChars = 100;
        textmesh.font = dinBold;
        textmesh.text = LoadText();
        textmesh.scale = new Vector3(1.5f, 1.5f, 1);
        textmesh.anchor = TextAnchor.MiddleCenter;
        Color textColor = textmesh.color;
        // The label starts fully transparent, so it only appears once Update fades it in.
        textColor.a = 0.0f;
        textmesh.color = textColor;

        textmesh.Commit(); // This makes the settings applicable
        this.textmesh = textmesh;

        isActive = true;

    }

    /// <summary>
    /// Falls back to the GameObject name when textXML is empty; otherwise it looks up the portal
    /// entry named textXML and picks French or English by the saved Language preference.
    /// </summary>
    public virtual string LoadText()
    {
        string text = null;
        if (string.IsNullOrEmpty(textXML))
        {
            text = gameObject.name;
        }
        else
        {
            portalsCollection = PortalContainer.Load(Resources.Load("XML/Portals") as TextAsset);
            foreach (portalXml portal in portalsCollection.portals)
            {
                if (portal.name == textXML)
                {
                    if (PlayerPrefs.GetString("Language", "English") == "French")
                    {
                        text = portal.fr;
                        break;
                    }
                    else
                    {
                        text = portal.eng;
                        break;
                    }
                }
                // Reached only after a non-matching entry, so the result is ??? when nothing
                // matches, and null when the list is empty.
                text = "???";
            }
        }
        return text;
    }
    public virtual void Main()
    {
    }



}
