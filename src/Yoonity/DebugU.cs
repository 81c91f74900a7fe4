namespace Yoonity
{
    /// <summary>The debug switch: on, the store logs its actions and the chest timers run on short spans.</summary>
    public static class DebugU
    {
        public static bool enabled;
    }
}
