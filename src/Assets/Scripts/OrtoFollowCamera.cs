using UnityEngine;

public class OrtoFollowCamera : MonoBehaviour {

    public Camera cameraToFollow;
    Camera thisCamera;
	// Use this for initialization
	void Start () {
        thisCamera = GetComponent<Camera>();
    }
	
	// Update is called once per frame
	void Update () {
        thisCamera.orthographicSize = cameraToFollow.orthographicSize;
    }
}
