/*
 * Swaps a renderer's material by state through a serializable map from states to materials.
 * SetState applies a state at once unless a timed block is active; during a block the state is
 * queued and applied when the block ends. Hide always applies at once. BlockStateForTime shows one
 * state for a set time, and Update counts the block down and then applies the last queued state,
 * or nextState if none was queued.
 */
using UnityEngine;

[System.Serializable]
public class StatesDictionary : SerializableDictionary<ColorChanger.State, Material> { }

public class ColorChanger : MonoBehaviour
{
    public enum State
    {
        Hide = 0,
        Panic,
        Rage,
        Normal
    }

    [SerializeField] private StatesDictionary stateDictionary;
    [SerializeField] private State startState = State.Hide;

    [SerializeField] private Renderer target;

    private bool stateIsBlocked;
    private State stateForChange;
    private State curState;
    private float t;
    public delegate void StateChanged(State state);

    public State CurState
    {
        get => curState;
        private set => curState = value;
    }

    void Start()
    {
        SetState(startState);
    }

    public void SetState(State state)
    {
        if (!stateIsBlocked || state == State.Hide)
        {
            // Hide during a Rage block swaps the material but leaves the block and its queued
            // state running.
            target.material = stateDictionary[state];
            curState = state;
        }
        else
        {
            // A newer request replaces the queued one, so only the last state asked for during a
            // block is applied.
            stateForChange = state;
        }
    }

    public void BlockStateForTime(State state, float time, State nextState = State.Normal)
    {
        // Unblocked and set before blocking again, so this state applies at once, even during an
        // earlier block.
        stateIsBlocked = false;
        SetState(state);
        stateIsBlocked = true;
        stateForChange = nextState;
        t = time;
    }

    void Update()
    {
        if (stateIsBlocked)
        {
            t -= Time.deltaTime;
            if (t <= 0)
            {
                stateIsBlocked = false;
                SetState(stateForChange);
                t = 0;
            }
        }
    }
}
