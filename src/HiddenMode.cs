/*
 * Enumerates the Hidden modes a profile can select, with Off as zero.
 */
namespace YargHiddenNotes
{
    public enum HiddenMode
    {
        Off = 0,
        Lite = 1,
        Normal = 2,
        Aggressive = 3
    }
}
