/*
 * Reveals a label's text one character at a time: Start wraps the label's text to fit its line
 * width, Update shows a longer prefix at charsPerSecond, and NewBipperMessage restarts the reveal
 * with new text.
 */
using System;
using UnityEngine;
using System.Runtime.CompilerServices;

[Serializable]
public class UpdateLabelTypewriter : MonoBehaviour
{
	private UILabel mLabel;
	public int charsPerSecond = 40;
	private string mText;
	private int mOffset;
	private float mNextChar;

	public void Start()
	{
		if (mLabel == null)
		{
			mLabel = this.GetComponent(typeof(UILabel)) as UILabel;
			mLabel.supportEncoding = false;
			mLabel.symbolStyle = UIFont.SymbolStyle.None;
			mText = mLabel.font.WrapText(mLabel.text, (mLabel.lineWidth / mLabel.cachedTransform.localScale.x), mLabel.maxLineCount, false, UIFont.SymbolStyle.None);
		}
	}

	public void Update()
	{
		// Types the next character of mText each 1 / charsPerSecond.
		if (mText != null && mOffset < mText.Length && Time.time > mNextChar)
		{
			mLabel.text = mText.Substring(0, ++mOffset);
			mNextChar = Time.time + 1f / charsPerSecond;
		}
	}

	public void NewBipperMessage(string sms)
	{
		mText = sms;
		// Zeroing mNextChar lets the first character show on the next Update; text given here is
		// not wrapped like the initial text.
		mOffset = 0;
		mNextChar = 0;
	}

}
