/*
 * Runs a picture-ordering minigame. Tapping one picture selects it, tapping another animates the
 * two trading places, and tapping the selected one again cancels the selection. m_pictures is kept
 * in on-screen slot order, so after each swap its entries are exchanged to match the new
 * positions. WinCheck then compares it slot by slot against m_picturesCorrectOrder. Pressed
 * records the hit, and Released acts only when the press and the release land on the same picture.
 * Input is disabled while Swap animates and re-enabled in WinCheck, and a full match ends play
 * through MinigameController.
 */
using System.Collections;
using UnityEngine;

public class Bg_Room_09_03_Minigame : MiniGameInputController
{
    [System.Serializable]
    class DragPicture
    {
        public Transform pic;
        Vector3 m_startScale;
        Vector3 m_selectedScale;
        SpriteRenderer m_renderer;
        int m_sortingOrder;

        public void Setup(Vector3 selectedScale)
        {
            m_renderer = pic.GetChild(0).GetComponent<SpriteRenderer>();
            m_sortingOrder = m_renderer.sortingOrder;
            m_startScale = pic.localScale;
            m_selectedScale = selectedScale;
        }

        public void OnSelect()
        {
            m_renderer.sortingOrder = m_sortingOrder + 1;
            pic.localScale = m_selectedScale;
        }

        public void OnDeselect()
        {
            m_renderer.sortingOrder = m_sortingOrder;
            pic.localScale = m_startScale;
        }
    }

    [SerializeField] Transform[] m_picturesCorrectOrder;
    [SerializeField] DragPicture[] m_pictures;

    [Space] [SerializeField] Vector3 m_scaleOnSelected;

    [Space] [SerializeField] float m_swapDuration;
    public BgEventSystem onSelect;
    public BgEventSystem onSwap;
    
    /// <summary>
    /// Index into m_pictures of the selected picture, or -1 when none is selected.
    /// </summary>
    int m_selectedPicId;
    RaycastHit2D m_pressedObject;

    void Start()
    {
        m_selectedPicId = -1;
        foreach (DragPicture dp in m_pictures)
        {
            dp.Setup(m_scaleOnSelected);
        }
    }

    public void Hint()
    {
        if (m_selectedPicId > -1)
        {
            m_pictures[m_selectedPicId].OnDeselect();
        }

        m_selectedPicId = -1;

        // Finds the first slot holding the wrong picture, then where that slot's correct picture
        // currently sits; e.g. correct A,B,C and current A,C,B gives firstPicId 1 and secondPicId
        // 2.
        int firstPicId = 0;
        while (firstPicId < m_pictures.Length && m_pictures[firstPicId].pic == m_picturesCorrectOrder[firstPicId])
            ++firstPicId;
        // Nothing to hint when every slot already matches.
        if (firstPicId >= m_pictures.Length)
            return;

        int secondPicId = System.Array.FindIndex(m_pictures, x => x.pic == m_picturesCorrectOrder[firstPicId]);

        HintHandController.instance.ShowPointerClickOnPosition(m_pictures[firstPicId].pic.gameObject,
            m_pictures[secondPicId].pic.gameObject, false );
        return;
    }

    public bool canPlay = true;
    
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        
        if (!canPlay)
            return;

        m_pressedObject = hitObject;
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        
        if (!canPlay)
            return;

        // RaycastHit2D converts to false when nothing was hit, so a tap on empty space or a drag
        // from one picture to another is ignored.
        if (!releasedObject || !m_pressedObject || releasedObject.transform != m_pressedObject.transform)
            return;

        int releasedPicId = System.Array.FindIndex(m_pictures, x => x.pic == releasedObject.transform);

        if (releasedPicId == -1)
            return;

        if (m_selectedPicId == -1)
        {
            onSelect.InvokeEvents();
            m_selectedPicId = releasedPicId;
            m_pictures[m_selectedPicId].OnSelect();
        }
        else if (m_selectedPicId == releasedPicId)
        {
            onSelect.InvokeEvents();
            m_pictures[m_selectedPicId].OnDeselect();
            m_selectedPicId = -1;
        }
        else
        {
            // The second picture is also enlarged so both stay highlighted while they move; input
            // stays off until WinCheck runs.
            InputManager.instance.DisableInputs();
            onSwap.InvokeEvents();
            m_pictures[releasedPicId].OnSelect();
            StartCoroutine(Swap(releasedPicId));
        }
    }

    IEnumerator Swap(int swapPictureId)
    {
        Transform firstPic = m_pictures[m_selectedPicId].pic;
        Transform secondPic = m_pictures[swapPictureId].pic;
        Vector3 firstPicPos = firstPic.localPosition;
        Vector3 secondPicPos = secondPic.localPosition;

        float _elapsed = 0;
        while (_elapsed < m_swapDuration)
        {
            _elapsed += Time.deltaTime;

            // _t may pass 1 on the last frame, but Vector3.Lerp clamps it, so both pictures end
            // exactly on each other's start positions.
            float _t = _elapsed / m_swapDuration;
            firstPic.localPosition = Vector3.Lerp(firstPicPos, secondPicPos, _t);
            secondPic.localPosition = Vector3.Lerp(secondPicPos, firstPicPos, _t);

            yield return null;
        }

        m_pictures[m_selectedPicId].OnDeselect();
        m_pictures[swapPictureId].OnDeselect();

        // Exchanging the entries keeps each array index equal to its on-screen slot, which Hint
        // and WinCheck rely on.
        DragPicture Temp = m_pictures[m_selectedPicId];
        m_pictures[m_selectedPicId] = m_pictures[swapPictureId];
        m_pictures[swapPictureId] = Temp;

        m_selectedPicId = -1;
        WinCheck();
    }

    void WinCheck()
    {
        bool _isWin = true;
        for (int i = 0; i < m_picturesCorrectOrder.Length; i++)
        {
            if (m_picturesCorrectOrder[i] != m_pictures[i].pic)
            {
                _isWin = false;
                break;
            }
        }

        InputManager.instance.EnableInputs();
        
        if (_isWin)
        {
            canPlay = false;
            MinigameController.instance.SetEndFinish
                (GetComponent<MinigameObject>());
        }
    }
}
