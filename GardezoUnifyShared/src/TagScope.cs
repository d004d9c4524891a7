namespace Gardezo.UnifyShared
{
    /// <summary>
    /// The level a tag belongs to.
    /// </summary>
    public enum TagScope
    {
        Software,
        Application,
        Project,
        Group,
        Scene,
    }
}
