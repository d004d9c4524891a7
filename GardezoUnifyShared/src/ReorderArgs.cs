namespace Gardezo.UnifyShared
{
    /// <summary>
    /// The from and to indexes of a list reorder.
    /// </summary>
    public class ReorderArgs
    {
        public ReorderArgs(int from, int to)
        {
            From = from;
            To = to;
        }

        public int From { get; }
        public int To { get; }
    }
}
