// Stand-in for UniWebView (an in-app web view): a component with a url, Load() and Show(). There is
// no browser here: the page Load() loaded is what Show() puts on screen, kept in shownUrl for the
// host to read. The completion handler runs once the show transition (duration, when it fades or
// slides from an edge) is over.
using System;
using System.Collections;
using UnityEngine;

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public class UniWebView : MonoBehaviour
{
    public string url;

    /// <summary>Host: the page on screen, null while the view is not shown.</summary>
    [NonSerialized] public string shownUrl;

    string loadedUrl;

    public void Load() { loadedUrl = url; }

    public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None,
                     float duration = 0.4f, Action completionHandler = null)
    {
        shownUrl = loadedUrl;
        if (completionHandler == null) return true;
        if (!fade && edge == UniWebViewTransitionEdge.None) completionHandler();
        else StartCoroutine(AfterTransition(duration, completionHandler));
        return true;
    }

    IEnumerator AfterTransition(float duration, Action done)
    {
        yield return new WaitForSeconds(duration);
        done();
    }
}
