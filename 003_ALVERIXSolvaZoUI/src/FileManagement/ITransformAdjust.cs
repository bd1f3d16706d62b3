namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// A component that aligns its object to the HEORedire standing for it.
    /// </summary>
    public interface ITransformAdjust
    {
        void AdjustTransform(HEORedire redire);
    }
}
