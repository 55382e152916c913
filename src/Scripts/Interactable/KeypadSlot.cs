/*
 * Cycles one keypad symbol through the children of the slot's first child. Each click advances
 * currentIndex, wrapping back to 0, and asks the parent Keypad to Check when currentIndex equals
 * correctIndex. The visible element catches up by animation: Move activates the next element at
 * startPos and parents the previous one under it, and Update slides it to endPos. On arrival,
 * CheckIfDone detaches and hides the previous element and calls Move again until animatingIndex
 * reaches currentIndex, so fast clicks queue several steps.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Interfaces.Interactable
{
    public class KeypadSlot : ClickableObject
    {
        List<GameObject> elements = new List<GameObject>();
        bool correct;
        [ReadOnly]
        public int correctIndex = -1;
        [ReadOnly]
        public int currentIndex;
        int animatingIndex;
        public Transform startPos;
        public Transform endPos;
        bool moving;

        private void Start()
        {
            SetKeypadSlot();
        }

        public bool getCorrect()
        {
            return correct;
        }

        void SetKeypadSlot()
        {
            elements = new List<GameObject>();
            for (int i = 0; i < transform.GetChild(0).childCount; i++)
            {
                elements.Add(transform.GetChild(0).GetChild(i).gameObject);
                transform.GetChild(0).GetChild(i).gameObject.SetActive(false);
            }

            // Only element 0 starts visible, matching the starting animatingIndex of 0. The
            // container must have at least one child, or this line throws.
            elements[0].gameObject.SetActive(true);
        }

        public void CheckIfCorrect()
        {
           
            correct = currentIndex.Equals(correctIndex);
        }
        public override void InteractableClicked()
        {
            base.InteractableClicked();
            Click();
        }

        public void SetCorrectIndex(int index)
        {
            correctIndex = index;
            CheckIfCorrect();
        }

        void Click()
        {
            currentIndex++;
            if(currentIndex >= elements.Count)
            {
                currentIndex = 0;
            }

            CheckIfCorrect();
            if (correct)
            {
                // The slot's parent must carry a Keypad component.
                transform.parent.GetComponent<Keypad>().Check();
            }
            // While an animation is running, the new index is picked up when CheckIfDone calls
            // Move.
            if (!moving)
            {
                Move();
            }
        }

        void Update()
        {
            
            if (moving)
            {
                // Moves at 13 units per second toward endPos.
                elements[animatingIndex].transform.position = Vector3.MoveTowards(elements[animatingIndex].transform.position, endPos.position, 13 * Time.deltaTime);
                // Exact equality works because MoveTowards lands exactly on the target once the
                // target is within one step.
                if(elements[animatingIndex].transform.position == endPos.position)
                {
                    elements[animatingIndex].transform.position = endPos.position;
                    CheckIfDone();
                }
            }
        }

        void Move()
        {
            if (animatingIndex.Equals(currentIndex))
            {
                moving = false;
                return;
            }
            int oldIndex = animatingIndex;
            animatingIndex++;
            if (animatingIndex >= elements.Count)
            {
                animatingIndex = 0;
            }

            elements[animatingIndex].transform.position = startPos.position;
            // Parenting the outgoing element under the incoming one makes it travel along with it.
            elements[oldIndex].transform.parent = elements[animatingIndex].transform;
            elements[animatingIndex].SetActive(true);
            moving = true;
        }
        void CheckIfDone()
        {
            
            // Takes the element before animatingIndex, wrapping around. With 4 elements and
            // animatingIndex 0, this gives 3.
            int animatedIndex = animatingIndex-1;
            if(animatedIndex == -1)
            {
                animatedIndex = elements.Count-1;
            }
            else if(animatingIndex >= elements.Count)
            {
                animatedIndex = 0;
            }
            // Moves the element up to the parent of the element it was attached to, which returns
            // it to the container.
            elements[animatedIndex].transform.parent = elements[animatedIndex].transform.parent.parent.transform;
            elements[animatedIndex].SetActive(false);
            Move();
        }
    }
}
