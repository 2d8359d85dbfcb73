/*
 * View over a VELDETOShashka model with step hooks and performMove, which takes an end callback, a
 * new parent transform, target x and y, a duration and a delay.
 */
using System;
using UnityEngine;

namespace SELSALIO.Game.Common.Board {
	public interface ILGVShashka {
		VELDETOShashka m_model { get; set; }

		void onStepBegin ();
		void onStepGo ();
		void performMove (Action<MonoBehaviour> onMoveEnd, Transform newParentRectTransform, float x, float y, float duration, float delay);
		void onStepEnd ();
		void update ();
	}
}
