/*
 * On each enable, places this object at a start point and then moves it each frame toward
 * targetTransform at speed units per second while its scale shrinks toward 0.4. Within 0.05 units
 * of the target it deactivates itself, and enabling it again restarts the trip. The start point is
 * copied directly, or it is projected from canvasCamera's screen into mainCamera's world.
 */
using UnityEngine;

public class FishFromAquariumToCat : MonoBehaviour
{
    public bool isFish = true;
    public bool initPositionIsGood = true;

    bool savedPosition = false;

    public Transform targetTransform;
    public Transform initialPosition;
    public float speed = 10f;
    bool moveToTarget = false;
    bool didCallAnim = false;

    public Camera canvasCamera;
    public Camera mainCamera;
    void OnEnable()
    {
        didCallAnim = false;
        // Resets the scale so every trip starts at full size.
        transform.localScale = Vector3.one;
        if (initPositionIsGood)
        {
            transform.position = initialPosition.position;
        }
        else
        {
            Vector3 screenPos = canvasCamera.WorldToScreenPoint(initialPosition.position);
            Vector3 worldPos = mainCamera.ScreenToWorldPoint(screenPos);
            // Keeps this object's own depth instead of the projected one.
            worldPos.z = transform.position.z;
            transform.position = worldPos;
        }
      
        moveToTarget = true;
    }
    void Update()
    {
        if(moveToTarget)
        {
            transform.position = Vector3.MoveTowards(transform.position, targetTransform.position, Time.deltaTime * speed);
            if (!didCallAnim && Vector3.Distance(transform.position, targetTransform.position) < 0.3f)
            {
                didCallAnim = true;
            }
            if (Vector3.Distance(transform.position, targetTransform.position) < 0.05f)
            {
                moveToTarget = false;
                gameObject.SetActive(false);
            }
            // Shrinks at 3 units per second, so going from 1 to 0.4 takes 0.2 seconds.
            transform.localScale = Vector3.MoveTowards(transform.localScale, new Vector3(0.4f, 0.4f, 0.4f), Time.deltaTime * 3f);
        }
    }
}
