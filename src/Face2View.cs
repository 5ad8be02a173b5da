using UnityEngine;

public class Face2View : MonoBehaviour {
    public Transform transformCameraView;
	// Use this for initialization
	void Awake() {
        if (!transformCameraView)
        {
            transformCameraView = Camera.main.transform;
        }
        
    }

    // Update is called once per frame
    private void LateUpdate()
    {
        transform.rotation = transformCameraView.rotation;
    }
}
