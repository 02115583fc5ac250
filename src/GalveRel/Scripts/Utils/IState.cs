/// <summary>
/// IState
/// </summary>
/// <typeparam name="T">StateID</typeparam>
public interface IState<T>
{
	void In();
	void InWithArgs(params object[] args);
	void Excute();
	void Out();
	void ReInState();
	T stateID { get; }
}
