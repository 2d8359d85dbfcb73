using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Billiards;
using SELSALIO.Game.Billiards.Place;

/// <summary>
/// The billiards games' art (eight-ball, nine-ball, snooker, the American pyramid): their seat views, and the table
/// layout with the cloth's 3D view (the balls and the camera that films them from above), the cue, the aiming and
/// strength controls and the cue ball's marker, each wired to the others as the prefab wires them.
/// </summary>
public static partial class PlayerScene
{
    static partial void billiardsGames()
    {
        // both seats show their player's name, score, ball on and fouls
        s_seats["EVRONIABilliards"] = (typeof(EVRONIABilliardsPlace), typeof(EVRONIABilliardsPlace));
        s_tableArt["EVRONIABilliards"] = billiardsTable;
        s_lengths.Add(("EVRONIABilliardsPlace", "m_balls", 7));   // a pool group's seven balls
        s_values["EVRONIABilliardsPlace.m_sprites"] = Array.ConvertAll(new int[18], i => Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero));   // none, the balls 1-15, solids, stripes
        s_values["EVRONIAStrengthHit.m_size"] = 400f;   // the strength bar's length in pixels
        s_values["EVRONIAKiyIndicator.m_size"] = 300f;
        foreach (string part in new[] { "EVRONIAKiy.m_wide", "EVRONIAKiy.m_direct", "EVRONIAKiy.m_left", "EVRONIAKiy.m_right", "EVRONIAStrengthHit.m_bg",
            "EVRONIAStrengthHit.m_scale", "EVRONIAStrengthHit.m_kiy", "EVRONIAKiyIndicator.m_bg", "EVRONIAKiyIndicator.m_scale" })
            s_parts[part] = typeof(Image);   // the sight's and the bars' images
    }

    static readonly EVRONIABall.Color[] s_snookerColours = { EVRONIABall.Color.Yellow, EVRONIABall.Color.Green, EVRONIABall.Color.Brown,
        EVRONIABall.Color.Blue, EVRONIABall.Color.Pink, EVRONIABall.Color.Black, EVRONIABall.Color.White };

    // The table: the cloth's view with its 22 balls ("Ball1".., as snooker numbers them: reds, colours, the cue ball;
    // eight-ball and the pyramid use the first 16, nine-ball 1-9 and 16) and its camera, which films the cloth from above
    // with the table's length across the screen (the cloth's local -z to the right, local x up); the cue over it; the
    // controls that aim it ("AngleTable" takes a tap on the table, "AngleRegulator" a drag) and strike ("StrengthHit",
    // dragged down and let go), the strength gauge, the cue ball's marker and the best break's label.
    static void billiardsTable(GameObject table)
    {
        var moves = (EVRONIABallMovement)child(table, "BallMovement", typeof(EVRONIABallMovement));
        fill(moves, 0);
        Transform camera = moves.m_camera.transform;
        camera.localPosition = new Vector3(0, 2.6f, 0);
        camera.localEulerAngles = new Vector3(90, 90, 0);
        moves.m_balls = Enumerable.Range(1, 22).Select(id =>
        {
            var ball = new GameObject("Ball" + id).AddComponent<EVRONIABall>();   // an object of the 3D scene, without a RectTransform
            ball.transform.SetParent(moves.transform, false);
            ball.id = id;
            ball.color = id <= 15 ? EVRONIABall.Color.Red : s_snookerColours[id - 16];
            return ball;
        }).ToArray();
        var kiy = billiardsPart<EVRONIAKiy>(table, "Kiy");
        wire(moves, "m_kiy", kiy);
        wire(kiy, "m_camera", moves.m_camera);
        wire(kiy, "m_ballMovement", moves);
        foreach (RectTransform sight in new[] { kiy.m_direct, kiy.m_left, kiy.m_right })
            sight.gameObject.AddComponent<Outline>();
        billiardsPart<EVRONIAKiyIndicator>(table, "KiyIndicator");
        foreach (Component aim in new Component[] { billiardsPart<EVRONIAAngleTable>(table, "AngleTable"), billiardsPart<EVRONIAAngleRegulator>(table, "AngleRegulator") })
        {
            wire(aim, "m_kiy", kiy);
            wire(aim, "m_ballMovement", moves);
        }
        var strength = billiardsPart<EVRONIAStrengthHit>(table, "StrengthHit");
        wire(strength, "m_kiyTable", kiy);
        wire(strength, "m_ballMovement", moves);
        wire(billiardsPart<EVRONIACueBall>(table, "CueBall"), "m_ballMovement", moves);
        billiardsPart<EVRONIAMax>(table, "Max");
    }

    static T billiardsPart<T>(GameObject table, string name) where T : Component
    {
        var c = (T)child(table, name, typeof(T));
        fill(c, 0);
        return c;
    }

    // A reference the prefab wires to another part of the table: the blank child fill made for the field goes.
    static void wire(Component c, string field, Component to)
    {
        FieldInfo f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (f.GetValue(c) is Component made && made != null && made.transform.parent == c.transform)
            UnityEngine.Object.DestroyImmediate(made.gameObject);
        f.SetValue(c, to);
    }
}
