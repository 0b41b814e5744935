/*
 * Holds one task as an ID and a text key; Description looks that key up through TextBase each time
 * it is read.
 */
using System;

[Serializable] 
public class GameTask
{
	public string ID;
	public string DescriptionID;
	
	public GameTask()
	{
	}

	public GameTask(GameTask source)
	{
		CopyFrom(source);
	}

	public string Description
	{
		get { return TextBase.GetText(DescriptionID); }
	}

	public void CopyFrom(GameTask source)
	{
		ID = source.ID;
		DescriptionID = source.DescriptionID;
	}
}
