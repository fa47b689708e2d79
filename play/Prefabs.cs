using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// The prefabs, tiles and sprites that AssetProvider hands out, made once, outside every scene.
/// The art is blank sprites.
/// </summary>
public static class Prefabs
{
	public static TileBase[] tiles;
	public static GameObject start, end, collectible, docM, docMEntity, heroCopy, speech, door, molecularDisassembler, tpVfx, runner;
	public static Sprite[] docSprites, doc2Sprites, echoSprites;

	public static void Make()
	{
		// Made once. A second call returns at once, and every scene built afterwards reuses these
		// same objects.
		if (tiles != null) return;
		// Host.makingPrefabs stays true while everything here is made and is set back to false
		// after the last prefab.
		Host.makingPrefabs = true;
		// MapScreen.Ground matches on these names: wall gives #, holomur gives ~, echo gives a
		// comma, and floor falls to its default, a dot.
		tiles = new TileBase[] {
			MakeTile("floor", Tile.ColliderType.None, Color.white),
			MakeTile("wall", Tile.ColliderType.Grid, Color.white),
			MakeTile("holomur", Tile.ColliderType.Grid, new Color(0.4f, 0.8f, 1f, 1f)),
			MakeTile("echo", Tile.ColliderType.None, Color.white),
		};
		docSprites = new[] { Build.Blank("doc") };
		doc2Sprites = new[] { Build.Blank("doc2") };
		echoSprites = new[] { Build.Blank("echo") };

		start = Build.Obj("Start", null, "Start");
		Build.Sprite(Build.Obj("Light", start.transform), "startLight");

		end = Build.Obj("End", null, "End");
		var endLock = Build.Obj("Lock", end.transform);
		Build.Sprite(endLock, "end");
		endLock.AddComponent<SelfAnimated>().currentAnimation = "closed";
		// MapScreen shows the end as open once this collider is disabled.
		endLock.AddComponent<BoxCollider2D>();

		collectible = Build.Obj("Collectible", null, "Collectible");
		Build.Sprite(collectible, "capsule");
		collectible.AddComponent<TriggerScript>();
		collectible.AddComponent<Animator>();
		collectible.AddComponent<BoxCollider2D>().isTrigger = true;

		docM = Build.Obj("DocM", null, "DocM");
		docM.AddComponent<DocM>();
		Build.Sprite(Build.Obj("Light", docM.transform), "docMLight");

		docMEntity = Walker("DocMEntity", "DocMEntity");
		var follower = docMEntity.AddComponent<PathFollower>();
		follower.path = new List<Vector3> { Vector3.zero };
		follower.orientations = new List<Orientation> { Orientation.DOWN };
		docMEntity.AddComponent<BoxCollider2D>();
		// Child 0 is the Torch, which Walker adds first.
		docMEntity.transform.GetChild(0).gameObject.AddComponent<DynamicLight2D.DynamicLight>();

		heroCopy = Walker("HeroCopy", null);

		speech = Build.Ui("Speech");
		speech.transform.position = new Vector3(0, -100, 0);
		speech.AddComponent<FollowHero>();
		Build.Label("Text", speech.transform);

		door = Build.Obj("Door", null, "Door");
		var driverDoor = door.AddComponent<DriverDoor>();
		driverDoor.triggerActivatedColor = Color.green;
		// Trigger must be added before DoorBlock, because MapScreen reads child 0 as the trigger
		// and child 1 as the block.
		driverDoor.trigger = Animated(Build.Obj("Trigger", door.transform), "trigger");
		driverDoor.door = Animated(Build.Obj("DoorBlock", door.transform), "door");
		driverDoor.door.AddComponent<BoxCollider2D>();

		molecularDisassembler = Build.Obj("MolecularDisassembler", null, "MolecularDisassembler");
		// Each child point of the ring is marked T on the map.
		Build.Sprite(Build.Obj("Point", molecularDisassembler.transform), "teleporter");

		tpVfx = Build.Obj("TPVFX");
		tpVfx.AddComponent<LineRenderer>();
		tpVfx.AddComponent<DriverTPVFX>();

		runner = Build.Obj("Runner");
		runner.AddComponent<Runner>();
		Host.makingPrefabs = false;
	}

	static TileBase MakeTile(string name, Tile.ColliderType colliderType, Color color)
	{
		var tile = ScriptableObject.CreateInstance<Tile>();
		tile.name = name;
		tile.colliderType = colliderType;
		tile.color = color;
		tile.sprite = Build.Blank(name);
		return tile;
	}

	/// <summary>A walker (the hero, its copies, the guard): torch then shadow as children.</summary>
	public static GameObject Walker(string name, string tag)
	{
		var go = Build.Obj(name, null, tag);
		Build.Sprite(go, name);
		go.AddComponent<SelfAnimated>().currentAnimation = "MoveDOWN";
		// Torch comes before Shadow, so callers reach the torch as child 0.
		Build.Obj("Torch", go.transform);
		Build.Obj("Shadow", go.transform);
		return go;
	}

	static GameObject Animated(GameObject go, string sprite)
	{
		Build.Sprite(go, sprite);
		go.AddComponent<SelfAnimated>().currentAnimation = "default";
		return go;
	}
}
