/*
 * Keeps the Vuforia camera in continuous autofocus and, once after start, lays the children of its
 * first child out on a flat grid. Init takes the camera from the second child, where other
 * components read it as arCamera, and starts the layout coroutine.
 */
using System.Collections;
using UnityEngine;
using Vuforia;

public class AR_Modular : SingleFramework<AR_Modular> {

    /// <summary>
    /// 摄像头
    /// </summary>
    [HideInInspector]
    public Camera arCamera;

    Coroutine crt_CardPosInit;

    int updater;
    public override void Init() {
        arCamera = transform.GetChild(1).GetComponent<Camera>();
        crt_CardPosInit = StartCoroutine(CardPosInit());
    }

    void LateUpdate() {
        updater++;
        // Autofocus is requested again every 120 frames, and the counter is reset so it never
        // grows.
        if (updater % 120 == 0) {
            CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
            updater = 0;
        }
    }

    IEnumerator CardPosInit() {
        yield return new WaitForFixedUpdate();
        int childCounter = transform.GetChild(0).childCount;
        // With n children the grid side is floor(sqrt(n)) + 1, so n = 5 gives side 3, and cells
        // are filled row by row from (-10,0,-10) at spacing 10.
        int Length = (int)Mathf.Sqrt(childCounter) + 1;
        int halfLength = Length / 2;
        int counterStep = 0;
        if (Length % 2 == 1) {
            for (int i = -halfLength; i <= halfLength; i++) {
                for (int j = -halfLength; j <= halfLength; j++) {
                    if (counterStep < childCounter)
                        transform.GetChild(0).GetChild(counterStep).localPosition = new Vector3(j * 10, 0, i * 10);
                    counterStep++;
                }
            }
        } else {
            // An even side still loops from -half to half, so side 4 (n = 9) walks a 5 x 5 grid,
            // and cells whose row or column is ±1 use spacing 5.
            for (int i = -halfLength; i <= halfLength; i++) {
                for (int j = -halfLength; j <= halfLength; j++) {
                    if (counterStep < childCounter) {
                        if (Mathf.Abs(i) == 1 || Mathf.Abs(j) == 1) {
                            transform.GetChild(0).GetChild(counterStep).localPosition = new Vector3(j * 5, 0, i * 5);
                        } else {
                            transform.GetChild(0).GetChild(counterStep).localPosition = new Vector3(j * 10, 0, i * 10);
                        }
                    }
                    counterStep++;
                }
            }
        }
        StopCoroutine(crt_CardPosInit);
    }
}
