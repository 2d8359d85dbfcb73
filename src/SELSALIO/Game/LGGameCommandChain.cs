/*
 * Runs a timed round of voting in turn order. vote or voteWithResponsibles fills a queue of place
 * numbers and schedules one voting_timeout per entry, 2000 ms apart. Each timeout pops the head of
 * the queue, and when the new head is this chain's place, reaction runs and voting closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Models;

namespace SELSALIO.Game
{
  public class LGGameCommandChain : LGObject
  {
    public string subject;
    public LGCallback reaction;
    int place;
    List<int> m_responsibles;

    public LGGameCommandChain(int pid)
    {
      place = pid;
      eventSign("voting_timeout", onTimeout);
    }

    public void vote()
    {
      m_responsibles = new List<int>() {0, 1, 2, 3, 4, 5, 6 };
      eventSchedule("voting_timeout", m_responsibles.Count, 2000, 0, this); // count, time per turn, last timeout, context
    }

    public void voteWithResponsibles(List<int> responsibles)
    {
      // Copies the list, because onTimeout removes entries from it.
      m_responsibles = new List<int>(responsibles);
      eventSchedule("voting_timeout", responsibles.Count, 2000, 0, this); // count, time per turn, last timeout, context
    }

    public bool closeVoting()
    {
      subject = "";
      return eventUnschedule("voting_timeout");
    }

    public bool destroy()
    {
      eventUnsignAll();

      bool tcollision = this.eventUnschedule("voting_timeout");
      subject = "";

      reaction = null;
      m_responsibles = null;

      return tcollision;
    }

    // Event handlers --

    private void onTimeout(LGEvent data)
    {
      if (m_responsibles == null || m_responsibles.Count == 0)
      {
        closeVoting();
        return;
      }

      m_responsibles.RemoveAt(0);
      // With place 2 and the default queue 0..6, the first timeout leaves 1 at the head and the
      // second leaves 2, so reaction runs then.
      if (m_responsibles.Count > 0 && m_responsibles[0] == place)
      {
        reaction.execute();

        closeVoting();
      }

      if (m_responsibles.Count == 0)
      {
        closeVoting();
      }
    }
  }
}
