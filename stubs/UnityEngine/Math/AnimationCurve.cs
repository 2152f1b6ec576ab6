// Stand-in for Unity: AnimationCurve (keys added by time/value with automatic clamped smooth tangents; Hermite Evaluate, clamped outside the keys).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationCurve
    {
        readonly List<float> times = new List<float>();
        readonly List<float> values = new List<float>();
        readonly List<float> tangents = new List<float>();


        public int AddKey(float time, float value)
        {
            int i = 0;
            while (i < times.Count && times[i] < time) i++;
            if (i < times.Count && times[i] == time) return -1;
            times.Insert(i, time); values.Insert(i, value); tangents.Insert(i, 0f);
            for (int k = 0; k < times.Count; k++) tangents[k] = AutoTangent(k);
            return i;
        }

        float AutoTangent(int k)
        {
            if (k == 0 || k == times.Count - 1) return 0f;
            float prev = values[k - 1], cur = values[k], next = values[k + 1];
            if ((cur >= prev && cur >= next) || (cur <= prev && cur <= next)) return 0f;
            return (next - prev) / (times[k + 1] - times[k - 1]);
        }

        public float Evaluate(float time)
        {
            int n = times.Count;
            if (n == 0) return 0f;
            if (time <= times[0]) return values[0];
            if (time >= times[n - 1]) return values[n - 1];
            int i = 0;
            while (times[i + 1] < time) i++;
            float dt = times[i + 1] - times[i];
            float t = (time - times[i]) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * values[i] + (t3 - 2 * t2 + t) * dt * tangents[i]
                 + (-2 * t3 + 3 * t2) * values[i + 1] + (t3 - t2) * dt * tangents[i + 1];
        }
    }
}
