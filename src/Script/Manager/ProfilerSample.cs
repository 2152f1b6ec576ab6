/*
 * Adds up elapsed Stopwatch ticks per sample name. BeginSample pushes a name with its start
 * timestamp. EndSample pops the latest entry and adds its interval to that name's total, so nested
 * pairs must close in reverse order.
 */
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// 性能采样：BeginSample/EndSample成对使用，按名字累计耗时
/// </summary>
public static class ProfilerSample
{
    static Stack<KeyValuePair<string, long>> sampleStack = new Stack<KeyValuePair<string, long>>();
    static Dictionary<string, long> sampleTicks = new Dictionary<string, long>();

    public static void BeginSample(string name)
    {
        sampleStack.Push(new KeyValuePair<string, long>(name, Stopwatch.GetTimestamp()));
    }

    public static void EndSample()
    {
        if (sampleStack.Count <= 0)
        {
            return;
        }
        KeyValuePair<string, long> sample = sampleStack.Pop();
        long ticks;
        sampleTicks.TryGetValue(sample.Key, out ticks);
        sampleTicks[sample.Key] = ticks + Stopwatch.GetTimestamp() - sample.Value;
    }
}
