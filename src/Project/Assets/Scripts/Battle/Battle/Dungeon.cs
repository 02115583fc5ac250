/*
 * Builds and walks a dungeon on a 5 by 5 grid of room slots, indexed row by row so that index =
 * row * 5 + column, with row 0 farthest from the start room at 22. InitializeDungeon loads the
 * DTDungeon row. It then either builds a fixed tutorial layout or runs createRoom,
 * createOpenEvent, createHiddenEvent and applyLockRoom in that order, each step reading room types
 * or events set by the earlier ones. Null cells in _roomList mean no room. GetMoveRoom, CanMove,
 * UnlockRoom and Move share _curRoomIndex and charge user stamina to open locked rooms.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Dungeon
{
	//-----------------------------------------------------
	//	Variable
	//-----------------------------------------------------
	public class Room
	{
		public eDungeonRoomType						roomType;
		public eDungeonEventType					openEventType;
		public eDungeonEventType					hiddenEventType;
		public bool									isOpenCleared;
		public bool									isHiddenCleared;
		public bool									isLock;
		public int									roomIndex;

		public Room(int index)
		{
			roomType = eDungeonRoomType.NormalRoom;
			openEventType = eDungeonEventType.None;
			hiddenEventType = eDungeonEventType.None;
			isOpenCleared = false;
			isHiddenCleared = false;
			isLock = false;
			roomIndex = index;
		}
	}

	/// <summary>
	/// Index arithmetic throughout assumes MAX_ROOM_COUNT equals ROOM_COLUMN_COUNT *
	/// ROOM_ROW_COUNT.
	/// </summary>
	public const	int									MAX_ROOM_COUNT				=	25;
	public const	int									ROOM_COLUMN_COUNT			=	5;
	public const	int									ROOM_ROW_COUNT				=	5;

	/// <summary>
	/// Null until a layout is built; InitializeDungeon leaves it unchanged when the data checks
	/// fail.
	/// </summary>
	Room[]											_roomList;
	DTDungeon										_dtDungeon;
	/// <summary>
	/// Cell the party is in; set to _startRoomIndex at the end of InitializeDungeon and otherwise
	/// changed only by Move.
	/// </summary>
	int												_curRoomIndex;
	int												_startRoomIndex;

	//-----------------------------------------------------
	//	Method
	//-----------------------------------------------------
	struct SortInfo
	{
		public int index;
		/// <summary>
		/// Random key that createOpenEvent sorts on to put normal rooms in random order.
		/// </summary>
		public int ranValue;
	}

	public int GetCurRoomIndex()
	{
		return _curRoomIndex;
	}

	public int GetStartRoomIndex()
	{
		return _startRoomIndex;
	}

	public DTDungeon GetDTDungeon()
	{
		return _dtDungeon;
	}

	public int GetRoomCount()
	{
		int count = 0;
		for( int i=0; i < _roomList.Length; i++ )
		{
			if( _roomList[i] != null )
				count++;
		}

		return count;
	}

	/// <summary>
	/// Counts rooms whose open event is cleared; Move(Start) marks the start room, so it counts
	/// once entered that way.
	/// </summary>
	public int GetClearRoomCount()
	{
		int count = 0;
		for( int i=0; i < _roomList.Length; i++ )
		{
			if( _roomList[i] != null )
			{
				if(_roomList[i].isOpenCleared)
				{
					count++;
				}
			}
		}

		return count;
	}

	/// <summary>
	/// Returns null when no layout exists or the cell is empty; roomIndex must lie in 0..24 or the
	/// array access throws.
	/// </summary>
	public Room GetRoom(int roomIndex)
	{
		if( _roomList == null )
		{
			return null;
		}

		return _roomList[roomIndex];
	}

	/// <summary>
	/// These accessors return None or false, or do nothing, when no layout exists or the cell is
	/// empty.
	/// </summary>
	public eDungeonRoomType GetRoomType(int roomIndex)
	{
		if( _roomList == null )
		{
			return eDungeonRoomType.None;
		}

		if( _roomList[roomIndex] == null )
		{
			return eDungeonRoomType.None;
		}

		return _roomList[roomIndex].roomType;
	}

	public eDungeonEventType GetOpenEventType(int roomIndex)
	{
		if( _roomList == null )
		{
			return eDungeonEventType.None;
		}
		
		if( _roomList[roomIndex] == null )
		{
			return eDungeonEventType.None;
		}

		return _roomList[roomIndex].openEventType;
	}

	public void SetClearOpenEvent(int roomIndex)
	{
		if( _roomList == null )
		{
			return;
		}

		if( _roomList[roomIndex] == null )
		{
			return;
		}

		_roomList[roomIndex].isOpenCleared = true;
	}

	public bool IsClearOpenEvent(int roomIndex)
	{
		if( _roomList == null )
		{
			return false;
		}
		
		if( _roomList[roomIndex] == null )
		{
			return false;
		}

		return _roomList[roomIndex].isOpenCleared;
	}
	
	public eDungeonEventType GetHiddenEventType(int roomIndex)
	{
		if( _roomList == null )
		{
			return eDungeonEventType.None;
		}
		
		if( _roomList[roomIndex] == null )
		{
			return eDungeonEventType.None;
		}

		return _roomList[roomIndex].hiddenEventType;
	}

	public void SetClearHiddenEvent(int roomIndex)
	{
		if( _roomList == null )
		{
			return;
		}
		
		if( _roomList[roomIndex] == null )
		{
			return;
		}

		_roomList[roomIndex].isHiddenCleared = true;
	}

	public bool IsClearHiddenEventType(int roomIndex)
	{
		if( _roomList == null )
		{
			return false;
		}
		
		if( _roomList[roomIndex] == null )
		{
			return false;
		}
		
		return _roomList[roomIndex].isHiddenCleared;
	}

	public void InitializeDungeon(int dungeonDataId)
	{
		_dtDungeon = DataManager.GetDTDungeon(dungeonDataId);
		if( _dtDungeon == null )
		{
			Log.Error(LogModule.Dungeon, "Dungeon::InitializeDungeon Error : Invalid DungeonDataID:{0}", dungeonDataId);
			return;
		}

		// RoomCount must be 2 to 24; after either error the method returns before building, so
		// _roomList and _curRoomIndex keep their previous values even though _dtDungeon was
		// already replaced.
		if( _dtDungeon.RoomCount <= 1 || MAX_ROOM_COUNT <= _dtDungeon.RoomCount )
		{
			Log.Error(LogModule.Dungeon, "Dungeon::InitializeDungeon Error : Invalid RoomCount: DungeonDataID:{0} RoomCount:{1}", 
				          _dtDungeon.ID, _dtDungeon.RoomCount);
			return;
		}

        // The tutorial layout skips all random generation and the DTDungeon counts.
        if (SBehaviourSingleton<StageManager>.Inst.IsTutorialStage)
        {
            createTutorialDungeon();
        }
        else
        {
            createRoom();
            createOpenEvent();
            createHiddenEvent();
            applyLockRoom();
        }
		_curRoomIndex = _startRoomIndex;
	}

	void createRoom()
	{
		_roomList = new Room[MAX_ROOM_COUNT];

		// The start room is fixed at 22, the middle column of the bottom row.
		_startRoomIndex = 22;
		
		int createCount = _dtDungeon.RoomCount;
		
		_roomList[22] = new Room(22);
		_roomList[22].roomType = eDungeonRoomType.StartRoom;
		createCount--;
		
		//첫번째 가지 생성
		for( int i=0; i < 4; i++ )
		{
			// The trunk runs straight up the middle column from the start through 17, 12, 7 and 2,
			// stopping when RoomCount is used up; e.g. RoomCount 3 gives 22, 17 and 12.
			int createIndex = 22 - ROOM_COLUMN_COUNT * (i + 1);
			if( createIndex < 0 )
			{
				break;
			}
			
			_roomList[createIndex] = new Room(createIndex);
			createCount--;
			if( createCount <= 0 )
				break;
		}

        // Each remaining room grows sideways from an existing room in columns 1 to 3 that has an
        // empty neighbour on the left or right, so all growth after the trunk is horizontal.
        List<int> tempList = new List<int>();
        for (; 0 < createCount; createCount--)
        {
            tempList.Clear();

            // 양쪽에 가지가 생성 가능한 룸 인덱스  생성
            for( int i=0; i < _roomList.Length; i++ )
            {
                if( _roomList[i] == null )
                    continue;

                // Edge-column rooms never extend, which also keeps the i-1 and i+1 reads below
                // inside the same row.
                if( i % ROOM_COLUMN_COUNT == 0 || i % ROOM_COLUMN_COUNT == ROOM_COLUMN_COUNT - 1 ) 
                    continue;

                if( _roomList[i-1] != null && _roomList[i+1] != null )
                    continue;

                tempList.Add(i);
            }

            // With no candidate left the loop ends early; createCount then holds how many rooms
            // could not be placed.
            if (tempList.Count <= 0)
                break;

            int createIndex = tempList[UnityEngine.Random.Range(0, tempList.Count)];
            // A coin flip chooses which side to try first; the other side is the fallback.
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                if (_roomList[createIndex - 1] == null)
                {
                    _roomList[createIndex - 1] = new Room(createIndex - 1);
                }
                else if (_roomList[createIndex + 1] == null)
                {
                    _roomList[createIndex + 1] = new Room(createIndex + 1);
                }
                else
                {
                    Log.Error(LogModule.Dungeon, "Dungeon::createRoom Error : Already CreateRoom1 Index:{0}", createIndex);
                    return;
                }
            }
            else
            {
                if (_roomList[createIndex + 1] == null)
                {
                    _roomList[createIndex + 1] = new Room(createIndex + 1);
                }
                else if (_roomList[createIndex - 1] == null)
                {
                    _roomList[createIndex - 1] = new Room(createIndex - 1);
                }
                else
                {
                    Log.Error(LogModule.Dungeon, "Dungeon::createRoom Error : Already CreateRoom2 Index:{0}", createIndex);
                    return;
                }
            }
        }

        // The boss room is a random room in the topmost row that has any room; when the trunk
        // reaches index 2, that row is row 0.
        for (int i = 0; i < Dungeon.ROOM_ROW_COUNT; i++)
        {
            tempList.Clear();

            // 룸이 있는 첫 번째 행에서 임의의 룸을 보스룸으로 설정.
            for (int c = 0; c < Dungeon.ROOM_COLUMN_COUNT; c++)
            {
                int roomIndex = i * Dungeon.ROOM_COLUMN_COUNT + c;
                if (_roomList[roomIndex] == null)
                    continue;

    			tempList.Add(roomIndex);
            }

            if( tempList.Count <= 0 ) continue;

            int createIndex = tempList[UnityEngine.Random.Range(0, tempList.Count)];

            _roomList[createIndex].roomType = eDungeonRoomType.BossRoom;
            break;
        }

		// Logs RoomCount minus the rooms left unplaced.
		Log.Debug(LogModule.Dungeon, "Dungeon::createRoom : CreateRoomCount:{0}", _dtDungeon.RoomCount - createCount);
	}
	
	/// <summary>
	/// Start rooms get no open event and the boss room gets BossMonster; normal rooms are shuffled
	/// and then filled from the DTDungeon room counts.
	/// </summary>
	void createOpenEvent()
	{
		List<SortInfo> sortList = new List<SortInfo>();
		
		for( int i=0; i < _roomList.Length; i++ )
		{
			if( _roomList[i] == null )
			{
				continue;
			}

			switch( _roomList[i].roomType )
			{
			case eDungeonRoomType.StartRoom:
				{
					_roomList[i].openEventType = eDungeonEventType.None;
					break;
				}
			case eDungeonRoomType.BossRoom:
				{
					_roomList[i].openEventType = eDungeonEventType.BossMonster;
					break;
				}
			case eDungeonRoomType.NormalRoom:
				{
					_roomList[i].openEventType = eDungeonEventType.None;
					SortInfo sortInfo;
					sortInfo.index = i;
					sortInfo.ranValue = UnityEngine.Random.Range(0, 1000);
					sortList.Add(sortInfo);
					break;
				}
			}
		}
		
		// Sorting in descending order of random values randomizes the order; equal values compare
		// as 0.
		sortList.Sort( delegate(SortInfo lhs, SortInfo rhs) 
		              {
			if( lhs.ranValue == rhs.ranValue )
			{
				return 0;
			}

			if( lhs.ranValue < rhs.ranValue )
			{
				return 1;
			}
			
			return -1;
		} );

		
		int monRoomCount = _dtDungeon.MonRoomCount;
		int trapRoomCount = _dtDungeon.TrapRoomCount;

		int potionRoomCount = _dtDungeon.PotionRoomCount;
		int treasureRoomCount = _dtDungeon.TreasureRoomCount;
		int goldRoomCount = _dtDungeon.GoldRoomCount;
		int buffRoomCount = _dtDungeon.BuffRoomCount;
		int groupRoomCount = _dtDungeon.GroupRoomCount;

		// For each room, potion is tried first but only in row 2 (indexes 10 to 14), then treasure
		// only in rows 0 to 2, then monster, trap, gold, buff and group in that fixed order; a
		// room that no remaining count can take keeps None.
		for( int i=0; i < sortList.Count; i++ )
		{
			if( 0 < potionRoomCount )
			{
				if( sortList[i].index / ROOM_COLUMN_COUNT == 2 )
				{
					_roomList[ sortList[i].index ].openEventType = eDungeonEventType.Potion;
					potionRoomCount--;
					continue;
				}
			}

			if( 0 < treasureRoomCount )
			{
				if( sortList[i].index / ROOM_COLUMN_COUNT <= 2 )
				{
					_roomList[ sortList[i].index ].openEventType = eDungeonEventType.Treasure;
					treasureRoomCount--;
					continue;
				}
			}

			// These counts need no particular row, so the shuffled order alone decides which rooms
			// get them.
			if( 0 < monRoomCount )
			{
				_roomList[ sortList[i].index ].openEventType = eDungeonEventType.Monster;
				monRoomCount--;
			}
			else if( 0 < trapRoomCount )
			{
				_roomList[ sortList[i].index ].openEventType = eDungeonEventType.Trap;
				trapRoomCount--;
			}
			else if( 0 < goldRoomCount )
			{
				_roomList[ sortList[i].index ].openEventType = eDungeonEventType.Gold;
				goldRoomCount--;
			}
			else if( 0 < buffRoomCount )
			{
				_roomList[ sortList[i].index ].openEventType = eDungeonEventType.Buff;
				buffRoomCount--;
			}
			else if( 0 < groupRoomCount )
			{
				_roomList[ sortList[i].index ].openEventType = eDungeonEventType.Group;
				groupRoomCount--;
			}
		}
	}

	void createHiddenEvent()
	{
		// Chances are scaled to integers out of 10000, e.g. HiddenPercent 0.3 becomes 3000.
		int hiddenPer = (int)(_dtDungeon.HiddenPercent * 10000f);

		int monP = (int)(_dtDungeon.HiddenMonPercent * 10000f);
		int groupP = (int)(_dtDungeon.HiddenGroupPercent * 10000f);
		int trapP = (int)(_dtDungeon.HiddenTrapPercent * 10000f);
		int potionP = (int)(_dtDungeon.HiddenPotionPercent * 10000f);
		int goldP = (int)(_dtDungeon.HiddenGoldPercent * 10000f);
		int buffP = (int)(_dtDungeon.HiddenBuffPercent * 10000f);
		int cardP = (int)(_dtDungeon.HiddenCardPercent * 10000f);
		int treasureP = (int)(_dtDungeon.HiddenTreasurePercent * 10000f);

		int groupCount = 0;
		int cardCount = 0;
		int treasureCount = 0;

		for( int i=0; i < _roomList.Length; i++ )
		{
			if( _roomList[i] == null )
			{
				continue;
			}

			_roomList[i].hiddenEventType = eDungeonEventType.None;

			// The boss room never gets a hidden event and starts with it already cleared.
			if( _roomList[i].roomType == eDungeonRoomType.BossRoom )
			{
				_roomList[i].isHiddenCleared = true;
				continue;
			}

			// Random.Range with int arguments excludes its maximum, so rolls run from 0 to 10000
			// inclusive; a room gets a hidden event only when the roll is at most hiddenPer.
			int perResult = UnityEngine.Random.Range(0, 10000+1);

			if( hiddenPer < perResult )
			{
				continue;
			}

			// The second roll walks through consecutive bands, and each miss subtracts that band's
			// share before the next test; e.g. monP 2000, groupP 1000 and a roll of 2500 leave
			// 500, which lands in the group band.
			int checkLessPer = UnityEngine.Random.Range(0, 10000+1);

			if( checkLessPer <= monP )
			{
				_roomList[i].hiddenEventType = eDungeonEventType.Monster;
				continue;
			}

			checkLessPer -= monP;

			// Once HiddenGroupMaxCount groups exist, the group band is skipped without
			// subtracting, so rolls that would have hit it fall into the following bands instead.
			if( groupCount < _dtDungeon.HiddenGroupMaxCount )
			{
				if( checkLessPer <= groupP )
				{
					_roomList[i].hiddenEventType = eDungeonEventType.Group;
					groupCount++;
					continue;
				}

				checkLessPer -= groupP;
			}

			if( checkLessPer <= trapP )
			{
				_roomList[i].hiddenEventType = eDungeonEventType.Trap;
				continue;
			}

			checkLessPer -= trapP;
				
			if( checkLessPer <= goldP )
			{
				_roomList[i].hiddenEventType = eDungeonEventType.Gold;
				continue;
			}

			checkLessPer -= goldP;

			if( checkLessPer <= buffP )
			{
				_roomList[i].hiddenEventType = eDungeonEventType.Buff;
				continue;
			}
			
			checkLessPer -= buffP;

			// A roll in the potion band ends this room's turn either way; outside row 2 the room
			// keeps no hidden event.
			if( checkLessPer <= potionP )
			{
				if( i / ROOM_COLUMN_COUNT == 2 )
				{
					_roomList[i].hiddenEventType = eDungeonEventType.Potion;
				}

				continue;
			}
			
			checkLessPer -= potionP;

            // Card and treasure bands exist only in rows 2 to 4 (index 10 and up) and while under
            // their maximum counts; otherwise their shares are skipped without subtracting, as
            // with groups.
            if (cardCount < _dtDungeon.HiddenCardMaxCount && 2 <= i / ROOM_COLUMN_COUNT)
            {
                if (checkLessPer <= cardP)
                {
                    cardCount++;
                    _roomList[i].hiddenEventType = eDungeonEventType.Card;
                    continue;
                }
                
                checkLessPer -= cardP;
            }

			// A roll past every band leaves the room with None.
			if( treasureCount < _dtDungeon.HiddenTreasureMaxCount && 2 <= i / ROOM_COLUMN_COUNT)
			{
				if( checkLessPer <= treasureP )
				{
					treasureCount++;
					_roomList[i].hiddenEventType = eDungeonEventType.Treasure;
				}
				else
				{
					checkLessPer -= treasureP;
				}
			}
		}
	}

	/// <summary>
	/// Lock candidates are normal rooms outside the middle column whose hidden event is Treasure or
	/// Card; after ListHelper.Shuffle reorders them, the first LockRoomCount of them, or all if
	/// there are fewer, are locked.
	/// </summary>
	void applyLockRoom()
	{
		List<int> tempList = new List<int>();
		tempList.Clear();

		for( int i=0; i < _roomList.Length; i++ )
		{
			if( _roomList[i] == null )
            {
                continue;
            }

            if (_roomList[i].roomType == eDungeonRoomType.StartRoom ||
                _roomList[i].roomType == eDungeonRoomType.BossRoom)
            {
                continue;
            }

            if (i % Dungeon.ROOM_COLUMN_COUNT == 2)
            {
                continue;
            }

			if( _roomList[i].hiddenEventType == eDungeonEventType.Treasure 
			   || _roomList[i].hiddenEventType == eDungeonEventType.Card )
			{
				tempList.Add(i);
			}
		}

		if( tempList.Count <= 0 )
		{
			return;
		}

		ListHelper.Shuffle(tempList);

		int lockRoomCount = _dtDungeon.LockRoomCount;

		for( int i=0; i < lockRoomCount; i++ )
		{
			if( tempList.Count <= i )
			{
				break;
			}

            // Logs the room number counting from 1.
            Log.Debug(LogModule.Dungeon, "Dungeon::applyLockRoom : Room Set Lock RoomNum:{0}", tempList[i] + 1);
			_roomList[tempList[i]].isLock = true;
		}
	}

    /// <summary>
    /// Forward and Back move a whole row (±5), and Left and Right move one cell but refuse to wrap
    /// across a row edge; e.g. Forward from 22 gives 17, and Left from 20 gives null. The result is
    /// also null when the target cell has no room.
    /// </summary>
    public Dungeon.Room GetMoveRoom(eMoveStage move)
    {
        int roomIndex = -1;

        switch (move)
        {
            case eMoveStage.Start:
                {
                    roomIndex = _startRoomIndex;
                    break;
                }
            case eMoveStage.Forward:
                {
                    roomIndex = _curRoomIndex - Dungeon.ROOM_COLUMN_COUNT;
                    if (roomIndex < 0)
                    {
                        return null;
                    }

                    break;
                }
            case eMoveStage.Left:
                {
                    if (_curRoomIndex % Dungeon.ROOM_COLUMN_COUNT == 0)
                    {
                        return null;
                    }

                    roomIndex = _curRoomIndex - 1;

                    break;
                }
            case eMoveStage.Right:
                {
                    if (_curRoomIndex % Dungeon.ROOM_COLUMN_COUNT == Dungeon.ROOM_COLUMN_COUNT - 1)
                    {
                        return null;
                    }

                    roomIndex = _curRoomIndex + 1;
                    break;
                }
            case eMoveStage.Back:
                {
                    roomIndex = _curRoomIndex + Dungeon.ROOM_COLUMN_COUNT;
                    if (Dungeon.MAX_ROOM_COUNT <= roomIndex)
                    {
                        return null;
                    }

                    break;
                }
        }

        // Also catches a move value that no case handled, which leaves roomIndex at -1.
        if (roomIndex < 0 || Dungeon.MAX_ROOM_COUNT <= roomIndex)
        {
            return null;
        }

        return _roomList[roomIndex];
    }

	/// <summary>
	/// EtcError means there is no room in that direction; a locked target fails only when stamina
	/// is below the cost, and an unlocked target always passes.
	/// </summary>
	public eCheckMoveRoom CanMove(eMoveStage move)
	{		
        Dungeon.Room moveRoom = GetMoveRoom(move);
        if (moveRoom == null)
        {
            return eCheckMoveRoom.EtcError;
        }

		User user = World.Inst.GetUser();

        // The cost starts at LOCK_ROOM_CONSUME_STAMINA and drops by 1 for each living unit with a
        // Control passive modifier, floored at 0; e.g. a cost of 2 with three such units becomes
        // 0.
        int requireStamina = Config.LOCK_ROOM_CONSUME_STAMINA;
        BattleUnit[] unitList = SBehaviourSingleton<StageManager>.Inst.GetBattleUnitList();
        for( int i=0; i < unitList.Length; i++ )
        {
            if( null == unitList[i] )
            {
                continue;
            }
            
            if( unitList[i].IsDead() )
            {
                continue;
            }

            if( unitList[i].HasPassiveModifier(ePassiveModifierType.Control))
            {
                requireStamina--;
            }
        }

        if( requireStamina < 0 )
        {
            requireStamina = 0;
        }

        if( moveRoom.isLock && user.Stamina < requireStamina )
        {
            return eCheckMoveRoom.NotEnoughStamina;
        }
		
		return eCheckMoveRoom.None;
	}

	/// <summary>
	/// Does nothing for a missing or already unlocked room; otherwise it deducts the cost from user
	/// stamina and clears the lock. Stamina is not checked here; CanMove reports whether the user
	/// has enough.
	/// </summary>
	public void UnlockRoom(int roomIndex)
	{
		User user = World.Inst.GetUser();

		Dungeon.Room room = GetRoom(roomIndex);

		if( room == null )
		{
			return;
		}

		if( !room.isLock )
		{
			return;
		}

        int requireStamina = Config.LOCK_ROOM_CONSUME_STAMINA;
        // Unlike CanMove, dead units are not skipped here, and each unit is tested with
        // CheckInvokePassiveModifier instead of HasPassiveModifier.
        BattleUnit[] unitList = SBehaviourSingleton<StageManager>.Inst.GetBattleUnitList();
        for (int i = 0; i < unitList.Length; i++)
        {
            if (null == unitList[i])
            {
                continue;
            }

            if (unitList[i].CheckInvokePassiveModifier(ePassiveModifierType.Control))
            {
                requireStamina--;
            }
        }

        if (requireStamina < 0)
        {
            requireStamina = 0;
        }

		user.Stamina -= requireStamina;

		room.isLock = false;
	}

	/// <summary>
	/// Moves only when CanMove returns None and the target is unlocked, so a locked room needs
	/// UnlockRoom first even when CanMove accepts it; every failure leaves _curRoomIndex unchanged.
	/// </summary>
	public void Move(eMoveStage move)
	{
		if( CanMove(move) != eCheckMoveRoom.None )
		{
			Log.Error(LogModule.Dungeon, "Dungeon::Move Error : Req Move:{0}, Invalid CurRoomIndex:{1}", move.ToString(), _curRoomIndex);
			return;
		}

        Dungeon.Room moveRoom = GetMoveRoom(move);
        if (moveRoom == null)
        {
            return;
        }

        if (moveRoom.isLock)
        {
            Log.Error(LogModule.Dungeon, "Dungeon::Move Error : Req Move:{0}, Room is Locked", move.ToString());
            return;
        }

        switch (move)
        {
            // Only a Start move marks a room's open event cleared; other moves leave that to
            // SetClearOpenEvent.
            case eMoveStage.Start:
                {
                    _curRoomIndex = _startRoomIndex;

                    _roomList[_curRoomIndex].isOpenCleared = true;

                    break;
                }
            case eMoveStage.Forward:
                {
                    _curRoomIndex = _curRoomIndex - Dungeon.ROOM_COLUMN_COUNT;

                    break;
                }
            case eMoveStage.Left:
                {
                    _curRoomIndex = _curRoomIndex - 1;

                    break;
                }
            case eMoveStage.Right:
                {
                    _curRoomIndex = _curRoomIndex + 1;

                    break;
                }
            case eMoveStage.Back:
                {
                    _curRoomIndex = _curRoomIndex + Dungeon.ROOM_COLUMN_COUNT;

                    break;
                }
        }
	}

    /// <summary>
    /// Builds a fixed four-room column of 22, 17, 12 and 7 with preset events and a locked boss
    /// room at 7; nothing is random, and the start room's hidden event is already cleared.
    /// </summary>
    public void createTutorialDungeon()
    {
        _roomList = new Room[MAX_ROOM_COUNT];

        _startRoomIndex = 22;

        _roomList[22] = new Room(22);
        _roomList[22].roomType = eDungeonRoomType.StartRoom;
        _roomList[22].isHiddenCleared = true;

        _roomList[17] = new Room(17);
        _roomList[17].roomType = eDungeonRoomType.NormalRoom;
        _roomList[17].openEventType = eDungeonEventType.Monster;
        _roomList[17].hiddenEventType = eDungeonEventType.Monster;

        _roomList[12] = new Room(12);
        _roomList[12].roomType = eDungeonRoomType.NormalRoom;
        _roomList[12].openEventType = eDungeonEventType.Potion;
        _roomList[12].hiddenEventType = eDungeonEventType.Treasure;

        _roomList[7] = new Room(7);
        _roomList[7].roomType = eDungeonRoomType.BossRoom;
        _roomList[7].openEventType = eDungeonEventType.BossMonster;
        _roomList[7].isLock = true;
    }
}
