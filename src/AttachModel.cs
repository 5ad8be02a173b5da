/*
 * Shows a fighter's health bar and floating damage, heal and miss numbers, and keeps its current
 * hp in the Hero it was given. Each Show method pulls a pooled text, animates it at its own anchor
 * child and changes hp. UpdateHp then rescales the bar and fires act_Die at zero. The object turns
 * with the AR camera.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class AttachModel : MonoBehaviour {

    private Transform Hp_Value;

    [HideInInspector]
    public Transform transformCameraView;

    [HideInInspector]
    public Hero modelBase;

    [HideInInspector]
    public Hero model;

    int updateCounter = 0;

    [HideInInspector]
    public Action act_Die;

    public void Awake() {
        // The bar is the first grandchild, and its x scale is the hp fraction.
        Hp_Value = transform.GetChild(0).GetChild(0);
        if (transformCameraView == null) {
            transformCameraView = SingleFramework<AR_Modular>.Instance.arCamera.transform;
        }
    }

    void LateUpdate() {
        updateCounter++;
        // The camera's rotation is copied every 5 frames.
        if (updateCounter % 5 == 0) {
            transform.rotation = transformCameraView.rotation;
            updateCounter = 0;
        }
    }

    public void InitModelInfo(Hero _modelBase, Hero _model) {
        modelBase = _modelBase;
        model = _model;
        UpdateHp();
    }

    public void UpdateHp() {
        // Bar width is current over base hp, tweened in 0.36 s, so 30 of 120 hp gives 0.25.
        // InitModelInfo must have run first.
        Hp_Value.DOScaleX(model.hp * 1.0f / modelBase.hp, 0.36f);

        // act_Die fires on every call made while hp is zero or less, not only the first.
        if (model.hp <= 0 && act_Die != null) {
            act_Die();
        }

    }
    public void ShowSubNum(int inValue) {
        var tmp_sub = SingleFramework<C_Pool>.Instance["tmp_sub"].DePool().GetComponent<TextMeshPro>();
        tmp_sub.transform._SetTransformInfo(transform.GetChild(1), 0, 1, 0);
        tmp_sub.text = "-" + inValue;
        // The fade below takes alpha to 0, so it is restored to 1 each time the text is shown.
        tmp_sub.color = new Color(tmp_sub.color.r, tmp_sub.color.g, tmp_sub.color.b, 1);
        tmp_sub.transform.localScale = Vector3.one * 0.6f;
        DOTween.ToAlpha(() => tmp_sub.color, x => tmp_sub.color = x, 0, 0.6f).SetEase(Ease.Linear);
        tmp_sub.transform.DOLocalMoveY(0.44f, 0.6f).SetEase(Ease.OutCubic);
        tmp_sub.transform.DOScale(1f, 0.2f).SetEase(Ease.OutCubic);
        // Hp is clamped at 0 before the bar is updated.
        model.hp -= inValue;
        if (model.hp < 0)
            model.hp = 0;
        UpdateHp();
    }
    public void ShowAddNum(int inValue, float delaytime = 0.0f) {
        var tmp_add = SingleFramework<C_Pool>.Instance["tmp_add"].DePool().GetComponent<TextMeshPro>();
        tmp_add.transform._SetTransformInfo(transform.GetChild(2), 0, 1, 0);
        // The text stays empty until the delayed fade starts, so nothing shows during delaytime.
        tmp_add.text = string.Empty;
        tmp_add.color = new Color(tmp_add.color.r, tmp_add.color.g, tmp_add.color.b, 1);
        DOTween.ToAlpha(() => tmp_add.color, x => tmp_add.color = x, 0, 0.6f).SetEase(Ease.Linear).OnStart(() => {
            tmp_add.text = "+" + inValue;
            tmp_add.color = new Color(tmp_add.color.r, tmp_add.color.g, tmp_add.color.b, 1);
            tmp_add.transform.localScale = Vector3.one * 0.6f;
        }).SetDelay(delaytime);
        tmp_add.transform.DOLocalMoveY(0.44f, 0.6f).SetEase(Ease.OutCubic).SetDelay(delaytime);
        tmp_add.transform.DOScale(1, 0.2f).SetEase(Ease.OutCubic).SetDelay(delaytime);
        // Hp rises at once, not after the delay, and is capped at base hp: 90 + 20 with a base of
        // 100 gives 100.
        model.hp += inValue;
        if (model.hp > modelBase.hp)
            model.hp = modelBase.hp;
        UpdateHp();
    }
    public void ShowCritNum(int inValue) {
        var tmp_crit = SingleFramework<C_Pool>.Instance["tmp_crit"].DePool().GetComponent<TextMeshPro>();
        // Works like ShowSubNum, but anchored on the fourth child with the crit text.
        tmp_crit.transform._SetTransformInfo(transform.GetChild(3), 0, 1, 0);
        tmp_crit.text = "-" + inValue;
        tmp_crit.color = new Color(tmp_crit.color.r, tmp_crit.color.g, tmp_crit.color.b, 1);
        tmp_crit.transform.localScale = Vector3.one * 0.6f;
        DOTween.ToAlpha(() => tmp_crit.color, x => tmp_crit.color = x, 0, 0.6f).SetEase(Ease.Linear);
        tmp_crit.transform.DOLocalMoveY(0.44f, 0.6f).SetEase(Ease.OutCubic);
        tmp_crit.transform.DOScale(1f, 0.2f).SetEase(Ease.OutCubic);
        model.hp -= inValue;
        if (model.hp < 0)
            model.hp = 0;
        UpdateHp();
    }
    public void ShowMiss() {
        var tmp_miss = SingleFramework<C_Pool>.Instance["tmp_miss"].DePool().GetComponent<TextMeshPro>();
        // Only text is shown, and hp and the bar stay unchanged.
        tmp_miss.transform._SetTransformInfo(transform.GetChild(4), 0, 1, 0);
        tmp_miss.text = "MISS";
        tmp_miss.color = new Color(tmp_miss.color.r, tmp_miss.color.g, tmp_miss.color.b, 1);
        tmp_miss.transform.localScale = Vector3.one * 0.6f;
        DOTween.ToAlpha(() => tmp_miss.color, x => tmp_miss.color = x, 0, 0.6f).SetEase(Ease.Linear);
        tmp_miss.transform.DOLocalMoveY(0.44f, 0.6f).SetEase(Ease.OutCubic);
        tmp_miss.transform.DOScale(1f, 0.2f).SetEase(Ease.OutCubic);
    }
}
