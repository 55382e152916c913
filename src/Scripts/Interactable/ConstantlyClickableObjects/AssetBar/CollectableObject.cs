/*
 * Makes a clickable world object that can be collected into the asset bar. A click that does not
 * hit a drop conflict raises interactableClicked and then interactableCollected. MoveToAssetbar
 * plays the collect sound and moves the object under the first level holder. It then disables its
 * collider, lifts its sprites into the UI sorting layer, updates the matching asset-bar collection
 * and its scroll position, and starts a coroutine. The coroutine scales the object up and flies it
 * to its slot, then adds it to the bar and deactivates it. ShowInAssetbar does the same placement
 * at once, with no sound and no animation.
 */
using BG;
using Interfaces.Tasks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Interfaces.Interactable
{
    public class CollectableObject : ClickableObject
    {
        /// <summary>
        /// Scale multiplier used both during the flight and for the final scale.
        /// </summary>
        public float toAssetBarScale = 2f;
        private Vector3 originalScale;
        private Vector3 targetPosition;
        private Vector3 startPosition;
        private GameObject graphics;
        /// <summary>
        /// The base speed for both coroutine phases; the move phase subtracts a distance term from
        /// it.
        /// </summary>
        private float moveSpeed = 2.3f;
        /// <summary>
        /// Optional second child, shown in place of the graphics once the object heads to the bar.
        /// </summary>
        private GameObject ToAssetbarSprite;

        [HideInInspector]
        public bool overrideCollectSound = false;
        [HideInInspector]
        public SoundItem overrideSound;

        public override void InteractableClicked()
        {
            if (CheckDropClickConflict())
                return;
            base.InteractableClicked();
            InteractableObjectEvents.instance.interactableCollected.Invoke(this);
        }

        public void AutoCollect()
        {
            gameObject.SetActive(true);
            // The static flag is set before the event, so handlers see it as true.
            SingleLevelController.autoCollect = true;
            InteractableObjectEvents.instance.interactableCollected.Invoke(this);
            MoveToAssetbar();
        }

        private void Start()
        {
            // Assumes at least one child. SetGraphics and SetAssetbarSprite can replace both
            // references later.
            graphics = transform.GetChild(0).gameObject;
            if (transform.childCount > 1)
                ToAssetbarSprite = transform.GetChild(1).gameObject;
        }

        public void SetGraphics(GameObject obj)
        {
            graphics = obj;
        }

        public void SetAssetbarSprite(GameObject obj)
        {
            ToAssetbarSprite = obj;
        }

        public void MoveToAssetbar()
        {
            if (SoundManager.instance != null)
            {
                if (overrideCollectSound)
                    SoundManager.instance.PlaySound(overrideSound);
                else
                    SoundManager.instance.PlaySound(SoundItem.CollectSound);
            }

            // Captured before reparenting, so the coroutine scales from the local scale the object
            // had under its old parent.
            originalScale = transform.localScale;
            transform.parent = LevelManager.instance.holders[0].transform;

            // The object needs a BoxCollider2D; turning it off stops further clicks during and
            // after the flight.
            GetComponent<BoxCollider2D>().enabled = false;

            foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>(true))
            {
                // Raises each sprite's order by 110 inside the UI sorting layer, including sprites
                // on inactive children.
                sr.sortingOrder = sr.sortingOrder + 110;
                sr.sortingLayerName = "UI";
            }

            startPosition = transform.position;
            // Only a first value; the move phase reads the slot position again on every frame.
            targetPosition = AssetBar.instance.GetPos(gameObject);

            var inventoryCollection = AssetBar.instance.GetAssetInAssetbar(gameObject).GetComponent<Inventory.InventoryObjectCollection>();
            // Calling with no amount completes an entry that has none missing and refreshes a
            // child's parent counter.
            inventoryCollection.SetCompleteIndex();
            if (graphics != null)
                graphics.SetActive(false);
            if (ToAssetbarSprite != null)
                ToAssetbarSprite.SetActive(true);

            //logic for setting asset active in scroll bar
            if (inventoryCollection.hasParent())
            {
                var parentCollection = inventoryCollection.GetParent();
                if (!parentCollection.gameObject.activeSelf)
                {
                    AssetBar.instance.ActivateAssetInAssetBar(parentCollection.gameObject, false);
                }
                else
                {
                    AssetBar.instance.MoveScrollBarToAsset(parentCollection);
                }
            }
            else
            {
                AssetBar.instance.ActivateAssetInAssetBar(gameObject, false);
            }

            Debug.Log($"testing - Is active{isActive}, gameobject active {gameObject.activeSelf}");
            // The coroutine is started by its string name, so the name must match the method
            // below.
            StartCoroutine("ScaleUpAndMoveToAssetbar");
            isActive = false;
        }

        public void ShowInAssetbar()
        {
            transform.parent = LevelManager.instance.holders[0].transform;
            GetComponent<BoxCollider2D>().enabled = false;

            var inventoryCollection = AssetBar.instance.GetAssetInAssetbar(gameObject).GetComponent<Inventory.InventoryObjectCollection>();

            inventoryCollection.SetCompleteIndex();
            if (inventoryCollection.hasParent())
            {
                var parentCollection = inventoryCollection.GetParent();
                if (!parentCollection.gameObject.activeSelf)
                {
                    AssetBar.instance.ActivateAssetInAssetBar(parentCollection.gameObject, false);
                }
                else
                {
                    AssetBar.instance.MoveScrollBarToAsset(parentCollection);
                }
            }
            else
            {
                AssetBar.instance.ActivateAssetInAssetBar(gameObject, false);
            }
            foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>(true))
            {
                sr.sortingOrder = sr.sortingOrder + 110;
                sr.sortingLayerName = "UI";
            }

            if (graphics != null)
                graphics.SetActive(false);
            if (ToAssetbarSprite != null)
                ToAssetbarSprite.SetActive(true);

            AssetBar.instance.AddAsset(gameObject);
            isActive = false;
        }

        IEnumerator ScaleUpAndMoveToAssetbar()
        {
            // The scale phase advances by 1.65 × 2.3 ≈ 3.8 per second, which takes about 0.26 s.
            Vector3 toScaleUp = toAssetBarScale * originalScale;
            float lerpValue = 0;
            while (lerpValue <= 1)
            {
                transform.localScale = Vector3.Lerp(originalScale, toScaleUp, lerpValue);
                lerpValue += 1.65f * moveSpeed * Time.deltaTime;
                yield return null;
            }

            lerpValue = 0;
            Vector3 currentScale = transform.localScale;
            float distance = Vector3.Distance(startPosition, targetPosition);
            // Longer trips move slower in lerp terms. For example, a distance of 12 gives 2.3 −
            // 0.3 = 2.0 per second, about 0.5 s.
            float realMovementSpeed = moveSpeed - distance / 40;
            Vector3 tempScale = currentScale;
            while (lerpValue <= 1)
            {
                targetPosition = AssetBar.instance.GetPos(this.gameObject);
                transform.position = Vector3.Lerp(startPosition, targetPosition, lerpValue);
                // Shrinks by about 0.83 on each axis while moving. For example, a scale of 2 goes
                // toward about 1.17.
                transform.localScale = Vector3.Lerp(currentScale, tempScale - Vector3.one / 1.2f, lerpValue);
                lerpValue += realMovementSpeed * Time.deltaTime;
                yield return null;
            }

            // The loop can stop just short of a lerp value of 1, so position and scale are snapped
            // to their final values here.
            transform.position = targetPosition;
            transform.localScale = originalScale * toAssetBarScale;

            AssetBar.instance.AddAsset(transform.gameObject);
            transform.gameObject.SetActive(false);
        }

        public void fixTargetPosition(int times)
        {
            // Moves the target up by 1.9 per step, clamped at y 2.8. For example, y 0.5 with times
            // 2 gives 4.3, which is clamped to 2.8.
            targetPosition += new Vector3(0, 1.9f * times, 0);
            if (targetPosition.y > 2.8f)
            {
                targetPosition = new Vector3(targetPosition.x, 2.8f, targetPosition.z);
            }
        }
    }
}
