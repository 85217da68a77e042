// Stand-in for the spline plug-in's Spline: a Hermite (Catmull-Rom style) curve through its nodes, sampled by distance along it.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Segment i runs from node i to node i + 1 as its parameter goes from 0 to 1. A node's tangent is
/// the difference of its neighbours, halved inside the path and one-sided at the ends, scaled by
/// (1 - Tension): tension 1 gives straight pieces. Distances are arc lengths from the first node.
/// Node positions and tensions are read when the nodes are added.
/// </summary>
public class Spline
{
	// Each segment's arc length is tabled at Steps sub-intervals, each integrated with 5-point
	// Gauss-Legendre quadrature.
	const int Steps = 16;
	static readonly double[] s_GaussX = { -0.9061798459386640, -0.5384693101056831, 0.0, 0.5384693101056831, 0.9061798459386640 };
	static readonly double[] s_GaussW = { 0.2369268850561891, 0.4786286704993665, 0.5688888888888889, 0.4786286704993665, 0.2369268850561891 };

	readonly List<Vector3> m_Points = new List<Vector3>();
	readonly List<float> m_Tensions = new List<float>();
	readonly List<Vec> m_Tangents = new List<Vec>();
	// Per segment: the distance at its start, and the length from its start at each sub-interval end.
	readonly List<double> m_SegmentStart = new List<double>();
	readonly List<double[]> m_StepLengths = new List<double[]>();
	double m_Length;

	int SegmentCount { get { return Math.Max(0, m_Points.Count - 1); } }

	/// <summary>Appends the nodes in order; null or destroyed entries are skipped.</summary>
	public void AddNodes(SplineNode[] nodes)
	{
		if (nodes == null) return;
		int oldCount = m_Points.Count;
		foreach (SplineNode node in nodes)
		{
			if (node == null) continue;
			m_Points.Add(node.transform.position);
			m_Tensions.Add(node.Tension);
		}
		if (m_Points.Count == oldCount) return;
		// The old last node gains a neighbour, so its tangent and the segment before it change.
		Rebuild(Math.Max(0, oldCount - 2));
	}

	public void Clear()
	{
		m_Points.Clear();
		m_Tensions.Clear();
		m_Tangents.Clear();
		m_SegmentStart.Clear();
		m_StepLengths.Clear();
		m_Length = 0;
	}

	/// <summary>The arc length of the whole path.</summary>
	public double GetSplineLength()
	{
		return m_Length;
	}

	/// <summary>The point at a distance along the path, clamped to [0, length].</summary>
	public Vector3 GetPositionOnSpline(double distance)
	{
		int segIdx;
		double segParam;
		RecalculateParameter(distance, out segIdx, out segParam);
		return GetPositionOnSpline(segIdx, segParam);
	}

	/// <summary>The point at a parameter from 0 to 1 within a segment.</summary>
	public Vector3 GetPositionOnSpline(int segmentIndex, double segmentParam)
	{
		if (m_Points.Count == 0) return Vector3.zero;
		if (m_Points.Count == 1) return m_Points[0];
		ClampSegment(ref segmentIndex, ref segmentParam);
		return Evaluate(segmentIndex, segmentParam, 0).ToVector3();
	}

	/// <summary>The rotation facing along the path at a distance, clamped to [0, length].</summary>
	public Quaternion GetQuaternionOnSpline(double distance)
	{
		int segIdx;
		double segParam;
		RecalculateParameter(distance, out segIdx, out segParam);
		return GetQuaternionOnSpline(segIdx, segParam);
	}

	/// <summary>The rotation facing along the path, up being Vector3.up, at a parameter within a segment.</summary>
	public Quaternion GetQuaternionOnSpline(int segmentIndex, double segmentParam)
	{
		if (SegmentCount == 0) return Quaternion.identity;
		ClampSegment(ref segmentIndex, ref segmentParam);
		Vec chord = Vec.From(m_Points[segmentIndex + 1]) - Vec.From(m_Points[segmentIndex]);
		double scale = Math.Max(chord.Magnitude, Math.Max(m_Tangents[segmentIndex].Magnitude, m_Tangents[segmentIndex + 1].Magnitude));
		if (scale <= 0) return Quaternion.identity;
		double tiny = scale * 1e-6;
		Vec dir = Evaluate(segmentIndex, segmentParam, 1);
		if (dir.Magnitude <= tiny)
		{
			// The curve stops where a tangent is zero (tension 1); it leaves or enters the node
			// along the second derivative.
			Vec second = Evaluate(segmentIndex, segmentParam, 2);
			dir = segmentParam < 0.5 ? second : second * -1;
			if (dir.Magnitude <= tiny) dir = chord;
		}
		return Quaternion.LookRotation((dir * (1 / dir.Magnitude)).ToVector3(), Vector3.up);
	}

	/// <summary>Maps a distance along the path, clamped to [0, length], to a segment and a parameter in it.</summary>
	public void RecalculateParameter(double distance, out int segIdx, out double segParam)
	{
		segIdx = 0;
		segParam = 0;
		int count = SegmentCount;
		if (count == 0) return;
		double d = double.IsNaN(distance) ? 0 : Math.Max(0, Math.Min(distance, m_Length));

		// The last segment starting at or before d; at a node the later segment wins.
		int lo = 0, hi = count - 1;
		while (lo < hi)
		{
			int mid = (lo + hi + 1) / 2;
			if (m_SegmentStart[mid] <= d) lo = mid;
			else hi = mid - 1;
		}
		segIdx = lo;
		segParam = ParameterAt(lo, d - m_SegmentStart[lo]);
	}

	// --- curve ---

	void Rebuild(int firstSegment)
	{
		int n = m_Points.Count;
		int keepTangents = Math.Min(firstSegment, m_Tangents.Count);
		m_Tangents.RemoveRange(keepTangents, m_Tangents.Count - keepTangents);
		for (int k = m_Tangents.Count; k < n; k++) m_Tangents.Add(TangentAt(k));

		int keep = Math.Min(firstSegment, m_StepLengths.Count);
		m_SegmentStart.RemoveRange(keep, m_SegmentStart.Count - keep);
		m_StepLengths.RemoveRange(keep, m_StepLengths.Count - keep);
		m_Length = keep == 0 ? 0 : m_SegmentStart[keep - 1] + m_StepLengths[keep - 1][Steps];
		for (int i = keep; i < SegmentCount; i++)
		{
			double[] table = new double[Steps + 1];
			for (int k = 0; k < Steps; k++)
				table[k + 1] = table[k] + Integrate(i, (double)k / Steps, (double)(k + 1) / Steps);
			m_SegmentStart.Add(m_Length);
			m_StepLengths.Add(table);
			m_Length += table[Steps];
		}
	}

	Vec TangentAt(int k)
	{
		int n = m_Points.Count;
		if (n < 2) return new Vec();
		double scale = 1 - m_Tensions[k];
		if (k == 0) return (Vec.From(m_Points[1]) - Vec.From(m_Points[0])) * scale;
		if (k == n - 1) return (Vec.From(m_Points[n - 1]) - Vec.From(m_Points[n - 2])) * scale;
		return (Vec.From(m_Points[k + 1]) - Vec.From(m_Points[k - 1])) * (scale * 0.5);
	}

	void ClampSegment(ref int segmentIndex, ref double segmentParam)
	{
		segmentIndex = Math.Max(0, Math.Min(segmentIndex, SegmentCount - 1));
		segmentParam = double.IsNaN(segmentParam) ? 0 : Math.Max(0, Math.Min(segmentParam, 1));
	}

	/// <summary>The Hermite curve of a segment (order 0), or its first or second derivative.</summary>
	Vec Evaluate(int seg, double s, int order)
	{
		double s2 = s * s, s3 = s2 * s;
		double h00, h10, h01, h11;
		if (order == 0)
		{
			h00 = 2 * s3 - 3 * s2 + 1; h10 = s3 - 2 * s2 + s; h01 = -2 * s3 + 3 * s2; h11 = s3 - s2;
		}
		else if (order == 1)
		{
			h00 = 6 * s2 - 6 * s; h10 = 3 * s2 - 4 * s + 1; h01 = -6 * s2 + 6 * s; h11 = 3 * s2 - 2 * s;
		}
		else
		{
			h00 = 12 * s - 6; h10 = 6 * s - 4; h01 = -12 * s + 6; h11 = 6 * s - 2;
		}
		return Vec.From(m_Points[seg]) * h00 + m_Tangents[seg] * h10 + Vec.From(m_Points[seg + 1]) * h01 + m_Tangents[seg + 1] * h11;
	}

	/// <summary>The arc length of a segment between two parameters.</summary>
	double Integrate(int seg, double a, double b)
	{
		double half = (b - a) * 0.5, mid = (a + b) * 0.5, sum = 0;
		for (int i = 0; i < s_GaussX.Length; i++)
			sum += s_GaussW[i] * Evaluate(seg, mid + half * s_GaussX[i], 1).Magnitude;
		return sum * half;
	}

	/// <summary>The parameter at which a segment's arc length from its start reaches the given length.</summary>
	double ParameterAt(int seg, double length)
	{
		double[] table = m_StepLengths[seg];
		if (table[Steps] <= 0 || length <= 0) return 0;
		if (length >= table[Steps]) return 1;
		int k = 0;
		while (k < Steps - 1 && table[k + 1] <= length) k++;

		// Newton steps on the arc length inside the sub-interval, kept in a shrinking bracket and
		// bisecting where the curve's speed is zero.
		double a = (double)k / Steps, lo = a, hi = (double)(k + 1) / Steps;
		double span = table[k + 1] - table[k];
		double s = span > 0 ? a + (hi - a) * (length - table[k]) / span : a;
		for (int iter = 0; iter < 50; iter++)
		{
			double f = table[k] + Integrate(seg, a, s) - length;
			if (Math.Abs(f) <= 1e-9 * Math.Max(1, table[Steps])) break;
			if (f > 0) hi = s;
			else lo = s;
			double speed = Evaluate(seg, s, 1).Magnitude;
			double next = speed > 0 ? s - f / speed : double.NaN;
			s = next > lo && next < hi ? next : (lo + hi) * 0.5;
		}
		return s;
	}

	/// <summary>A double-precision vector for the curve math.</summary>
	struct Vec
	{
		public double x, y, z;

		public Vec(double x, double y, double z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public double Magnitude { get { return Math.Sqrt(x * x + y * y + z * z); } }

		public static Vec From(Vector3 v) { return new Vec(v.x, v.y, v.z); }
		public Vector3 ToVector3() { return new Vector3((float)x, (float)y, (float)z); }

		public static Vec operator +(Vec a, Vec b) { return new Vec(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vec operator -(Vec a, Vec b) { return new Vec(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vec operator *(Vec a, double d) { return new Vec(a.x * d, a.y * d, a.z * d); }
	}
}
