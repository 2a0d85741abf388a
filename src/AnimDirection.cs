namespace MiriLor
{
    /// <summary>
    /// Direction in which a page slides out.
    /// </summary>
    public enum AnimDirection
    {
        Left,
        Right
    }
}
