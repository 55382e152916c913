/*
 * Drags an object around a pivot at a fixed radius. MouseDown records the distance to the pivot
 * and the starting angles of both the cursor and the object. MouseDrag turns the cursor's angular
 * change around the pivot into a new point on that circle, and can also turn the object to face
 * away from the pivot. Movement is limited to rotation+90 between arcStartAngle and arcAngle, in
 * degrees, unless allowFree is set. Once the cursor leaves the arc past one end, the object waits
 * until the cursor comes back within 50 degrees of that end.
 */
using UnityEngine;

namespace Interfaces.Interactable
{
    public class RotatableOnArcObject : InteractableObject
    {
        public float arcAngle = 45f;
        public bool rotateImage = true;
        public bool allowFree = true;

        private Vector3 mouseStartPosition;
        public Vector3 pivotPosition;
        public float arcStartAngle;

        private float startAngle;
        private float currentRotation;
        private float currentAngle;
        private float distanceFromPivot;
        public float angleOffset;

        private bool exitOnMax;
        private bool exitOnMin;

        // Calculate the centre position.
        void Reset()
        {
            // Unity calls Reset when the component is added or reset in the editor. The pivot
            // defaults to the object's own position.
            pivotPosition = transform.position;
            arcStartAngle = 0;
            arcAngle = 45;
        }

        public void ResetArc()
        {
            pivotPosition = transform.position;
        }

        public override void MouseDown(Vector3 mousePosition)
        {
            // Moves the pivot into the object's z plane so the radius is measured in 2D.
            pivotPosition.z = transform.position.z;
            distanceFromPivot = Vector3.Distance(transform.position, pivotPosition);
            Debug.Log("distanceFromPivot: " + distanceFromPivot);

            mouseStartPosition = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
            var mousePos = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
            // Negated Atan2 of the cursor-to-pivot vector. MouseDrag takes the difference of this
            // angle to get how far the cursor has turned around the pivot.
            startAngle = -Mathf.Atan2(pivotPosition.y - mousePos.y, pivotPosition.x - mousePos.x);
            currentAngle = -Mathf.Atan2(pivotPosition.y - transform.position.y, pivotPosition.x - transform.position.x);
            Debug.Log("currentAngle: " + currentAngle);

            // Adding pi turns the object-to-pivot angle into the pivot-to-object angle. On the
            // first drag the summed angle equals this, so the object does not jump.
            currentAngle = Mathf.PI - currentAngle;
        }

        public override void MouseDrag(Vector3 mousePosition)
        {
            base.MouseDrag(mousePosition);
            var mousePos = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
            var angle = -Mathf.Atan2(pivotPosition.y - mousePos.y, pivotPosition.x - mousePos.x);
            var sinRes = Mathf.Sin(startAngle - angle + currentAngle) * distanceFromPivot;
            var cosRes = Mathf.Cos(startAngle - angle + currentAngle) * distanceFromPivot;
            // The negated circle angle in degrees, lying in -180 to 180.
            float rotation = -Mathf.Atan2(sinRes, cosRes) * Mathf.Rad2Deg;
            // Wraps rotation+90 into -180 to 180. For example, rotation 120 gives 210, so it
            // becomes -240, which measures as -150.
            if (rotation + 90 <= -180)
            {
                rotation = rotation + 360;
            }
            else if (rotation + 90 > 180)
            {
                rotation = rotation - 360;
            }

            if (((rotation + 90) <= arcAngle && (rotation + 90) >= arcStartAngle) || allowFree)
            {
                // Distances in degrees from the current position to each end of the arc.
                var maxDist = Mathf.Abs(rotation + 90 - arcAngle);
                var minDist = Mathf.Abs(rotation + 90 - arcStartAngle);
                if (exitOnMax || exitOnMin)
                {
                    Debug.Log("Min dist = " + minDist + " Max dist = " + maxDist);
                    // After leaving past the max end, dragging resumes only once the cursor is
                    // within 50 degrees of arcAngle. Until then, the return below leaves the
                    // object in place.
                    if (exitOnMax && maxDist < 50)
                    {
                        Debug.Log("Enter on max");
                        exitOnMax = false;
                    }
                    else if (exitOnMin && minDist < 50)
                    {
                        Debug.Log("Enter on min");

                        exitOnMin = false;
                    }
                    else
                    {
                        return;
                    }
                }
                // Takes z from the parent, so the object stays in its parent's plane.
                transform.position = new Vector3(pivotPosition.x + cosRes, pivotPosition.y + sinRes,  transform.parent.transform.position.z);
                if (rotateImage)
                {
                    Vector3 diff = pivotPosition - transform.position;

                    float rot_z = Mathf.Atan2(diff.y, diff.x);
                    // diff points toward the pivot, and the added 180 turns the object to face
                    // away from it. angleOffset is added before the degree conversion, so it is in
                    // radians.
                    transform.rotation = Quaternion.Euler(0f, 0f, ((rot_z + angleOffset) * Mathf.Rad2Deg) + 180);
                }
            }
            else if ((rotation + 90) > arcAngle)
            {
                // exitOnMax is set only when no exit is recorded on the min side, so the end the
                // cursor left first is the one the object waits at.
                if(exitOnMin == false)
                    exitOnMax = true;
            }
            else if ((rotation + 90) < arcStartAngle && exitOnMax == false)
            {
                exitOnMin = true;
            }
        }

        
    }
}
