using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Runs a picture-swapping puzzle: the player clicks one picture, then another, and the two trade
/// places until m_pictures matches m_picturesCorrectOrder. Slot position is the array index.
/// Released turns a matching press and release on a picture into a select, a deselect or a swap.
/// The Swap coroutine animates the two pictures and exchanges their array entries, then WinCheck
/// compares every slot. Input is disabled when a swap starts and re-enabled only in WinCheck. Hint
/// points from the first wrong slot to the picture that belongs there.
/// </summary>
public class Bg_Room_09_05_Minigame : MiniGameInputController
{
    [SerializeField] private Transform[] m_picturesCorrectOrder;
    [SerializeField] private DragPicture[] m_pictures;

    [Space]
    [SerializeField] private Vector3 m_scaleOnSelected;
    [Space]
    [SerializeField] private float m_swapDuration;

    /// <summary>
    /// Index of the selected picture, or -1 when none is selected.
    /// </summary>
    private int m_selectedPicId;
    /// <summary>
    /// Kept from Pressed so that Released only counts a release on the same object that was
    /// pressed.
    /// </summary>
    private RaycastHit2D m_pressedObject;

    public BgEventSystem onSelect, onSwap;
    public bool canPlay = true;

    private void Start()
    {
        m_selectedPicId = -1;
        foreach (var pic in m_pictures)
        {
            pic.Setup(m_scaleOnSelected);
        }
    }

    public void Hint()
    {
        // Clears any current selection first, so the hint starts from a neutral state.
        if (m_selectedPicId > -1) m_pictures[m_selectedPicId].OnDeselect();
        m_selectedPicId = -1;

        int firstPicId = 0;
        // Advances past the leading slots that already hold their correct picture. If all match,
        // there is nothing to hint.
        while (firstPicId < m_pictures.Length)
        {
            if (m_pictures[firstPicId].pic == m_picturesCorrectOrder[firstPicId])
                firstPicId++;
            else
                break;
        }

        if (firstPicId >= m_pictures.Length) return;
        // Looks up where the picture that belongs in firstPicId currently sits. The hint runs from
        // the wrong slot to that picture.
        int secondPicId = System.Array.FindIndex(m_pictures, x => x.pic == m_picturesCorrectOrder[firstPicId]);

        HintHandController.instance.ShowPointerClickOnPosition(m_pictures[firstPicId].pic.gameObject, m_pictures[secondPicId].pic.gameObject, false);
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!canPlay) return;
        m_pressedObject = hitObject;
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);

        if (!canPlay) return;

        if (!releasedObject || releasedObject.transform != m_pressedObject.transform) return;
        int id = System.Array.FindIndex(m_pictures, x => x.pic == releasedObject.transform);
        if (id == -1) return;

        if (m_selectedPicId == -1)
        {
            // Fires onSelect both when selecting and when deselecting the same picture.
            onSelect.InvokeEvents();
            m_selectedPicId = id;
            m_pictures[m_selectedPicId].OnSelect();
        }
        else if (m_selectedPicId == id)
        {
            onSelect.InvokeEvents();
            m_pictures[m_selectedPicId].OnDeselect();
            m_selectedPicId = -1;
        }
        else
        {
            // Input stays off until WinCheck runs at the end of the swap coroutine.
            InputManager.instance.DisableInputs();
            onSwap.InvokeEvents();
            // Enlarges the second picture too, so both appear selected while they move.
            m_pictures[id].OnSelect();
            StartCoroutine(Swap(id));
        }
    }

    private IEnumerator Swap(int swapPictureId)
    {
        Transform firstPic = m_pictures[m_selectedPicId].pic;
        Transform secondPic = m_pictures[swapPictureId].pic;
        Vector3 firstPicPos = firstPic.localPosition;
        Vector3 secondPicPos = secondPic.localPosition;

        float _elapsed = 0;
        while (_elapsed < m_swapDuration)
        {
            _elapsed += Time.deltaTime;
            // t can pass 1 on the last frame, but Vector3.Lerp clamps it, so each picture ends
            // exactly on the other's start position.
            float t = _elapsed / m_swapDuration;
            firstPic.localPosition = Vector3.Lerp(firstPicPos, secondPicPos, t);
            secondPic.localPosition = Vector3.Lerp(secondPicPos, firstPicPos, t);
            yield return null;
        }

        m_pictures[m_selectedPicId].OnDeselect();
        m_pictures[swapPictureId].OnDeselect();
        // Exchanging the entries keeps the rule that index equals slot position, which Hint and
        // WinCheck depend on.
        DragPicture tempPic = m_pictures[m_selectedPicId];
        m_pictures[m_selectedPicId] = m_pictures[swapPictureId];
        m_pictures[swapPictureId] = tempPic;
        m_selectedPicId = -1;

        WinCheck();
    }

    private void WinCheck()
    {
        bool isCorrect = true;
        for (int i = 0; i < m_picturesCorrectOrder.Length; i++)
        {
            if (m_picturesCorrectOrder[i] != m_pictures[i].pic)
            {
                isCorrect = false;
                break;
            }
        }

        // Restores the input that Released disabled before the swap, whether or not the puzzle is
        // solved.
        InputManager.instance.EnableInputs();
        if (isCorrect)
        {
            canPlay = false;
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    [System.Serializable]
    private class DragPicture
    {
        /// <summary>
        /// The picture's root transform. Its first child must carry the SpriteRenderer that Setup
        /// caches.
        /// </summary>
        public Transform pic;

        private Vector3 m_startScale;
        private Vector3 m_selectedScale;
        private SpriteRenderer m_renderer;
        private int m_sortingOrder;

        /// <summary>
        /// Stores the start scale and sorting order so that OnDeselect can restore them after a
        /// selection.
        /// </summary>
        public void Setup(Vector3 selectedScale)
        {
            m_renderer = pic.GetChild(0).GetComponent<SpriteRenderer>();
            m_sortingOrder = m_renderer.sortingOrder;
            m_startScale = pic.localScale;
            m_selectedScale = selectedScale;
        }

        public void OnSelect()
        {
            // Draws the selected picture one layer above its resting order, so it shows over its
            // neighbours.
            m_renderer.sortingOrder = m_sortingOrder + 1;
            pic.localScale = m_selectedScale;
        }

        public void OnDeselect()
        {
            m_renderer.sortingOrder = m_sortingOrder;
            pic.localScale = m_startScale;
        }
    }
}
