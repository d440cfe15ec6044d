namespace gisOverlay
{
    class gnFace
    {
    }
}
