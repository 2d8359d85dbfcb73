/*
 * Adds bet make, bet pass and replace prompts for a VELDETODebertzPlaceMy to ILGVGame.
 */
using SELSALIO.Game.Debertz.Place;

public interface ILGVDebertz : ILGVGame {
    void showBetMake(VELDETODebertzPlaceMy place, int s1, int s2, int s3);
    void showBetPass(VELDETODebertzPlaceMy place, int s1, int s2, int s3);
    void showReplace(VELDETODebertzPlaceMy place);
}
