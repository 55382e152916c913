namespace Bezier.BezierAnimation
{
	// Play state of a BezierCurveTransformAnimation.
	public enum Status
	{
		Playing,
		Paused,
		Stopped
	}
}
