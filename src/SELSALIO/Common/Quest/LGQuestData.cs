/*
 * Models quest progress as objects that are begun and ended at given times and serialised to and
 * from LGData nodes. LGQuestObject holds the shared lifecycle: begin and end run a tryBegin or
 * tryEnd check and an onBegin or onEnd hook before storing the time, and each record also keeps
 * named LGQuestContext entries. Step, stage, path and move objects rename the node and add their
 * own string attributes, and each has an LGQuestDatas collection keyed by string in unique mode.
 * LGQuestDatas keeps its values both grouped by key and in one insertion-ordered list, and its
 * mutators keep the two in step.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Common.Quest
{
    /// <summary>
    /// Base serialisable record: fromData accepts any non-null node, toData yields an empty node
    /// named "data", fromString accepts any non-null string, and toString returns an empty string;
    /// all four are virtual so derived records can replace them.
    /// </summary>
    public class LGQuestData : VELDETOObject
    {
        public LGQuestData()
            : base()
        {
        }

        public LGQuestData(int id)
            : base(id)
        {
        }

        public LGQuestData(string key)
            : base(key)
        {
        }

        public virtual bool fromData(LGData d)
        {
            if (d == null) { return false; }

            return true;
        }

        public virtual LGData toData()
        {
            return new LGData("data");
        }

        public virtual bool fromString(string s)
        {
            if (s == null) { return false; }

            return true;
        }

        public virtual string toString()
        {
            return "";
        }
    }

    /// <summary>
    /// Two views of the same values: m_data groups them per key, and m_order lists them in the
    /// order add accepted them. With unique set, a key holds at most one value and a second add for
    /// it fails; otherwise a key may hold several distinct values, and the same value added under
    /// two keys appears twice in m_order.
    /// </summary>
    public class LGQuestDatas<TKEY, TVAL> : LGQuestData
    {
        public bool m_unique;
        public Dictionary<TKEY, List<TVAL>> m_data;
        public List<TVAL> m_order;

        /// <summary>
        /// size is only an initial capacity for both containers; it does not limit how many values
        /// can be added.
        /// </summary>
        public LGQuestDatas(int size, bool unique)
        {
            m_unique = unique;
            m_data = new Dictionary<TKEY, List<TVAL>>(size);
            m_order = new List<TVAL>(size);
        }

        public void clear()
        {
            m_data.Clear();
            m_order.Clear();
        }

        /// <summary>
        /// Counts values, not keys: in non-unique mode a key with several values contributes each
        /// of them.
        /// </summary>
        public int count()
        {
            return m_order.Count;
        }

        /// <summary>
        /// In unique mode any present key counts as 1 without looking at its list; otherwise the
        /// list length is returned, and 0 for a missing key.
        /// </summary>
        public int count(TKEY k)
        {
            if (m_unique)
            {
                if (!m_data.ContainsKey(k)) { return 0; }
                return 1;
            }

            List<TVAL> l = null;
            if (!m_data.TryGetValue(k, out l)) {return 0;}
            if (l == null) { return 0; }

            return l.Count;
        }

        /// <summary>
        /// Rejects a key that is already present in unique mode, and a value already listed under
        /// the same key; on success the value goes into the key's list (created on first use) and
        /// is appended to m_order. Example, non-unique: add("a",x), add("a",y), add("a",x) return
        /// true, true, false, leaving a→[x,y] and m_order [x,y].
        /// </summary>
        public bool add(TKEY k, TVAL v)
        {
            if (m_unique && m_data.ContainsKey(k)) { return false; }

            List<TVAL> l = null;
            if (m_data.TryGetValue(k, out l))
            {
                if (l.Contains(v)) { return false; }

                l.Add(v);
            }
            else
            {
                l = new List<TVAL>();
                l.Add(v);

                m_data.Add(k, l);
            }

            m_order.Add(v);

            return true;
        }

        /// <summary>
        /// Takes the oldest value under k: returns l[0], removes it from m_order and drops the key
        /// once nothing is left. A missing key returns default, and a key whose list is already
        /// empty is removed and also returns default.
        /// </summary>
        public TVAL pop(TKEY k)
        {
            List<TVAL> l = null;
            if (!m_data.TryGetValue(k, out l)) { return default(TVAL); }

            if (l.Count < 1)
            {
                m_data.Remove(k);
                return default(TVAL);
            }

            TVAL v = l[0];

            // Unique mode removes the key outright and strips every value of its list from
            // m_order; the Count guard stops early once m_order is empty.
            if (m_unique)
            {
                // Clean-up same value
                for (int i = 0; i < l.Count; i++)
                {
                    if (m_order.Count <= 0) { break; }
                    m_order.Remove(l[i]);
                }
                m_data.Remove(k);
            }
            else
            {
                // List.Remove drops only the first matching entry in m_order, which is the
                // earliest-added occurrence of that value.
                if (m_order.Count > 0) { m_order.Remove(l[0]); }

                // A list of one is dropped together with its key, so an emptied key does not
                // linger in m_data.
                if (l.Count <= 1)
                {
                    m_data.Remove(k);
                }
                else
                {
                    l.RemoveAt(0);
                }
            }

            return v;
        }

        /// <summary>
        /// Searches m_order, so it answers whether the value is held under any key.
        /// </summary>
        public bool check(TVAL v)
        {
            return m_order.Contains(v);
        }

        /// <summary>
        /// Unlike count in unique mode, this also requires the key's list to be non-empty.
        /// </summary>
        public bool contain(TKEY k)
        {
            List<TVAL> l = null;
            if (!m_data.TryGetValue(k, out l)) { return false; }

            return l.Count > 0;
        }

        /// <summary>
        /// Peeks at the value pop would return for k, without removing it.
        /// </summary>
        public TVAL find(TKEY k)
        {
            List<TVAL> l = null;
            if (!m_data.TryGetValue(k, out l)) { return default(TVAL); }

            if (l.Count <= 0) { return default(TVAL); }

            return l[0];
        }

        /// <summary>
        /// Position i follows insertion order; an index at or past the end gives default instead of
        /// throwing.
        /// </summary>
        public TVAL get(int i)
        {
            if (m_order.Count <= 0 || m_order.Count <= i) { return default(TVAL); }

            return m_order[i];
        }

        /// <summary>
        /// For reference values, a null at i is returned as default without anything being deleted.
        /// </summary>
        public TVAL cut(int i)
        {
            TVAL v = get(i);
            if (v == null) { return default(TVAL); }
            del(i);
            return v;
        }

        /// <summary>
        /// Removes position i from m_order, then removes the same value from the first key list
        /// that holds it, dropping that key if its list becomes empty. Stopping right after that
        /// removal means the dictionary enumerator is not advanced after m_data has changed.
        /// Returns false only for an index at or past the end; a null entry returns true with
        /// nothing removed.
        /// </summary>
        public bool del(int i)
        {
            if (m_order.Count <= 0 || m_order.Count <= i) { return false; }
            TVAL v = get(i);
            if (v == null) { return true; }
            m_order.RemoveAt(i);

            var e = m_data.GetEnumerator();
            while (e.MoveNext())
            {
                if (e.Current.Value.Remove(v))
                {
                    if (e.Current.Value.Count < 1)
                    {
                        m_data.Remove(e.Current.Key);
                    }
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Finds the first occurrence of v in m_order and removes it through cut, so the key list
        /// that loses v is the first one found holding it; returns default when v is absent.
        /// </summary>
        public TVAL rem(TVAL v)
        {
            int i = m_order.IndexOf(v);

            if (i < 0 || i >= m_order.Count) { return default(TVAL); }

            return cut(i);
        }
    }

    /// <summary>
    /// Named scope with a parent name and two caller-set times, build and change; both times start
    /// at 0 and are stored as given, with no ordering check between them.
    /// </summary>
    public class LGQuestContext : VELDETOObject
    {
        protected string m_name;
        protected string m_parent;
        protected long m_timeBuild;
        protected long m_timeChange;

        public LGQuestContext(string name, string parent)
            : base()
        {
            m_name = name;
            m_parent = parent;
            m_timeBuild = 0;
            m_timeChange = 0;
        }

        public string name()
        {
            return m_name;
        }

        public string parent()
        {
            return m_parent;
        }

        /// <summary>
        /// Joins parent and name with an underscore, e.g. parent "q1" and name "s2" give "q1_s2";
        /// an empty parent yields just the name.
        /// </summary>
        public string path()
        {
            if (m_parent.Length <= 0) { return m_name; }
            return m_parent + "_" + m_name;
        }

        public long build()
        {
            return m_timeBuild;
        }

        public bool build(long time)
        {
            m_timeBuild = time;
            return true;
        }

        public long change()
        {
            return m_timeChange;
        }

        public bool change(long time)
        {
            m_timeChange = time;
            return true;
        }
    }

    /// <summary>
    /// Context table keyed by name; clear is a lower-case alias for Dictionary.Clear.
    /// </summary>
    public class LGQuestContexts : Dictionary<string, LGQuestContext>
    {
        public LGQuestContexts(int size)
            : base(size)
        {
        }

        public void clear()
        {
            base.Clear();
        }
    }

    /// <summary>
    /// Shared lifecycle record: a name, a begin time and an end time, plus a table of contexts. The
    /// times alone encode the state, with 0 meaning not yet begun or ended, so there is no separate
    /// state field.
    /// </summary>
    public class LGQuestObject : LGObjectUpdate
    {
        protected string m_name;
        protected long m_timeBegin;
        protected long m_timeEnd;
        protected LGQuestContexts m_contexts;

        protected LGQuestObject()
        {
            m_name = "";
            m_timeBegin = 0;
            m_timeEnd = 0;
            m_contexts = new LGQuestContexts(128);
        }

        /// <summary>
        /// Resets the name and both times before reading, so attributes absent from the node leave
        /// defaults rather than values from an earlier load; contexts are not read and are left as
        /// they are.
        /// </summary>
        public virtual bool fromData(LGData data)
        {
            if (data == null) { return false; }

            m_name = "";
            m_timeBegin = 0;
            m_timeEnd = 0;

            if (data.isAttr("name")) { m_name = data.attrStr("name"); }
            if (data.isAttr("begin")) { m_timeBegin = data.attrLong("begin"); }
            if (data.isAttr("end"))     { m_timeEnd = data.attrLong("end"); }

            return true;
        }

        /// <summary>
        /// Writes the node as "object"; subclasses rename it after calling this, and their fromData
        /// checks for that renamed node.
        /// </summary>
        public virtual LGData toData()
        {
            LGData d = new LGData("object");
            d.attrAddStr("name", m_name);
            d.attrAddLong("begin", m_timeBegin);
            d.attrAddLong("end", m_timeEnd);

            return d;
        }

        protected override bool onCreate()
        {
            if (!base.onCreate()) { return false; }

            return true;
        }

        /// <summary>
        /// Clears the record and drops event subscriptions and schedules before the base teardown
        /// runs.
        /// </summary>
        protected override void onDestroy()
        {
            m_name = "";
            m_timeBegin = 0;
            m_timeEnd = 0;
            m_contexts.clear();

            eventUnsignAll();
            eventUnscheduleAll();

            base.onDestroy();
        }

        public string name()
        {
            return m_name;
        }

        public void name(string name)
        {
            m_name = name;
        }

        /// <summary>
        /// True between a successful begin and a successful end.
        /// </summary>
        public bool isWork()
        {
            return isBegin() && !isEnd();
        }

        /// <summary>
        /// Veto point for begin: the base allows a start only once and never after an end;
        /// overrides keep the base call so those rules hold.
        /// </summary>
        public virtual bool tryBegin()
        {
            if (isBegin()) { return false; }
            if (isEnd()) { return false; }
            return true;
        }

        public bool isBegin()
        {
            // Begun means a positive begin time, so begin with a time of 0 or less stores it yet
            // leaves the object not begun.
            return m_timeBegin > 0;
        }

        public long beginTime()
        {
            return m_timeBegin;
        }

        /// <summary>
        /// Order matters: checks, then tryBegin, then onBegin, and only then is the time stored, so
        /// inside onBegin isBegin is still false and a false from the hook leaves the object
        /// unchanged.
        /// </summary>
        public bool begin(long time)
        {
            // Validate
            if (isBegin() || isEnd()) { return false; }

            if (!tryBegin()) { return false; }

            if (!onBegin(time)) { return false; }

            m_timeBegin = time;

            return true;
        }

        protected virtual bool onBegin(long time)
        {
            return true;
        }

        /// <summary>
        /// Veto point for end: only a begun, not yet ended object may end.
        /// </summary>
        public virtual bool tryEnd()
        {
            if (!isBegin()) { return false; }
            if (isEnd()) { return false; }
            return true;
        }

        /// <summary>
        /// Ended requires a begin and an end time no earlier than it; the initial end time of 0 is
        /// below any positive begin. Example: begin 100 with end 0 gives false, after end(150) it
        /// gives true, and end 100 with begin 100 also counts.
        /// </summary>
        public bool isEnd()
        {
            if (m_timeBegin <= 0) { return false; }
            if (m_timeEnd < m_timeBegin) { return false; }
            return true;
        }

        public long endTime()
        {
            return m_timeEnd;
        }

        /// <summary>
        /// Same order as begin: tryEnd and onEnd run before the end time is stored.
        /// </summary>
        public bool end(long time)
        {
            if (isEnd()) { return false; }

            if (!tryEnd()) { return false; }

            if (!onEnd(time)) { return false; }

            m_timeEnd = time;

            return true;
        }

        protected virtual bool onEnd(long time)
        {
            return true;
        }

        /// <summary>
        /// An existing name keeps its current context and still reports success; contextSave is the
        /// way to replace one.
        /// </summary>
        public bool contextAdd(string name, LGQuestContext context)
        {
            if (m_contexts.ContainsKey(name)) { return true; }

            m_contexts.Add(name, context);

            return true;
        }

        /// <summary>
        /// Replaces only an existing entry; an unknown name returns false without being added.
        /// </summary>
        public bool contextSave(string name, LGQuestContext context)
        {
            if (!m_contexts.ContainsKey(name)) { return false; }

            m_contexts[name] = context;

            return true;
        }

        /// <summary>
        /// Null when the name was never added.
        /// </summary>
        public LGQuestContext contextLoad(string name)
        {
            if (!m_contexts.ContainsKey(name)) { return null; }

            return m_contexts[name];
        }
    }

    /// <summary>
    /// Quest step record: inherits the whole lifecycle and is stored as a node named "step"; each
    /// override defers to the base and passes its result on.
    /// </summary>
    public class LGQuestStep : LGQuestObject
    {
        public LGQuestStep()
            : base()
        {
        }

        public override LGData toData()
        {
            LGData d = base.toData();
            if (d == null) { return null; }

            d.nameSet("step");

            return d;
        }

        /// <summary>
        /// Rejects nodes with any other name before the shared attributes are read.
        /// </summary>
        public override bool fromData(LGData step)
        {
            if (!step.isName("step")) { return false; }

            if (!base.fromData(step)) { return false; }

            return true;
        }

        public override bool tryBegin()
        {
            if (!base.tryBegin()) { return false; }

            return true;
        }

        protected override bool onBegin(long time)
        {
            if (!base.onBegin(time)) { return false; }

            return true;
        }

        public override bool tryEnd()
        {
            if (!base.tryEnd()) { return false; }

            return true;
        }

        protected override bool onEnd(long time)
        {
            if (!base.onEnd(time)) { return false; }

            return true;
        }
    }

    /// <summary>
    /// Steps keyed by string, one step per key, initial capacity 32.
    /// </summary>
    public class LGQuestSteps : LGQuestDatas<string, LGQuestStep>
    {
        public LGQuestSteps()
            : base(32, true)
        {
        }
    }

    /// <summary>
    /// Stage record, the same as a step except that its node is named "stage".
    /// </summary>
    public class LGQuestStage : LGQuestObject
    {
        public LGQuestStage()
            : base()
        {
        }

        public override LGData toData()
        {
            LGData d = base.toData();
            if (d == null) { return null; }

            d.nameSet("stage");

            return d;
        }

        public override bool fromData(LGData stage)
        {
            if (!stage.isName("stage")) { return false; }

            if (!base.fromData(stage)) { return false; }

            return true;
        }

        public override bool tryBegin()
        {
            if (!base.tryBegin()) { return false; }

            return true;
        }

        protected override bool onBegin(long time)
        {
            if (!base.onBegin(time)) { return false; }

            return true;
        }

        public override bool tryEnd()
        {
            if (!base.tryEnd()) { return false; }

            return true;
        }

        protected override bool onEnd(long time)
        {
            if (!base.onEnd(time)) { return false; }

            return true;
        }
    }

    /// <summary>
    /// Stages keyed by string, one stage per key, initial capacity 32.
    /// </summary>
    public class LGQuestStages : LGQuestDatas<string, LGQuestStage>
    {
        public LGQuestStages()
            : base(32, true)
        {
        }
    }

    /// <summary>
    /// Path record that adds one string attribute, steps, to the shared ones; its node is named
    /// "path".
    /// </summary>
    public class LGQuestPath : LGQuestObject
    {
        protected string m_steps;

        public LGQuestPath()
            : base()
        {
            m_steps = "";
        }

        public string steps()
        {
            return m_steps;
        }

        public override LGData toData()
        {
            LGData d = base.toData();
            if (d == null) { return null; }

            d.nameSet("path");

            d.attrAddStr("steps", m_steps);

            return d;
        }

        public override bool fromData(LGData path)
        {
            if (!path.isName("path")) { return false; }

            if (!base.fromData(path)) { return false; }

            // Read only after the base load has succeeded.
            m_steps = path.attrStr("steps");

            return true;
        }

        public override bool tryBegin()
        {
            if (!base.tryBegin()) { return false; }

            return true;
        }

        protected override bool onBegin(long time)
        {
            if (!base.onBegin(time)) { return false; }

            return true;
        }

        public override bool tryEnd()
        {
            if (!base.tryEnd()) { return false; }

            return true;
        }

        protected override bool onEnd(long time)
        {
            if (!base.onEnd(time)) { return false; }

            return true;
        }
    }

    /// <summary>
    /// Paths keyed by string, one path per key, initial capacity 32.
    /// </summary>
    public class LGQuestPathes : LGQuestDatas<string, LGQuestPath>
    {
        public LGQuestPathes()
            : base(32, true)
        {
        }
    }

    /// <summary>
    /// Move record with path, from and to string attributes on a node named "move".
    /// </summary>
    public class LGQuestMove : LGQuestObject
    {
        protected string m_path;
        protected string m_from;
        protected string m_to;

        public LGQuestMove()
            : base()
        {
            m_path = "";
            m_from = "";
            m_to = "";
        }

        public string path()
        {
            return m_path;
        }

        public string from()
        {
            return m_from;
        }

        public string to()
        {
            return m_to;
        }

        public override LGData toData()
        {
            LGData d = base.toData();
            if (d == null) { return null; }

            d.nameSet("move");

            d.attrAddStr("path", m_path);
            d.attrAddStr("from", m_from);
            d.attrAddStr("to", m_to);

            return d;
        }

        public override bool fromData(LGData move)
        {
            if (!move.isName("move")) { return false; }

            if (!base.fromData(move)) { return false; }

            m_path = move.attrStr("path");
            m_from = move.attrStr("from");
            m_to = move.attrStr("to");

            return true;
        }

        public override bool tryBegin()
        {
            if (!base.tryBegin()) { return false; }

            return true;
        }

        protected override bool onBegin(long time)
        {
            if (!base.onBegin(time)) { return false; }

            return true;
        }

        public override bool tryEnd()
        {
            if (!base.tryEnd()) { return false; }

            return true;
        }

        protected override bool onEnd(long time)
        {
            if (!base.onEnd(time)) { return false; }

            return true;
        }
    }

    /// <summary>
    /// Moves keyed by string, one move per key, initial capacity 32.
    /// </summary>
    public class LGQuestMoves : LGQuestDatas<string, LGQuestMove>
    {
        public LGQuestMoves()
            : base(32, true)
        {
        }
    }
}
