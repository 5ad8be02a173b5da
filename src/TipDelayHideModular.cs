/*
 * Shows a single message that fades out and then hides. Init finds the panel, its CText and its
 * CanvasGroup under the first child and hooks the text's height callback, so Init must run before
 * ShowDelayHideMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TipDelayHideModular : SingleFramework<TipDelayHideModular>
{
    RectTransform _rect_TipDelayHide_Modular;
    CText _CText_TipTxt_DelayHide;
    CanvasGroup canvasGroupDelayHide;

    public override void Init()
    {
        _rect_TipDelayHide_Modular = transform.GetChild(0).GetComponent<RectTransform>();
        _CText_TipTxt_DelayHide = _rect_TipDelayHide_Modular.transform.GetChild(0).GetComponent<CText>();
        canvasGroupDelayHide = _rect_TipDelayHide_Modular.GetComponent<CanvasGroup>();
        _CText_TipTxt_DelayHide.actionTextHeightChange = actionTextHeightChangeDelayHide;
    }

    public void ShowDelayHideMessage(string content,float defaultDelayTime = 3)
    {
        _rect_TipDelayHide_Modular.gameObject.SetActive(true);
        _CText_TipTxt_DelayHide.text = content;
        // Killing the old tween first keeps its OnComplete from hiding this new message early.
        canvasGroupDelayHide.DOKill();
        canvasGroupDelayHide.alpha = 1;
        canvasGroupDelayHide.DOFade(0, defaultDelayTime).SetEase(Ease.InCubic).OnComplete(() => {
            _rect_TipDelayHide_Modular.gameObject.SetActive(false);
        });
    }

    void actionTextHeightChangeDelayHide(float height)
    {
        // Grows the panel by the reported height and keeps its width.
        _rect_TipDelayHide_Modular.sizeDelta = new Vector2(_rect_TipDelayHide_Modular.sizeDelta.x, _rect_TipDelayHide_Modular.sizeDelta.y + height);
    }
}
