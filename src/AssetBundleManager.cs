/*
 * Brings the persistent data folder in line with the server's bundle list. CheckUpdateList fetches
 * the server list and compares each entry with the locally saved list by path, crc and hash, and
 * also checks whether the file exists; every path that needs fetching is queued.
 * DownLoadUpdateResources_MoveNext then takes one path at a time: each completion callback writes
 * the file, reports progress and calls MoveNext again, so downloads run one after another until
 * the queue is empty. The stored callbacks, queue and counters are shared across that chain, so a
 * second CheckUpdateList call replaces them.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System;
using System.Collections.Generic;
using DG.Tweening;
using BestHTTP;
using LitJson;

public class AssetBundleManager : SingleFramework<AssetBundleManager>
{
    #region 变量  
    private string serverListAddress;
    private string localPersistentDataPath;
    private string localPathUpdateList;
    /// <summary>
    /// Server list parsed from the latest CheckUpdateList response; in this class it is only read
    /// inside that response callback.
    /// </summary>
    private List<AssetBundleItemInfo> lstAssetBundleItemInfo;
    /// <summary>
    /// Relative paths, as they appear after the server host, that are still to fetch in this run;
    /// the update list's own path is queued last.
    /// </summary>
    private Queue<string> queuePathWaitingDownload;
    #endregion
    #region 委托
    /// <summary>
    /// Fired at most once per run, on the first progress event, and set to null after use so later
    /// events skip it.
    /// </summary>
    private System.Action<float/*本次需要更新的资源大小*/, int/*一共有多少个更新的资源包*/> dlt_FirstDownloadStart;                    //第一次下载开始 
    private System.Action dlt_DownloadUpdateALLOver;                        //结束更新包   
    private System.Action<int/*已经更新完成的资源包数量*/, int/*这次更新需要的资源包总量*/> dlt_DownloadUpdateOneOver;                        //其中一个更新包下载完毕 
    private System.Action<string/*assetbundle名字*/, HTTPRequest/*HTTP请求对象*/, float/*已下载大小*/, float/*bundlesize大小*/> dlt_DownloadProgress;                        //下载进度计算

    /// <summary>
    /// Public hook, called with the package's relative path after each file has been written.
    /// </summary>
    public Action<string> action_OneDownload;                              //单次下载完毕后

    //统计用参数
    int NeedDownLoadALLCounter;        //需要下载的bundle总数变量  
    int NowOverDowLoadCounter;         //現在已經下载bundle总数变量 
    #endregion

    #region 编辑资源包 - 

    /// <summary>
    /// 检查更新列表 - 第一步
    /// </summary>
    /// <param name="_InitStart">初始化开始委托</param>
    /// <param name="_FirstDownloadStart">第一次下载开始.float参数为下载包总大小</param>
    /// <param name="_DownloadProgress">下载进度</param>
    /// <param name="_DownloadUpdateOneOver">下载更新里面的每一个包都结束</param>
    /// <param name="_DownloadUpdateOver">更新包结束委托</param>
    public void CheckUpdateList(System.Action _InitStart = null, System.Action<float, int> _FirstDownloadStart = null,
                                  System.Action<string, HTTPRequest, float, float> _DownloadProgress = null,
                                 System.Action<int, int> _DownloadUpdateOneOver = null,
                                 System.Action _DownloadUpdateOver = null)
    {
        if (_InitStart != null)
        {
            _InitStart();
        }

        // The callbacks are stored on the instance because the download chain calls them later,
        // from request callbacks.
        this.dlt_FirstDownloadStart = _FirstDownloadStart;
        this.dlt_DownloadUpdateOneOver = _DownloadUpdateOneOver;
        this.dlt_DownloadUpdateALLOver = _DownloadUpdateOver;
        this.dlt_DownloadProgress = _DownloadProgress;
        // The local list is read from persistent path + build dir + list name, and the server list
        // from host + build dir + list name.
        localPersistentDataPath = GeneralVariable.PersistentDataPathFile + GeneralVariable.buildPathDir;
        localPathUpdateList = localPersistentDataPath + GeneralVariable.updateListAddress;
        serverListAddress = GeneralVariable.serverHostAddress + GeneralVariable.buildPathDir + GeneralVariable.updateListAddress;

        HTTPRequest req = new HTTPRequest(new Uri(serverListAddress), HTTPMethods.Get, false, true, (req_, res) =>
        {
            // An unreachable server, an HTTP error or an empty body ends the run at once through
            // the all-over callback, without touching local files.
            if (res != null && res.IsSuccess && !string.IsNullOrEmpty(res.DataAsText))
            {
                this.lstAssetBundleItemInfo = JsonMapper.ToObject<List<AssetBundleItemInfo>>(res.DataAsText);
                this.queuePathWaitingDownload = new Queue<string>();
                // With no saved list, every server entry is queued.
                if (!File.Exists(localPathUpdateList))
                {
                    for (int i = 0; i < this.lstAssetBundleItemInfo.Count; i++)
                    {
                        queuePathWaitingDownload.Enqueue(this.lstAssetBundleItemInfo[i].path);
                    }
                }
                else
                {
                    string localData = File.ReadAllText(localPathUpdateList);
                    List<AssetBundleItemInfo> localInfo = JsonMapper.ToObject<List<AssetBundleItemInfo>>(localData);
                    for (int i = 0; i < this.lstAssetBundleItemInfo.Count; i++)
                    {
                        bool bFlag = false;
                        // Entries are matched by path, and a match is queued if its crc or hash
                        // changed or its file is gone. Example: the server lists a, b and c, and
                        // the local list has a (same crc and hash, file present) and b (new hash).
                        // Then b is queued, c is queued as new and a is skipped. Paths found only
                        // in the local list are left alone.
                        for (int j = 0; j < localInfo.Count; j++)
                        {
                            if (this.lstAssetBundleItemInfo[i].path == localInfo[j].path)
                            {
                                if (this.lstAssetBundleItemInfo[i].crc != localInfo[j].crc || this.lstAssetBundleItemInfo[i].hash != localInfo[j].hash || !CheckFileExist(this.lstAssetBundleItemInfo[i].path))
                                {
                                    queuePathWaitingDownload.Enqueue(this.lstAssetBundleItemInfo[i].path);
                                }
                                bFlag = true;
                                break;
                            }
                        }
                        if (!bFlag)
                        {
                            queuePathWaitingDownload.Enqueue(this.lstAssetBundleItemInfo[i].path);
                        }
                    }
                }
                // The server list is queued last, so the local copy is overwritten only after
                // every bundle before it was written. If one bundle fails, the old list stays and
                // the next check queues the same bundles again.
                queuePathWaitingDownload.Enqueue(GeneralVariable.buildPathDir + GeneralVariable.updateListAddress);

                // Example: two changed bundles plus the list give a total of 3.
                this.NeedDownLoadALLCounter = this.queuePathWaitingDownload.Count;
                this.NowOverDowLoadCounter = 0;
                this.DownLoadUpdateResources_MoveNext();
            }
            else
            {
                Debug.LogError("Update list download failed: " + serverListAddress);
                if (this.dlt_DownloadUpdateALLOver != null)
                {
                    this.dlt_DownloadUpdateALLOver();
                }
            }
        });
        req.Send();
    }

    /// <summary>
    /// Handles the head of the queue. Recursion through the request callback keeps one request in
    /// flight at a time, and an empty queue fires the all-over callback.
    /// </summary>
    private void DownLoadUpdateResources_MoveNext()
    {
        //结束下载 
        if (this.queuePathWaitingDownload.Count == 0)
        {
            if (this.dlt_DownloadUpdateALLOver != null)
            {
                this.dlt_DownloadUpdateALLOver();
            }
            return;
        }

        if (this.queuePathWaitingDownload != null)
        {
            string packagePath = this.queuePathWaitingDownload.Dequeue();
            string downloadURL = GeneralVariable.serverHostAddress + packagePath;
            // GetRelativeAddress strips the host again, so the file lands under the persistent
            // path at the same relative path it has on the server.
            string filePath = GeneralVariable.PersistentDataPathFile + "/" + this.GetRelativeAddress(downloadURL);
            // A path that resolves outside the persistent data folder is skipped without being
            // counted, and the chain moves on.
            if (!this.IsInsidePersistentDataPath(filePath))
            {
                Debug.LogError("Invalid package path: " + packagePath);
                this.DownLoadUpdateResources_MoveNext();
                return;
            }
            var req = new HTTPRequest(new Uri(downloadURL), HTTPMethods.Get, false, true, (req_, res) =>
            {
                if (res == null || !res.IsSuccess)
                {
                    //下载失败: 不写入文件也不保存更新列表, 结束本次更新
                    Debug.LogError("Package download failed: " + packagePath);
                    // Clearing the queue makes the following MoveNext see it empty and fire the
                    // all-over callback; this also drops the update list entry waiting at the end.
                    this.queuePathWaitingDownload.Clear();
                    this.DownLoadUpdateResources_MoveNext();
                    return;
                }
                byte[] bytes = res.Data;

                //写入文件  
                string dirPath = Path.GetDirectoryName(filePath);
                if (!Directory.Exists(dirPath))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
                    dirInfo.Create();
                }

                FileInfo file = new FileInfo(filePath);
                // FileInfo.Create truncates an existing file, so an older bundle is replaced in
                // full.
                using (Stream sw = file.Create())
                {
                    sw.Write(bytes, 0, bytes.Length);
                    sw.Flush();
                }
                req_.Dispose();
                res.Dispose();

                //-----------  
                ++this.NowOverDowLoadCounter;
                //计算下载进度
                if (this.dlt_DownloadUpdateOneOver != null)
                {
                    // Example: the second of three files written reports (2, 3).
                    this.dlt_DownloadUpdateOneOver(NowOverDowLoadCounter, NeedDownLoadALLCounter);
                }

                //-------
                if (action_OneDownload != null)
                {
                    action_OneDownload(packagePath);
                }

                //-----------  
                this.DownLoadUpdateResources_MoveNext();
            });

            // Progress values arrive in bytes and are divided by 1024 * 1024, so 5242880 bytes
            // reports as 5.0.
            req.OnProgress = (httpReq, proNow, proAll) =>
            {
                if (this.dlt_DownloadProgress != null)
                {
                    if (this.dlt_FirstDownloadStart != null)
                    {
                        // Count + 1 adds back the package already dequeued, and the size passed is
                        // the total of this first package alone.
                        this.dlt_FirstDownloadStart((float)proAll / (1024 * 1024), (this.queuePathWaitingDownload.Count + 1));
                        this.dlt_FirstDownloadStart = null;
                    }
                    //计算下载进度  
                    this.dlt_DownloadProgress(this.GetAddressName(downloadURL), httpReq, (float)proNow / (1024 * 1024), (float)proAll / (1024 * 1024));
                }
            };
            req.Send();
        }
    }

    #endregion



    #region 辅助功能
    /// <summary>
    /// Expects the URL to start with serverHostAddress and returns everything after it.
    /// </summary>
    private string GetRelativeAddress(string downloadURL)
    {
        return downloadURL.Substring(GeneralVariable.serverHostAddress.Length);
    }

    private string GetAddressName(string downloadURL)
    {
        return Path.GetFileName(GetRelativeAddress(downloadURL));
    }

    private string GetAddressNameWithoutExtention(string downloadURL)
    {
        return Path.GetFileNameWithoutExtension(GetRelativeAddress(downloadURL));
    }

    /// <summary>
    /// Both paths go through Path.GetFullPath, so any '..' segments are applied before the
    /// comparison. The base gets a trailing separator, so a sibling folder whose name merely starts
    /// with the same text fails the prefix test. The length check rejects the base folder itself.
    /// </summary>
    private bool IsInsidePersistentDataPath(string filePath)
    {
        string basePath = Path.GetFullPath(GeneralVariable.PersistentDataPathFile + "/");
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
        {
            basePath += Path.DirectorySeparatorChar;
        }
        string fullPath = Path.GetFullPath(filePath);
        return fullPath.StartsWith(basePath, StringComparison.Ordinal) && fullPath.Length > basePath.Length;
    }

    /// <summary>
    /// Joins the persistent path and the relative path directly, with no separator inserted between
    /// them.
    /// </summary>
    private bool CheckFileExist(string url)
    {
        if (File.Exists(GeneralVariable.PersistentDataPathFile + url))
            return true;
        else
            return false;
    }

    #endregion
}
