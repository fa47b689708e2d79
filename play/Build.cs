using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Small helpers to make a scene's objects in code, as the Unity editor would have saved them.
/// </summary>
public static class Build
{
	public static GameObject Obj(string name, Transform parent = null, string tag = null)
	{
		return Place(new GameObject(name), parent, tag, true);
	}

	/// <summary>A UI object: its transform is a RectTransform.</summary>
	public static GameObject Ui(string name, Transform parent = null, bool active = true)
	{
		return Place(new GameObject(name, typeof(RectTransform)), parent, null, active);
	}

	static GameObject Place(GameObject go, Transform parent, string tag, bool active)
	{
		if (parent != null) go.transform.SetParent(parent, false);
		if (tag != null) go.tag = tag;
		go.SetActive(active);
		return go;
	}

	/// <summary>A text; with an id it is translated by TranslatedText at its Start.</summary>
	public static Text Label(string name, Transform parent, string id = null)
	{
		var text = Ui(name, parent).AddComponent<Text>();
		if (id != null) text.gameObject.AddComponent<TranslatedText>().id = id;
		return text;
	}

	public static Image Picture(string name, Transform parent)
	{
		var image = Ui(name, parent).AddComponent<Image>();
		image.sprite = Blank(name);
		return image;
	}

	public static Button Btn(string name, Transform parent, string labelId = null, UnityAction onClick = null)
	{
		var go = Ui(name, parent);
		go.AddComponent<Image>();
		var button = go.AddComponent<Button>();
		if (labelId != null) Label("Label", go.transform, labelId);
		if (onClick != null) button.onClick.AddListener(onClick);
		return button;
	}

	public static Sprite Blank(string name)
	{
		return new Sprite { name = name };
	}

	public static SpriteRenderer Sprite(GameObject go, string name)
	{
		var renderer = go.AddComponent<SpriteRenderer>();
		renderer.sprite = Blank(name);
		return renderer;
	}
}
