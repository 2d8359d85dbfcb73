/*
 * A step that plays nothing and never waits for an event. It carries an integer pause counter that
 * callers read with pause() and lower with minus().
 */
using UnityEngine;
using System;

using SELSALIO.Common;
using SELSALIO.Models;

using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common;

using SELSALIO.Game.Slots.Convention;
using SELSALIO.Game.Slots.Context;
using SELSALIO.Game.Slots.Place;
using SELSALIO.Game.Slots;

namespace SELSALIO.Game.Slots
{
    public class VELDETOAnimPause : VELDETOAnim
    {
        protected int m_pause;

        public VELDETOAnimPause(int delay = 1) : base((System.Action<object>)null, null, null, null)
        {
            m_pause = delay;
        }

        public int pause()
        {
            return m_pause;
        }

        /// <summary>
        /// For example, minus(300) on a pause of 1000 leaves 700. The value can go below zero.
        /// </summary>
        public void minus(int value)
        {
            m_pause -= value;
        }
        public void nothing()
        {

        }
    }
}
