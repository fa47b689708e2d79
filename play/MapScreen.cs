using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// The Game scene's map as text, a character a cell (the legend is in the README).
/// </summary>
public static class MapScreen
{
	public static void Append(StringBuilder screen, GameRules rules)
	{
		var tilemap = rules.tilemap;
		var marks = new Dictionary<Vector3Int, char>();
		// Later marks overwrite earlier ones in a cell, so the order below sets priority: the hero
		// over copies, copies over guards, and so on back to Start.
		void Mark(Transform transform, char mark) => marks[tilemap.WorldToCell(transform.position)] = mark;

		foreach (var start in GameObject.FindGameObjectsWithTag("Start")) Mark(start.transform, 'S');
		foreach (var end in GameObject.FindGameObjectsWithTag("End"))
			Mark(end.transform, end.GetComponentInChildren<Collider2D>().enabled ? 'E' : 'O');
		foreach (var ring in GameObject.FindGameObjectsWithTag("MolecularDisassembler"))
			foreach (Transform point in ring.transform) Mark(point, 'T');
		foreach (var door in GameObject.FindGameObjectsWithTag("Door"))
		{
			Mark(door.transform.GetChild(0), 't');
			// Child 0 is the door's trigger and child 1 its block, as Prefabs adds them. The block
			// shows D while its collider is on.
			Mark(door.transform.GetChild(1), door.transform.GetChild(1).GetComponent<Collider2D>().enabled ? 'D' : '/');
		}
		foreach (var capsule in GameObject.FindGameObjectsWithTag("Collectible")) Mark(capsule.transform, 'c');
		foreach (var guard in GameObject.FindGameObjectsWithTag("DocMEntity")) Mark(guard.transform, 'G');
		foreach (Transform copy in rules.clones.transform)
			if (copy.gameObject.activeSelf) Mark(copy, 'h');
		if (rules.hero.activeSelf) Mark(rules.hero.transform, rules.hero.GetComponent<SpriteRenderer>().color.a < 0.9f ? '%' : '@');

		var clock = Object.FindObjectOfType<DriverClock>();
		screen.AppendLine("turn " + rules.TurnCount + "  clock " + Mathf.RoundToInt(clock.TimePassed.fillAmount * 100) + "%  capsules " + rules.driverLock.remaining);
		var bounds = tilemap.cellBounds;
		// Rows are printed from the top row, yMax - 1, down to yMin.
		for (int y = bounds.yMax - 1; y >= bounds.yMin; y--)
		{
			var row = new StringBuilder();
			for (int x = bounds.xMin; x < bounds.xMax; x++)
			{
				var cell = new Vector3Int(x, y, 0);
				row.Append(marks.TryGetValue(cell, out var mark) ? mark : Ground(tilemap.GetTile(cell)));
			}
			// TrimEnd drops trailing empty cells, so rows can differ in length.
			screen.AppendLine(row.ToString().TrimEnd());
		}
	}

	static char Ground(TileBase tile)
	{
		switch (tile == null ? null : tile.name)
		{
			case "wall": return '#';
			case "holomur": return '~';
			case "echo": return ',';
			case null: return ' ';
			default: return '.';
		}
	}
}
