using UnityEngine;

public class UniWebViewHelper {

    public static int screenHeight
    {
        get
        {
            return Screen.height;
        }
    }
    public static int screenWidth
    {
        get
        {
            return Screen.width;
        }
    }
    public static int screenScale
    {
        get
        {
            return 1;
        }
    }

    /// <summary>
    /// Gets a file url with streaming asset path for specified file. For Android, the result path will start
    /// with &quot;file:///android_asset/&quot;.
    /// </summary>
    /// <returns>The file URL for file.</returns>
    /// <param name="path">File path relative to the &quot;StreamingAssets&quot; folder.</param>
    /// <example>
    /// The following code load a local HTML file in the UniWebView with correct path:
    /// 
    ///     void Awake() {
    ///         webView = gameObject.AddComponent&lt;UniWebView&gt;();
    ///         webView.url = UniWebViewHelper.streamingAssetURLForPath("example.html");
    ///     }
    /// 
    /// </example>
    public static string streamingAssetURLForPath(string path)
    {
        #if UNITY_ANDROID
        return "file:///android_asset/" + path;
        #else
        return "file://" + Application.streamingAssetsPath + "/" + path;
        #endif
    }
}
