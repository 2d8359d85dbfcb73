/*
 * Board cell view: its Unity transform, a VELDETOBoardCell model, an untyped ArrayList m_shashkas,
 * and position queries.
 */
using System.Collections;
using UnityEngine;

namespace SELSALIO.Game.Common.Board {
	public interface ILGVBoardCell {
		Transform transform { get; }

		VELDETOBoardCell m_model { get; set; }
		ArrayList m_shashkas { get; set; }
		void update ();
		Vector3 shashkaRect();
		float x();
		float y();
	}
}
