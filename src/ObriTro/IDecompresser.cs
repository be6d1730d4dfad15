namespace ObriTro
{
    /// <summary>
    /// What a Decompresser reports to once its archive is unpacked, or could not be.
    /// </summary>
    public interface IDecompresser
    {
        void DecompressSuccess(Decompresser decompresser, string path);
        void DecompressFailed(Decompresser decompresser, string error);
    }

    /// <summary>
    /// What a MultiDecompresser reports to, per item and for the whole list.
    /// </summary>
    public interface IMultiDecompresser
    {
        void DecompressProgress(int completedCount, int failedCount, int totalCount);
        void AllDecompressComplete(int failCount);
        void SingleDecompressSuccess(Decompresser decompresser, string path);
        void SingleDecompressFailed(Decompresser decompresser, string error);
    }
}
