using System;

/// <summary>
/// The content of index.json: every level's path in play order, each under its mode's folder.
/// </summary>
[Serializable]
public class StreamDataIndex
{
	public string[] levels;
}
