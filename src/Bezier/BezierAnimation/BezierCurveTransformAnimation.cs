/*
 * Moves target along a chain of cubic Bezier segments taken from this object's children. Each
 * segment shares its first child with the previous segment's last. StartSegment snaps the target
 * to the segment's start and plays it. Update advances it over segmentDuration and then chains the
 * next segment or stops. target must be set before StartSegment.
 */
using System;
using UnityEngine;

namespace Bezier.BezierAnimation
{
	// Moves a target along cubic Bezier segments built from this object's children:
	// child 0 is the path start, then every segment adds control point 1, control point 2 and its end point.
	public class BezierCurveTransformAnimation : MonoBehaviour
	{
		[Serializable]
		public class BezierSegment
		{
			public Transform startPoint;
			public Transform controlPoint1;
			public Transform controlPoint2;
			public Transform endPoint;
		}

		public float segmentDuration = 1f;
		public Transform target { get; set; }
		public int segmentIndex = -1;
		public Status status = Status.Stopped;
		public BezierSegment activeSegment;

		private float segmentTime;

		private int segmentCount
		{
			// Example: 7 children give (7 - 1) / 3 = 2 segments, and 4 give 1.
			get { return (transform.childCount - 1) / 3; }
		}

		public void StartSegment(int index)
		{
			segmentIndex = index;
			activeSegment = new BezierSegment
			{
				startPoint = transform.GetChild(index * 3),
				controlPoint1 = transform.GetChild(index * 3 + 1),
				controlPoint2 = transform.GetChild(index * 3 + 2),
				endPoint = transform.GetChild(index * 3 + 3)
			};
			segmentTime = 0f;
			// Snaps to the start, so a new segment begins exactly on its first point.
			target.position = activeSegment.startPoint.position;
			status = Status.Playing;
		}

		public void Stop()
		{
			status = Status.Stopped;
			segmentIndex = -1;
		}

		public void Pause()
		{
			if (status == Status.Playing)
			{
				status = Status.Paused;
			}
		}

		public void Resume()
		{
			if (status == Status.Paused)
			{
				status = Status.Playing;
			}
		}

		private void Update()
		{
			if (status != Status.Playing)
			{
				return;
			}

			segmentTime += Time.deltaTime;
			float t = Mathf.Clamp01(segmentTime / segmentDuration);
			target.position = GetPoint(activeSegment, t);

			if (t >= 1f)
			{
				// The next segment starts in the same frame, and time past t = 1 is dropped.
				if (segmentIndex + 1 < segmentCount)
				{
					StartSegment(segmentIndex + 1);
				}
				else
				{
					Stop();
				}
			}
		}

		private static Vector3 GetPoint(BezierSegment segment, float t)
		{
			float u = 1f - t;
			// Bernstein weights; at t = 0.5 they are 1/8, 3/8, 3/8 and 1/8.
			return u * u * u * segment.startPoint.position
				+ 3f * u * u * t * segment.controlPoint1.position
				+ 3f * u * t * t * segment.controlPoint2.position
				+ t * t * t * segment.endPoint.position;
		}
	}
}
