using TMPro;
using UnityEngine;
using Rennelor.Tools.Extensions;
using System;
using Rennelor;

/// <summary>
/// Endless wheel of name entries: children of ContentContainer are moved by a velocity and recycled
/// from one end to the other, and the entry at _indexChosenEntry is the one aligned with NameGlow.
/// </summary>
public class ContainerScroll : MonoBehaviour
{
    [SerializeField]
    private Collider ScrollCollider;
    [SerializeField]
    private Transform ContentContainer;
    [SerializeField]
    private Transform NameGlow;

    private float _sensitivity;  // Sensitivity for the scrolling by drag
    private float _upperBound;   // Upper boundary for the screen where entries should be moved from top to bottom
    private float _bottomBound;  // Bottom boundary for the screen where the entries should be moved from bottom to top
    private float _entryHeight;  // Height of a entry

    private int _indexFirstEntry;  // Entry Index of the upper entry (first one in the list)
    private int _indexLastEntry;   // Entry Index of the bottom entry (last one in the list)
    private int _indexChosenEntry; // Index of the entry chosen by the player

    private bool _dragStartedInScrollContainer; // There should be a drag on the Scroll Container
    private bool _keepScrollingByInertia;       // Useful to know if the Scroll Container should keep moving by its inertia
    private bool _scrollForRandomName;

    private float _velocity;                    // Entries move in the scrolling container thanks to the velocity
    private float _retardationConstant;
    private float _maxVelocity;
    private float _screenHeight;

    private bool _isArrowUpPressed;
    private bool _isArrowDownPressed;
    private Transform _chosenRandomName;

    #region Init
    /// <summary>
    /// Must be called after the entries are added, since indices and bounds come from the child
    /// count. Example: 20 entries of height 1 give upper bound 10, bottom bound -10, chosen index
    /// 10.
    /// </summary>
    public void Init(float entryHeight)
    {
        _screenHeight = Screen.height;
        _maxVelocity = _screenHeight;  // Just for some drag control - not mandatory
        _sensitivity = 30;
        _retardationConstant = 3;

        _indexFirstEntry = 0;
        _indexLastEntry = ContentContainer.childCount - 1;
        _indexChosenEntry = ContentContainer.childCount / 2;

        _entryHeight = entryHeight;
        _upperBound = (ContentContainer.childCount / 2) * entryHeight;
        _bottomBound = _upperBound - (ContentContainer.childCount * entryHeight); 

        AddGestureFunctions();
    }
    #endregion
    #region Updates

    private void Update()
    {
        // Compares against Epsilon, so this is true only when the velocity has decayed to about
        // zero; small non-zero speeds keep the inertia loop running.
        bool isVelocityNull = Mathf.Approximately(_velocity, Mathf.Epsilon);
        if (_keepScrollingByInertia && !isVelocityNull)
        {
            // Updating all the entries depending on the velocity of the scrolling container
            UpdateAllEntryPositions(_velocity);

            // Also, check if some entries have reached their boundaries and update the indexes
            UpdateBoundaryEntryPositions();

            // Discover the new velocity by simulating the retardation of the scrolling container (like if it was on ice)
            UpdateVelocity();
        }

        // If the velocity is 0, then the scrollable container should stop
        if (isVelocityNull)
        {
            _keepScrollingByInertia = false;
        }

        // If a movement to a random name has been requested, then do it
        ScrollForRandomName();

        // Spin the wheel thanks to a button !
        if (_isArrowUpPressed && !_scrollForRandomName)
        {
            _keepScrollingByInertia = true;
            SpinWheelUp();
        }
        if (_isArrowDownPressed && !_scrollForRandomName)
        {
            _keepScrollingByInertia = true;
            SpinWheelDown();
        }

    } 
    #endregion
    #region Stopping Behaviors

    public void StopAnyScrolling()
    {
        _scrollForRandomName = false;
        _keepScrollingByInertia = false;
        _velocity = 0f;
    }
    #endregion
    #region Gesture Callbacks

    private void OnContainerTouchDown(Vector2 pos)
    {
        if (HitScrollContainer(pos)) // Detect if container hit by a touch
        {
            _scrollForRandomName = false;
            _velocity = 0;
        }
    }

    private void OnContainerTouchUp(Vector2 pos)
    {
        if (HitScrollContainer(pos) && _velocity == 0) // Detect if container hit by a touch and check if no velocity is applied
        {
            // A tap with no motion gets a tiny velocity so the inertia loop runs once more and
            // UpdateVelocity snaps the wheel onto the chosen slot.
            _velocity = 0.1f; // Apply a (maybe not anymore) strange value so that the container gets back to normal
            _keepScrollingByInertia = true;
        }
    }

    private void OnContainerDragStart(SwipeInfo sw)
    {
        if (HitScrollContainer(sw.startPoint) && !_isArrowUpPressed && !_isArrowDownPressed)
        {
            _dragStartedInScrollContainer = true;
            // Velocity is the vertical screen distance of the swipe, in pixels, converted to
            // movement in UpdateAllEntryPositions.
            _velocity = sw.endPoint.y - sw.startPoint.y;
            UpdateAllEntryPositions(_velocity);
            UpdateBoundaryEntryPositions();
        }
    }

    void OnContainerDrag(SwipeInfo sw)
    {
        if (_dragStartedInScrollContainer)
        {
            //Define the velocity
            _velocity = sw.endPoint.y - sw.startPoint.y;

            // First update the position of all the entries depending on the velocity
            UpdateAllEntryPositions(_velocity);

            // Then, check if some entries have reached their boundaries and update the indices if necessary
            UpdateBoundaryEntryPositions();
        }
    }

    void OnContainerDragEnd(SwipeInfo sw)
    {
        _dragStartedInScrollContainer = false;
        _keepScrollingByInertia = true;
    }

    void ScrollForRandomName()
    {
        if (_scrollForRandomName)
        {
            // Keeps accelerating until the target entry is within 0.5 units of the glow; the wheel
            // whose object name contains "First" turns one way and the other wheel the opposite
            // way, matching the index direction used in RandomizeName.
            if (_chosenRandomName.position.y < NameGlow.position.y - 0.5f || _chosenRandomName.position.y > NameGlow.position.y + 0.5f)
            {
                if (gameObject.name.Contains("First"))
                {
                    _velocity += _screenHeight / 25;
                }
                else
                {
                    _velocity -= _screenHeight / 25;
                }

                _keepScrollingByInertia = true;
            }
            else
            {
                _scrollForRandomName = false;
            }
        }
    }
    #endregion
    #region Buttons

    void SpinWheelUp()
    {
        _velocity -= _screenHeight / 25;
    }

    void SpinWheelDown()
    {
        _velocity += _screenHeight / 25;
    }
    #endregion
    #region Buttons Callbacks

    public void OnArrowUpPressed()
    {
        _isArrowUpPressed = true;
    }

    public void OnArrowDownPressed()
    {
        _isArrowDownPressed = true;
    }

    public void OnArrowUpReleased()
    {
        _isArrowUpPressed = false;
    }

    public void OnArrowDownReleased()
    {
        _isArrowDownPressed = false;
    }
    #endregion
    #region Vector Modifications

    void UpdateVelocity()
    {
        // Velocity clamped bteween -maxVelocity & maxVelocity
        _velocity = Mathf.Clamp(_velocity, -_maxVelocity, _maxVelocity);  // Simulate a speed limit for more realistic turns

        // Decrement the velocity so that the container stops by itself after a drag (simulate friction thanks to retardation)
        _velocity *= Mathf.Abs(1f - _retardationConstant * Time.deltaTime);
        
        // Then, if the velocity is pretty low, we should stop the container exactly in the middle of a spot
        // to choose the name
        if (_velocity < _screenHeight/54 && _velocity > -_screenHeight/54)
        {
            // in case we are not on the entry that should be chosen, move the entries a little bit
            _velocity += (NameGlow.position.y - ContentContainer.GetChild(_indexChosenEntry).position.y - 0.25f) * _screenHeight / 160;
        }
    }

    Vector3 GetNewPosition(int indexEntry, float deltaY)
    {
        return ContentContainer.GetChild(indexEntry).localPosition + deltaY * Vector3.up;
    }

    void UpdateAllEntryPositions(float delta)
    {
        for (int i = 0, count = ContentContainer.childCount; i < count; i++)
        {
            // Delta is scaled by screen height so the same swipe fraction moves the same distance
            // on any resolution: a 108 px swipe on 1080 px at 60 fps moves 108/1080/60*30 = 0.05
            // units.
            ContentContainer.GetChild(i).localPosition = GetNewPosition(i, delta/_screenHeight * Time.deltaTime * _sensitivity);
        }
    }
    #endregion
    #region Positions Update & Checks

    /// <summary>
    /// Only one entry is recycled per end per call, so a frame moving more than one entry height
    /// leaves gaps until later frames catch up.
    /// </summary>
    void UpdateBoundaryEntryPositions()
    {
        // 1- check if we need to move the first entry down
        if (NeedsToBeMovedDown(ContentContainer.GetChild(_indexFirstEntry)) && ContentContainer.childCount > 0)
        {
            MoveFirstEntryDown();
        }

        // 2- check if we need to move the last entry up
        if (NeedsToBeMovedUp(ContentContainer.GetChild(_indexLastEntry)) && ContentContainer.childCount > 0)
        {
            MoveLastEntryUp();
        }
    }

    bool NeedsToBeMovedDown(Transform entry)
    {
        return entry.position.y > _upperBound;
    }

    bool NeedsToBeMovedUp(Transform entry)
    {
        return entry.position.y < _bottomBound;
    }

    void MoveFirstEntryDown()
    {
        // 1- first we just move it down at the bottom of the list (for a nice layout before switching indexes)
        ContentContainer.GetChild(_indexFirstEntry).localPosition = GetNewPosition(_indexFirstEntry, ContentContainer.childCount * -_entryHeight);

        // 2- we update the indexes (moved container become the last one, and next container become the first)
        _indexLastEntry = _indexFirstEntry;
        // Indices wrap modulo the child count so first, last and chosen always stay within
        // 0..count-1.
        _indexFirstEntry = (++_indexFirstEntry) % ContentContainer.childCount;

        // 3- update also the chosen Entry index
        _indexChosenEntry = (++_indexChosenEntry) % ContentContainer.childCount;
    }

    void MoveLastEntryUp()
    {
        // 1- first we just move it up at the top of the list (for a nice layout before switching indexes)
        ContentContainer.GetChild(_indexLastEntry).localPosition = GetNewPosition(_indexLastEntry, ContentContainer.childCount * _entryHeight);

        // 2- we update the indexes (moved container become the first one, and former first container become the last)
        _indexFirstEntry = _indexLastEntry;
        // Wraps backward: when the old last index was 0, the new last is count-1.
        _indexLastEntry = (_indexLastEntry) != 0 ? ( _indexFirstEntry - 1 ) : (ContentContainer.childCount - 1);

        // 3- update also the chosen Entry index
        _indexChosenEntry = (_indexChosenEntry) != 0 ? (--_indexChosenEntry) : (ContentContainer.childCount - 1);
    }
    #endregion
    #region Useful Data

    bool HitScrollContainer(Vector2 touchPosition)
    {
        if (ScrollCollider != null)
        {
            RaycastHit hit;
            Ray ray = GUICamera.Instance.GetCamera().ScreenPointToRay(touchPosition);
            return ScrollCollider.Raycast(ray, out hit, 100);
        }
        else
        {
            return false;
        }
    }
    public int GetIndexChosenName()
    {
        return _indexChosenEntry;
    }
    #endregion 
    #region Randomizing

    public void RandomizeName(bool randomizeFirstNames)
    {
        // Randomising is refused while the wheel moves faster than screenHeight/21.6 (50 at 1080
        // px).
        if (_velocity < _screenHeight/21.6f && _velocity > -_screenHeight / 21.6f) //velocity threshold
        {
            // The offset is between a quarter and a third of the list (upper bound exclusive); 20
            // entries give 5 or 6 steps.
            int randomRange = UnityEngine.Random.Range(ContentContainer.childCount / 4, ContentContainer.childCount / 3);
            int index;

            if (randomizeFirstNames)
            {
                index = (_indexChosenEntry + randomRange) % ContentContainer.childCount;
            }
            else
            {
                index = _indexChosenEntry - randomRange;
                if (index < 0)
                {
                    index = ContentContainer.childCount + index;
                }
            }

            _chosenRandomName = ContentContainer.GetChild(index);
            _scrollForRandomName = true;
        }        
    }
    #endregion
    #region Possibly useful - Not tested

    void MoveAllEntriesUp()
    {
        for (int i = 0, count = ContentContainer.childCount; i < count; i++)
        {
            ContentContainer.GetChild(i).localPosition = GetNewPosition(i, _entryHeight);
        }
    }

    public bool IsNameChosen()
    {
         // A name counts as chosen when speed is within screenHeight/360 (3 at 1080 px).
         return _velocity > - _screenHeight/360 && _velocity < _screenHeight/360;
    }

    public void ChangeAlphaNames(float alphaValue)
    {
        if (ContentContainer.childCount > 0)
        {
            // Six entries from chosen-3 to chosen+2 are faded; the index is wrapped so it stays in
            // range for any chosen index.
            for (int i=_indexChosenEntry-3; i<_indexChosenEntry+3; i++)
            {
                ContentContainer.GetChild((i + ContentContainer.childCount) % ContentContainer.childCount).GetComponent<TextMeshPro>().color = ContentContainer.GetChild((i + ContentContainer.childCount) % ContentContainer.childCount).GetComponent<TextMeshPro>().color.WithA(alphaValue);
            }
        }
    }
    #endregion
    #region Events Inits

    /// <summary>
    /// Handlers are static events; RemoveGestureFunctions must be called before this object is
    /// destroyed or they keep firing on it.
    /// </summary>
    public void AddGestureFunctions()
    {
        IT_Gesture.onTouchDownPosE += OnContainerTouchDown;
        IT_Gesture.onTouchUpPosE   += OnContainerTouchUp;
        IT_Gesture.onSwipeStartE   += OnContainerDragStart;
        IT_Gesture.onSwipingE      += OnContainerDrag;
        IT_Gesture.onSwipeEndE     += OnContainerDragEnd;
    }

    public void RemoveGestureFunctions()
    {
        IT_Gesture.onTouchDownPosE -= OnContainerTouchDown;
        IT_Gesture.onTouchUpPosE -= OnContainerTouchUp;
        IT_Gesture.onSwipeStartE -= OnContainerDragStart;
        IT_Gesture.onSwipingE -= OnContainerDrag;
        IT_Gesture.onSwipeEndE -= OnContainerDragEnd;
    }
    #endregion 
}
