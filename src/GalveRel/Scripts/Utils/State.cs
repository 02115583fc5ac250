/// <summary>
/// State
/// </summary>
/// <typeparam name="T">Owner</typeparam>
/// <typeparam name="U">StateID</typeparam>
public class State<T, U> : IState<U>
{
    protected T owner;

	public State()
	{
	}

	/// <summary>
	/// Set Owner
	/// </summary>
    /// <param name="owner">owner</param>
	public virtual void SetOwner(T owner)
	{
		// FSM.AddState calls this with the machine's owner before the state is registered.
		this.owner = owner;
	}

    /// <summary>
    /// State On
    /// </summary>
	public virtual void In()
	{
	}

    /// <summary>
    /// State On with Arguments
    /// </summary>
	public virtual void InWithArgs(params object[] args)
	{
	}

    /// <summary>
    /// State Update
    /// </summary>
	public virtual void Excute()
	{
	}

	/// <summary>
	/// State Off
	/// </summary>
	public virtual void Out()
	{
	}

    /// <summary>
    /// State 다시 호출
    /// </summary>
	public virtual void ReInState()
	{
	}

	/// <summary>
	/// Subclasses must override this. The base getter throws, and FSM.AddState and RemoveState read
	/// it, so registering a state without an override throws ArgumentException.
	/// </summary>
	public virtual U stateID
	{
		get { throw new System.ArgumentException("Exception"); }
	}	
}
