/*
 * Holds one question's text and its choices, each with its own text and consequence strings; a
 * null choice list counts as zero.
 */
using System.Collections.Generic;

public class VNQuestion
{
	public class VNChoice
	{
		public string choiceText = string.Empty;
		public List<string> consequences;
	}

	public string questionText = string.Empty;
	public List<VNChoice> choices = null;
	public int vnidx;

	public int getChoiceAmount()
	{
		if (choices == null)
			return 0;

		return choices.Count;
	}
}
