using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One archive: download it if it has a size, then unzip, then report to the owner.
/// </summary>
public class AppFile : FileManager.CreateFileDelegate, FileManager.UnZipFileDelegate, ConnectionDelegate
{
	public int fileType;
	public string filePath;
	public double fileSize;
	
	public bool isDownloading;
	public bool isUnziping;
	public float downloadProgress;
	public float unzipProgress;
	public AppFileDelegate _delegate;

	public AppFile( AppFileDelegate _delegate, string filePath, int fileType )
	{
		this._delegate = _delegate;
		this.fileType = fileType;
		// "path|size" sets the expected byte size; with no '|', size 0 marks a local archive that
		// is unzipped without downloading.
		string[] pathAndSize = filePath.Split('|');
		this.filePath = pathAndSize[0];
		if( pathAndSize.Length > 1 )
		{
			this.fileSize = double.Parse(pathAndSize[1]);
		}
		else
		{
			this.fileSize = 0;
		}
	}
	
	void FileManager.UnZipFileDelegate.didUnZipFileBegin( string path, float fileSize )
	{
		unzipProgress = 0;
		postProgress();
		isUnziping = true;
	}
	
	void FileManager.UnZipFileDelegate.didUnZipFileProgress( string path, float progress )
	{
		unzipProgress = progress;
		postProgress();
	}
	void FileManager.UnZipFileDelegate.didUnZipFileFinished( string path )
	{
		unzipProgress = 1;
		postProgress();
		isUnziping = false;
		if( _delegate != null )
		{
			_delegate.didAppFileDownloadFinished(this);
		}
		
		// Root archives are named "<version>.<ext>"; the leading number becomes the saved data
		// version and must parse as int.
		if( fileType == AppFileType.Root )
		{
			string[] pathParts = path.Split('/');
			string[] nameParts = pathParts[pathParts.Length - 1].Split('.');
			string version = nameParts[0];
			AppConfig.userConfig.dataVersion = int.Parse(version);
			AppConfig.saveData();
		}
	}
	
	public void doDownload()
	{
		// Size 0 skips the network and unzips filePath in place.
		if( fileSize == 0 )
		{
			didCreateFileFinished(filePath);
		}
		else if( !isDownloading )
		{
			isDownloading = true;
			Connection.DownloadFile(100, this,filePath);
			postProgress();
		}
	}

	public void didConnectionSuccess( int requestCode, Dictionary<string, object> result, Dictionary<string, string> header )
	{
		string path = FileManager.AddAppStoragePath("Downloads/");
		string fileName = System.IO.Path.GetFileName(result["FileName"].ToString().Replace('\\', '/'));
		byte[] binary = (byte[])result["File"];
		
		// Only the bare file name is kept, after backslashes become '/'; an empty name, "." or
		// ".." fails the file instead of writing.
		if( string.IsNullOrEmpty(fileName) || fileName == "." || fileName == ".." )
		{
			_delegate.didAppFileDownloadFail(this);
			return;
		}
		
		FileManager.currentManager.createFile(this, path, fileName, binary);
	}
	
	public void didConnectionUpdate( float progress )
	{
		downloadProgress = progress;
		postProgress();
	}

	public void didConnectionFail( int requestCode, Dictionary<string, string> header ) 
	{
		isDownloading = false;
		_delegate.didAppFileDownloadFail(this);
	}
	
	public void didCreateFileFinished( string filePath )
	{
		isDownloading = false;
		
		FileManager.currentManager.unZipFile(this, filePath, string.Empty, AppFileType.toPath(fileType), true);
	}
	
	public void didCreateFileFail( string filePath )
	{
		// A failed write starts the download again, with no retry limit.
		isDownloading = false;
		doDownload();
	}
	
	public interface AppFileDelegate
	{
		void didAppFileDownloadFail( AppFile appfile );
		void didAppFileDownloadProgress( AppFile appfile, double downloadedSize );
		void didAppFileDownloadFinished( AppFile appFile );
	}
	
	private void postProgress()
	{
		// Download counts for 90% of the size and unzip for 10%; e.g. 1000 bytes at 50% downloaded
		// report 450.
		if( fileSize != 0 )
		{
			double downloadedPart = downloadProgress * (fileSize * 0.9);
			double unzippedPart = unzipProgress * (fileSize * 0.1);
			_delegate.didAppFileDownloadProgress(this, downloadedPart + unzippedPart);
		}
		else
		{
			// Sized-less files report unzip progress 0..1, the same unit as their 1 count in the
			// owner's total.
			_delegate.didAppFileDownloadProgress(this, unzipProgress);
		}
	}
}
