/*
 * Stores strings and objects as files under a cache folder in the persistent data path, one file
 * per key. Each call checks the key, prefixes it with the folder name and passes the result to
 * Func_FileHelper for reading or writing.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System;
using System.IO;
using System.Text;

public class C_PlayerPrefs : SingleFramework<C_PlayerPrefs>
{
    private static Encoding defaultEncoding = Encoding.UTF8;
    //为了不与playerprefs类名重叠的时候出病毒,加一个前辍
    private const string prefixKey = @"/cache_playerprefs/";
    

    public override void Init()
    {
        InitInfo();
    }

    public void InitInfo()
    {
        // Creates the cache folder if it does not exist yet.
        string _path = Application.persistentDataPath + "/" + prefixKey;
        if (!Directory.Exists(_path))
        {
            Directory.CreateDirectory(_path);
        }
    }




    /// <summary>
    /// 检测key是否合法
    /// </summary>
    /// <param name="inputKey"></param>
    /// <returns></returns>
    private static bool CheckKeyIsLegitimate(string inputKey)
    {
        //检测不能存在斜杠,文件存放在cachefile文件中,name需要为英文或者数字,或者下划线,减号,加号等等普通符号
        //不允许以下列出的非法字符
        if (Regex.IsMatch(inputKey, @"[\\/:*?""<>|,]+"))
            throw new Exception("C_PlayerPrefs的键不允许非法字符...");
        // A bad key throws instead of returning false, so every caller's if only ever sees true.
        // Example: 'score_1' passes, while 'a/b' or 'x:y' throws.
        return true;
    }

    public void SetString(string key, string content)
    {
        if (CheckKeyIsLegitimate(key))
        {
            string resultKey = prefixKey + key;
            Func_FileHelper.WriteToPersistentDataPath(content, resultKey, FileMode.OpenOrCreate, defaultEncoding);
        }
    }
    public void SetTObject<T>(string key, T content)
    {
        if (CheckKeyIsLegitimate(key))
        {
            string resultKey = prefixKey + key;
            Func_FileHelper.Write_T_ToPersistentDataPath<T>(content, resultKey, FileMode.OpenOrCreate, defaultEncoding);
        }
    }

    public string GetString(string key)
    {
        string str = string.Empty;
        if (CheckKeyIsLegitimate(key))
        {
            string resultKey = prefixKey + key;
            str = Func_FileHelper.ReadFromPersistentDataPath(resultKey, defaultEncoding);
        }
        return str;
    }

    public T GetTObject<T>(string key)
    {
        // default(T) is only a starting value; once the key passes, the helper's result always
        // replaces it.
        T str = default(T);
        if (CheckKeyIsLegitimate(key))
        {
            string resultKey = prefixKey + key;
            str = Func_FileHelper.Read_T_FromPersistentDataPath<T>(resultKey, defaultEncoding);
        }
        return str;
    }
}
