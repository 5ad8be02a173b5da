// The ShowTip modules as the scene holds them: one object per module, named after its type, with
// the view children in the order that module's Init reads them. Panels start inactive, as in the
// scene. Build under an inactive root and activate it afterwards, so Awake and Init find the views.
using UnityEngine;
using UnityEngine.UI;

public static class ShowTipViews
{
    public static void Build(Transform parent)
    {
        // WaitingModular > Panel > Box > (WaitImage, Content, Title)
        var box = Node("Box", Node("Panel", Module<WaitingModular>(parent), false));
        Add<Image>("WaitImage", box);
        Add<Text>("Content", box);
        Add<Text>("Title", box);

        // TipUpADDModular / TipLeftADDModular > Tips > three labels, each shown while it moves
        var up = Node("Tips", Module<TipUpADDModular>(parent), false);
        var left = Node("Tips", Module<TipLeftADDModular>(parent), false);
        for (int i = 0; i < 3; i++)
        {
            Add<Text>("Tip" + i, up, false);
            Add<Text>("Tip" + i, left, false);
        }

        // TipDelayHideModular > Panel (CanvasGroup, 20 padding each side) > Text (CText whose height follows its text)
        var delay = Node("Panel", Module<TipDelayHideModular>(parent), false);
        delay.gameObject.AddComponent<CanvasGroup>();
        var tip = Add<CText>("Text", delay);
        tip.rectTransform.sizeDelta = new Vector2(560, tip.preferredHeight);
        tip.gameObject.AddComponent<ContentSizeFitter>();
        tip.fontSize = 28;
        ((RectTransform)delay).sizeDelta = new Vector2(600, tip.preferredHeight + 40);

        // DebugModular > Panel > Log
        Add<Text>("Log", Node("Panel", Module<DebugModular>(parent), false));

        // PanelKonwModular > Panel > (Title, Content, BtnKnow > Text)
        var know = Node("Panel", Module<PanelKonwModular>(parent), false);
        Add<Text>("Title", know);
        Add<Text>("Content", know);
        Add<Text>("Text", Add<Button>("BtnKnow", know).transform);

        // PanelResultModular > Panel > (Title, Content, BtnApply > Text, BtnCancel > Text)
        var result = Node("Panel", Module<PanelResultModular>(parent), false);
        Add<Text>("Title", result);
        Add<Text>("Content", result);
        Add<Text>("Text", Add<Button>("BtnApply", result).transform);
        Add<Text>("Text", Add<Button>("BtnCancel", result).transform);

        // LoadingModular > Panel > (Tip, Fill: progress on localScale.x, Percent)
        var loading = Node("Panel", Module<LoadingModular>(parent), false);
        Add<Text>("Tip", loading);
        Add<Image>("Fill", loading);
        Add<Text>("Percent", loading);

        // LoadingProcessModular > Panel > (Tip, Fill, Data "now/maxK", Num "now/max  p%")
        var process = Node("Panel", Module<LoadingProcessModular>(parent), false);
        Add<Text>("Tip", process);
        Add<Image>("Fill", process);
        Add<Text>("Data", process);
        Add<Text>("Num", process);

        // FPSModular > Fps
        Add<Text>("Fps", Module<FPSModular>(parent), false);
    }

    static Transform Module<T>(Transform parent) where T : Component
    {
        var t = Node(typeof(T).Name, parent);
        t.gameObject.AddComponent<T>();
        return t;
    }

    /// <summary>A UI object (RectTransform) under parent.</summary>
    static Transform Node(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go.transform;
    }

    static T Add<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Node(name, parent, active).gameObject.AddComponent<T>();
    }
}
