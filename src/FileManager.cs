/*
 * Wraps file access for a Unity app. Static helpers check, list and delete files under root paths
 * held in static fields. Instance methods run coroutines that write files, load audio clips and
 * asset-bundle scenes, and unpack zip archives, and they report back through the nested delegate
 * interfaces. Audio clips and bundles are cached per instance by path, and bundles stay loaded
 * until unloadSceneFromPath releases them. Coroutine work needs a live instance, usually reached
 * through currentManager, which finds a GameObject named "FileManager" and keeps its component.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using UnityEngine;
using UnityEngine.UI;

public class FileManager : MonoBehaviour
{
	public static string DefaultBooksDirectory;
	public static string DefaultWordsDirectory;
	public static string DefaultOtherDirectory;
	public static string DefaultPreviewDirectory = null;

    public static FileManager staticManager;
	/// <summary>
	/// Backing values for AppDataPath, AppStoragePath and AppDownloadPath; this class reads them
	/// but never sets them, so callers must assign them before any path helper is used.
	/// </summary>
	public static string _AppDataPath;
	public static string _AppStoragePath;
	public static string _AppDownloadPath;
    /// <summary>
    /// Audio clips keyed by file path, created on the first loadAudioClipFromPath call.
    /// </summary>
    private Dictionary<string, AudioClip> clipCache;
    /// <summary>
    /// Asset bundles keyed by file path, created on the first loadSceneFromPath call and read by
    /// loadScene and unloadSceneFromPath.
    /// </summary>
    private Dictionary<string, AssetBundle> loadedAssets;

    public static bool Is_Return_Progress = false;

    //單例
    public static FileManager currentManager
    {
        get
        {
            // The lookup runs only while nothing is cached; if Find returns null, the next access
            // searches again.
            if (staticManager == null)
            {
                GameObject managerObject = GameObject.Find("FileManager");
                if (managerObject != null)
                {
                    staticManager = managerObject.GetComponent<FileManager>();
                }
            }
            return staticManager;
        }
    }
    
    public interface AudioDelegate
    {
        void didAudioLoaded(string tag, string path, AudioClip clip);
        void didAudioNotFound(string tag, string path);
    }

    public interface SceneLoaderDelegate
    {
        void didSceneLoaded(string path);
        void didSceneNotFound(string path);
    }
    
    public interface UnZipFileDelegate
    {
        void didUnZipFileBegin(string path, float fileSize);
        void didUnZipFileProgress(string path, float progress);
        void didUnZipFileFinished(string path);
    }

	public interface CreateFileDelegate
	{
		void didCreateFileFinished(string filePath);
		void didCreateFileFail(string filePath);
	}

    
    public static string getMD5(string path)
    {
        // Hashes the whole file; BitConverter yields uppercase pairs such as "A1-0F", and removing
        // the dashes leaves 32 hex characters for the 16-byte MD5.
        using (MD5 md5 = MD5.Create())
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }
    }

    public static bool isFileExist(string path)
    {
        // A jar URL can't be checked with File.Exists, so a WWW request is polled in a busy loop
        // on the calling thread until it finishes or reports an error; the file counts as present
        // when no error was set.
        if (path.Contains("jar:file://"))
        {
            WWW request = new WWW(path);
            while (!request.isDone && string.IsNullOrEmpty(request.error)){}
            return string.IsNullOrEmpty(request.error);
        }
        else
        {
            return File.Exists(path);
        }

    }

    public static bool isDirectoryExist(string path)
    {
        return Directory.Exists(path);
    }

    public static bool isFileExistOnStorage(string path)
    {
        // A relative name such as "a.mp3" is checked as "<storage root>/a.mp3".
        return isFileExist(AddAppStoragePath(path));
    }

    public static bool isFileExistOnDownload(string path)
    {
        return isFileExist(AddAppDownloadPath(path));
    }

    public static string AppDataPath
    {
		get { return _AppDataPath; }
    }

    public static string AppStoragePath
    {
		get { return _AppStoragePath; }
    }

    public static string AppDownloadPath
    {
		get { return _AppDownloadPath; }
    }

    public static string AddAppStoragePath(string path)
    {
		// Always joins with a slash, even if the root already ends in one: a root of "/data/"
		// gives "/data//x".
		return string.Format("{0}/{1}", AppStoragePath, path);
    }

    public static string AddAppDownloadPath(string path)
    {
		return string.Format("{0}/{1}", AppDownloadPath, path);
    }

    public static void reinstallNewVersion()
    {
    }

    /// <summary>
    /// Empties Resource/AppData under the storage root but keeps the folder itself; a missing
    /// folder makes this a no-op.
    /// </summary>
    public static void removeAllGameRes()
    {
		if (!isDirectoryExist(AddAppStoragePath("Resource/AppData")))
        {
            return;
        }

		DirectoryInfo dicInfo = new DirectoryInfo(AddAppStoragePath("Resource/AppData"));

        foreach (FileInfo file in dicInfo.GetFiles())
        {
            File.Delete(file.FullName);
        }

        foreach (DirectoryInfo subDic in dicInfo.GetDirectories())
        {
            Directory.Delete(subDic.FullName, true);
        }
    }

    public static void deleteAllFile()
    {
		// Clears everything under the storage root, files first, then each subfolder recursively;
		// unlike removeAllGameRes, it does not first check that the root exists.
		DirectoryInfo dicInfo = new DirectoryInfo(AppStoragePath);

        foreach (FileInfo file in dicInfo.GetFiles())
        {
            File.Delete(file.FullName);
        }

        foreach (DirectoryInfo subDic in dicInfo.GetDirectories())
        {
            Directory.Delete(subDic.FullName, true);
        }
    }

    /// <summary>
    /// Folders are gathered, then the folder's files unless noFiles; with noSubDirectory false it
    /// recurses depth-first, so each parent comes before its children.
    /// </summary>
    public static List<string> listDirectory(string path, bool noDirectory, bool noFiles, bool noSubDirectory)
    {
        List<string> result = new List<string>();

        DirectoryInfo dicInfo = new DirectoryInfo(path);

        foreach (DirectoryInfo subDic in dicInfo.GetDirectories())
        {
            if (!noDirectory) { result.Add(subDic.FullName); }

            if (!noSubDirectory)
            {
                result.AddRange(listDirectory(subDic.FullName, noDirectory, noFiles, noSubDirectory).ToArray());
            }
        }

        if (!noFiles) { foreach (FileInfo file in dicInfo.GetFiles()) { result.Add(file.FullName); } }

        return result;
    }

    //創造檔案
	public void createFile(CreateFileDelegate _delegate, string filePath, string fileName, byte[] bytes)
    {
        // The write happens across frames inside the coroutine, so the outcome reaches the caller
        // only through the delegate.
        StartCoroutine(iCreateFile(_delegate, filePath, fileName, bytes));
    }

	private IEnumerator iCreateFile(CreateFileDelegate _delegate, string filePath, string fileName, byte[] bytes)
    {
		// filePath is both the folder to create and a plain prefix, so it needs a trailing
		// separator: "dir/" plus "a.txt" writes "dir/a.txt", while "dir" would write "dira.txt".
		Directory.CreateDirectory(filePath);

        // One frame passes between creating the folder and writing the file, and another before
        // the success callback.
        yield return 0;

		try
		{
			File.WriteAllBytes(filePath + fileName, bytes);
		}
		catch (Exception)
		{
			// A failed write is reported to the delegate instead of finishing.
			if (_delegate != null)
			{
				_delegate.didCreateFileFail(filePath + fileName);
			}
			yield break;
		}

        yield return 0;
        
        if (_delegate != null)
        {
            _delegate.didCreateFileFinished(filePath + fileName);
        }
    }

    public byte[] readByte(string path)
    {
        // Returns null rather than throwing when the file is absent.
        if(isFileExist(path)) {
            return File.ReadAllBytes(path);
        } else {
            return null;
        }
    }

    public string loadTextFileFromPath(string path)
    {
        if(isFileExist(path)) {
            return File.ReadAllText(path);
        } else {
            return null;
        }
    }

    public Sprite loadSpriteFromPath(string path)
    {
        if(isFileExist(path)) {
            byte[] fileData;        
            fileData = File.ReadAllBytes(path);
            // LoadImage resizes the 0x0 placeholder to the decoded image. The sprite spans the
            // whole texture with its pivot at bottom centre and 100 pixels per unit, so a 200x400
            // image becomes 2x4 units.
            Texture2D tex = new Texture2D(0, 0, TextureFormat.RGBA32, false);
            tex.filterMode = FilterMode.Bilinear;
            tex.LoadImage(fileData);
            return Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.0f), 100.0f);
        } else {
            return null;
        }
    }
    #region 加载音频
    public void clearAudioCache()
    {
        this.clipCache.Clear();
    }

    public void loadAudioClipFromPath(FileManager.AudioDelegate _delegate, string tag, string path)
    {
        // _delegate must be non-null because every branch calls it; a cache hit or a missing file
        // is answered at once, and a present file is answered later by loadWWWAudio.
        if (clipCache == null)
        {
            clipCache = new Dictionary<string, AudioClip>();
        }
        
        // 已下载...还未写如缓存...既...重复下载就直接读缓存
        if (clipCache.ContainsKey(path))
        {
            _delegate.didAudioLoaded(tag, path, clipCache[path]);
        }
        //正常下载情况
        else if (isFileExist(path))
        {
            StartCoroutine(loadWWWAudio(_delegate, tag, path));
        }
        //未下载....造个错
        else
        {
            _delegate.didAudioNotFound(tag, path);
        }
    }

    private IEnumerator loadWWWAudio(FileManager.AudioDelegate _delegate, string tag, string path)
    {
        WWW WWWLoader = new WWW("file://" + path);

        yield return WWWLoader;

        AudioClip clip = WWWLoader.GetAudioClip(false);
        
        _delegate.didAudioLoaded(tag, path, clip);

        // Two loads of one path started before either finishes both reach this point; each
        // delegate gets its own clip, but only the first clip is cached.
        if (!clipCache.ContainsKey(path))
        {
            clipCache.Add(path, clip);
        }
    }
    #endregion

    public void loadSceneFromPath(FileManager.SceneLoaderDelegate _delegate, string path)
    {  
        if (loadedAssets == null)
        {
            loadedAssets = new Dictionary<string, AssetBundle>();
        }

        // The file is checked even when its bundle is already held, so a deleted file reports not
        // found.
        if (isFileExist(path)) {
            StartCoroutine(loadScene(_delegate, path));
        } else {
            _delegate.didSceneNotFound(path);
        }
    }

    private IEnumerator loadScene(FileManager.SceneLoaderDelegate _delegate, string path)
    {
        // A bundle that is already held skips loading and goes straight to the callback.
        if (!loadedAssets.ContainsKey(path))
        {
            WWW WWWLoader = new WWW("file://" + path);
            yield return WWWLoader;

            while (!WWWLoader.isDone) yield return 0;
            
            AssetBundle newAssetBundle = WWWLoader.assetBundle;
            // Holding the bundle here keeps its scenes available until unloadSceneFromPath unloads
            // it, objects included; an overlapping load of the same path keeps the first.
            if (!loadedAssets.ContainsKey(path))
            {
                loadedAssets.Add(path, newAssetBundle);
            }
        }

        _delegate.didSceneLoaded(path);
    }

    public void unloadSceneFromPath(string path)
    {
        // Unload(true) also destroys objects loaded from the bundle; unknown paths are ignored.
        if (loadedAssets.ContainsKey(path))
        {
            loadedAssets[path].Unload(true);
            loadedAssets.Remove(path);
        }
    }

    #region 解压缩档案

    /// <summary>
    /// UnZip File
    /// </summary>
    public void unZipFile(UnZipFileDelegate _delegate, string zipFilePath, string unzipToFilePath)
    {
        // With no password given, an empty one is passed.
        unZipFile(_delegate, zipFilePath, string.Empty, unzipToFilePath);
    }

    /// <summary>
    /// UnZip File With Password
    /// </summary>
    public void unZipFile(UnZipFileDelegate _delegate, string zipFilePath, string zipPassword, string unzipToFilePath)
    {
        // Progress reporting is off unless the five-argument overload asks for it.
        unZipFile(_delegate, zipFilePath, zipPassword, unzipToFilePath, false);
    }

    /// <summary>
    /// UnZip File With Password
    /// </summary>
    public void unZipFile(UnZipFileDelegate _delegate, string zipFilePath, string zipPassword, string unzipToFilePath, bool enableProgress)
    {
        StartCoroutine(iUnZipFile(_delegate, zipFilePath, zipPassword, unzipToFilePath, enableProgress));
    }
	
    IEnumerator iUnZipFile(UnZipFileDelegate _delegate, string zipFilePath, string zipPassword, string unzipToFilePath, bool enableProgress)
    {
        // 將檔案讀取到Stream
        WWW zipFile = new WWW("file://" + zipFilePath);
        Stream zipFileStream;

        // 初始化Buffer
        if (Application.isMobilePlatform || Application.isWebPlayer ) {

            // On mobile and web player the coroutine waits for the request before reading its
            // bytes; other platforms read zipFile.bytes at once.
            yield return zipFile;

            zipFileStream = new MemoryStream(zipFile.bytes);

        } else {

            byte[] buffer = zipFile.bytes;
            zipFileStream = new MemoryStream(buffer);

        }

        // 開始解壓縮             

        float totalSize = zipFileStream.Length;

        // didUnZipFileBegin receives the whole archive's byte length; totalSize is then reused for
        // each entry's uncompressed size.
        if (_delegate != null) {
			_delegate.didUnZipFileBegin(zipFilePath, totalSize); 
		}

        ZipInputStream zipInputStream = new ZipInputStream(zipFileStream);
        
		// 設定解壓縮Password
		zipInputStream.Password = zipPassword;

        ZipEntry zipEntry;

        string fileName;

        // Entries arrive in archive order, and GetNextEntry returns null after the last one.
        while ((zipEntry = zipInputStream.GetNextEntry()) != null)
        {
            fileName = Path.GetFileName(zipEntry.Name);

            // 略過解壓縮後不在目的資料夾內的項目
            if (!isInsideFolder(unzipToFilePath, unzipToFilePath + zipEntry.Name))
            {
                continue;
            }

            // unzipToFilePath is joined by plain concatenation and so needs a trailing separator:
            // entry "a/b.txt" into "out/" creates folder "out/a" and file "out/a/b.txt".
            string targetPath = unzipToFilePath + Path.GetDirectoryName(zipEntry.Name);
            
			// 建立目的資料夾
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            // A directory entry has nothing to write.
            if (zipEntry.IsDirectory)
            {
                continue;
            }

            // 建立目的檔案
            FileStream outputStream = File.Create(unzipToFilePath + zipEntry.Name);

			int currentFileSize = 0;

			// From here, totalSize holds the current entry's uncompressed size, which is the base
			// for its progress fraction.
			totalSize = zipEntry.Size;

            if ((fileName != string.Empty) && (zipEntry.IsFile))
            {
                int size = 128;

                byte[] data = new byte[4096];

				int percent = 0;

                while (true) 
				{
                    size = zipInputStream.Read(data, 0, data.Length);

                    if (size > 0) 
					{
                        outputStream.Write(data, 0, size);

						currentFileSize += size;

                        if (enableProgress)
                        {
							// Progress fires when the entry passes the next 10 percent step and is
							// followed by a one-frame yield. For a 100,000-byte entry read in
							// 4096-byte chunks, 4.1% passes 0, 12.3% passes 10 and 20.5% passes
							// 20. The reported value is a fraction between 0 and 1, and one large
							// read advances the step only once.
							if (currentFileSize / totalSize * 100 >= percent) {
								if (_delegate != null) {
									_delegate.didUnZipFileProgress(zipFilePath, currentFileSize / totalSize);
								}
								percent += 10;
						        yield return 0;
							}
                        }
                    }
                    else 
					{
                        break;
                    }
                }
            }
            
			// Closed whether or not the entry's size was known (-1 when the archive stores it after the data).
			outputStream.Close();
        }
        
		zipInputStream.Close();
        // The finished callback comes a frame after the zip stream is closed.
        yield return 0;

        if (_delegate != null) {
			_delegate.didUnZipFileFinished(zipFilePath); 
		}
    }

    /// <summary>
    /// Resolves both paths to absolute form and compares them by ordinal prefix, so an entry such
    /// as "../x" lands outside and is skipped; an empty base stands for the current directory.
    /// </summary>
    private static bool isInsideFolder(string basePath, string targetPath)
    {
        string fullBase = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." + Path.DirectorySeparatorChar : basePath);
        string fullTarget = Path.GetFullPath(targetPath);
        return fullTarget.StartsWith(fullBase, StringComparison.Ordinal);
    }

    #endregion
    #region copy file
	public static void logOnlyOne(string text){
		// Collects each distinct character in first-seen order by removing every copy as it goes:
		// "banana" gives b, a, n, which are then joined into addtext.
		List<string> nameList = new List<string>();
		while (text.Length > 0) {
			string tmp = text.Substring(0, 1);
			nameList.Add (tmp);
			text = text.Replace (tmp, string.Empty);
		}

		string addtext = string.Empty;
		foreach (string name in nameList) {
			addtext += name;
		}
	}

	public static void logHex(string text){
		// Writes one Debug.Log line per character, pairing it with its code from
		// ConvertStringToHex.
		for (int i = 0; i < text.Length; i++) {
			string tmp = text.Substring(i, 1);
			Debug.Log (tmp + " : " + ConvertStringToHex(tmp));
		}
	}

	public static void logSplitString(string text){
		// Splits on single spaces only, so consecutive spaces log empty lines.
		string[] words = text.Split(' ');
			foreach (string tmp in words) {
			Debug.Log (tmp);
			}
	}

	public static string ConvertStringToHex(string singleString)
	{
		// Uses only the first character and formats its UTF-16 code as lowercase hex with at least
		// two digits: "A" gives "41" and "é" gives "e9"; an empty string throws.
		char character = char.Parse(singleString.Substring(0,1));
		return string.Format("{0:x2}", Convert.ToUInt32(character));
	}

	public static string ConvertHexToString(string HexValue)
	{
		// The inverse of ConvertStringToHex: "41" parses to 65 and gives "A"; values above 0xFFFF
		// make Convert.ToChar throw.
		return Convert.ToChar(Convert.ToUInt32(HexValue, 16)).ToString();
	}

	#endregion
}
