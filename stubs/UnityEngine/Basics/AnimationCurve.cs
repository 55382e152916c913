// Stand-in for UnityEngine.AnimationCurve and Keyframe: keys evaluated by cubic Hermite interpolation with their tangents.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] float m_Time, m_Value, m_InTangent, m_OutTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }
        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Curve;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public AnimationCurve() : this(new Keyframe[0]) { }
        public Keyframe[] keys { get => (Keyframe[])m_Curve.Clone(); set { m_Curve = (Keyframe[])(value ?? new Keyframe[0]).Clone(); Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time)); } }
        public int length => m_Curve.Length;
        public Keyframe this[int index] => m_Curve[index];

        public float Evaluate(float t)
        {
            var k = m_Curve;
            if (k.Length == 0) return 0f;
            // Outside its keys the curve holds the first or last value, as Unity's default wrap
            // modes do, but this stub has no preWrapMode or postWrapMode to change that.
            if (t <= k[0].time) return k[0].value;
            if (t >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 1;
            while (k[i].time < t) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float p = (t - a.time) / dt, p2 = p * p, p3 = p2 * p;
            return (2 * p3 - 3 * p2 + 1) * a.value + (p3 - 2 * p2 + p) * a.outTangent * dt + (-2 * p3 + 3 * p2) * b.value + (p3 - p2) * b.inTangent * dt;
        }
    }
}
