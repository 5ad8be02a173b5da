/*
 * Text subclass that reports height changes to a listener. Whenever its vertices are marked dirty,
 * it compares the RectTransform height with the height seen on the previous call and passes the
 * difference to actionTextHeightChange.
 */
using UnityEngine;
using UnityEngine.UI;

public class CText : Text
{
    [HideInInspector]
    public System.Action<float> actionTextHeightChange;

    
    
    private RectTransform thisRectTransform;

    public RectTransform ThisRectTransform
    {
        get 
        {
            if (thisRectTransform == null)
                thisRectTransform = transform.GetComponent<RectTransform>();
            return this.thisRectTransform;
        }
    }
    float lastHeight;
    float nowHeight;
    public override void SetVerticesDirty()
    {
        base.SetVerticesDirty();
        // A zero lastHeight means no height has been recorded yet, so the first call reports
        // nothing.
        if (this.lastHeight == 0)
            this.lastHeight = ThisRectTransform.rect.height;
        else
            this.lastHeight = nowHeight;
        this.nowHeight = ThisRectTransform.rect.height;
        if (this.lastHeight != this.nowHeight && this.actionTextHeightChange!= null)
        {
           this.actionTextHeightChange((this.nowHeight-this.lastHeight));
        }
    }

}
