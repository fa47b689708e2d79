using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using RSG;

/// <summary>
/// Reads the streaming assets once, synchronously: the index, every level it lists and the texts.
/// Later calls answer from that cache; a failed read is not kept, so the next call reads again.
/// </summary>
public static class StreamData
{
	/// <summary>
	/// The index's file name. The cache belongs to the file it was read from, so naming another
	/// file reads everything again.
	/// </summary>
	public static string indexFile = "index.json";

	private static string loadedIndexFile;
	private static StreamDataIndex cachedIndex;
	private static Dictionary<string, LevelData> cachedLevels = new Dictionary<string, LevelData>();
	private static TextEntry[] texts = new TextEntry[0];

	[Serializable]
	private class TextEntry
	{
		public string key;
		public string value;
	}

	public static IPromise<StreamDataIndex> GetIndex()
	{
		return Answer(Load);
	}

	public static string[] getModeLevels(string[] levels, string mode)
	{
		return levels.Where(path => path.StartsWith(mode + "/")).ToArray();
	}

	public static LevelData[] getLevelDatas(string[] paths)
	{
		return paths.Select(path => cachedLevels[path]).ToArray();
	}

	public static IPromise<LevelData> loadLevel(string path)
	{
		return Answer(() => { Load(); return cachedLevels[path]; });
	}

	/// <summary>
	/// The mode's level at that place in play order, or null outside the mode's levels.
	/// </summary>
	public static IPromise<LevelData> GetLevel(int index, string mode)
	{
		return Answer(() =>
		{
			string[] paths = getModeLevels(Load().levels, mode);
			return index >= 0 && index < paths.Length ? cachedLevels[paths[index]] : null;
		});
	}

	/// <summary>
	/// The key's first text, or the key itself when it has none.
	/// </summary>
	public static string T(string key)
	{
		return Values(key).DefaultIfEmpty(key).First();
	}

	/// <summary>
	/// The level's dialogue lines, one a value, in file order.
	/// </summary>
	public static string[] GetLevelTexts(string levelId)
	{
		return Values(levelId).ToArray();
	}

	/// <summary>
	/// The chapter's title, then its intro.
	/// </summary>
	public static string[] GetChapterTexts(string chapter)
	{
		return Values("chapter." + chapter).ToArray();
	}

	/// <summary>
	/// The texts are read before the index, so they are there even when the index is missing.
	/// </summary>
	private static IEnumerable<string> Values(string key)
	{
		GetIndex();
		return texts.Where(text => text.key == key).Select(text => text.value);
	}

	private static StreamDataIndex Load()
	{
		if (cachedIndex != null && loadedIndexFile == indexFile)
			return cachedIndex;
		string folder = Application.streamingAssetsPath + "/";
		texts = JsonHelper.getJsonArray<TextEntry>(File.ReadAllText(folder + "texts.json")) ?? texts;
		var index = JsonUtility.FromJson<StreamDataIndex>(File.ReadAllText(folder + indexFile));
		cachedLevels = index.levels.ToDictionary(path => path, path =>
		{
			var data = JsonUtility.FromJson<LevelData>(File.ReadAllText(folder + path));
			data.path = path;
			data.id = LevelData.AssetPathToId(path);
			return data;
		});
		loadedIndexFile = indexFile;
		return cachedIndex = index;
	}

	private static IPromise<T> Answer<T>(Func<T> read)
	{
		try
		{
			return Promise<T>.Resolved(read());
		}
		catch (Exception exception)
		{
			return Promise<T>.Rejected(exception);
		}
	}
}
