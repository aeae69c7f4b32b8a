/*
 * Chooses which AudioManager source and mixer group a clip plays through.
 */
namespace WelbeVel.Audio
{
    public enum SoundType
    {
        UI,
        FX
    }
}
