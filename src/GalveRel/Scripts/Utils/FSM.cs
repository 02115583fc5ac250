/// <summary>
/// FSM
/// </summary>
/// <typeparam name="T">Owner</typeparam>
/// <typeparam name="U">StateID</typeparam>
public class FSM<T, U> 
{
	/// <summary>
	/// Each state added through AddState gets this owner via SetOwner.
	/// </summary>
	private T owner;

    /// <summary>
    /// Keyed by each state's stateID, so a duplicate ID makes AddState throw, and a state must
    /// override stateID because the base getter throws.
    /// </summary>
    private System.Collections.Generic.Dictionary<U, State<T, U>> stateDic;
	private State<T, U> currentState;
	private State<T, U> previoustState;

    public FSM(T owner)
    {
		this.owner = owner;
        this.stateDic = new System.Collections.Generic.Dictionary<U, State<T, U>>();
    }

    public void ExcuteState()
    {
        if (currentState != null)
            currentState.Excute();
    }

	public void ChangeState(State<T, U> nextState)
	{
		// Re-entering the same instance calls only ReInState, with no Out or In.
		if(currentState == nextState)
			currentState.ReInState();
		else
		{
			if (currentState != null)
			{
				currentState.Out();
				// Remembered so ReverseState can return here.
				previoustState = currentState;
			}
			currentState = nextState;
			currentState.In();
		}
	}

	public void ChangeState(U stateID)
	{
		// An unregistered ID is ignored and the current state stays.
		if (!stateDic.ContainsKey(stateID))
			return;

		State<T, U> nextState = stateDic[stateID];

		ChangeState(nextState);
	}

	public void ChangeStateWithArgs(State<T, U> nextState, params object[] args)
	{
		// Unlike ChangeState, re-entering the same state does nothing, not even ReInState.
		if (currentState == nextState)
			return;
		else
		{
			if (currentState != null)
			{
				currentState.Out();
				previoustState = currentState;
			}
			currentState = nextState;
			currentState.InWithArgs(args);
		}
	}

	public void ChangeStateWithArgs(U stateID, params object[] args)
	{
		if (!stateDic.ContainsKey(stateID))
			return;

		State<T, U> nextState = stateDic[stateID];
		ChangeStateWithArgs(nextState, args);
	}

    public bool IsNull()
    {
        return currentState == null;
    }

    public U GetCurState()
    {
        // Throws when no state is active; check IsNull first.
        return currentState.stateID;
    }

    public void ReverseState()
    {
        // Goes through ChangeState, which records the current state as previous, so calling it
        // twice switches between the same two states, A to B and back to A.
        if (previoustState != null)
            ChangeState(previoustState);
    }

    public void AddState(State<T, U> state)
    {
        if (state == null)
            return;

        state.SetOwner(owner);

        stateDic.Add(state.stateID, state);
    }

	public void RemoveState(State<T, U> state)
	{
		stateDic.Remove(state.stateID);
	}

    public void ReInState()
    {
        if (currentState == null)
            return;

        currentState.ReInState();
    }
}
