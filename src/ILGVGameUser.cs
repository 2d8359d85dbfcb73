/*
 * Declares a single setter that takes a VELDETOGameUser model.
 */
using SELSALIO.Game.Common.Place;

public interface ILGVGameUser {
    void setModel(VELDETOGameUser model);
}
