/*
 * When no label is assigned, takes the UILabel on this object, turns off encoding and symbols, and
 * stores its text wrapped to lineWidth divided by the x scale.
 */
using UnityEngine;

/// <summary>
/// Keeps the wrapped text of a label.
/// </summary>

public class ChangeTextLabel : MonoBehaviour
{
	public UILabel mLabel;
	public string mText;
	public int mOffset;
	public float mNextChar;

	void Start ()
	{
		if (mLabel == null)
		{
			mLabel = GetComponent<UILabel>();
			mLabel.supportEncoding = false;
			mLabel.symbolStyle = UIFont.SymbolStyle.None;
			mText = mLabel.font.WrapText(mLabel.text, mLabel.lineWidth / mLabel.cachedTransform.localScale.x, mLabel.maxLineCount, false, UIFont.SymbolStyle.None);
		}
	}
}
