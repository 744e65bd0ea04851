using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scrolls the registered materials' texture offset by a step every interval seconds of game time.
/// </summary>
public class TexShiftManager : MonoBehaviour
{
	private class Entry
	{
		public Material material;
		public float interval;
		public Vector2 step;
		public float nextTime;
	}

	private List<Entry> entries = new List<Entry>();

	// The last argument is accepted as callers pass it (always false) and has no effect.
	public void AddMaterial(Material material, float interval, Vector2 step, bool unused)
	{
		RemoveMaterial(material);
		Entry e = new Entry();
		e.material = material;
		e.interval = interval;
		e.step = step;
		e.nextTime = TimeManager.Instance.MasterSource.TotalTime + interval;
		entries.Add(e);
	}

	public void RemoveMaterial(Material material)
	{
		entries.RemoveAll(e => e.material == material);
	}

	void Update()
	{
		float time = TimeManager.Instance.MasterSource.TotalTime;
		foreach (Entry e in entries)
		{
			if (time >= e.nextTime)
			{
				e.material.mainTextureOffset = e.material.mainTextureOffset + e.step;
				e.nextTime = time + e.interval;
			}
		}
	}
}
