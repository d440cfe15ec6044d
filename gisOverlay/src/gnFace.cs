/*
 * Declares the empty internal class `gnFace`, which has no members.
 */
namespace gisOverlay
{
    class gnFace
    {
    }
}
