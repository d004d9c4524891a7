using System;

namespace Gardezo.Platform
{
    /// <summary>
    /// Tells the linker to keep the marked type or member; with AllMembers, every member of the type.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }
}
