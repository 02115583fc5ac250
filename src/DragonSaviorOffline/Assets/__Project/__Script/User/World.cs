/// <summary>
/// 게임 월드 : 로컬 유저 하나를 가진다.
/// </summary>
public class World : SSingleton<World>
{
	private User _user = null;

	protected override void Initialize()
	{
		_user = new User();
	}

	public User GetUser()
	{
		return _user;
	}
}
