/*
 * Runs a ring-moving puzzle across several towers. A release on a non-empty tower selects its top
 * ring. A second release on another tower that holds fewer than m_maxRings rings moves that ring
 * there, and a release on the same or a full tower cancels the selection. A move disables input,
 * updates both ring lists at once and then animates the ring into the target's next slot in
 * MoveRing, whose WinCheck turns input back on. Pressed only records the hit so that Released can
 * require the same object under both press and release.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bg_Room_11_03_Minigame : MiniGameInputController
{
    [SerializeField]
    int m_maxRings;
    [SerializeField]
    int m_sameRings;

    [SerializeField]
    float m_ringMovementSpeed;

    [SpaceAttribute]
    [SerializeField]
    Vector3 m_ringSelectedScale;

    [SpaceAttribute]
    [SerializeField]
    HanoiTower[] tower;

    [Header("Hint")]
    [SerializeField]
    float m_hintDuration;

    [SerializeField]
    GameObject m_gameplayObjects;

    [SerializeField]
    GameObject m_hintObjects;

    [SerializeField]
    GameObject m_hintPosition;
    public BgEventSystem onSelectObject;
    public BgEventSystem onMoveObject;
    

    /// <summary>
    /// Tower whose top ring is currently selected, or null when no selection is pending.
    /// </summary>
    HanoiTower m_selectedTower;
    RaycastHit2D m_pressedObject;

    private void Start()
    {
        m_hintObjects.SetActive(false);
        m_gameplayObjects.SetActive(true);

        foreach (HanoiTower _t in tower)
        {
            // Setup must run before any OnSelect, because it caches the renderer, base sorting
            // order and start scale that OnSelect restores.
            _t.Setup(m_sameRings, m_maxRings);
            foreach (HanoiRing _r in _t.ring)
            {
                _r.Setup(m_ringSelectedScale);
            }
        }
    }

    public void Hint()
    {
        // Input stays off for the whole hint while hint objects replace the gameplay objects;
        // HintCo turns input back on after m_hintDuration.
        InputManager.instance.DisableInputs();
        StartCoroutine(HintCo());
    }

    IEnumerator HintCo()
    {
        m_hintObjects.SetActive(true);
        m_gameplayObjects.SetActive(false);
        HintManager.instance.MgSpendHint();

        HintHandController.instance.ShowPointerClickOnPosition(m_hintPosition, false,false);
        yield return new WaitForSeconds(m_hintDuration);

        m_hintObjects.SetActive(false);
        m_gameplayObjects.SetActive(true);

        InputManager.instance.EnableInputs();
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        m_pressedObject = hitObject;
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        
        // A RaycastHit2D converts to false when nothing was hit. The press and release must also
        // land on the same transform, so a drag from one tower to another does nothing.
        if (!releasedObject || releasedObject.transform != m_pressedObject.transform)
        {
            return;
        }
            
        HanoiTower _releasedTower = System.Array.Find(tower, x => x.tower == releasedObject.transform);
        if (_releasedTower == null)
        {
            return;
        }

        //  First selection
        if (m_selectedTower == null)
        {
            if (_releasedTower.ring.Count > 0)
            {
                m_selectedTower = _releasedTower;
                m_selectedTower.TopRing.OnSelect(true);
                onSelectObject.InvokeEvents();
            }
            return;
        }

        // A release on the selected tower, or on a tower already holding m_maxRings rings, drops
        // the selection, and onSelectObject fires for the deselection too. No other rule limits
        // which ring may go on which tower.
        if (m_selectedTower == _releasedTower || _releasedTower.ring.Count == m_maxRings)
        {
            m_selectedTower.TopRing.OnSelect(false);
            m_selectedTower = null;
            onSelectObject.InvokeEvents();
            return;
        }

        //  Ring Swap code
        InputManager.instance.DisableInputs();
        // List order is stacking order, so the moved ring becomes the target's TopRing and the
        // source's last entry is removed.
        _releasedTower.ring.Add(m_selectedTower.TopRing);
        m_selectedTower.ring.RemoveAt(m_selectedTower.ring.Count - 1);
        StartCoroutine(MoveRing(_releasedTower, _releasedTower.TopRing));
    }

    IEnumerator MoveRing(HanoiTower newTower, HanoiRing ring)
    {
        // Count minus one is the slot for the ring just added: a tower that had 2 rings now has 3
        // and uses slot 2.
        ring.ring.parent = newTower.slot[newTower.ring.Count - 1];
        
        onMoveObject.InvokeEvents();
        
        Vector3 _startPos = ring.ring.localPosition;
        Vector3 _endPos = Vector3.zero;

        float _elapsed = 0.0f;
        // Speed is in local units per second, so a distance of 2 at speed 4 takes 0.5 seconds.
        // Lerp clamps the fraction, so an overshooting last frame lands exactly on the slot.
        float _moveDuration = Vector3.Distance(_startPos, _endPos) / m_ringMovementSpeed;

        while (_elapsed < _moveDuration)
        {
            _elapsed += Time.deltaTime;
            ring.ring.localPosition = Vector3.Lerp(_startPos, _endPos, _elapsed / _moveDuration);
            yield return null;
        }

        ring.OnSelect(false);
        m_selectedTower = null;

        WinCheck();
    }

    void WinCheck()
    {
        bool _completed = true;
        foreach (HanoiTower _t in tower)
        {
            for (int i=0; i<_t.ring.Count; i++)
            {
                // A tower passes when it holds exactly m_sameRings rings, all of its base ring's
                // type. With no rings the inner loop never runs, so an empty tower does not block
                // completion. Example: with m_sameRings 3, a, a, a passes and a, a fails.
                if (_t.ring[i].type != _t.ring[0].type || _t.ring.Count != m_sameRings)
                {
                    _completed = false;
                    break;
                }
            }
            if (!_completed)
            {
                break;
            }
        }
        InputManager.instance.EnableInputs();
        if (_completed == true)
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    [System.Serializable]
    class HanoiRing
    {
        public Transform ring;
        public string type;

        Vector3 m_startScale;
        Vector3 m_selectedScale;

        SpriteRenderer m_renderer;
        int m_startSortingOrder;

        public void Setup(Vector3 selectedScale)
        {
            m_renderer = ring.GetComponent<SpriteRenderer>();
            m_startSortingOrder = m_renderer.sortingOrder;
            m_selectedScale = selectedScale;
            
            m_startScale = ring.localScale;
        }

        public void OnSelect(bool isSelected)
        {
            if (isSelected)
            {
                ring.localScale = m_selectedScale;
                // Raising the sorting order by one draws the selected ring above the rings around
                // it.
                m_renderer.sortingOrder = m_startSortingOrder + 1;
            }
            else
            {
                ring.localScale = m_startScale;
                m_renderer.sortingOrder = m_startSortingOrder;
            }
        }
    }

    [System.Serializable]
    class HanoiTower
    {
        public Transform tower;
        public Transform[] slot;

        [SpaceAttribute]
        public List<HanoiRing> ring;

        int m_checkRings;
        int m_ringLimit;

        public HanoiRing TopRing
        {
            get
            {
                if (ring.Count == 0)
                {
                    return null;
                }
                return ring[ring.Count - 1];
            }
        }

        public HanoiRing BaseRing
        {
            get
            {
                return ring[0];
            }
        }

        public void Setup(int ringsToCheck, int limit)
        {
            m_checkRings = ringsToCheck;
            m_ringLimit = limit;
        }

        public int IdOfRing(string type)
        {
            for (int i = ring.Count - 1; i >= 0; i--)
            {
                if (ring[i].type.Equals(type))
                {
                    return i;
                }
            }
            return -1;
        }

        public bool IsFull()
        {
            return ring.Count == m_ringLimit;
        }

        public bool IsCompleted()
        {
            if (ring.Count > m_checkRings)
            {
                return false;
            }

            for (int i=0; i<m_checkRings; i++)
            {
                if (!ring[i].type.Equals(BaseRing.type))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
