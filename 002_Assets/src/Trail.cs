using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// A line drawn through the winning symbols of a payline, made of stretched bar sprites between
/// its points. Either BuildLine draws the whole line through requiredPoints at once, or the
/// object is moved (tweened) along the payline and the line trails behind it, passing exactly
/// through each of requiredPoints the head has gone beyond. Points older than lifeTime drop off
/// the tail. Setting endEmit stops the head from drawing; the line then fades off the tail and
/// the object removes itself. Die fades the whole line out at once.
/// </summary>
public class Trail : MonoBehaviour
{
	public struct Point
	{
		public Vector3 position;
		public Quaternion rotation;
		public float timeCreated;

		public Point(Vector3 position, Quaternion rotation)
		{
			this.position = position;
			this.rotation = rotation;
			this.timeCreated = Time.time;
		}
	}

	public tk2dSlicedSprite SegmentPrefab;
	public float width = 8f;
	public float minVertexDistance = 10f;
	public float lifeTime = 1f;
	public bool endEmit = false;
	public Point[] requiredPoints;

	private List<Point> points = new List<Point>();
	private List<tk2dSlicedSprite> segments = new List<tk2dSlicedSprite>();
	private int nextRequired = 0;
	private bool built = false;
	private bool dying = false;

	private float alpha = 1f;
	public float Alpha
	{
		get { return alpha; }
		set
		{
			alpha = value;
			Render();
		}
	}

	public int PointCount
	{
		get { return points.Count; }
	}

	/// <summary>
	/// Draws the whole line through requiredPoints now.
	/// </summary>
	public void BuildLine()
	{
		built = true;
		points.Clear();
		foreach (Point p in requiredPoints)
		{
			points.Add(new Point(p.position, p.rotation));
		}
		nextRequired = requiredPoints.Length;
		Render();
	}

	public void Die()
	{
		if (dying)
		{
			return;
		}
		dying = true;
		endEmit = true;
		HOTween.To(this, 0.25f, new TweenParms()
			.Prop("Alpha", 0f)
			.OnComplete(() => { Destroy(gameObject); }));
	}

	void Update()
	{
		if (!built && !endEmit)
		{
			Emit(transform.position);
		}

		// drop the points that have lived too long off the tail
		float now = Time.time;
		while (points.Count > 0 && now - points[0].timeCreated > lifeTime)
		{
			points.RemoveAt(0);
		}

		Render();

		if ((endEmit || built) && points.Count == 0 && !dying)
		{
			dying = true;
			Destroy(gameObject);
		}
	}

	private void Emit(Vector3 head)
	{
		if (requiredPoints != null && requiredPoints.Length > 0)
		{
			// add each required corner once the head has gone beyond it
			while (nextRequired < requiredPoints.Length && Reached(nextRequired, head))
			{
				points.Add(new Point(requiredPoints[nextRequired].position, requiredPoints[nextRequired].rotation));
				nextRequired++;
			}
		}
		else if (points.Count == 0 || Vector3.Distance(points[points.Count - 1].position, head) >= minVertexDistance)
		{
			points.Add(new Point(head, transform.rotation));
		}
	}

	private bool Reached(int index, Vector3 head)
	{
		if (index == 0)
		{
			return true;
		}
		Vector3 from = requiredPoints[index - 1].position;
		Vector3 to = requiredPoints[index].position;
		float dx = to.x - from.x, dy = to.y - from.y, dz = to.z - from.z;
		float lengthSq = dx * dx + dy * dy + dz * dz;
		if (lengthSq == 0)
		{
			return true;
		}
		float along = ((head.x - from.x) * dx + (head.y - from.y) * dy + (head.z - from.z) * dz) / lengthSq;
		return along >= 0.999f;
	}

	/// <summary>
	/// Lays one bar sprite between each pair of neighbouring points (and from the last point to the
	/// moving head while it draws), faded by the age of its older end.
	/// </summary>
	private void Render()
	{
		List<Vector3> line = new List<Vector3>();
		List<float> ages = new List<float>();
		float now = Time.time;
		foreach (Point p in points)
		{
			line.Add(p.position);
			ages.Add(now - p.timeCreated);
		}
		if (!built && !endEmit && points.Count > 0)
		{
			line.Add(transform.position);
			ages.Add(0f);
		}

		int needed = Math.Max(0, line.Count - 1);
		while (segments.Count < needed && SegmentPrefab != null)
		{
			tk2dSlicedSprite segment = Instantiate(SegmentPrefab, Vector3.zero, Quaternion.identity) as tk2dSlicedSprite;
			segment.transform.parent = transform;
			segments.Add(segment);
		}

		for (int i = 0; i < segments.Count; i++)
		{
			tk2dSlicedSprite segment = segments[i];
			if (i >= needed)
			{
				segment.gameObject.SetActive(false);
				continue;
			}
			Vector3 a = line[i];
			Vector3 b = line[i + 1];
			float length = Vector3.Distance(a, b);
			float angle = (float)(Math.Atan2(b.y - a.y, b.x - a.x) * Mathf.Rad2Deg);

			segment.gameObject.SetActive(true);
			segment.transform.position = new Vector3((a.x + b.x) / 2f, (a.y + b.y) / 2f, (a.z + b.z) / 2f);
			segment.transform.rotation = Quaternion.Euler(0, 0, angle);
			segment.dimensions = new Vector2(length, width);

			float fade = lifeTime > 0 ? 1f - ages[i] / lifeTime : 1f;
			if (fade < 0f)
			{
				fade = 0f;
			}
			segment.color = new Color(1, 1, 1, fade * alpha);
		}
	}
}
