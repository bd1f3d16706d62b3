/*
 * Enumerates three object kinds the builder model distinguishes: heo, hep and audio.
 */
namespace ALVERIX.SolvaZo.Builder.Model
{
    public enum ObjectType
    {
        heo,
        hep,
        audio
    }
}
