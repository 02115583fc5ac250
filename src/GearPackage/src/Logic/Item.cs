/// <summary>
/// Holds one inventory stack: its instance id, the table id that DataManager.GetDTItem uses to find
/// its row, and a count that AddItemCount changes by the given amount.
/// </summary>
public class Item
{
	private long _id = 0;
	private int _dataId = 0;
	private int _count = 0;
	public Item(long id, int dataId, int count)
	{
		this._id = id;
		this._dataId = dataId;
		this._count = count;
	}

	//회귀시 저장되어있던값 셋팅
	public Item(SaveData.ItemData itemData)
	{
		this._id = itemData.ID;
		this._dataId = itemData.DataID;
		this._count = itemData.ItemCount;
	}

	public long GetID()
	{
		return this._id;
	}
	public int GetDataID()
	{
		return this._dataId;
	}
	public int GetCount()
	{
		return this._count;
	}
	
	public DTItem GetDTItem()
	{
		return DataManager.GetDTItem(this._dataId);
	}
	
	public void AddItemCount(int count)
	{
		this._count += count;
	}
}
