/*
 * Runs a named state machine in which states are joined by paths, and each path holds an ordered
 * list of condition steps that must all finish before the machine moves to the path's target
 * state. Setup starts with stateDefault, then stateNew, conditionNew, pathNew and pathAdd.
 * pathBegin copies the path's steps, starts the conditions of the first step and arms a path
 * timer. Outside code reports on each condition with conditionWork and then conditionDone or
 * conditionFail, and timers report through conditionTimeout and pathTimeout; these feed
 * pathStepNext, which advances steps and calls pathEnd, or pathStepBack, which aborts. Both
 * finishers write the history fields, cancel events, clear the run state and send the path's end
 * event with an error code, while actions are counters requested only while a path runs.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common.Events;

namespace SELSALIO.Common {
/// <summary>
/// The event helpers it calls unqualified (eventSign, eventSchedule, eventSend, eventUnsign,
/// eventUnschedule and their All forms) are inherited from LGObject, because the class defines none
/// of them.
/// </summary>
public class LGStateMachine2 : LGObject
{
    /// <summary>
    /// Prefix of every event name the machine generates for conditions, paths and timers.
    /// </summary>
    private String m_name;

    /// <summary>
    /// Incremented once per constructor call and never decremented.
    /// </summary>
    private static int g_stateMachineId = 0;
    /// <summary>
    /// Snapshot of the counter for this instance; the condition timeout and delay names are built
    /// from it in both conditionRun and conditionUnsign, so those names stay stable.
    /// </summary>
    private int     m_stateMachineId;
    /// <summary>
    /// Machine-wide default timeout, set to -1 by reset. It is copied into conditions and paths
    /// created without an explicit timeout and overwritten by defaultTimeout; a negative timeout
    /// means no timer is scheduled.
    /// </summary>
    private long    m_timeOut;

    /// <summary>
    /// Stays null until stateDefault(String) succeeds. Most state, path and history methods check
    /// it first and return false, null or 0 while it is null, so the default state must be created
    /// before anything else.
    /// </summary>
    private LGState               m_stateDefault;
    /// <summary>
    /// Definition libraries, searched linearly by name. Names are unique within each library
    /// because every ...New method refuses a name that already exists.
    /// </summary>
    private List<LGState>         m_statesLibrary;
    private List<LGCondition>     m_conditionsLibrary;
    private List<LGPath>          m_pathsLibrary;
    private List<LGAction>        m_actionsLibrary;
    /// <summary>
    /// Moved only by stateCurrent, pathEnd and current. An aborted path leaves it unchanged.
    /// </summary>
    private LGState               m_stateCurrent;
    /// <summary>
    /// Per-run copies of the running path's steps. The outer list holds the sequential steps in
    /// order and each inner list holds the conditions that run in parallel in that step. Statuses
    /// and attempt counters live here, not in m_pathsLibrary.
    /// </summary>
    private List<List<LGCondition>>   m_conditionsPathCurrent;
    /// <summary>
    /// Index of the step being worked on. It reaches m_conditionsPathCurrent.Count only after the
    /// last step, which conditionCurrent treats as having no current condition.
    /// </summary>
    private int                       m_conditionIndexCurrent;
    /// <summary>
    /// The running path, or null when idle; pathIsRun is true exactly when this and m_stateDefault
    /// are both set. It points into m_pathsLibrary, except for the throwaway path built by
    /// pathBeginToDefault.
    /// </summary>
    private LGPath                    m_pathCurrent;
    /// <summary>
    /// Actions added machine-wide by actionAdd. These are references to the same objects held in
    /// m_actionsLibrary.
    /// </summary>
    private List<LGAction>        m_actions;

    /// <summary>
    /// Outcome of the last transition. pathBegin, pathEnd, pathStepBack, stateCurrent and current
    /// rewrite these fields, and the history getters return them only once a default state exists.
    /// </summary>
    private String    m_historyStateFrom;
    private String    m_historyStateTo;
    private String    m_historyStatePrev;
    private String    m_historyStateFailed;
    private String    m_historyConditionFailed;
    /// <summary>
    /// Error code of the last abort, 0 after a success. errorStateMachineTimeout marks either a
    /// condition timeout or a path timeout.
    /// </summary>
    private long      m_historyConditionError;
    private String    m_historyPathPrev;
    private String    m_historyPathFailed;

    public LGStateMachine2(String name)
    {
        m_name = name;

        // The counter is shared by all instances and is read later when event names are built, so
        // names made after another machine is created use the new value. Condition timer names use
        // the value kept by this machine.
        g_stateMachineId++;
        m_stateMachineId = g_stateMachineId;

        m_statesLibrary = new List<LGState>();
        m_conditionsLibrary = new List<LGCondition>();
        m_pathsLibrary = new List<LGPath>();
        m_actionsLibrary = new List<LGAction>();
        m_conditionsPathCurrent = new List<List<LGCondition>>();
        m_actions = new List<LGAction>();

        // reset also sets m_timeOut to -1, so a new machine has no default timeout until
        // defaultTimeout is called.
        reset();
    }

    // Уничтожение машины состояний
    public void reset()
    {
        m_timeOut = -1;

        m_statesLibrary.Clear();
        m_conditionsLibrary.Clear();
        m_pathsLibrary.Clear();
        m_actionsLibrary.Clear();

        m_stateDefault = null;
        m_stateCurrent = null;

        // clear resets the run state and drops the running path's context. reset itself calls
        // neither eventUnsignAll nor eventUnscheduleAll.
        clear();
        m_actions.Clear();

        m_historyStateFrom = null;
        m_historyStateTo = null;
        m_historyStatePrev = null;
        m_historyStateFailed = null;
        m_historyConditionFailed = null;
        m_historyConditionError = 0;
        m_historyPathPrev = null;
        m_historyPathFailed = null;
    }

    public void clear()
    {
        // Drops only the run state of the current path, not its definition. pathEnd and
        // pathStepBack read the end event and context before calling this, because the context is
        // nulled here.
        m_conditionsPathCurrent.Clear();

        m_conditionIndexCurrent = 0;

        if (m_pathCurrent != null)
        {
            // The context is stored on the library path object, so nulling it here keeps it from
            // reaching the next run of the same path; pathBegin sets it again.
            m_pathCurrent.m_context = null;
        }

        m_pathCurrent = null;
    }

    public void print()
    {
        // Logs a snapshot of states, per-condition status and path history. The per-condition
        // lines look names up in the running path's copies, so they show F or 0 while no path
        // runs.
        logMsg("------------------------");
        logMsg("stateDefault = " + stateDefault());
        logMsg("stateCurrent = " + stateCurrent());
        logMsg("stateNext = " + stateNext());
        if (m_stateCurrent != null)
        {
            logMsg("stateIsDone = " + (stateIsDone(m_stateCurrent.m_name) ? "T" : "F"));
        }
        logMsg("historyStateFailed = " + historyStateFailed());
        logMsg("historyStateFrom = " + historyStateFrom());
        logMsg("historyStateTo = " + historyStateTo());
        logMsg("historyStatePrev = " + historyStatePrev());

        foreach (LGCondition condition in m_conditionsLibrary)
        {
            logMsg("conditionIsRun = " + condition.m_name + ", " + (conditionIsRun(condition.m_name) ? "T" : "F"));
        }
        foreach (LGCondition condition in m_conditionsLibrary)
        {
            logMsg("conditionIsWork = " + condition.m_name + ", " + (conditionIsWork(condition.m_name) ? "T" : "F"));
        }
        foreach (LGCondition condition in m_conditionsLibrary)
        {
            logMsg("conditionIsDone = " + condition.m_name + ", " + (conditionIsDone(condition.m_name) ? "T" : "F"));
        }
        foreach (LGCondition condition in m_conditionsLibrary)
        {
            logMsg("conditionAttemptsCurrent = " + condition.m_name + ", " + conditionAttemptsCurrent(condition.m_name));
        }
        foreach (LGCondition condition in m_conditionsLibrary)
        {
            logMsg("conditionIsTimeout = " + condition.m_name + ", " + (conditionIsTimeout(condition.m_name) ? "T" : "F"));
        }
        logMsg("historyConditionFailed = " + historyConditionFailed());
        logMsg("historyConditionError = " + historyConditionError());
        logMsg("historyConditionTimeout = " + historyConditionTimeout());

        logMsg("pathCurrent = " + pathCurrent());
        if (m_pathCurrent != null)
        {
            logMsg("pathIsRun = " + (pathIsRun(m_pathCurrent.m_name) ? "T" : "F"));
        }
        logMsg("historyPathPrev = " + historyPathPrev());
        logMsg("historyPathIsDone = " + (historyPathIsDone() ? "T" : "F"));
        logMsg("historyPathIsFailed = " + (historyPathIsFailed() ? "T" : "F"));
        logMsg("historyPathFailed = " + historyPathFailed());
        logMsg("historyPathIsTimeout = " + (historyPathIsTimeout() ? "T" : "F"));
        logMsg("historyPathError = " + historyPathError());
    }

    // Интервал ожидания таймаута
    // Даёт возможность задать таймауты всем условиям и путям у которых время таймаута не задано
    public bool defaultTimeout(int timeout)
    {
        // Only objects whose timeout source is still Default take the new value. Conditions
        // created with an explicit timeout, and path copies whose source was set to PathString by
        // conditionsParse, keep their own timeouts.
        foreach (LGCondition condition in m_conditionsLibrary)
        {
            if (condition.m_timeOutSource != LGConditionTimeoutSource.LGConditionTimeoutSourceDefault) { continue; }
            condition.m_timeOut = timeout;
        }
        // Library conditions changed above do not reach the copies pathNew has already made.
        // Calling this before conditionNew and pathNew lets the value flow into everything built
        // afterwards.
        foreach (LGPath path in m_pathsLibrary)
        {
            foreach (List<LGCondition> conditionsOfPath in path.m_conditionsLibrary)
            {
                foreach (LGCondition condition in conditionsOfPath)
                {
                    if (condition.m_timeOutSource != LGConditionTimeoutSource.LGConditionTimeoutSourceDefault) { continue; }
                    condition.m_timeOut = timeout;
                }
            }
            // The 5-argument pathNew sets the source to Constructor. The 4-argument one also ends
            // with Constructor through conditionsParse, except when its conditions string is null,
            // because conditionsParse then returns before changing the source.
            if (path.m_timeOutSource != LGPathTimeoutSource.LGPathTimeoutSourceDefault) { continue; }
            path.m_timeOut = timeout;
        }
        // Stored as the default that later conditionNew and pathNew overloads without a timeout
        // will use.
        m_timeOut = timeout;
        return true;
    }

#region STATE
    private LGState stateInLibrary(String state)
    {
        // Linear search by name; returns null when no state matches.
        foreach (LGState it in m_statesLibrary)
        {
            if (it.m_name.Equals(state)) { return it; }
        }
        return null;
    }

    public bool stateDefault(String defaultState)
    {
        // Fails only when the name already exists. A second call with a new name therefore
        // replaces both the default and the current state, and the old state stays in the library.
        if (stateExist(defaultState)) { return false; }

        LGState iDefault = new LGState(defaultState);

        m_statesLibrary.Add(iDefault);
        m_stateDefault = iDefault;
        m_stateCurrent = iDefault;
        m_historyStatePrev = defaultState;
        return true;
    }
    public String stateDefault()
    {
        // Requires a successful stateDefault(String) first, because m_stateDefault is dereferenced
        // here without a check.
        return m_stateDefault.m_name;
    }
    

    public  bool   stateNew(String state)
    {
        // Refuses until a default state exists, and refuses duplicate names; both cases return
        // false.
        if (m_stateDefault == null) { return false; }

        if (stateExist(state)) { return false; }
        
        LGState iState = new LGState(state);

        m_statesLibrary.Add(iState);

        return true;
    }
    public  bool   stateExist(String state)
    {
        foreach (LGState it in m_statesLibrary)
        {
            if (it.m_name.Equals(state)) { return true; }
        }

        return false;
    }

    public bool   stateContext(String state, Object context)
    {
        // Stores an arbitrary object on the state; this class only stores and returns it.
        if (m_stateDefault == null) { return false; }

        LGState iState = stateInLibrary(state);

        if (iState == null) { return false; }

        iState.m_context = context;

        return true;
    }
    public Object stateContext(String state)
    {
        if (m_stateDefault == null) { return null; }

        LGState iState = stateInLibrary(state);

        if (iState == null) { return null; }

        return iState.m_context;
    }

    public  string[] statePaths(String state)
    {
        if (m_stateDefault == null) { return null; }

        if (!stateExist(state)) { return null; }

        // Makes two passes over m_pathsLibrary. The first counts the paths for which
        // LGPath.stateExist reports the state, to size the array; the second fills names in
        // library order. A known state used by no path yields an empty array, and an unknown state
        // yields null.
        int index = 0;
        foreach (LGPath path in m_pathsLibrary)
        {
            if (path.stateExist(state))
            {
                index++;
            }
        }

        string[] result = new string[index];

        index = 0;
        foreach (LGPath path in m_pathsLibrary)
        {
            if (path.stateExist(state))
            {
                result[index] = path.m_name;
                index++;
            }
        }

        return result;
    }

    public bool   stateCurrent(String state)
    {
        // Forces the current state without running a path. It records the move as a clean
        // transition, calls eventUnsignAll and eventUnscheduleAll and clears the run state, so a
        // running path is abandoned without its end event being sent.
        if (m_stateDefault == null) { return false; }

        LGState iState = stateInLibrary(state);

        if (iState == null) { return false; }

        m_historyStateFrom   = m_stateCurrent.m_name;
        m_historyStateTo     = iState.m_name;
        m_historyStatePrev   = m_stateCurrent.m_name;
        m_historyStateFailed = null;
        m_historyConditionFailed = null;
        m_historyConditionError = 0;
        m_historyPathPrev = null;
        m_historyPathFailed = null;

        m_stateCurrent = iState;

        eventUnsignAll();
        eventUnscheduleAll();

        clear();

        return true;
    }

    public bool   stateIsCurrent(String state)
    {
        if (m_stateDefault == null) { return false; }

        if (!stateExist(state)) { return false; }

        // Assumes m_stateCurrent is set, which holds whenever a default state exists.
        return m_stateCurrent.m_name.Equals(state);
    }

    public String stateCurrent()
    {
        if (m_stateDefault == null) { return null; }

        return m_stateCurrent.m_name;
    }

    public bool   stateIsNext(String state)
    {
        // True when the running path, applied to the current state, leads to the given state.
        if (!pathIsRun()) { return false; }

        if (!stateExist(state)) { return false; }

        if (m_stateCurrent == null) { return false; }

        return (m_pathCurrent.stateTo(m_stateCurrent).m_name.Equals(state));
    }

    public String   stateNext()
    {
        if (!pathIsRun()) { return null; }

        if (m_stateCurrent == null) { return null; }

        return (m_pathCurrent.stateTo(m_stateCurrent).m_name);
    }

    public bool   stateIsDone(String state)
    {
        // True only when the running path maps the current state to itself and that state is the
        // given one.
        if (!pathIsRun()) { return false; }

        if (!stateExist(state)) { return false; }

        if (m_stateCurrent == null) { return false; }

        if (!m_pathCurrent.stateTo(m_stateCurrent).m_name.Equals(m_stateCurrent.m_name)) { return false; }

        return (m_stateCurrent.m_name.Equals(state));
    }

    public String historyStateFailed()
    {
        // The history getters return null (or 0 or false) until a default state exists. After that
        // they return the last value written by a transition method.
        if (m_stateDefault == null) { return null; }

        return m_historyStateFailed;
    }

    public String historyStateFrom()
    {
        if (m_stateDefault == null) { return null; }

        return m_historyStateFrom;
    }

    public String historyStateTo()
    {
        if (m_stateDefault == null) { return null; }

        return m_historyStateTo;
    }

    public String historyStatePrev()
    {
        if (m_stateDefault == null) { return null; }

        return m_historyStatePrev;
    }
#endregion

#region CONDITION
    private LGCondition conditionInLibrary(String condition)
    {
        foreach (LGCondition it in m_conditionsLibrary)
        {
            if (it.m_name.Equals(condition)) { return it; }
        }
        return null;
    }
    private LGCondition conditionInPathCurrent(String condition)
    {
        // Searches the running path's copies step by step and returns the first match. A name used
        // in more than one step therefore always resolves to its earliest occurrence.
        foreach (List<LGCondition> conditions in m_conditionsPathCurrent)
        {
            foreach (LGCondition it in conditions)
            {
                if (it.m_name.Equals(condition)) { return it; }
            }
        }
        return null;
    }

    public bool conditionNew(String condition, String eventName, int timeout)
    {
        // A null eventName creates a condition that sends no event when run, so only conditionWork
        // and conditionDone drive it. An empty eventName is replaced with a generated name. The
        // timeout is marked Constructor-sourced, so defaultTimeout leaves it alone.
        if (conditionExist(condition)) { return false; }

        if (eventName != null)
        {
            if (eventName.Length == 0)
            {
                // Example: machine "m", counter value 2 and condition "open" give the event name
                // "m_2_open".
                eventName = string.Format("{0}_{1}_{2}", m_name, g_stateMachineId, condition);
            }
        }

        LGCondition iCondition = new LGCondition(condition, eventName, timeout);
        iCondition.m_timeOutSource = LGConditionTimeoutSource.LGConditionTimeoutSourceConstructor;
        m_conditionsLibrary.Add(iCondition);

        return true;
    }
    public bool conditionNew(String condition, String eventName)
    {
        // Same as the previous overload, but the timeout comes from m_timeOut and is marked
        // Default, so a later defaultTimeout call replaces it.
        if (conditionExist(condition)) { return false; }

        if (eventName != null)
        {
            if (eventName.Length == 0)
            {
                eventName = string.Format("{0}_{1}_{2}", m_name, g_stateMachineId, condition);
            }
        }

        LGCondition iCondition = new LGCondition(condition, eventName, m_timeOut);
        iCondition.m_timeOutSource = LGConditionTimeoutSource.LGConditionTimeoutSourceDefault;
        m_conditionsLibrary.Add(iCondition);

        return true;
    }
    public bool conditionNew(String condition, int timeout)
    {
        // The empty event name makes the callee generate one.
        return conditionNew(condition, "", timeout);
    }
    public bool conditionNew(String condition)
    {
        return conditionNew(condition, "");
    }

    public bool conditionNew(String condition, String eventName, Object receiver, Action<LGEvent> method, int timeout)
    {
        // Creates the condition first; if that fails, nothing is signed. The receiver is then
        // signed through LGEventManager to the final name, read back with conditionEvent so a
        // generated name is used. A null eventName signs nothing.
        if (!conditionNew(condition, eventName, timeout)) { return false; }

        if (eventName != null)
        {
            LGEventManager.manager().eventSign(receiver, conditionEvent(condition), method);
        }

        return true;
    }
    public bool conditionNew(String condition, String eventName, Object receiver, Action<LGEvent> method)
    {
        if (!conditionNew(condition, eventName)) { return false; }

        if (eventName != null)
        {
            LGEventManager.manager().eventSign(receiver, conditionEvent(condition), method);
        }

        return true;
    }
    public bool conditionNew(String condition, Object receiver, Action<LGEvent> method, int timeout)
    {
        return conditionNew(condition, "", receiver, method, timeout);
    }
    public bool conditionNew(String condition, Object receiver, Action<LGEvent> method)
    {
        return conditionNew(condition, "", receiver, method);
    }

    public bool   conditionExist(String condition)
    {
        foreach (LGCondition it in m_conditionsLibrary)
        {
            if (it.m_name.Equals(condition)) { return true; }
        }

        return false;
    }

    public String conditionEvent(String condition)
    {
        // Returns the event name stored at creation, which may be generated or null.
        foreach (LGCondition it in m_conditionsLibrary)
        {
            if (it.m_name.Equals(condition)) { return it.m_event; }
        }

        return null;
    }

    public bool   conditionContext(String condition, Object context)
    {
        // Sets the context on the library definition only. Running copies get the path's context
        // in pathStepNext instead, so this value is not sent with condition events.
        LGCondition iCondition = conditionInLibrary(condition);

        if (iCondition == null) { return false; }

        iCondition.m_context = context;

        return true;
    }
    public Object conditionContext(String condition)
    {
        LGCondition iCondition = conditionInLibrary(condition);

        if (iCondition == null) { return null; }

        return iCondition.m_context;
    }

    private void conditionRun(LGCondition condition)
    {
        // Puts a condition copy into Run and fires its event. The first attempt, with a counter of
        // 0, sets the counter to 1 and arms the condition timeout, so one timer spans all retries.
        // Retries arrive from conditionFail with the counter above 1 and take the delay2 branch.
        condition.m_status = LGConditionStatus.LGConditionStatusRun;

        if (condition.m_attemptsCurrent == 0)
        {
            condition.m_attemptsCurrent = 1;

            // A negative timeout means no timer is armed. The condition itself is passed as event
            // data, so that conditionTimeout can recover it from m_data.
            if (condition.m_timeOut >= 0)
            {
                String conditionTimeoutEvent = string.Format("{0}_{1}_{2}_condition_timeout", m_name, m_stateMachineId, condition.m_name);
                eventSign(conditionTimeoutEvent, conditionTimeout);
                eventSchedule(conditionTimeoutEvent, 1, condition.m_timeOut, condition.m_timeOut, condition);
            }
        }

        // A condition without an event still enters Run; it simply sends nothing.
        if (condition.m_event != null)
        {
            if (condition.m_attemptsCurrent == 1)
            {
                // With a positive delay, sending is deferred: the delay event calls
                // conditionRun(LGEvent), which sends the condition event. Without a delay, the
                // event is sent now.
                if (condition.m_delay1 > 0)
                {
                    String conditionDelayEvent = string.Format("{0}_{1}_{2}_condition_delay1", m_name, m_stateMachineId, condition.m_name);
                    eventSign(conditionDelayEvent, conditionRun);
                    eventSchedule(conditionDelayEvent, 1, condition.m_delay1, condition.m_delay1, condition);
                }
                else
                {
                    doConditionRun(condition);
                }
            }
            else
            {
                if (condition.m_delay2 > 0)
                {
                    String conditionDelayEvent = string.Format("{0}_{1}_{2}_condition_delay2", m_name, m_stateMachineId, condition.m_name);
                    eventSign(conditionDelayEvent, conditionRun);
                    eventSchedule(conditionDelayEvent, 1, condition.m_delay1, condition.m_delay2, condition);
                }
                else
                {
                    doConditionRun(condition);
                }
            }
        }
    }
    private void conditionRun(LGEvent data)
    {
        // Handler for the delay events. It unsigns and unschedules itself by the event's name so
        // it fires only once, then sends the event of the condition carried in m_data.
        if (data.m_name != null)
        {
            eventUnsign(data.m_name, conditionRun);
            eventUnschedule(data.m_name);
        }

        LGCondition condition = (LGCondition)data.m_data;

        doConditionRun(condition);
    }

    private void doConditionRun(LGCondition condition)
    {
        // Sends the condition event with the context copied from the running path and error 0.
        eventSend(condition.m_event, condition.m_context, 0);
    }

    public bool conditionWork(String condition)
    {
        // Outside code calls this to acknowledge that a running condition has started work. It
        // moves Run to Work and fails for any other status. conditionDone and conditionFail both
        // require Work, so they must come after this call.
        if (!pathIsRun()) { return false; }

        if (!conditionExist(condition)) { return false; }

        LGCondition iCondition = conditionInPathCurrent(condition);

        if (iCondition == null) { return false; }

        if (iCondition.m_status != LGConditionStatus.LGConditionStatusRun) { return false; }

        iCondition.m_status = LGConditionStatus.LGConditionStatusWork;

        return true;
    }

    public bool conditionDone(String condition)
    {
        // Completes a Work condition: it cancels the condition's timeout and delay events, marks
        // it Done and lets pathStepNext advance, which may end the path within this call. The
        // result is pathStepNext's, which is false when the condition is not a Done member of the
        // current step.
        if (!pathIsRun()) { return false; }

        if (!conditionExist(condition)) { return false; }

        LGCondition iCondition = conditionInPathCurrent(condition);

        if (iCondition == null) { return false; }

        if (iCondition.m_status != LGConditionStatus.LGConditionStatusWork) { return false; }

        conditionUnsign(iCondition);

        iCondition.m_status = LGConditionStatus.LGConditionStatusDone;

        return pathStepNext(iCondition);
    }

    public bool conditionFail(String condition, int error)
    {
        // Counts one failed attempt under the retry rules, without forcing the end.
        return conditionFail(condition, error, false);
    }

    public bool conditionFail(String condition, int error, bool end)
    {
        // Counts a failure of a Work condition; with end true, the counter is pushed past
        // m_attempts so the path aborts at once. Example with m_attempts 3: failures move the
        // counter 1→2 and 2→3, each time resetting the status so the condition runs again, and 3→4
        // exceeds 3, which marks it Fail and aborts with the given error. Returns true whenever
        // the failure was accepted.
        if (!pathIsRun()) { return false; }

        if (!conditionExist(condition)) { return false; }

        LGCondition iCondition = conditionInPathCurrent(condition);

        if (iCondition == null) { return false; }

        if (iCondition.m_status != LGConditionStatus.LGConditionStatusWork) { return false; }

        if (end)
        {
            iCondition.m_attemptsCurrent = iCondition.m_attempts + 1;
        }
        else
        {
            iCondition.m_attemptsCurrent++;
        }

        if (iCondition.m_attemptsCurrent > iCondition.m_attempts)
        {
            conditionUnsign(iCondition);

            iCondition.m_status = LGConditionStatus.LGConditionStatusFail;

            pathStepBack(iCondition, error);
        }
        else
        {
            // Status None makes pathStepNext(null) start the condition again. The condition timer
            // armed on the first attempt keeps running across the retry.
            iCondition.m_status = LGConditionStatus.LGConditionStatusNone;

            pathStepNext(null);
        }

        return true;
    }

    public bool conditionIsRun(String condition)
    {
        // The status queries below look only at the running path's copies. They return false or 0
        // when no path runs or the condition is not part of it.
        if (!pathIsRun()) { return false; }

        if (!conditionExist(condition)) { return false; }

        LGCondition iCondition = conditionInPathCurrent(condition);

        if (iCondition == null) { return false; }

        return iCondition.m_status == LGConditionStatus.LGConditionStatusRun;
    }

    public bool conditionIsRun()
    {
        // True while the current step still has a condition in Run or Work.
        return (conditionCurrent() != null);
    }

    public bool conditionIsWork(String condition)
    {
        if (!pathIsRun()) { return false; }

        if (!conditionExist(condition)) { return false; }

        LGCondition iCondition = conditionInPathCurrent(condition);

        if (iCondition == null) { return false; }

        return iCondition.m_status == LGConditionStatus.LGConditionStatusWork;
    }

    public bool conditionIsDone(String condition)
    {
        if (!pathIsRun()) { return false; }

        if (!conditionExist(condition)) { return false; }

        LGCondition iCondition = conditionInPathCurrent(condition);

        if (iCondition == null) { return false; }

        return iCondition.m_status == LGConditionStatus.LGConditionStatusDone;
    }

    public int conditionAttemptsCurrent(String condition)
    {
        if (!pathIsRun()) { return 0; }

        if (!conditionExist(condition)) { return 0; }

        LGCondition iCondition = conditionInPathCurrent(condition);

        if (iCondition == null) {  return 0; }

        return iCondition.m_attemptsCurrent;
    }

    public int conditionAttemptsLeft(String condition)
    {
        if (!pathIsRun()) { return 0; }

        if (!conditionExist(condition)) { return 0; }

        LGCondition iCondition = conditionInPathCurrent(condition);

        if (iCondition == null) {  return 0; }

        // Example: m_attempts 3 during the first try, with the counter at 1, leaves 2.
        return (iCondition.m_attempts - iCondition.m_attemptsCurrent);
    }

    public bool conditionIsTimeout(String condition)
    {
        if (!pathIsRun()) { return false; }

        if (!conditionExist(condition)) { return false; }

        LGCondition iCondition = conditionInPathCurrent(condition);

        if (iCondition == null) { return false; }

        return iCondition.m_status == LGConditionStatus.LGConditionStatusTimeout;
    }

    public String conditionCurrent()
    {
        if (!pathIsRun()) { return null; }

        // After the last step the index equals Count, so there is no current condition.
        if (m_conditionIndexCurrent == m_conditionsPathCurrent.Count) { return null; }

        // Returns the first Run or Work condition of the current step, or null when all of its
        // conditions are Done.
        foreach (LGCondition condition in m_conditionsPathCurrent[m_conditionIndexCurrent])
        {
            if ((condition.m_status == LGConditionStatus.LGConditionStatusRun) || 
                (condition.m_status == LGConditionStatus.LGConditionStatusWork))
            {
                return condition.m_name;
            }
        }
        return null;
    }

    public String historyConditionFailed()
    {
        if (m_stateDefault == null) { return null; }

        return m_historyConditionFailed;
    }

    public long historyConditionError()
    {
        if (m_stateDefault == null) { return 0; }

        return m_historyConditionError;
    }

    public String historyConditionTimeout()
    {
        if (m_stateDefault == null) { return null; }

        // Names the condition whose timer aborted the last path. It is null for other errors, and
        // also for path timeouts, which record no condition.
        if (m_historyConditionError != LGError.errorStateMachineTimeout) { return null; }

        return m_historyConditionFailed;
    }

    private void conditionTimeout(LGEvent data)
    {
        // Timer handler armed in conditionRun; the condition arrives in m_data. It cancels that
        // condition's own events, marks it Timeout and aborts with errorStateMachineTimeout, and
        // pathStepBack then cancels everything else.
        LGCondition condition = (LGCondition)data.m_data;

        conditionUnsign(condition);

        condition.m_status = LGConditionStatus.LGConditionStatusTimeout;

        pathStepBack(condition, LGError.errorStateMachineTimeout);
    }

    private void conditionUnsign(LGCondition condition)
    {
        // Rebuilds the three per-condition event names with the same formats and id that
        // conditionRun uses; the cancel only reaches those events while the formats match.
        String conditionTimeoutEvent = string.Format("{0}_{1}_{2}_condition_timeout", m_name, m_stateMachineId, condition.m_name);
        eventUnsign(conditionTimeoutEvent, conditionTimeout);
        eventUnschedule(conditionTimeoutEvent);

        String conditionDelayEvent = string.Format("{0}_{1}_{2}_condition_delay1", m_name, m_stateMachineId, condition.m_name);
        eventUnsign(conditionDelayEvent, conditionRun);
        eventUnschedule(conditionDelayEvent);

        conditionDelayEvent = string.Format("{0}_{1}_{2}_condition_delay2", m_name, m_stateMachineId, condition.m_name);
        eventUnsign(conditionDelayEvent, conditionRun);
        eventUnschedule(conditionDelayEvent);
    }
#endregion

#region PATH
    private LGPath pathInLibrary(String path)
    {
        // Linear search by name; returns null when no path matches.
        foreach (LGPath it in m_pathsLibrary)
        {
            if (it.m_name.Equals(path)) { return it; }
        }
        return null;
    }

    public bool pathNew(String path, String conditions, String eventBegin, String eventEnd, int timeout)
    {
        // Needs a default state and a new path name. Empty event names are generated with _begin
        // and _end suffixes, and null names mean no event. The path is added only if its condition
        // string parses. The explicit timeout is kept, because conditionsParse is told not to
        // derive one.
        if (m_stateDefault == null) { return false; }

        LGPath iPath = pathInLibrary(path);

        if (iPath != null) { return false; }

        if (eventBegin != null)
        {
            if (eventBegin.Length == 0)
            {
                // Example: machine "m", counter value 2 and path "go" give "m_2_go_begin" and
                // "m_2_go_end".
                eventBegin = string.Format("{0}_{1}_{2}_begin", m_name, g_stateMachineId, path);
            }
        }

        if (eventEnd != null)
        {
            if (eventEnd.Length == 0)
            {
                eventEnd = string.Format("{0}_{1}_{2}_end", m_name, g_stateMachineId, path);
            }
        }

        iPath = new LGPath(path, eventBegin, eventEnd, timeout);
        iPath.m_timeOutSource = LGPathTimeoutSource.LGPathTimeoutSourceConstructor;
        if (!conditionsParse(iPath, conditions, true, false)) { return false; }

        m_pathsLibrary.Add(iPath);

        return true;
    }
    public bool pathNew(String path, String conditions, String eventBegin, String eventEnd)
    {
        // Without an explicit timeout, the path starts from m_timeOut. conditionsParse then
        // replaces it with the sum of the step timeouts, unless conditions is null.
        if (m_stateDefault == null) { return false; }

        LGPath iPath = pathInLibrary(path);

        if (iPath != null) { return false; }

        if (eventBegin != null)
        {
            if (eventBegin.Length == 0)
            {
                eventBegin = string.Format("{0}_{1}_{2}_begin", m_name, g_stateMachineId, path);
            }
        }

        if (eventEnd != null)
        {
            if (eventEnd.Length == 0)
            {
                eventEnd = string.Format("{0}_{1}_{2}_end", m_name, g_stateMachineId, path);
            }
        }

        iPath = new LGPath(path, eventBegin, eventEnd, m_timeOut);
        iPath.m_timeOutSource = LGPathTimeoutSource.LGPathTimeoutSourceDefault;
        if (!conditionsParse(iPath, conditions, true, true)) { return false; }

        m_pathsLibrary.Add(iPath);

        return true;
    }
    public bool pathNew(String path, String conditions, int timeout)
    {
        return pathNew(path, conditions, "", "", timeout);
    }
    public bool pathNew(String path, String conditions)
    {
        return pathNew(path, conditions, "", "");
    }

    public bool pathNew(String path, String conditions, String eventBegin, String eventEnd, Object receiverBegin, Action<LGEvent> methodBegin, Object receiverEnd, Action<LGEvent> methodEnd, int timeout)
    {
        // Creates the path, then signs the begin and end receivers through LGEventManager to the
        // final names, fetched back so generated names are used. A null event name skips that
        // receiver.
        if (!pathNew(path, conditions, eventBegin, eventEnd, timeout)) { return false; }

        if (eventBegin != null)
        {
            LGEventManager.manager().eventSign(receiverBegin, pathEventBegin(path), methodBegin);
        }

        if (eventEnd != null)
        {
            LGEventManager.manager().eventSign(receiverEnd, pathEventEnd(path), methodEnd);
        }

        return true;
    }
    public bool pathNew(String path, String conditions, String eventBegin, String eventEnd, Object receiverBegin, Action<LGEvent> methodBegin, Object receiverEnd, Action<LGEvent> methodEnd)
    {
        if (!pathNew(path, conditions, eventBegin, eventEnd)) { return false; }

        if (eventBegin != null)
        {
            LGEventManager.manager().eventSign(receiverBegin, pathEventBegin(path), methodBegin);
        }

        if (eventEnd != null)
        {
            LGEventManager.manager().eventSign(receiverEnd, pathEventEnd(path), methodEnd);
        }

        return true;

    }
    public bool pathNew(String path, String conditions, Object receiverBegin, Action<LGEvent> methodBegin, Object receiverEnd, Action<LGEvent> methodEnd, int timeout)
    {
        return pathNew(path, conditions, "", "", receiverBegin, methodBegin, receiverEnd, methodEnd, timeout);
    }
    public bool pathNew(String path, String conditions, Object receiverBegin, Action<LGEvent> methodBegin, Object receiverEnd, Action<LGEvent> methodEnd)
    {
        return pathNew(path, conditions, "", "", receiverBegin, methodBegin, receiverEnd, methodEnd);
    }

    // "condition1+attempts:timeout.delay1*delay2,condition2;condition3 ..."
    // ';' separates sequential steps, ',' separates parallel conditions of a step
    private bool conditionsParse(LGPath path, String conditions, bool timeoutForCondionFromConfig, bool timeoutForPathFromConditions)
    {
        // A null string gives a path with no steps, which ends as soon as it begins. An empty
        // step, as in "a;;b" or a trailing ';', fails with a logged error, as do an unparsable
        // item and an unknown condition name.
        if (conditions == null) { return true; }

        // Slot 0 holds attempts, 1 the timeout, 2 delay1 and 3 delay2, matching the separators + :
        // . * in conditionParse.
        int[] dataInt = new int[4];

        // Sum over all steps of each step's largest condition timeout, since parallel conditions
        // overlap and steps run one after another. Example: "a:100,b:300;c:50" with one attempt
        // and no delays gives 300 + 50 = 350.
        long timeoutPath = 0;

        String[] conditionsItems = conditions.Split(';');

        foreach (String conditionsItem in conditionsItems)
        {
            if (conditionsItem.Length < 1)
            {
                logErr("path '"+path.m_name+"' has invalid (empty) conditions list '"+conditions+"'", "red");
                return false;
            }
            long timeoutCondition = 0;

            List<LGCondition> conditionsLibrary = new List<LGCondition>();

            String[] conditionItems = conditionsItem.Split(',');

            foreach (String conditionItem in conditionItems)
            {
                // Defaults for each item: one attempt, -2 as the marker for no timeout given, and
                // no delays.
                dataInt[0] = 1;
                dataInt[1] = -2;
                dataInt[2] = 0;
                dataInt[3] = 0;

                String condition = conditionParse(conditionItem, dataInt);
                if (condition == null)
                {
                    logErr("path '"+path.m_name+"' has at least invalid (no name) condition '"+conditions+"'", "red");
                    return false;
                }

                LGCondition conditionIn = null;

                foreach (LGCondition conditionLibrary in m_conditionsLibrary)
                {
                    if (conditionLibrary.m_name.Equals(condition))
                    {
                        conditionIn = conditionLibrary;
                        break;
                    }
                }

                if (conditionIn == null)
                {
                    logErr("path '"+path.m_name+"' has invalid (unknown) condition '"+condition+"'", "red");
                    return false;
                }

                // A fresh copy, so per-path settings from the string never change the library
                // condition.
                LGCondition conditionNew = new LGCondition(conditionIn.m_name, conditionIn.m_event, conditionIn.m_timeOut);
                conditionNew.m_attempts     = dataInt[0];
                // -2 means the string gave no timeout, so the library condition's timeout is kept.
                if (dataInt[1] != -2)
                {
                    conditionNew.m_timeOut = dataInt[1];
                    conditionNew.m_timeOutSource = LGConditionTimeoutSource.LGConditionTimeoutSourcePathString;
                }
                conditionNew.m_delay1 = dataInt[2];
                // delay2 applies only between retries, so it is taken only when there are at least
                // two attempts.
                if (conditionNew.m_attempts >= 2)
                {
                    conditionNew.m_delay2 = dataInt[3];
                }
                if (timeoutForCondionFromConfig)
                {
                    if (conditionNew.m_attempts >= 1)
                    {
                        // Total time budget for all attempts, because conditionRun arms a single
                        // timer on the first attempt and retries do not reset it. Example
                        // "a+3:100.10*20": 10 + 100 + (20 + 100) × 2 = 350. With one attempt, no
                        // delay and a timeout of -1, the result stays -1 and no timer is armed.
                        conditionNew.m_timeOut = conditionNew.m_delay1 + conditionNew.m_timeOut + (conditionNew.m_delay2 + conditionNew.m_timeOut) * (conditionNew.m_attempts - 1);
                        conditionNew.m_timeOutSource = LGConditionTimeoutSource.LGConditionTimeoutSourcePathString;
                    }
                }
                if (timeoutCondition < conditionNew.m_timeOut) { timeoutCondition = conditionNew.m_timeOut; }

                conditionsLibrary.Add(conditionNew);
            }
            // If LGPath.conditionsAdd rejects the step, the whole path fails.
            if (!path.conditionsAdd(conditionsLibrary))
            {
                logErr("path '"+path.m_name+"' can't add condition '"+conditionsLibrary+"'", "red");
                return false;
            }

            timeoutPath += timeoutCondition;
        }
        // Only the pathNew overload without an explicit timeout asks for the summed value.
        if (timeoutForPathFromConditions)
        {
            path.m_timeOut = timeoutPath;
            path.m_timeOutSource = LGPathTimeoutSource.LGPathTimeoutSourceConstructor;
        }

        return true;
    }

    // conditionItem = 'CONDITION_NAME[+ATTEMPTS][:TIMEOUT][.DELAY1][*DELAY2]'
    private String conditionParse(String condition, int[] array)
    {
        // Returns the condition name and fills the given slots, or returns null when a separator
        // repeats or a number fails to parse. The name is everything before the first separator;
        // with no separator, the caller's defaults stay in array.
        String result = null;

        char[] conditionArray = condition.ToCharArray();

        int position = 0;
        int length = 0;

        int indexPos;
        for (indexPos = 0; indexPos < condition.Length; indexPos++)
        {
            char itemChar = conditionArray[indexPos];
            if ((itemChar == '+') || (itemChar == ':') || (itemChar == '.') || (itemChar == '*')) { break; }

            length++;
        }
        result = condition.Substring(position, length);

        if (indexPos == condition.Length) { return result; }

        // '[+NUMBER][:NUMBER][.NUMBER][*NUMBER]'

        position = indexPos;
        length = 0;

        // Для избежания повторения символа и корректной индикации последнего параметра
        int[] conditionType = new int[4];

        // conditionType holds the state of each slot: 0 not seen, 1 being read, -1 finished. A
        // separator finishes the slot being read, parses its digits from position, then opens its
        // own slot. Example "a+3:100": '+' opens slot 0 at index 2, ':' parses "3" into slot 0 and
        // opens slot 1, and the end of the string parses "100" into slot 1.
        for (; indexPos < condition.Length; indexPos++)
        {
            char itemChar = conditionArray[indexPos];

            int segmentComplete = -1;
            if (itemChar == '+')
            {
                segmentComplete = conditionType[0];
                // A separator seen twice, as in "a+2+3", makes the item invalid.
                if ((segmentComplete == 1) || (segmentComplete == -1)) { return null; }
                if (segmentComplete == 0)
                {
                    int indexConditionType = indexInArray(conditionType, 1);
                    if (indexConditionType != -1)
                    {
                        conditionType[indexConditionType] = -1;
                        if (!int.TryParse(condition.Substring(position, length), out array[indexConditionType])) { return null; }
                        length = 0;
                    }

                    conditionType[0] = 1;
                    position = indexPos+1;
                }
            }
            else if (itemChar == ':')
            {
                segmentComplete = conditionType[1];
                if ((segmentComplete == 1) || (segmentComplete == -1)) { return null; }
                if (segmentComplete == 0)
                {
                    int indexConditionType = indexInArray(conditionType, 1);
                    if (indexConditionType != -1)
                    {
                        conditionType[indexConditionType] = -1;
                        if (!int.TryParse(condition.Substring(position, length), out array[indexConditionType])) { return null; }
                        length = 0;
                    }

                    conditionType[1] = 1;
                    position = indexPos+1;
                }
            }
            else if (itemChar == '.')
            {
                segmentComplete = conditionType[2];
                if ((segmentComplete == 1) || (segmentComplete == -1)) { return null; }
                if (segmentComplete == 0)
                {
                    int indexConditionType = indexInArray(conditionType, 1);
                    if (indexConditionType != -1)
                    {
                        conditionType[indexConditionType] = -1;
                        if (!int.TryParse(condition.Substring(position, length), out array[indexConditionType])) { return null; }
                        length = 0;
                    }

                    conditionType[2] = 1;
                    position = indexPos+1;
                }
            }
            else if (itemChar == '*')
            {
                segmentComplete = conditionType[3];
                if ((segmentComplete == 1) || (segmentComplete == -1)) { return null; }
                if (segmentComplete == 0)
                {
                    int indexConditionType = indexInArray(conditionType, 1);
                    if (indexConditionType != -1)
                    {
                        conditionType[indexConditionType] = -1;
                        if (!int.TryParse(condition.Substring(position, length), out array[indexConditionType])) { return null; }
                        length = 0;
                    }

                    conditionType[3] = 1;
                    position = indexPos+1;
                }
            }
            else if ((itemChar >= '0') && (itemChar <= '9'))
            {
                // Only digits count toward the length of the value being read.
                length++;
            }
        }
        int indexConditionTypeLast = indexInArray(conditionType, 1); // Последний без знака
        if (indexConditionTypeLast != -1)
        {
            // The last opened slot has no separator after it, so it is parsed here. An empty
            // value, as in "a:", fails.
            if (!int.TryParse(condition.Substring(position, length), out array[indexConditionTypeLast])) { return null; }
        }

        return result;
    }

    private int indexInArray(int[] array, int element)
    {
        // Returns the first index holding element, or -1 if none does.
        for (int index = 0; index < array.Length; index++)
        {
            if (array[index] == element) { return index; }
        }
        return -1;
    }

    public bool pathExist(String path)
    {
        foreach (LGPath it in m_pathsLibrary)
        {
            if (it.m_name.Equals(path)) { return true; }
        }

        return false;
    }

    public bool   pathContext(String path, Object context)
    {
        // Stored on the library path. pathBegin overwrites it with its own context argument and
        // clear nulls it when a run ends, so a value set here does not outlast a run.
        LGPath iPath = pathInLibrary(path);

        if (iPath == null) { return false; }

        iPath.m_context = context;

        return true;
    }
    public Object pathContext(String path)
    {
        LGPath iPath = pathInLibrary(path);

        if (iPath == null) { return null; }

        return iPath.m_context;
    }

    public String[] pathConditions(String path)
    {
        LGPath iPath = pathInLibrary(path);

        if (iPath == null) { return null; }

        return iPath.conditions();
    }

    public bool   pathAdd(String path, String state1, String state2)
    {
        // Adds a from/to pair of existing states to the path. pathBegin later asks LGPath.stateTo,
        // with the current state, where the path leads.
        if (m_stateDefault == null) { return false; }

        LGPath iPath = pathInLibrary(path);

        if (iPath == null) { return false; }

        LGState iState1 = stateInLibrary(state1);

        if (iState1 == null) { return false; }

        LGState iState2 = stateInLibrary(state2);

        if (iState2 == null) { return false; }

        return iPath.stateAdd(iState1, iState2);
    }

    public String pathStateTo(String path, String stateFrom)
    {
        if (m_stateDefault == null) { return null; }

        LGPath iPath = pathInLibrary(path);

        if (iPath == null) { return null; }

        LGState iStateFrom = stateInLibrary(stateFrom);

        if (iStateFrom == null) { return null; }

        // A path with no pair starting at stateFrom gives null.
        LGState iStateTo = iPath.stateTo(iStateFrom);

        if (iStateTo == null) { return null; }

        return iStateTo.m_name;
    }

    public String[] pathStatesFrom(String path, String stateTo)
    {
        if (m_stateDefault == null) { return null; }

        LGPath iPath = pathInLibrary(path);

        if (iPath == null) { return null; }

        LGState iStateTo = stateInLibrary(stateTo);

        if (iStateTo == null) { return null; }

        IEnumerable<LGState> statesFrom = iPath.statesFrom(iStateTo);
        if (statesFrom == null) { return null; }

        // Enumerates LGPath.statesFrom twice, once to count and once to copy. An empty result
        // comes back as null, not as an empty array.
        int index = 0;
        foreach (LGState iStateFrom in statesFrom)
        {
            index++;
        }

        if (index == 0) { return null; }

        string[] result = new string[index];

        index = 0;
        foreach (LGState iStateFrom in statesFrom)
        {
            result[index] = iStateFrom.m_name;
            index++;
        }

        return result;
    }

    public String pathName(String stateFrom, String stateTo)
    {
        if (m_stateDefault == null) { return null; }

        LGState iStateFrom = stateInLibrary(stateFrom);
        if (iStateFrom == null) { return null; }

        LGState iStateTo = stateInLibrary(stateTo);
        if (iStateTo == null) { return null; }

        // Returns the first path in library order whose target from stateFrom is stateTo, compared
        // by name; returns null when none matches.
        foreach (LGPath path in m_pathsLibrary)
        {
            LGState iState = path.stateTo(iStateFrom);
            if (iState == null) { continue; }
            if (iState.m_name.Equals(iStateTo.m_name)) { return path.m_name; }
        }
        return null;
    }

    public String  pathEventBegin(String path)
    {
        if (m_stateDefault == null) { return null; }

        LGPath iPath = pathInLibrary(path);

        if (iPath == null) { return null; }

        return iPath.m_eventBegin;
    }

    public String  pathEventEnd(String path)
    {
        if (m_stateDefault == null) { return null; }

        LGPath iPath = pathInLibrary(path);

        if (iPath == null) { return null; }

        return iPath.m_eventEnd;
    }

    private void conditionsPathCurrentDeepCopy()
    {
        // Builds fresh copies carrying only name, event, timeout, attempts and delays. Status,
        // attempt counters and context from an earlier run of the same path therefore do not carry
        // over.
        m_conditionsPathCurrent = new List<List<LGCondition>>();
        foreach (List<LGCondition> conditions in m_pathCurrent.m_conditionsLibrary)
        {
            List<LGCondition> conditionsCopy = new List<LGCondition>();
            foreach (LGCondition condition in conditions)
            {
                LGCondition conditionCopy = new LGCondition(condition.m_name, condition.m_event, condition.m_timeOut);
                conditionCopy.m_attempts = condition.m_attempts;
                conditionCopy.m_delay1 = condition.m_delay1;
                conditionCopy.m_delay2 = condition.m_delay2;
                conditionsCopy.Add(conditionCopy);
            }
            m_conditionsPathCurrent.Add(conditionsCopy);
        }
    }

    public bool pathBegin(String path)
    {
        return pathBegin(path, null);
    }

    public bool pathBegin(String path, Object context)
    {
        // Starts a path from the current state. It refuses while another path runs, for an unknown
        // path, and when the path has no target for the current state. It returns what
        // pathStepNext(null) returns after starting the first step; a path with no steps ends
        // inside this call.
        if (pathIsRun()) { return false; }

        if (m_stateCurrent == null) { return false; }

        LGPath iPath = pathInLibrary(path);

        if (iPath == null) { return false; }

        if (iPath.stateTo(m_stateCurrent) == null) { return false; }

        // The context is kept on the library path and handed to each condition copy in
        // pathStepNext.
        iPath.m_context = context;

        m_historyStateFrom   = m_stateCurrent.m_name;
        m_historyStateTo     = iPath.stateTo(m_stateCurrent).m_name;
        m_historyStateFailed = null;
        m_historyConditionFailed = null;
        m_historyConditionError = 0;
        m_historyPathFailed = null;

        m_pathCurrent = iPath;

        m_conditionIndexCurrent = 0;

        conditionsPathCurrentDeepCopy();

        // A negative timeout arms no path timer. The path is passed as event data, though
        // pathTimeout does not read it.
        if (iPath.m_timeOut >= 0)
        {
            String pathTimeoutEvent = string.Format("{0}_{1}_{2}_path_timeout", m_name, g_stateMachineId, iPath.m_name);
            eventSign(pathTimeoutEvent, pathTimeout);
            eventSchedule(pathTimeoutEvent, 1, iPath.m_timeOut, iPath.m_timeOut, iPath);
        }

        // The begin event is sent before the first conditions start, carrying the path context and
        // error 0.
        if (iPath.m_eventBegin != null)
        {
            eventSend(iPath.m_eventBegin, iPath.m_context, 0);
        }

        return pathStepNext(null);
    }

    public bool pathBeginToDefault()
    {
        // Returns to the default state at once. It builds a throwaway path from the current state
        // to the default, with no conditions and no timeout, sends its generated begin event, then
        // lets pathEnd move the state and send the end event. The throwaway path is never added to
        // m_pathsLibrary.
        if (pathIsRun()) { return false; }

        if (m_stateCurrent == null) { return false; }

        m_historyStateFrom = m_stateCurrent.m_name;
        m_historyStateTo = m_stateDefault.m_name;
        m_historyStateFailed = null;
        m_historyConditionFailed = null;
        m_historyConditionError = 0;
        m_historyPathFailed = null;

        m_conditionIndexCurrent = 0;

        String path = string.Format("{0}_{1}", m_stateCurrent, m_stateDefault);
        String pathEventBegin = string.Format("{0}_{1}_{2}_begin", m_name, g_stateMachineId, path);
        String pathEventEnd   = string.Format("{0}_{1}_{2}_end", m_name, g_stateMachineId, path);
        m_pathCurrent = new LGPath(path, pathEventBegin, pathEventEnd, -1);
        m_pathCurrent.stateAdd(m_stateCurrent, m_stateDefault);

        eventSend(pathEventBegin, null, 0);

        // pathEnd returns early when no path runs, so m_pathCurrent had to be set above for the
        // move to happen.
        pathEnd();

        return true;
    }

    public bool pathFail(int error)
    {
        // Aborts the running path from outside with the given error. The history records no failed
        // condition.
        if (!pathIsRun()) { return false; }

        if (m_stateCurrent == null) { return false; }

        pathStepBack(null, error);

        return true;
    }

    public bool pathFail(String path, int error)
    {
        // Same, but only when the named path is the one currently running.
        if (!pathIsRun()) { return false; }

        if (m_stateCurrent == null) { return false; }

        if (pathInLibrary(path) == null) { return false; }

        if (!m_pathCurrent.m_name.Equals(path)) { return false; }

        pathStepBack(null, error);

        return true;
    }

    private bool pathStepNext(LGCondition condition)
    {
        // Advances the running path; condition is the one just marked Done, or null when starting
        // or restarting a step. It starts every None condition of the current step and counts the
        // Done ones, then moves to the next step once all are Done. It returns false only when a
        // given condition is not a Done member of this step, and true when no path runs.
        if (!pathIsRun()) { return true; }

        if (m_conditionsPathCurrent.Count == 0)
        {
            pathEnd();
            return true;
        }

        // Trace for "a;b": pathBegin starts a. conditionDone("a") finds step 0 complete, moves to
        // step 1, and the recursive call starts b. conditionDone("b") then reaches this check on
        // the last step and ends the path.
        if ((m_conditionIndexCurrent == m_conditionsPathCurrent.Count -1) && pathStepIsEnd())
        {
            pathEnd();
            return true;
        }

        List<LGCondition> conditions = m_conditionsPathCurrent[m_conditionIndexCurrent];

        int conditionsDone = 0;

        bool any = (condition == null);

        foreach (LGCondition iCondition in conditions)
        {
            if (iCondition.m_status == LGConditionStatus.LGConditionStatusNone)
            {
                // Running copies receive the path's context, which doConditionRun sends as event
                // data.
                iCondition.m_context = m_pathCurrent.m_context;

                conditionRun(iCondition);
            }
            else if (iCondition.m_status == LGConditionStatus.LGConditionStatusDone)
            {
                if (condition != null)
                {
                    if (condition.m_name.Equals(iCondition.m_name)) { any = true; }
                }
                conditionsDone++;
            }
        }

        // The reported condition is not a Done member of this step, so nothing advances.
        if (!any)
        {
            return false;
        }

        // All parallel conditions of the step have finished. The index moves on, and the recursive
        // call starts the next step or ends the path.
        if (conditionsDone == conditions.Count)
        {
            m_conditionIndexCurrent++;

            return pathStepNext(null);
        }
        else
        {
            if (m_conditionsPathCurrent.Count == 0)
            {
                pathEnd();
            }
            else if ((m_conditionIndexCurrent == m_conditionsPathCurrent.Count -1) && pathStepIsEnd())
            {
                pathEnd();
            }
            return true;
        }
    }

    private void pathStepBack(LGCondition condition, long error)
    {
        // Aborts the running path and leaves the current state as it is. History records the
        // intended target, the failed state, the failed condition if any, the path and the error.
        // The end event name and context are read before clear() nulls them; events are then
        // cancelled and the end event is sent with the error code, so its handlers see an idle
        // machine and may begin another path.
        if (!pathIsRun()) { return; }

        m_historyStateFrom = m_stateCurrent.m_name;
        m_historyStateTo = m_pathCurrent.stateTo(m_stateCurrent).m_name;
        m_historyStateFailed = m_stateCurrent.m_name;
        m_historyConditionFailed = null;
        if (condition != null)
        {
            m_historyConditionFailed = condition.m_name;
        }
        m_historyConditionError = error;
        m_historyPathPrev = m_pathCurrent.m_name;
        m_historyPathFailed = m_pathCurrent.m_name;

        String eventEnd = null;
        if (m_pathCurrent.m_eventEnd != null)
        {
            eventEnd = m_pathCurrent.m_eventEnd;
        }
        Object context = m_pathCurrent.m_context;

        eventUnsignAll();
        eventUnscheduleAll();

        clear();

        if (eventEnd != null)
        {
            eventSend(eventEnd, context, error);
        }
    }
    private bool pathStepIsEnd()
    {
        // True when every condition of the current step is Done. An empty step counts as complete.
        List<LGCondition> conditions = m_conditionsPathCurrent[m_conditionIndexCurrent];
        int conditionsDone = 0;
        foreach (LGCondition iCondition in conditions)
        {
            if (iCondition.m_status == LGConditionStatus.LGConditionStatusDone)
            {
                conditionsDone++;
            }
        }
        return conditionsDone == conditions.Count;
    }

    private void pathEnd()
    {
        // Completes the running path: it moves the current state to the path's target, records a
        // clean transition, cancels events, clears the run state and sends the end event with
        // error 0. It reads the event and context before clearing, in the same order as
        // pathStepBack.
        if (!pathIsRun()) { return; }

        m_historyStateFrom = m_stateCurrent.m_name;

        LGState stateTo = m_pathCurrent.stateTo(m_stateCurrent);

        m_historyStateTo = stateTo.m_name;
        m_historyStatePrev = m_stateCurrent.m_name;
        m_historyStateFailed = null;
        m_historyConditionFailed = null;
        m_historyConditionError = 0;
        m_historyPathPrev = m_pathCurrent.m_name;
        m_historyPathFailed = null;

        m_stateCurrent = stateTo;

        String eventEnd = null;
        if (m_pathCurrent.m_eventEnd != null)
        {
            eventEnd = m_pathCurrent.m_eventEnd;
        }
        Object context = m_pathCurrent.m_context;

        eventUnsignAll();
        eventUnscheduleAll();

        clear();

        if (eventEnd != null)
        {
            eventSend(eventEnd, context, 0);
        }
    }

    private void pathTimeout(LGEvent data)
    {
        // Path timer handler: it removes itself by name, then aborts with errorStateMachineTimeout
        // and no failed condition. As a result historyPathIsTimeout is true while
        // historyConditionTimeout stays null.
        if (data.m_name != null)
        {
            eventUnsign(data.m_name, pathTimeout);
            eventUnschedule(data.m_name);
        }

        pathStepBack(null, LGError.errorStateMachineTimeout);
    }

    public String pathCurrent()
    {
        if (!pathIsRun()) { return null; }

        return m_pathCurrent.m_name;
    }

    public bool pathIsRun(String path)
    {
        if (!pathIsRun()) { return false; }

        if (pathInLibrary(path) == null) { return false; }

        return m_pathCurrent.m_name.Equals(path);
    }

    public bool pathIsRun()
    {
        if (m_stateDefault == null) { return false; }

        if (m_pathCurrent == null) { return false; }

        return true;
    }

    public String historyPathPrev()
    {
        if (m_stateDefault == null) { return null; }

        return m_historyPathPrev;
    }

    public bool  historyPathIsDone(String path)
    {
        if (m_stateDefault == null) { return false; }

        // True when the named path is the last one that finished or aborted, and it did not abort.
        if (pathInLibrary(path) == null) { return false; }

        if (path.Equals(m_historyPathFailed)) { return false; }

        if (path.Equals(m_historyPathPrev)) { return true; }

        return false;
    }

    public bool  historyPathIsDone()
    {
        // True when no path runs and the last path did not fail. This also holds before any path
        // has run.
        if (m_stateDefault == null) { return false; }

        if (m_pathCurrent != null) { return false; }

        if (m_historyPathFailed != null) { return false; }

        return true;
    }

    public bool  historyPathIsFailed()
    {
        if (m_stateDefault == null) { return false; }

        return m_historyPathFailed != null;
    }

    public String historyPathFailed()
    {
        if (m_stateDefault == null) { return null; }

        return m_historyPathFailed;
    }

    public bool  historyPathIsTimeout()
    {
        if (m_stateDefault == null) { return false; }

        if (m_historyPathFailed == null) { return false; }

        // Requires an aborted path whose error was a timeout, whether from a condition or from the
        // path itself.
        return m_historyConditionError == LGError.errorStateMachineTimeout;
    }

    public long historyPathError()
    {
        if (m_stateDefault == null) { return 0; }

        return m_historyConditionError;
    }

#endregion

#region ACTION
    private LGAction actionInLibrary(String action)
    {
        // Linear search by name; returns null when no action matches.
        foreach (LGAction it in m_actionsLibrary)
        {
            if (it.m_name.Equals(action)) { return it; }
        }
        return null;
    }

    // ACTION
    public bool actionNew(String action, String eventName)
    {
        // Registers a shared definition. m_actions, states and paths later hold references to this
        // same object.
        if (actionExist(action)) { return false; }

        LGAction iAction = new LGAction(action, eventName);

        m_actionsLibrary.Add(iAction);

        return true;
    }
    public bool actionNew(String action, String eventName, Object receiver, Action<LGEvent> method)
    {
        // Signs the receiver through LGEventManager directly to eventName. Unlike conditions, an
        // empty name is not replaced with a generated one.
        if (!actionNew(action, eventName)) { return false; }

        if (eventName != null)
        {
            LGEventManager.manager().eventSign(receiver, eventName, method);
        }

        return true;
    }
    public bool   actionExist(String action)
    {
        foreach (LGAction it in m_actionsLibrary)
        {
            if (it.m_name.Equals(action)) { return true; }
        }

        return false;
    }

    // "[QUANTITY][>LEFT][<RIGHT][+STEP][*PROBABILITY][%PROBABILITY_DISPERSION_RATIO_IN_PERCENT]"
    private bool actionsParse(String rules, LGAction action)
    {
        // A null rules string leaves the action's current settings as they are.
        if (rules == null) { return true; }

        // Slot 0 holds left ('>'), 1 right ('<'), 2 step ('+') and 3 probability ('*'). -1 marks
        // an unset bound or step, and probability defaults to 1.
        float[] dataFloat = new float[4] { -1, -1, -1, 1 };

        if (!rulesParse(rules, dataFloat)) { return false; }

        if (dataFloat[3] > 1) { return false; }

        // The float values are truncated to int, so a left bound of 2.7 becomes 2.
        action.m_left  = (int)dataFloat[0];
        action.m_right = (int)dataFloat[1];
        action.m_step  = (int)dataFloat[2];
        action.probability(dataFloat[3]);

        return true;
    }

    private bool finishPreviousItemOfRulesParse(String previousItemOfRules, int[] readStatus, float[] array, int indexOfPreviousForDispersion, ref int length)
    {
        // Closes the slot currently being read, if any. A normal slot stores its parsed value; the
        // dispersion slot 4 instead replaces the value it applies to with a random value around
        // it. Example ">10%0.2": the left bound 10 becomes a random value between 8 and 12. It
        // fails on a bad number, a ratio above 1, or a dispersion with nothing before it.
        int indexReadStatus = indexInArray(readStatus, 1); // The last reading item
        if (indexReadStatus != -1)
        {
            readStatus[indexReadStatus] = -1; // Finish the last reading item
            float readValueAsFloat;
            if (!float.TryParse(previousItemOfRules, out readValueAsFloat)) { return false; }
            if (indexReadStatus < 4)
            {
                array[indexReadStatus] = readValueAsFloat; // Not a dispersion
            }
            else
            {
                // If the dispersion
                if (indexOfPreviousForDispersion == -1) { return false; } // Abscence of the selected item
                readStatus[indexReadStatus] = 0; // Start new item
                if (readValueAsFloat > 1) { return false; } // Ratio 100% - this is the boundary after which the dispersion doesn't expanded because of the random value
                array[indexOfPreviousForDispersion] = UnityEngine.Random.Range(array[indexOfPreviousForDispersion]*(1-readValueAsFloat), array[indexOfPreviousForDispersion]*(1+readValueAsFloat));
            }
            length = 0;
        }

        return true;
    }

    // "[COUNT][>LEFT][<RIGHT][+STEP][*PROBABILITY][%PROBABILITY_DISPERSION_RATIO_IN_PERCENT]"
    private bool rulesParse(String rules, float[] array)
    {
        char[] rulesArray = rules.ToCharArray();

        int position          = 0;
        int length            = 0;
        int previousForDispersion = -1;

        // readStatus works as in conditionParse (0 not seen, 1 being read, -1 finished), with slot
        // 4 for '%'. Example ">2<5+1*0.5": each separator closes the previous slot, giving left 2,
        // right 5, step 1 and probability 0.5, with the last value closed after the loop.
        int[] readStatus   = new int[5];

        int indexPos;
        for (indexPos = 0; indexPos < rules.Length; indexPos++)
        {
            char itemChar = rulesArray[indexPos];

            int indexReadStatus = -1;
            if (itemChar == '>')
            {
                indexReadStatus = readStatus[0];
                if ((indexReadStatus == 1) || (indexReadStatus == -1)) { return false; }

                if (indexReadStatus == 0)
                {
                    if (!finishPreviousItemOfRulesParse(rules.Substring(position, length), readStatus, array, previousForDispersion, ref length)) { return false; }
                    readStatus[0] = 1; // Start new item
                    position = indexPos+1;
                }
            }
            else if (itemChar == '<')
            {
                indexReadStatus = readStatus[1];
                if ((indexReadStatus == 1) || (indexReadStatus == -1)) { return false; }

                if (indexReadStatus == 0)
                {
                    if (!finishPreviousItemOfRulesParse(rules.Substring(position, length), readStatus, array, previousForDispersion, ref length)) { return false; }
                    readStatus[1] = 1;
                    position = indexPos+1;
                }
            }
            else if (itemChar == '+')
            {
                indexReadStatus = readStatus[2];
                if ((indexReadStatus == 1) || (indexReadStatus == -1)) { return false; }

                // A step '+' needs a '>' or a '<' before it.
                if ((readStatus[0] == 0) && (readStatus[1] == 0)) { return false; }

                if (indexReadStatus == 0)
                {
                    if (!finishPreviousItemOfRulesParse(rules.Substring(position, length), readStatus, array, previousForDispersion, ref length)) { return false; }
                    readStatus[2] = 1;
                    position = indexPos+1;
                }
            }
            else if (itemChar == '*')
            {
                indexReadStatus = readStatus[3];
                if ((indexReadStatus == 1) || (indexReadStatus == -1)) { return false; }

                if (indexReadStatus == 0)
                {
                    if (!finishPreviousItemOfRulesParse(rules.Substring(position, length), readStatus, array, previousForDispersion, ref length)) { return false; }
                    readStatus[3] = 1;
                    position = indexPos+1;
                }
            }
            else if (itemChar == '%')
            {
                indexReadStatus = readStatus[4];
                if ((indexReadStatus == 1) || (indexReadStatus == -1)) { return false; }

                // '%' needs some earlier item to apply to.
                if ((readStatus[0] == 0) && (readStatus[1] == 0)
                    && (readStatus[2] == 0) && (readStatus[3] == 0)) { return false; }

                if (indexReadStatus == 0)
                {
                    // The value being read is parsed here and its slot is closed. Its index is
                    // remembered so that the ratio after '%' can scale it.
                    int indexReadItem = indexInArray(readStatus, 1);
                    if (indexReadItem == -1) { return false; } // Can't read
                    readStatus[indexReadItem] = -1; // Dispersion can't applyed to dispersion

                    previousForDispersion = indexReadItem; // The index of the previous item for which the dispersion calculated

                    if (!float.TryParse(rules.Substring(position, length), out array[indexReadItem])) { return false; }
                    length = 0;

                    readStatus[4] = 1;
                    position = indexPos+1;
                }
            }
            else if (((itemChar >= '0') && (itemChar <= '9'))
                || (itemChar == '.'))
            {
                // Digits and the decimal point make up the value; any other character is not
                // counted.
                length++;
            }
        }
        // Dispersion of the single value
        if (!finishPreviousItemOfRulesParse(rules.Substring(position, length), readStatus, array, previousForDispersion, ref length)) { return false; }

        return true;
    }

    public bool actionAdd(String action, String rules)
    {
        // Applies the rules to the shared library action and adds it to the machine-wide list.
        // Because the object is shared, these rules also change the same action wherever it is
        // attached to states or paths. Adding it twice puts two references in m_actions.
        LGAction iAction = actionInLibrary(action);
        if (iAction == null) { return false; }

        if (!actionsParse(rules, iAction)) { return false; }

        m_actions.Add(iAction);

        return true;
    }

    public bool   actionAddState(String action, String state, String rules)
    {
        LGAction iAction = actionInLibrary(action);
        if (iAction == null) { return false; }

        LGState iState = stateInLibrary(state);
        if (iState == null) { return false; }

        // Rules parsed here change the shared definition as well, not only the copy attached to
        // this state.
        if (!actionsParse(rules, iAction)) { return false; }

        return iState.actionAdd(iAction);
    }

    public bool   actionAddPath(String action, String path, String rules)
    {
        LGAction iAction = actionInLibrary(action);
        if (iAction == null) { return false; }

        LGPath iPath = pathInLibrary(path);
        if (iPath == null) { return false; }

        if (!actionsParse(rules, iAction)) { return false; }

        // Whether a repeated attach is accepted is left to LGPath.actionAdd.
        return iPath.actionAdd(iAction);
    }

    public bool actionDel(String action)
    {
        // Removes the action from the machine-wide list only. The definition and its state and
        // path attachments remain.
        if (!actionExist(action)) { return false; }

        LGAction iAction = null;
        foreach (LGAction item in m_actions)
        {
            if (item.m_name.Equals(action))
            {
                iAction = item;
            }
        }

        if (iAction == null) { return false; }

        return m_actions.Remove(iAction);
    }
    public bool actionDelState(String action, String state)
    {
        if (!actionExist(action)) { return false; }

        LGState iState = stateInLibrary(state);
        if (iState == null) { return false; }

        LGAction iAction = iState.action(action);

        if (iAction == null) { return false; }

        return iState.m_actions.Remove(iAction);
    }
    public bool actionDelPath(String action, String path)
    {
        if (!actionExist(action)) { return false; }

        LGPath iPath = pathInLibrary(path);
        if (iPath == null) { return false; }

        LGAction iAction = iPath.action(action);

        if (iAction == null) { return false; }

        return iPath.m_actions.Remove(iAction);
    }
    // ACTION

    public bool   actionRequest(String action)
    {
        // Counts one request of a machine-wide action and works only while a path runs. When
        // LGAction.isExecutionRequired agrees, it sends the action's event with no context and
        // error 0.
        if (!pathIsRun()) { return false; }

        if (!actionExist(action)) { return false; }

        LGAction iAction = null;
        foreach (LGAction item in m_actions)
        {
            if (item.m_name.Equals(action))
            {
                iAction = item;
            }
        }

        if (iAction == null) { return false; }

        iAction.m_count++;

        if (iAction.isExecutionRequired())
        {
            eventSend(iAction.m_event, null, 0);
        }

        return true;
    }

    public bool   actionRequestState(String action)
    {
        // Same, for the action attached to the current state.
        if (!pathIsRun()) { return false; }

        if (!actionExist(action)) { return false; }

        if (m_stateCurrent == null) { return false; }

        LGAction iAction = m_stateCurrent.action(action);

        if (iAction == null) { return false; }

        iAction.m_count++;

        if (iAction.isExecutionRequired())
        {
            eventSend(iAction.m_event, null, 0);
        }

        return true;
    }

    public bool   actionRequestPath(String action)
    {
        // Same, for the action attached to the running path.
        if (!pathIsRun()) { return false; }

        if (!actionExist(action)) { return false; }

        LGAction iAction = m_pathCurrent.action(action);

        if (iAction == null) { return false; }

        iAction.m_count++;

        if (iAction.isExecutionRequired())
        {
            eventSend(iAction.m_event, null, 0);
        }

        return true;
    }

    public bool   actionIsDone(String action)
    {
        // isDone is consulted only while a path runs; otherwise the result is false.
        if (!pathIsRun()) { return false; }

        if (!actionExist(action)) { return false; }

        LGAction iAction = null;
        foreach (LGAction item in m_actions)
        {
            if (item.m_name.Equals(action))
            {
                iAction = item;
            }
        }

        if (iAction == null) { return false; }

        return iAction.isDone();
    }

    public bool   actionIsDoneState(String action)
    {
        if (!pathIsRun()) { return false; }

        if (!actionExist(action)) { return false; }

        if (m_stateCurrent == null) { return false; }

        LGAction iAction = m_stateCurrent.action(action);

        if (iAction == null) { return false; }

        return iAction.isDone();
    }

    public bool   actionIsDonePath(String action)
    {
        if (!pathIsRun()) { return false; }

        if (!actionExist(action)) { return false; }

        LGAction iAction = m_pathCurrent.action(action);

        if (iAction == null) { return false; }

        return iAction.isDone();
    }

    public bool actionReset(String action)
    {
        // Resets the counters of the machine-wide action through LGAction.reset, and only while a
        // path runs.
        if (!pathIsRun()) { return false; }

        if (!actionExist(action)) { return false; }

        LGAction iAction = null;
        foreach (LGAction item in m_actions)
        {
            if (item.m_name.Equals(action))
            {
                iAction = item;
            }
        }

        if (iAction == null) { return false; }

        return iAction.reset();
    }

    public bool   actionResetState(String action)
    {
        if (!pathIsRun()) { return false; }

        if (!actionExist(action)) { return false; }

        if (m_stateCurrent == null) { return false; }

        LGAction iAction = m_stateCurrent.action(action);

        if (iAction == null) { return false; }

        return iAction.reset();
    }

    public bool   actionResetPath(String action)
    {
        if (!pathIsRun()) { return false; }

        if (!actionExist(action)) { return false; }

        LGAction iAction = m_pathCurrent.action(action);

        if (iAction == null) { return false; }

        return iAction.reset();
    }

#endregion

// State CURRENT

    // Метод отладки
    public bool current(String state, String path, String conditions)
    {
        // Places the machine partway through a path without running its earlier steps. state must
        // be a state the path leads from, and it becomes current. conditions is a comma-separated
        // list of names that must all sit in one step of the path. No begin event is sent and the
        // Work conditions send no events.
        if (m_stateDefault == null) { return false; }

        LGState iState = stateInLibrary(state);

        if (iState == null) { return false; }

        LGPath iPath = pathInLibrary(path);

        if (iPath == null) { return false; }

        if (iPath.stateTo(iState) == null) { return false; }

        bool hasConditions = !string.IsNullOrEmpty(conditions);
        int index = -1;
        string[] condition = null;
        if (hasConditions)
        {
            condition = conditions.Split(',');
            foreach (string item in condition)
            {
                if (!conditionExist(item)) { return false; }

                if (!iPath.conditionExist(item)) { return false; }
            }

            string first = condition[0];

            List<LGCondition> conditionRef = null;
            // The loop stops after the step that contains the first listed name, so conditionRef
            // ends up holding that step.
            for (int iPathConditions = 0; (iPathConditions < iPath.m_conditionsLibrary.Count) && (index == -1); iPathConditions++)
            {
                conditionRef = iPath.m_conditionsLibrary[iPathConditions];

                foreach (LGCondition item in conditionRef)
                {
                    if (item.m_name.Equals(first))
                    {
                        index = iPathConditions;
                        break;
                    }
                }
            }

            if (conditionRef == null) { return false; }

            foreach (string item in condition)
            {
                bool had = false;
                foreach (LGCondition iPathCondition in conditionRef)
                {
                    if (iPathCondition.m_name.Equals(item))
                    {
                        had = true;
                        break;
                    }
                }
                if (!had)
                {
                    return false;
                }
            }
        }

        m_pathCurrent = iPath;

        conditionsPathCurrentDeepCopy();

        m_conditionIndexCurrent = 0;

        if (hasConditions)
        {
            while (m_conditionIndexCurrent < index)
            {
                foreach (LGCondition item in m_conditionsPathCurrent[m_conditionIndexCurrent])
                {
                    item.m_status = LGConditionStatus.LGConditionStatusDone;
                }
                m_conditionIndexCurrent++;
            }

            // Example for path "a;b,c,d" with conditions "b,c": step 0 is marked Done and the
            // index becomes 1; b and c are set to Work and d to Done. pathStepNext then finds
            // nothing to start, and the path waits for conditionDone on b and c.
            foreach (LGCondition item in m_conditionsPathCurrent[m_conditionIndexCurrent])
            {
                item.m_status = LGConditionStatus.LGConditionStatusDone;

                foreach (string conditionAsString in condition)
                {
                    if (item.m_name.Equals(conditionAsString))
                    {
                        item.m_status = LGConditionStatus.LGConditionStatusWork;
                        break;
                    }
                }
            }
        }

        // History records a clean move to the given state, with the previous current state as its
        // source.
        m_historyStateFrom   = m_stateCurrent.m_name;
        m_historyStateTo     = iState.m_name;
        m_historyStatePrev   = m_stateCurrent.m_name;
        m_historyStateFailed = null;
        m_historyConditionFailed = null;
        m_historyConditionError = 0;
        m_historyPathPrev = null;
        m_historyPathFailed = null;

        m_stateCurrent = iState;

        // The path timer is armed as in pathBegin, using the same event name format.
        if (iPath.m_timeOut >= 0)
        {
            String pathTimeoutEvent = string.Format("{0}_{1}_{2}_path_timeout", m_name, g_stateMachineId, iPath.m_name);
            eventSign(pathTimeoutEvent, pathTimeout);
            eventSchedule(pathTimeoutEvent, 1, iPath.m_timeOut, iPath.m_timeOut, iPath);
        }

        // Without conditions every copy is fresh, so this starts the first step as pathBegin does,
        // but without setting the path context.
        return pathStepNext(null);
    }
}
}
