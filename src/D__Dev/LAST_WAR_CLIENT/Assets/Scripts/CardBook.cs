/*
 * Tracks which cards the player has acquired and which card books have already paid out their
 * reward. A card book becomes claimable when it is not yet completed and every positive card id in
 * its data row is in the acquired set. Acquiring a card, claiming a reward or loading save data
 * each end by rescanning all card book data to recompute the new-reward flag. Claiming adds the
 * book's RewardLua to the user and marks the book complete so it cannot pay out again.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardBook
{
	// 미확인 정보
	bool _hasNew = false;
	
	// 획득한 카드 리스트
	HashSet<int> _acquireCardList = new HashSet<int>();

	// 영혼 보상을 획득한 카드북 리스트
	HashSet<int> _completedCardBookList = new HashSet<int>();

	public CardBook()
	{
		_hasNew = false;
	}

	public HashSet<int> GetAcquireCardList()
	{
		return _acquireCardList;
	}

	// 영혼보상 획득한 카드북 리스트 조회
	public HashSet<int> GetCompletedCardBookList()
	{
		return _completedCardBookList;
	}

	// 영혼보상 획득 여부 확인
	public bool IsCompletedCardBook(int cardBookDataId)
	{
		return _completedCardBookList.Contains(cardBookDataId);
	}

	// 카드 획득 여부 확인
	public bool IsAcquireCard(int cardDataId)
	{
		return _acquireCardList.Contains(cardDataId);
	}

	public bool IsHasNewCardBook()
	{
		return _hasNew;
	}

	public void ResetHasNewCardBook()
	{
		Dictionary<int, DTCardBook> curDtCardBookList = DataManager.GetDTCardBookList();
		
		_hasNew = false;
		// Stops at the first claimable book, so _hasNew is true if any book in the data table can
		// be claimed.
		foreach(KeyValuePair<int, DTCardBook> pair in curDtCardBookList)
		{
			if(false == CheckCompleteCardBook(pair.Value.ID))
				continue;
			
			_hasNew = true;
			break;
		}
	}

	// 영혼보상 수령할 수 있는지 확인
	public bool CheckCompleteCardBook(int cardBookDataId)
	{
		if(IsCompletedCardBook(cardBookDataId))
			return false;
		
		DTCardBook dtCardBook = DataManager.GetDTCardBook(cardBookDataId);
		for(int i = 0; i < dtCardBook.CardList.Length; ++i)
		{
			// Ids of zero or less are skipped, so CardList {3, 0, 7} needs only cards 3 and 7; a
			// list with no positive ids is claimable right away.
			if(dtCardBook.CardList[i] <= 0)
				continue;
			
			if(false == IsAcquireCard(dtCardBook.CardList[i]))
			{
				return false;
			}
		}

		return true;
	}

	// 영혼보상 요청
	public void RequestCompleteCardBook(int cardBookDataId)
	{
		Log.Debug(LogModule.CardBook, "CardBook::RequestCompleteCardBook ID:{0}", cardBookDataId);
		
		User user = World.Inst.GetUser();

		// A completed book fails this check, which keeps the reward from being granted twice.
		if(false == CheckCompleteCardBook(cardBookDataId))
		{
			Log.Error(LogModule.CardBook, "CardBook::RequestCompleteCardBook Error : Invalid Request ID:{0}", cardBookDataId);
			return;
		}
		
		// 카드북 획득
		DTCardBook dtCardBook = DataManager.GetDTCardBook(cardBookDataId);
		user.Lua += dtCardBook.RewardLua;
		
		// 완료 처리 (카드 영혼 수령 여부)
		_completedCardBookList.Add(cardBookDataId);
		
		// 미확인 정보 갱신
		ResetHasNewCardBook();
		
		// UI 갱신
		SSingleton<EventManager>.Inst.ExecUIEventHandler(new UIEvent(UIEventCmd.CompleteCardBook));
	}

	public void AcquireCardEventHandler(int acquireCardDataId)
	{
		// 이미 획득한 카드인 경우
		if(IsAcquireCard(acquireCardDataId))
			return;

		Log.Debug(LogModule.CardBook, "CardBook::AcquireCardEventHandler : Add AcquireCardID:{0}", acquireCardDataId);

		_acquireCardList.Add(acquireCardDataId);
		// Only reached for a card not seen before, because duplicates return early.
		ResetHasNewCardBook();
	}

	public void InitializeBySaveData(ref SaveData.CardBookData cardBookData)
	{
		// 초기화
		_acquireCardList.Clear();
		// Both sets are cleared first, so loading replaces the state instead of merging into it; a
		// null saved list leaves its set empty.
		_completedCardBookList.Clear();

		// 획득한 카드
		if(null != cardBookData.AcquireCardDataList)
		{
			for(int i = 0; i < cardBookData.AcquireCardDataList.Count; ++i)
			{
				_acquireCardList.Add(cardBookData.AcquireCardDataList[i]);
			}
		}
		
		// 완료 한 카드북
		if(null != cardBookData.CompletedCardBookList)
		{
			for(int i = 0; i < cardBookData.CompletedCardBookList.Count; ++i)
			{
				_completedCardBookList.Add(cardBookData.CompletedCardBookList[i]);
			}
		}
		
		ResetHasNewCardBook();
	}
}
