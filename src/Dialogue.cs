/*
 * Holds serializable dialogue data: protagonists carry sprite names and name and text colors, and
 * nodes tie an ID and a protagonist to a line of text.
 */
using UnityEngine;

[System.Serializable]
public class Dialogue
{
    [System.Serializable]
    public class DialogueProtagonist
    {
        public string name;
        public string spritename;
        public string envSpritename;
        public Color nameColor;
        public Color textColor;

        /// <summary>
        /// Only writes the given name to the Unity log and reads none of the protagonist's fields.
        /// </summary>
        public virtual void GetProtagonistParameter(string name)
        {
        Debug.Log(name);
        return;
        }
    }

    [System.Serializable]
    public class DialogueNode
    {
        public string nodeID;
        public string protagonist;
        public string text;

        public virtual void GetNodeText(string nodeID)
        {
		}
    }

    public DialogueProtagonist[] protagonists;
    public DialogueNode[] nodes;

    public virtual void ShowNextDialogueNode()
    {

    }

    public virtual void ShowNewBlabla()
    {

    }
}
