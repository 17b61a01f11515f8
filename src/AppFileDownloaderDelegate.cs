/*
 * Declares three downloader callbacks: whether new files exist, progress as a float with done and
 * total file counts, and the end.
 */
using UnityEngine;

public interface AppFileDownloaderDelegate {
	void didAppFileDownloaderHasNewFiles(AppFileDownloader downloader, bool hasFile);
	void didAppFileDownloaderProgress(AppFileDownloader downloader, float progress, int fileCount, int fileTotalCount);
	void didAppFileDownloaderEnd(AppFileDownloader downloader);
}
