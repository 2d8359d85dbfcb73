/*
 * Models a quest as four name-keyed collections (steps, stages, paths and moves) that can be
 * written to and read from an LGData tree, and compiles them into an LGStateMachine2. In the
 * machine, stages become states, steps become conditions, paths are built from their step lists,
 * and moves add path links from one name to another. onCreate runs a fixed sequence: base
 * creation, load, machine build, begin, stageBegin, then stepBegin. The stage and step begin and
 * end methods check the machine's current state, history and condition against the objects' own
 * begin, end and work flags before changing them. They then log and send the matching event.
 * Virtual factories let subclasses supply derived step, stage, path and move types.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common.Events;

namespace SELSALIO.Common.Quest
{
    public class LGQuest : LGQuestObject
    {
        public const string eventStageBegin = "/event/quest/stage/begin";
        public const string eventStageEnd = "/event/quest/stage/end";
        public const string eventStepBegin = "/event/quest/step/begin";
        public const string eventStepEnd = "/event/quest/step/end";

	    /// <summary>
	    /// Created empty by the constructor, then cleared and refilled from the four collections by
	    /// machineCreate; destroyed in onDestroy.
	    /// </summary>
	    protected LGStateMachine2 m_machine;
	    protected LGQuestSteps m_steps;
	    protected LGQuestStages m_stages;
	    protected LGQuestPathes m_pathes;
	    protected LGQuestMoves m_moves;

        /// <summary>
        /// Only creates empty collections and a machine named after the quest; the collections are
        /// filled by fromData, and the machine by machineCreate.
        /// </summary>
        public LGQuest(string name)     
        {
	        m_name = name;

	        m_machine = new LGStateMachine2(name);
	        m_steps = new LGQuestSteps();
	        m_stages = new LGQuestStages();
	        m_pathes = new LGQuestPathes();
	        m_moves = new LGQuestMoves();
        }
    
        public LGQuestStep step(string name)
        {
	        return m_steps.find(name);
        }
        public int stepCount()
        {
	        return m_steps.count();
        }
        public LGQuestStep step(int i)
        {
	        return m_steps.get(i);
        }
    
        /// <summary>
        /// The name and LGData overloads both create through this virtual method, so an override
        /// changes the type produced by all three; the stage, path and move factories below follow
        /// the same pattern.
        /// </summary>
        public virtual LGQuestStep stepNew()
        {
	        return new LGQuestStep();
        }
        public LGQuestStep stepNew(string name)
        {
	        LGQuestStep step = stepNew();
	        step.name(name);
	        return step;
        }
        /// <summary>
        /// The name read from the data here becomes the collection key in fromData.
        /// </summary>
        public LGQuestStep stepNew(LGData step)
        {
	        LGQuestStep obj = stepNew(); 
	        obj.fromData(step);
	        return obj;
        }
    
        public LGQuestStage stage(string name)
        {
	        return m_stages.find(name);
        }
        public int stageCount()
        {
	        return m_stages.count();
        }
        public LGQuestStage stage(int i)
        {
	        return m_stages.get(i);
        }
    
        public virtual LGQuestStage stageNew()
        {
	        return new LGQuestStage();
        }
        public LGQuestStage stageNew(string name)
        {
	        LGQuestStage stage = stageNew();
	        stage.name(name);
	        return stage;
        }
        public LGQuestStage stageNew(LGData stage)
        {
	        LGQuestStage obj = stageNew(); 
	        obj.fromData(stage);
	        return obj;
        }
    
        public LGQuestPath path(string name)
        {
	        return m_pathes.find(name);
        }
        public int pathCount()
        {
	        return m_pathes.count();
        }
        public LGQuestPath path(int i)
        {
	        return m_pathes.get(i);
        }

        public virtual LGQuestPath pathNew()
        {
	        return new LGQuestPath();
        }
        public LGQuestPath pathNew(string name)
        {
	        LGQuestPath path = pathNew();
	        path.name(name);
	        return path;
        }
        public LGQuestPath pathNew(LGData path)
        {
	        LGQuestPath obj = pathNew(); 
	        obj.fromData(path);
	        return obj;
        }
    
        public LGQuestMove move(string name)
        {
	        return m_moves.find(name);
        }
        public int moveCount()
        {
	        return m_moves.count();
        }
        public LGQuestMove move(int i)
        {
	        return m_moves.get(i);
        }

        public virtual LGQuestMove moveNew()
        {
	        return new LGQuestMove();
        }
        public LGQuestMove moveNew(string name)
        {
	        LGQuestMove move = moveNew();
	        move.name(name);
	        return move;
        }
        public LGQuestMove moveNew(LGData move)
        {
	        LGQuestMove obj = moveNew(); 
	        obj.fromData(move);
	        return obj;
        }
    
        public LGQuestSteps steps()
        {
	        return m_steps;
        }
        public LGQuestStages stages()
        {
	        return m_stages;
        }
        public LGQuestPathes pathes()
        {
	        return m_pathes;
        }
        public LGQuestMoves moves()
        {
	        return m_moves;
        }
    
        /// <summary>
        /// Returns null if the base produces no node. Otherwise it renames the node "quest" and
        /// adds four children, each filled in collection index order. fromData looks up the node
        /// name and the same child names, so they must stay in step.
        /// </summary>
        public override LGData toData()
        {
	        LGData quest = base.toData();

	        if(quest == null)
	        {
		        return null;
	        }

	        quest.nameSet("quest");
	        LGData steps = quest.nodeAdd("machine.steps");
	        LGData stages = quest.nodeAdd("machine.stages");
	        LGData pathes = quest.nodeAdd("machine.pathes");
	        LGData moves = quest.nodeAdd("machine.moves");

	        for(int i = 0; i < m_steps.count(); i++)
	        {
		        steps.nodeAdd(m_steps.get(i).toData());
	        }

	        for(int i = 0; i < m_stages.count(); i++)
	        {
		        stages.nodeAdd(m_stages.get(i).toData());
	        }

	        for(int i = 0; i < m_pathes.count(); i++)
	        {
		        pathes.nodeAdd(m_pathes.get(i).toData());
	        }

	        for(int i = 0; i < m_moves.count(); i++)
	        {
		        moves.nodeAdd(m_moves.get(i).toData());
	        }
    
	        return quest;
        }
        /// <summary>
        /// Rejects a null node, a node not named "quest", a failed base read, or any of the four
        /// children missing. Items are then added keyed by name, and the first failed add stops the
        /// read. Nothing is removed on failure, so items read before that point stay in the
        /// collections.
        /// </summary>
        public override bool fromData(LGData quest)
        {
	        if(quest == null)
	        {
		        return false;
	        }

            if (!quest.isName("quest"))
	        {
		        return false;
	        }

	        if(!base.fromData(quest))
	        {
		        return false;
	        }

	        LGData steps = quest.node("machine.steps");

	        if(steps == null)
	        {
		        return false;
	        }

	        LGData stages = quest.node("machine.stages");

	        if(stages == null)
	        {
		        return false;
	        }

	        LGData pathes = quest.node("machine.pathes");

	        if(pathes == null)
	        {
		        return false;
	        }

	        LGData moves = quest.node("machine.moves");

	        if(moves == null)
	        {
		        return false;
	        }
    
	        // Creating through stepNew, not new LGQuestStep, keeps subclass step types when
	        // loading.
	        for(int i = 0; i < steps.nodeCount(); i++)
	        {
		        LGQuestStep step = stepNew(steps.node(i));
		        if(step == null)
		        {
			        return false;
		        }

		        if(!m_steps.add(step.name(), step))
		        {
			        return false;
		        }
	        }
	        
	        for(int i = 0; i < stages.nodeCount(); i++)
	        {
		        LGQuestStage stage = stageNew(stages.node(i));
		        if(stage == null)
		        {
			        return false;
		        }

		        if(!m_stages.add(stage.name(), stage))
		        {
			        return false;
		        }
	        }

	        for(int i = 0; i < pathes.nodeCount(); i++)
	        {
		        LGQuestPath path = pathNew(pathes.node(i));
		        if(path == null)
		        {
			        return false;
		        }

		        if(!m_pathes.add(path.name(), path))
		        {
			        return false;
		        }
	        }

	        for(int i = 0; i < moves.nodeCount(); i++)
	        {
		        LGQuestMove move = moveNew(moves.node(i));
		        if(move == null)
		        {
			        return false;
		        }

		        if(!m_moves.add(move.name(), move))
		        {
			        return false;
		        }
	        }

	        return true;
        }
    
        /// <summary>
        /// Reuses and clears the existing machine or builds a new one, with "none" as its default
        /// state. Stages, steps, paths and moves are then registered in that order. Any rejected
        /// registration returns false, leaving the machine partly built.
        /// </summary>
        protected virtual bool machineCreate()
        {
	        if(m_machine != null)
	        {
		        m_machine.clear();
	        }
	        else
	        {
		        m_machine = new LGStateMachine2(m_name);
	        }

	        m_machine.stateDefault("none");

	        string stage_current = null;

	        for(int i = 0; i < stageCount(); i++)
	        {
		        if(!m_machine.stateNew(stage(i).name()))
		        {
			        return false;
		        }

		        if(!m_machine.stateContext(stage(i).name(), stage(i)))
		        {
			        return false;
		        }

		        // At most one stage may be running: if two stages report isRun, the second one
		        // found makes the build fail. The step, path and move loops apply the same
		        // one-running rule, and their *_current values serve only this check.
		        if(stage(i).isRun())
		        {
			        if(stage_current != null)
			        {
				        return false;
			        }

			        stage_current = stage(i).name();
		        }
	        }

	        string step_current = null;

	        for(int i = 0; i < stepCount(); i++)
	        {
		        if(!m_machine.conditionNew(step(i).name()))
		        {
			        return false;
		        }

		        if(!m_machine.conditionContext(step(i).name(), step(i)))
		        {
			        return false;
		        }

		        if(step(i).isRun())
		        {
			        if(step_current != null)
			        {
				        return false;
			        }

			        step_current = step(i).name();
		        }
	        }

	        string path_current = null;

	        for(int i = 0; i < pathCount(); i++)
	        {
		        if(!m_machine.pathNew(path(i).name(), path(i).steps()))
		        {
			        return false;
		        }

		        if(!m_machine.pathContext(path(i).name(), path(i)))
		        {
			        return false;
		        }

		        if(path(i).isRun())
		        {
			        if(path_current != null)
			        {
				        return false;
			        }

			        path_current = path(i).name();
		        }
	        }

	        string move_current = null;

	        // Each move adds its from and to names to the path it names, so that path must already
	        // exist from the loop above.
	        for(int i = 0; i < moveCount(); i++)
	        {
		        if(!m_machine.pathAdd(move(i).path(), move(i).from(), move(i).to()))
		        {
			        return false;
		        }

		        if(move(i).isRun())
		        {
			        if(move_current != null)
			        {
				        return false;
			        }

			        move_current = move(i).name();
		        }
	        }

	        return true;
        }
        /// <summary>
        /// Each stage must succeed or creation stops. load comes before machineCreate so that data
        /// filled in by onLoad is compiled. machineCreate must come before begin, because tryBegin
        /// and onBegin read m_machine. stageBegin and stepBegin then rely on the state that onBegin
        /// leaves.
        /// </summary>
        protected override bool onCreate()
        {
            if (!base.onCreate())
            {
                return false;
            }
            
            if(!load())
            {
                return false;
            }

            if(!machineCreate())
            {
	            return false;
            }

            if (!begin(LGCommon.now()))
            {
                return false;
            }

            if(!stageBegin())
            {
	            return false;
            }

            if(!stepBegin())
            {
	            return false;
            }

	        return true;
        }
        /// <summary>
        /// Clears and drops every collection and destroys the machine before the base teardown;
        /// afterwards, accessors such as steps() return null.
        /// </summary>
        protected override void onDestroy()
        {
            if(m_steps != null)
            {
                m_steps.clear();
                m_steps = null;
            }
            
            if(m_stages != null)
            {
                m_stages.clear();
                m_stages = null;
            }

            if(m_pathes != null)
            {
                m_pathes.clear();
                m_pathes = null;
            }

            if(m_moves != null)
            {
                m_moves.clear();
                m_moves = null;
            }

	        if(m_machine != null)
	        {
		        m_machine.destroy();
		        m_machine = null;
	        }
        
	        base.onDestroy();
        }

	    /// <summary>
	    /// load and save only wrap the virtual onLoad and onSave hooks, which return true in this
	    /// class.
	    /// </summary>
	    public bool load()
	    {
            if (!onLoad())
            {
                return false;
            }

	        return true;
	    }
	    public virtual bool onLoad()
	    {
            return true;
	    }
    
	    public bool save()
	    {
            if (!onSave())
            {
                return false;
            }

	        return true;
	    }
	    public virtual bool onSave()
	    {
	        return true;
	    }

	    protected void onWake(LGEvent e)
	    {
		    logMsg("QUEST: wake event receved");
	    }
	    /// <summary>
	    /// Saving happens here, in the handler for sleep events; the separate parameterless onSleep
	    /// hook below does not save.
	    /// </summary>
	    protected void onSleep(LGEvent e)
	    {
	        logMsg("QUEST: sleep event receved");
	        save();
	    }

	    /// <summary>
	    /// Allows beginning only while the machine is still in its default state ("none" after
	    /// machineCreate) and a stage exists at index 0.
	    /// </summary>
	    public override bool tryBegin()
	    {
		    if(!base.tryBegin())
		    {
			    return false;
		    }

		    if(!m_machine.stateIsCurrent(m_machine.stateDefault()))
		    {
			    return false;
		    }

		    if(stage(0) == null)
		    {
			    return false;
		    }

		    return true;
	    }	

        /// <summary>
        /// Handles stage 0 as a pass-through entry. The method begins stage 0 if needed, makes it
        /// the current state, and starts that state's first path. If a condition is current, it
        /// completes that step at once (begin, end, work, done). It then ends stage 0 and requires
        /// that no path is still current. stageBegin, which follows in onCreate, needs the
        /// machine's previous state to name an ended stage.
        /// </summary>
        protected override bool onBegin(long time)
        {
		    // first begin
		    if(!m_machine.stateIsCurrent(m_machine.stateDefault()))
		    {
			    return false;
		    }

		    LGQuestStage obj = null;

		    obj = stage(0);
		    if(obj == null)
		    {
			    return false;
		    }

		    // The isBegin and isEnd checks skip calls already made, so an object that has already
		    // begun or ended is not repeated.
		    if((!obj.isBegin()) && (!obj.begin(time)))
		    {
			    return false;
		    }

		    if((!m_machine.stateIsCurrent(obj.name())) && !m_machine.stateCurrent(obj.name()))
		    {
			    return false;
		    }

		    // Only the first path listed for the current state is started; a state with no paths
		    // makes begin fail.
		    string[] pathes = m_machine.statePaths(m_machine.stateCurrent());
		    if(pathes == null)
		    {
			    return false;
		    }

		    if(pathes.Length < 1)
		    {
			    return false;
	        }

            if (!m_machine.pathBegin(pathes[0]))
            {
	            return false;
		    }
        
		    string conditions = m_machine.conditionCurrent();

		    if(conditions != null)
		    {
			    LGQuestStep obj_step = step(conditions);
			    if(obj_step == null)
			    {
				    return false;
			    }

			    if((!obj_step.isBegin()) && (!obj_step.begin(time)))
			    {
				    return false;
			    }
			    if((!obj_step.isEnd()) && (!obj_step.end(time)))
			    {
				    return false;
			    }

			    if(!m_machine.conditionWork(obj_step.name()))
			    {
				    return false;
			    }

			    if(!m_machine.conditionDone(obj_step.name()))
			    {
				    return false;
			    }
		    }

		    // The stage ends with the passed time, which is also used for the step above.
		    if((!obj.isEnd()) && (!obj.end(time)))
		    {
			    return false;
		    }

		    if(m_machine.pathCurrent() != null)
		    {
			    return false;
		    }

		    return true;
	    }
        /// <summary>
        /// Ending is allowed only when three things hold: the previous history state names an ended
        /// stage, the current state is the second-to-last stage by index, and no path is current.
        /// For example, with four stages, index 2 must be the current state.
        /// </summary>
        public override bool tryEnd()
        {
            if (!base.tryEnd())
            {
                return false;
            }

            string stage_id = m_machine.historyStatePrev();
            if (stage_id == null)
            {
                return false;
            }

            LGQuestStage stage = this.stage(stage_id);
            if (!stage.isEnd())
            {
                return false;
            }

            // The index is computed from stageCount(), so this depends on stage order in the
            // collection, not on names.
            stage = this.stage(stageCount() - 2);
            if(stage == null)
            {
	            return false;
            }

            if(!m_machine.stateIsCurrent(stage.name()))
            {
	            return false;
            }

            if(m_machine.pathCurrent() != null)
            {
	            return false;
            }

            return true;
        }
        /// <summary>
        /// Repeats the checks in tryEnd, then runs the second-to-last stage the way onBegin runs
        /// stage 0. It begins the stage, starts its first path, completes the current step at once,
        /// ends the stage, and requires that no path is left current.
        /// </summary>
        protected override bool onEnd(long time)
        { 
            string stage_id = m_machine.historyStatePrev();
            if(stage_id == null)
            {
                return false;
            }

            LGQuestStage stage = this.stage(stage_id);
            if(!stage.isEnd())
            {
                return false;
            }

            stage = this.stage(stageCount() - 2);
		    if(stage == null)
		    {
			    return false;
		    }

		    if(!m_machine.stateIsCurrent(stage.name()))
		    {
			    return false;
		    }

		    if(m_machine.pathCurrent() != null)
		    {
			    return false;
		    }

		    string[] pathes = m_machine.statePaths(m_machine.stateCurrent());
		    if(pathes == null)
		    {
			    return false;
		    }

		    if(pathes.Length < 1)
		    {
			    return false;
		    }

		    if((!stage.isBegin()) && (!stage.begin(LGCommon.now())))
		    {
			    return false;
		    }
            if (!m_machine.pathBegin(pathes[0]))
            {
	            return false;
            }
        
		    string conditions = m_machine.conditionCurrent();
		    if(conditions != null)
		    {
			    LGQuestStep obj_step = step(conditions);
			    if(obj_step == null)
			    {
				    return false;
			    }

			    if((!obj_step.isBegin()) && (!obj_step.begin(time)))
			    {
				    return false;
			    }

			    if((!obj_step.isEnd()) && (!obj_step.end(time)))
			    {
				    return false;
			    }
			    if(!m_machine.conditionWork(obj_step.name()))
			    {
				    return false;
			    }
			    if(!m_machine.conditionDone(obj_step.name()))
			    {
				    return false;
			    }
		    }
		    if((!stage.isEnd()) && (!stage.end(time)))
		    {
			    return false;
		    }

		    if(m_machine.pathCurrent() != null)
		    {
			    return false;
		    }

            return true;   
        }

	    /// <summary>
	    /// Returns a name only while the quest is working and the machine's current state names a
	    /// stage whose isWork is true; otherwise it returns null.
	    /// </summary>
	    public string stageCurrent()
	    {
		    if(!isWork())
		    {
			    return null;
			}
		
		    string state = m_machine.stateCurrent();
		    if(state == null)
		    {
			    return null;
		    }

		    LGQuestStage stage = this.stage(state);
		    if(!stage.isWork())
		    {
			    return null;
		    }

		    return stage.name();
	    }
	    public bool stageIsWork()
	    {
		    return stageCurrent() != null;
	    }

	    /// <summary>
	    /// Runs only when no path is running and the stage named by the previous history state has
	    /// ended. The stage of the current state must have at least one path; if it has not begun,
	    /// it goes through tryBegin and then begin. Its first path is always started.
	    /// eventStageBegin is then sent with the stage as payload, even when the stage had already
	    /// begun.
	    /// </summary>
	    public bool stageBegin()
	    {
		    if(!isWork())
		    {
			    return false;
		    }
		
		    if(m_machine.pathIsRun())
		    {
			    return false;
		    }

		    // The previous state in the history must be a stage that has ended; this is what
		    // onBegin and stageEnd leave behind.
		    string stage_id_former = m_machine.historyStatePrev();
		    if(stage_id_former == null)
		    {
			    return false;
		    }

		    LGQuestStage stage = this.stage(stage_id_former);
		    if(!stage.isEnd())
		    {
			    return false;
		    }

		    string stage_id_next = m_machine.stateCurrent();
		    string[] pathes = m_machine.statePaths(stage_id_next);
		    if(pathes == null)
		    {
			    return false;
		    }

		    if(pathes.Length < 1)
		    {
			    return false;
		    }

		    stage = this.stage(stage_id_next);

		    if(!stage.isBegin())
		    {
			    if(!stage.tryBegin())
			    {
				    return false;
			    }

			    if(!stage.begin(LGCommon.now()))
			    {
				    return false;
			    }
		    }
        
		    if(!m_machine.pathBegin(pathes[0]))
		    {
			    return false;
		    }

		    logMsg("QUEST: stage begin " + stage.name() + " ok", "blue");

            eventSend(eventStageBegin, stage);
	        
		    return true;
	    }
	    /// <summary>
	    /// Works on the stage named by the previous history state, not on the current state, and
	    /// only when no path is running. That stage must still report isWork; it is ended with
	    /// tryEnd and end unless it has already ended, and eventStageEnd is sent.
	    /// </summary>
	    public bool stageEnd()
	    {
		    if(!isWork())
		    {
			    return false;
		    }
		
		    if(m_machine.pathIsRun())
		    {
			    return false;
		    }

		    var stage_id = m_machine.historyStatePrev();
		    if(stage_id == null)
		    {
			    return false;
		    }

		    LGQuestStage stage = this.stage(stage_id);

		    if(!stage.isWork())
		    {
			    return false;
		    }

		    if(!stage.isEnd())
		    {
			    if(!stage.tryEnd())
			    {
				    return false;
			    }

			    if(!stage.end(LGCommon.now()))
			    {
				    return false;
			    }
		    }

		    logMsg("QUEST: stage end " + stage.name() + " ok", "blue");
            
            eventSend(eventStageEnd, stage);

		    return true;
	    }

        /// <summary>
        /// Returns null unless a working step is current; an empty path name from the machine is
        /// treated the same as null.
        /// </summary>
        public string pathCurrent()
        {
            if (!isWork())
            {
                return null;
            }
          
            if(stepCurrent() == null)
            {
                return null;
            }

            string path_id = m_machine.pathCurrent();
            if (path_id == null)
            {
                return null;
            }

            if (path_id.Length < 1)
            {
                return null;
            }

            return path_id;
        }
        /// <summary>
        /// Goes through the quest, the current state's stage, the machine's current condition and
        /// the matching step; any that is missing or not working gives null.
        /// </summary>
        public string stepCurrent()
        {
	        if(!isWork())
	        {
		        return null;
		    }
		
		    string stage_id = m_machine.stateCurrent();

		    if(stage_id == null)
		    {
			    return null;
		    }
		
		    if(!stage(stage_id).isWork())
		    {
			    return null;
		    }

		    string step_id = m_machine.conditionCurrent();
		
		    if(step_id == null)
		    {
			    return null;
		    }

		    LGQuestStep step = this.step(step_id);
		
		    if(step == null)
		    {
			    return null;
		    }

		    if(!step.isWork())
		    {
			    return null;
		    }

		    return step.name();
		}
	    public bool stepIsWork()
	    {
		    return stepCurrent() != null;;
	    }

	    /// <summary>
	    /// Needs a running path, a working current stage, and a current condition that the machine
	    /// reports as run. The condition is marked working if it is not already. A step that has
	    /// already ended returns false; one not yet begun goes through tryBegin and begin.
	    /// eventStepBegin is sent even when the step had already begun.
	    /// </summary>
	    public bool stepBegin()
	    {
		    if(!isWork())
		    {
			    return false;
		    }

		    if(!m_machine.pathIsRun())
		    {
			    return false;
		    }

		    string stage_id = m_machine.stateCurrent();
		    if(stage_id == null)
		    {
			    return false;
		    }

		    if(!stage(stage_id).isWork())
		    {
			    return false;
		    }

		    string step_id = m_machine.conditionCurrent();
		    if(step_id == null)
		    {
			    return false;
		    }

		    LGQuestStep step = this.step(step_id);

		    // The step is looked up by the condition's name, so every condition name must match a
		    // step in m_steps.
		    if(!m_machine.conditionIsRun(step.name()))
		    {
			    return false;
		    }

		    if((!m_machine.conditionIsWork(step_id)) && !m_machine.conditionWork(step_id))
		    {
			    return false;
		    }

		    if(step.isEnd())
		    {
			    return false;
		    }

		    if(!step.isBegin())
		    {
			    if(!step.tryBegin())
			    {
				    return false;
			    }

			    if(!step.begin(LGCommon.now()))
			    {
					return false;
			    }
		    }

		    logMsg("QUEST: step begin " + step.name() + " ok", "blue");

            eventSend(eventStepBegin, step);

		    return true;
	    }
	    /// <summary>
	    /// Needs the current condition to be working and its step to have begun. Once the step has
	    /// ended, conditionDone reports it to the machine, and only then is eventStepEnd sent.
	    /// </summary>
	    public bool stepEnd()
	    {
		    if(!isWork())
		    {
			    return false;
		    }

		    if(!m_machine.pathIsRun())
		    {
			    return false;
		    }

		    string stage_id = m_machine.stateCurrent();
		    if(stage_id == null)
		    {
			    return false;
		    }

		    if(!stage(stage_id).isWork())
		    {
			    return false;
		    }
		
		    string step_id = m_machine.conditionCurrent();
		    if(step_id == null)
		    {
			    return false;
		    }

		    LGQuestStep step = this.step(step_id);

		    if(!m_machine.conditionIsWork(step.name()))
		    {
			    return false;
		    }

		    if(!step.isBegin())
		    {
			    return false;
		    }

		    if(!step.isEnd())
		    {
			    if(!step.tryEnd())
			    {
				    return false;
			    }

				if(!step.end(LGCommon.now()))
			    {
				    return false;
			    }
		    }

		    // Even a step that has already ended reaches this point, so the machine is told the
		    // condition is done in either case.
		    if(!m_machine.conditionDone(step.name()))
		    {
			    return false;
		    }

		    logMsg("QUEST: step end " + step.name() + " ok", "blue");

            eventSend(eventStepEnd, step);

		    return true;
	    }
		
	    /// <summary>
	    /// Hands the three names straight to the machine and returns its result; the stage, path
	    /// and step objects are not changed.
	    /// </summary>
	    public bool progress(string stage, string path, string step)
	    {
            if (!m_machine.current(stage, path, step))
            {
                return false;
            }

		    return true;
	    }

	    /// <summary>
	    /// sleep and wake call the parameterless virtual hooks, which are separate from the LGEvent
	    /// handlers above and do nothing in this class.
	    /// </summary>
	    public void sleep()
	    {
		    onSleep();
	    }
	    protected virtual void onSleep()
	    {
	    }
	
	    public void wake()
	    {
		    onWake();
	    }
	    protected virtual void onWake()
	    {
	    }
    }
}
