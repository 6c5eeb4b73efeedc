/*
 * Converts RTF markup to plain text by loading it into a temporary WinForms RichTextBox and
 * reading back its Text. Input that doesn't start with the RTF header is returned unchanged.
 */
using System;
using System.Windows.Forms;


namespace NorlaLio
{
public class RTF
{
	public string StripRTF(string rtfString) 
	{
		string plainText = rtfString;
		try
		{
			// Check if it is rich text; no need to strip rtf tags if it isn't
			if (IsRichText(rtfString))
			{
				// Initialize rich text box;
				// Richtextbox will strip off all the rtf tags automatically
				// when we assign any text containing rtf tags to it
				using (RichTextBox rtf = new RichTextBox())
				{
					rtf.Rtf = rtfString;
					plainText = rtf.Text;
				}
			}
			else
				plainText = rtfString;
		}
		catch
		{
			throw;
		}
		return plainText;
	}

	// This function tests whether string is in rich text format.
	public bool IsRichText(string testString)
	{
		// Surrounding whitespace is ignored, so "  {\rtf1" counts as rich text. Null gives false,
		// which makes StripRTF return null.
		if (testString != null && testString.Trim().StartsWith(@"{\rtf"))
			return true;
		else
			return false;
	}

}
}
