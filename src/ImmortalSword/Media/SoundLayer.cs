/*
 * A single layer, Default, which Audio.PlaySound takes as its default argument.
 */
namespace ImmortalSword.Media
{
    public enum SoundLayer
    {
        Default,
    }
}
