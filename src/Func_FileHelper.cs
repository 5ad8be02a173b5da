/*
 * Collects file paths from a directory tree filtered by extension and directory, finds files
 * sharing a name, trims paths, and reads and writes text or LitJson objects. GetRepeatFiles runs
 * the recursive GetAllFiles walk and then groups its results by file name. The typed
 * persistent-data methods wrap the string ones, which resolve paths under
 * Application.persistentDataPath.
 */
using UnityEngine;
using System.IO;
using LitJson;
using System;
using System.Collections.Generic;
using System.Text;

public class Func_FileHelper {
	
	/// <summary>
	/// Gets all files.
	/// </summary>
	/// <param name="DirectoyPath">directoy path.</param>
	public static void GetAllFiles(string DirectoyPath,List<string> lstSaveFiles ,bool getAll = false,string extension = "",string excludeExtension = "",string excludeDirectory = ""){
		// Exclusions are '|'-separated, case-insensitive substrings of the whole directory path,
		// so "Temp" also skips "MyTemplates". A match skips this directory and everything beneath
		// it. Empty entries, such as the one the default "" produces, are ignored.
		string[] excludeDirArr = excludeDirectory.Split ('|');
		for (int i = 0; i < excludeDirArr.Length; i++) {
			if (excludeDirArr [i] != string.Empty && DirectoyPath.ToLower ().Contains (excludeDirArr [i].ToLower ())) {
				return;
			}
		}
		
		//保存该目录下所有的文件
		string[] singleFiles = Directory.GetFiles (DirectoyPath);

		// Both lists are '|'-separated extensions without the dot, e.g. "png|jpg".
		string[] arrExcludeExtension = excludeExtension.Split ('|');
		string[] arrExtension = extension.Split ('|');
		for (int i = 0; i < singleFiles.Length; i++)
		{
			bool isNeedAdd = true;
			for (int j = 0; j < arrExcludeExtension.Length; j++) {
				// Exclusion is checked first and ignores case, so "PNG" also drops "a.png".
				if (arrExcludeExtension[j] != string.Empty && (Path.GetExtension(singleFiles[i]).ToLower() == "."+arrExcludeExtension[j].ToLower())) {
					isNeedAdd = false;
					break;
				}
			}
			if (!isNeedAdd) {
				continue;
			}
			for (int j = 0; j < arrExtension.Length; j++) {
				// Inclusion compares case-sensitively: "png" does not take "a.PNG".
				if((Path.GetExtension (singleFiles[i]) == "."+arrExtension[j]))
				{
					lstSaveFiles.Add (singleFiles[i]);
					isNeedAdd = false;
					break;
				}
			}
			// With no extension filter, every file that was not excluded is added.
			if(string.IsNullOrEmpty(extension) && isNeedAdd)
			{
				lstSaveFiles.Add (singleFiles[i]);
			}
		}
		
		
		//是否需要获取所有的文件，如果获取所有的文件，则递归调用该方法
		if (getAll) 
		{
			//递归调用
			string[] dictionarys = Directory.GetDirectories(DirectoyPath);
			
			// Subdirectories append to the same list with the same filters, so each directory's
			// own files come before those of its children.
			for (int n = 0; n < dictionarys.Length; n++) {
				GetAllFiles(dictionarys[n],lstSaveFiles,getAll, extension, excludeExtension,excludeDirectory);
			}
		}
	}

	/// <summary>
	/// Gets the repeat files.
	/// </summary>
	/// <returns>The repeat files.</returns>
	/// <param name="DirectoyPath">Directoy path.</param>
	/// <param name="lstSaveFiles">lst save files.</param>
	/// <param name="extension">Extension.</param>
	/// <param name="excludeExtension">Exclude extension.</param>
	public static Dictionary<string, string> GetRepeatFiles (string DirectoyPath,List<string> lstSaveFiles ,string extension,string excludeExtension)
	{
		// The caller's list is cleared and refilled, so afterwards it holds every matching path in
		// the tree.
		lstSaveFiles.Clear ();
		GetAllFiles (DirectoyPath, lstSaveFiles, true, extension, excludeExtension);
		
		Dictionary<string, string> dicFiles = new Dictionary<string, string> ();
		Dictionary<string, string> dicRepeatFiles = new Dictionary<string, string> ();
		// The first path seen for each file name goes into dicFiles. For every later match, that
		// first path is stored under the bare name, and the duplicate is keyed by the first path
		// plus "." and a new GUID so that keys stay unique. For a/x.png and b/x.png the result is
		// {"x.png": "a/x.png", "a/x.png.<guid>": "b/x.png"}.
		for (int i = 0; i < lstSaveFiles.Count; i++) {
			if (!dicFiles.ContainsKey (Path.GetFileName (lstSaveFiles [i]))) {
				dicFiles.Add (Path.GetFileName (lstSaveFiles [i]), lstSaveFiles [i]);
			} else {
				string repeatFileKey = Path.GetFileName (lstSaveFiles[i]);
				if(!dicRepeatFiles.ContainsKey (repeatFileKey)){
					dicRepeatFiles.Add(repeatFileKey, dicFiles [repeatFileKey]);
				}
				dicRepeatFiles.Add(dicFiles [Path.GetFileName (lstSaveFiles [i]) ]+"."+Guid.NewGuid ().ToString (), lstSaveFiles [i]);
			}
		}
		return dicRepeatFiles;
	}
	
	/// <summary>
	/// 截取传入的绝对路径path的相对路径（路径顶部）为relativePathTop
	/// </summary>
	/// <returns>返回截取后的相对于该目录下的path</returns>
	/// <param name="allPath">要被截取成相对路径的Path.</param>
	/// <param name="relativePathTop">相对路径顶部.</param>
	public static string GetRelativePath(string allPath,string relativePathTop){
		// Cuts at the first occurrence and keeps the marker, e.g. "C:/p/Assets/a.png" with
		// "Assets" gives "Assets/a.png". If the marker is absent, IndexOf returns -1 and Substring
		// throws.
		int trunckIndex = allPath.IndexOf (relativePathTop);
		return allPath.Substring (trunckIndex);
	}
	
	//文件是否存在
	public static bool CheckIsExist(string filePath)
	{
		if (File.Exists (filePath)) 
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 写出内容
	/// </summary>
	/// <param name="filePath">需要被写出的文件路径</param>
	public static int WrittingText2File(string filePath, string content)
	{
		// Returns 0 when the write succeeds and -1 when any exception is raised.
		int result = 0;
		try
		{
			File.WriteAllText(filePath, content, Encoding.Default);
		}
		catch
		{
			result = -1;
		}
		
		return result;
	}
	
	/// <summary>
	/// 读取文本内容
	/// </summary>
	/// <returns>读取的内容.</returns>
	/// <param name="filePath">文件路径.</param>
	public static string ReadingTextFromFile(string filePath)
	{
		// Any read failure yields the empty string, which looks the same as an empty file.
		string goalData = string.Empty;
		
		try
		{
			goalData = File.ReadAllText(filePath, Encoding.Default);
		}
		catch{
			
		}
		return goalData;
	}
	
	/// <summary>
	/// Checks the extension.
	/// </summary>
	/// <returns>true，如果和extension类型相符.</returns>
	/// <param name="filePath">File path检测.</param>
	/// <param name="extension">Extension.</param>
	public static bool CheckExtension(string filePath,string extension){
		string _filePathExtension = Path.GetExtension (filePath);
		// The comparison is exact and case-sensitive, and the extension must include the dot, e.g.
		// ".txt".
		if (_filePathExtension == extension) {
			return true;
		}
		return false;
	}
	
	public static bool IsDirectoryAndExists(string path)  
	{  
		if (Directory.Exists(path))  
		{  
			return true;  
		}  
		return false;  
	}  
	
	
	public static string DealFilePath2Assets(string filePath)
	{
		// Splits only at the first "Assets", so "/proj/Assets/Tex/a.png" becomes
		// "Assets/Tex/a.png". Without that marker the path is returned unchanged.
		string[] deal = filePath.Split(new string[] { "Assets" }, 2, StringSplitOptions.None);
		if (deal.Length > 1)
		{
			return "Assets" + deal[1];
		}
		return filePath;
	}

	public static string ReadFromPersistentDataPath(string path, Encoding encoding) {
		// The path is taken relative to persistentDataPath. A missing file gives the empty string
		// instead of an exception.
		path = Application.persistentDataPath + "/" + path;
		if (!File.Exists (path)) {
			return string.Empty;
		}
		return File.ReadAllText (path, encoding);
	}

	public static void WriteToPersistentDataPath(string content, string path, FileMode fileMode, Encoding encoding) {
		// WriteAllText creates or overwrites the file but needs its directory to exist.
		path = Application.persistentDataPath + "/" + path;
        File.WriteAllText (path, content, encoding);
	}

	public static T Read_T_FromPersistentDataPath<T>(string path, Encoding encoding) {
		// Reads the text through ReadFromPersistentDataPath, then deserialises it with LitJson.
		T data = JsonMapper.ToObject<T>(ReadFromPersistentDataPath(path, encoding)); 
		return data;
	}

	public static void Write_T_ToPersistentDataPath<T>(T content, string path, FileMode fileMode, Encoding encoding) {
		// Serialises with LitJson for the same file layout that Read_T_FromPersistentDataPath
		// reads back.
		string strContent = JsonMapper.ToJson (content);
		WriteToPersistentDataPath (strContent, path, fileMode, encoding);
	}
	
}
