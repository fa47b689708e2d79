using System;
using AnimationHelper;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A menu of entries turned like a spiral: the selected entry comes first in the labels. The arrow
/// keys move the selection, wrapping around at either end.
/// </summary>
public class SpiraleMenu : MonoBehaviour
{
	[Serializable]
	public class MenuEntry
	{
		/// <summary>Null for a locked entry: triggering it does nothing.</summary>
		public string action;
		public string titleLabel;
		public string label;
	}

	public Text titleText;
	public Text entryTitleText;
	public Text[] labels = new Text[0];

	public Action<string> onActionTrigger;

	private string title;
	private MenuEntry[] entries = new MenuEntry[0];
	private int selected;
	private Coroutine runningAnimation;
	private bool hiding;

	public string menuTitle
	{
		get { return title; }
		set
		{
			title = value;
			Refresh();
		}
	}

	public void SetEntries(MenuEntry[] entries)
	{
		this.entries = entries;
		SetSelectedEntry(selected);
	}

	/// <summary>
	/// Clamped to the entries, so -1 selects the first.
	/// </summary>
	public void SetSelectedEntry(int index)
	{
		selected = Math.Max(0, Math.Min(index, entries.Length - 1));
		Refresh();
	}

	public void TriggerSelectedEntry()
	{
		if (entries.Length > 0 && entries[selected].action != null) onActionTrigger(entries[selected].action);
	}

	public void AnimateShow(Action callback = null)
	{
		Animate(false, callback);
	}

	public void AnimateHide(Action callback)
	{
		Animate(true, callback);
	}

	/// <summary>
	/// Scales the menu in or out over 0.3 s. A new animation cancels the one still running, whose
	/// callback then never runs.
	/// </summary>
	private void Animate(bool hide, Action callback)
	{
		if (runningAnimation != null) StopCoroutine(runningAnimation);
		hiding = hide;
		runningAnimation = this.AnimateOverTime01(0.3f, progress =>
		{
			transform.localScale = Vector3.one * (hide ? 1 - progress : progress);
			if (progress == 1)
			{
				runningAnimation = null;
				if (callback != null) callback();
			}
		});
	}

	void Update()
	{
		if (hiding || entries.Length == 0) return;
		var step = 0;
		if (Input.GetButtonDown("Horizontal1")) step = Math.Sign(Input.GetAxis("Horizontal1"));
		else if (Input.GetButtonDown("Vertical1")) step = -Math.Sign(Input.GetAxis("Vertical1"));
		if (step != 0) SetSelectedEntry((selected + step + entries.Length) % entries.Length);
	}

	private void Refresh()
	{
		titleText.text = title;
		entryTitleText.text = entries.Length > 0 ? entries[selected].titleLabel : string.Empty;
		for (int i = 0; i < labels.Length; i++)
			labels[i].text = i < entries.Length ? entries[(selected + i) % entries.Length].label : string.Empty;
	}
}
