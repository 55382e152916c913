/*
 * Adds firing to cursor-following rotation. A press invokes targetingStarted. A release schedules
 * a projectile and the fired event, each after its own delay, if more than delayBetweenTwoShots
 * seconds of real time have passed since the last projectile spawned. Each projectile is a copy of
 * objectToShoot that Update moves toward the anchor position taken at spawn, destroying it once it
 * is within 0.1 units. OnEnable restores the transform saved on first enable and starts an empty
 * projectile list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Interfaces.Interactable
{
    public class TargetShootingObject : SimpleRotatableObject
    {
        public float delayBetweenTwoShots;
        public Transform objectToShoot;
        private List<ShootingSystem> ammoObjects;
        Transform ammoObject;
        public float speed;
        Vector3 startingPosition;
        Quaternion startingQuaternion;
        bool isSet;
        public GameObject anchor;
        public UnityEngine.Events.UnityEvent targetingStarted;
        public UnityEngine.Events.UnityEvent fired;
        float timeOfLastShot;
        public float instantiateDelay;
        public float fireEventDelay;

        private void OnEnable()
        {
            ammoObjects = new List<ShootingSystem>();
            // The first enable records the pose, and each later enable snaps the object back to
            // it.
            if (!isSet)
            {
                startingPosition = transform.position;
                startingQuaternion = transform.rotation;
                isSet = true;
            }
            else
            {
                transform.position = startingPosition;
                transform.rotation = startingQuaternion;
            }
            
        }

        public override void MouseDown(Vector3 mousePosition)
        {
            base.MouseDown(mousePosition);
            targetingStarted.Invoke();
        }

        public override void MouseUp(Vector3 mousePosition, bool isClick)
        {
            base.MouseUp(mousePosition, isClick);
            if ((Time.realtimeSinceStartup - timeOfLastShot) > delayBetweenTwoShots)
            {
                // Invoke looks methods up by name, so renaming InstantiateProjectile or FireEvent
                // stops them from being called.
                Invoke("InstantiateProjectile", instantiateDelay);
                Invoke("FireEvent", fireEventDelay);
            }
        }

        void InstantiateProjectile()
        {
            // The cooldown is measured from this spawn time, not from the release.
            timeOfLastShot = Time.realtimeSinceStartup;
            var newObject = Instantiate(objectToShoot.gameObject, objectToShoot.position, objectToShoot.rotation);
            newObject.SetActive(true);
            var shootingSystem = new ShootingSystem();
            shootingSystem.ammoObject = newObject.transform;
            // The target is captured now, so later moves of the anchor do not redirect this
            // projectile.
            shootingSystem.targetPosition = anchor.transform.position;
            ammoObjects.Add(shootingSystem);
        }

        void FireEvent()
        {
            fired.Invoke();
        }

        private void Update()
        {
            if (ammoObjects.Count > 0)
            {
                for (int i = 0; i < ammoObjects.Count; i++)
                {
                    // Moves speed units per second.
                    ammoObjects[i].ammoObject.position = Vector3.MoveTowards(ammoObjects[i].ammoObject.position, ammoObjects[i].targetPosition, Time.deltaTime * speed);
                    if (ammoObjects[i].IsClose())
                    {
                        Debug.Log("Miss");
                        ammoObjects[i].ammoObject.gameObject.SetActive(false);
                        Destroy(ammoObjects[i].ammoObject.gameObject);
                        ammoObjects.RemoveAt(i);
                    }
                }
            }
        }

        public class ShootingSystem
        {
            public Transform ammoObject;
            public Vector3 targetPosition;

            public bool IsClose()
            {
                // A squared distance below 0.01 means the projectile is within 0.1 units of the
                // target.
                return Vector3.SqrMagnitude(ammoObject.position - targetPosition) < 0.01f;
            }
        }
    }
}
