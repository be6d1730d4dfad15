using UnityEngine;

namespace ObriTro
{
    /// <summary>
    /// What a Downloader reports to: the finished request, and for a success the path of the file
    /// it wrote.
    /// </summary>
    public interface IDownloader
    {
        void DownloadSuccess(Downloader downloader, WWW www, string path);
        void DownloadFailed(Downloader downloader, WWW www);
    }

    /// <summary>
    /// What a MultiDownloader reports to, per item and for the whole list.
    /// </summary>
    public interface IMultiDownloader
    {
        void DownloadProgress(int completedCount, int failedCount, int totalCount);
        void AllDownloadComplete(int failCount);
        void SingleDownloadSuccess(Downloader downloader, WWW www, string path);
        void SingleDownloadFailed(Downloader downloader, WWW www);
    }
}
