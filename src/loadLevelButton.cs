/*
 * Labels a level button with its level number on Awake and, on click, stores that number in
 * oldmainMenuManager.levelIndexToLoad.
 */
using System;
using UnityEngine;
using System.Runtime.CompilerServices;

[Serializable]
public class loadLevelButton : MonoBehaviour
{
	public int levelIndexToLoad;

	public void Awake()
	{
		UILabel aLabel = transform.Find("Label").gameObject.GetComponent(typeof(UILabel)) as UILabel;
		aLabel.text = levelIndexToLoad.ToString();
	}

	public void OnClick()
	{
		oldmainMenuManager.levelIndexToLoad = levelIndexToLoad;
	}

}
