/*
 * Draws the dungeon as a 5 by 5 grid of room widgets, plus a marker for the player's position.
 * Awake binds each of the 25 room slots to its child widgets. UpdateMap reads the current dungeon
 * from StageManager and decides, room by room, whether it is hidden, shown as reachable, or shown
 * as visited or cleared. IsMovableRoom decides reachability and allows only the four orthogonal
 * neighbours of the current room. Rooms once revealed that way are kept in _pastMovableRoomList
 * and stay visible after the player moves; Init clears that set, otherwise revealed indices carry
 * over into the next map shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UIDungeonMap
/// </summary>

public class UIDungeonMap : MonoBehaviour {

    /// <summary>
    /// MAX_DUNGEON_ROOM_COUNT
    /// </summary>
    public const int MAX_DUNGEON_ROOM_COUNT = 25;       

    /// <summary>
    /// RoomHolder
    /// </summary>
    public struct RoomHolder
    {
        /// <summary>
        /// Room widget root; hiding it hides the whole room.
        /// </summary>
        public GameObject   holder;
        public UISprite     OpenIcon;
        public UISprite     ClearIcon;
        public UISprite     BossIcon;
        public Animation    UnlockAnim;
        public GameObject   LockNode;
        public GameObject   UserPosObj;
    }

    // 유저 이동 위치 표시
    public GameObject       _UserPosNode;

    // 던전 룸 맵
    public Transform        _DungeonMapNode;

    // Room Holder 
    private RoomHolder[]     _roomHolderList;

    /// <summary>
    /// Indices of rooms already revealed as reachable; entries are only added until Init clears the
    /// set.
    /// </summary>
    HashSet<int>            _pastMovableRoomList = new HashSet<int>();

    void Awake()
    {
        _roomHolderList = new RoomHolder[MAX_DUNGEON_ROOM_COUNT];

        for (int i = 0; i < MAX_DUNGEON_ROOM_COUNT; i++)
        {
            // Expects children Room_1 to Room_25, where index i sits at row i / 5 and column i %
            // 5; a missing child makes Awake throw.
            Transform roomTransform = _DungeonMapNode.FindChild(string.Format("Room_{0}", i + 1));

            _roomHolderList[i].holder = roomTransform.gameObject;
            _roomHolderList[i].OpenIcon = roomTransform.FindChild("Open").GetComponent<UISprite>();
            _roomHolderList[i].ClearIcon = roomTransform.FindChild("Clear").GetComponent<UISprite>();
            _roomHolderList[i].BossIcon = roomTransform.FindChild("Boss").GetComponent<UISprite>();
            _roomHolderList[i].LockNode = roomTransform.FindChild("Lock").gameObject;
            // The unlock animation lives on a child named "GameObject" under the room's Lock node,
            // and PlayUnlockAnim plays it.
            _roomHolderList[i].UnlockAnim = _roomHolderList[i].LockNode.transform.FindChild("GameObject").GetComponent<Animation>();
        }
    }

    /// <summary>
    /// UpdateUserPos
    /// </summary>
    public void UpdateUserPos(int moveStartRoomIndex, int moveEndRoomIndex, float t)
    {
        Vector3 moveDir = _roomHolderList[moveStartRoomIndex].holder.transform.localPosition;

        // Staying in the same room hides the marker while t is below 1 and snaps it onto the room
        // once t reaches 1.
        if (moveStartRoomIndex == moveEndRoomIndex)
        {
            if (t < 1.0f)
            {
                _UserPosNode.SetActive(false);
            }
            else
            {
                _UserPosNode.SetActive(true);
                _UserPosNode.transform.localPosition = _roomHolderList[moveEndRoomIndex].holder.transform.localPosition;
            }
        }
        else
        {
            // Moving between rooms: Vector3.Lerp clamps t to 0..1, so t = 0.5 puts the marker
            // halfway; this branch does not change the marker's active state.
            moveDir = Vector3.Lerp(_roomHolderList[moveStartRoomIndex].holder.transform.localPosition, _roomHolderList[moveEndRoomIndex].holder.transform.localPosition, t);
            _UserPosNode.transform.localPosition = moveDir;
        }
    }

    /// <summary>
    /// Init
    /// </summary>
    public void Init()
    {
        _pastMovableRoomList.Clear();
    }

    public void UpdateMap()
    {
        Dungeon dungeon = SBehaviourSingleton<StageManager>.Inst.GetDungeon();

        if (null == dungeon)
        {
            return;
        }

        int startRoomIndex = dungeon.GetStartRoomIndex();
        int curRoomIndex = dungeon.GetCurRoomIndex();

        for (int i = 0; i < _roomHolderList.Length; i++)
        {
            // Empty grid cells are always hidden.
            if (eDungeonRoomType.Empty == dungeon.GetRoomType(i))
            {
                _roomHolderList[i].holder.SetActive(false);
                continue;
            }

            // 이벤트가 아직 발동되지 않았을 경우
            if (curRoomIndex != i && false == dungeon.IsClearOpenEvent(i))
            {
                if (IsMovableRoom(curRoomIndex, i) || _pastMovableRoomList.Contains(i))                      // 이동 활성화 확인
                {
                    // 룸있음.
                    if (null != dungeon.GetRoom(i))
                    {
                        if ( ! _pastMovableRoomList.Contains(i))
                        {
                            _pastMovableRoomList.Add(i);
                        }

                        Dungeon.Room room = dungeon.GetRoom(i);

                        _roomHolderList[i].holder.SetActive(true);
                        _roomHolderList[i].OpenIcon.enabled = true;
                        _roomHolderList[i].ClearIcon.enabled = false;
                        // The boss icon follows the room's open event type, so a boss room is
                        // marked before it is entered.
                        _roomHolderList[i].BossIcon.enabled = (eDungeonEventType.BossMonster == dungeon.GetOpenEventType(i));

                        if (room.isLock)
                        {
                            _roomHolderList[i].LockNode.SetActive(true);
                        }
                        else
                        {
                            _roomHolderList[i].LockNode.SetActive(false);
                        }
                    }
                    else
                    {
                        _roomHolderList[i].holder.SetActive(false);
                    }
                }
                else
                {
                    _roomHolderList[i].holder.SetActive(false);
                }
            }
            else            // 이벤트가 이미 발동된 경우
            {
                // The current room and rooms with a cleared open event always show unlocked, and
                // only the cleared ones show the clear icon.
                _roomHolderList[i].LockNode.SetActive(false);

                _roomHolderList[i].holder.SetActive(true);
                _roomHolderList[i].OpenIcon.enabled = true;
                _roomHolderList[i].ClearIcon.enabled = dungeon.IsClearOpenEvent(i);
                _roomHolderList[i].BossIcon.enabled = (eDungeonEventType.BossMonster == dungeon.GetOpenEventType(i));
            }
        }
    }

    /// <summary>
    /// IsMovableRoom
    /// </summary>
    public bool IsMovableRoom(int curRoomIndex, int targetRoomIndex)
    {
        // With no dungeon loaded, no room is reachable.
        Dungeon dungeon = SBehaviourSingleton<StageManager>.Inst.GetDungeon();

        if (null == dungeon)
        {
            return false;
        }

        Dungeon.Room targetRoom = dungeon.GetRoom(targetRoomIndex);
        if (null == targetRoom)     // 비어지 있는 방은 갈수 없다.
        {
            return false;
        }

        // 열확인
        if (targetRoomIndex % 5 == curRoomIndex % 5)
        {
            // Same column and rows one apart, e.g. from 7 (row 1, column 2) to 12 (row 2, column
            // 2) is allowed.
            int horzCount = targetRoomIndex / 5 - curRoomIndex / 5;

            if (1 == Math.Abs(horzCount))
            {
                return true;
            }
        }

        // 행확인
        if (targetRoomIndex / 5 == curRoomIndex / 5)
        {
            // Same row and indices one apart, e.g. 7 to 8. 9 to 10 fails because they sit in
            // different rows, so moves never wrap across a row end.
            int vertCount = targetRoomIndex - curRoomIndex;

            if (1 == Math.Abs(vertCount))
            {
                return true;
            }
        }

        return false;
    }

    // 언락 연출.
    public void PlayUnlockAnim(int roomIndex)
    {
        _roomHolderList[roomIndex].UnlockAnim.Play();
    }
}
