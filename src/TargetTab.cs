namespace MiriLor
{
    /// <summary>
    /// Pages of the main TabControl, in their order.
    /// </summary>
    public enum TargetTab
    {
        Distance,
        Profile,
        Options
    }
}
