/*
 * Lays out a chain of bone tiles on a grid inside a UI rectangle, animating each tile into place
 * and tinting special ones. The static factory builds the view, links it both ways to its
 * VELDETOBoneField model and, if the model already holds bones, rebuilds them through restore with
 * animation off. restore and displayBones turn m_bones into an ordered list that keeps its null
 * slots. Animate, run at once or from a scheduled event, fades tiles in and hands that list to
 * placeBones. placeBones puts the first tile at the centre and deals the rest round-robin to four
 * arms, asking canMove whether each arm may go on; canMove passes a shifted start cell back
 * through the static g_curX and g_curY, which placeBones reads and resets right after. placeBone
 * and removeBone keep list positions stable by padding with and writing nulls, since a slot's
 * index decides its arm.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Bone
{
    public class EVRONIABoneField : EVRONIABoneCollection
    {
        /// <summary>
        /// Directions are numbered round the compass, so (dir + 2) % 4 is the opposite way and (dir
        /// + 1) % 4 and (dir + 3) % 4 are the two side ways; odd values (UP, DOWN) move along the
        /// grid's y axis and even ones along x.
        /// </summary>
        public const int DIR_LEFT = 0;
        public const int DIR_UP = 1;
        public const int DIR_RIGHT = 2;
        public const int DIR_DOWN = 3;

        /// <summary>
        /// Shared by every field and incremented before each delayed display, so each scheduled
        /// event gets its own name, for example placeBonesField_1 and then placeBonesField_2.
        /// </summary>
        private static int g_boneFieldCtr;
        /// <summary>
        /// Grid cell recorded for the cross tile. Arms 1 and 3 start from it, so a value left from
        /// an earlier call is reused when the first tile of this call is not the cross.
        /// </summary>
        private int m_crossX;
        private int m_crossY;
        /// <summary>
        /// Static handshake with canMove: a successful turn check leaves the shifted start cell
        /// here, and -2 means no shift. placeBones reads both right after its canMove calls and
        /// resets them, so no other canMove call may come in between.
        /// </summary>
        private static int g_curX;
        private static int g_curY;

        /// <summary>
        /// The cross tile found during the current layout; at the end it is raised to the last
        /// sibling so it draws on top, and then cleared.
        /// </summary>
        private EVRONIABone m_cross;
        /// <summary>
        /// Last frozen tile met during layout; such tiles are moved and scaled but keep their
        /// rotation.
        /// </summary>
        public EVRONIABone m_wasFreeze;

        /// <summary>
        /// Tiles shown as open spots: templated tiles from placeBones and model-less tiles from
        /// displayBones and restore. Each display or restore destroys the previous ones before
        /// refilling the list.
        /// </summary>
        public List<EVRONIABone> m_availBones;

        public bool m_allowsUserInteraction;

        public EVRONIAObject m_rotationTemplate;

        public Image m_background;


        /// <summary>
        /// Builds a field view from the shared prefab and parents it under the parent's
        /// RectTransform named templateName. That rectangle's child "card" sets the size and start
        /// point of every tile. The field is registered in the owner's m_fieldObjects, which
        /// destroy undoes.
        /// </summary>
        public static EVRONIABoneField field(VELDETOBoneField f, EVRONIAGame parent, string templateName)
        {
            var obj = EVRONIABoneSpriteStorage.current.FieldPrefab.instantiate();
            var field = obj.GetComponent<EVRONIABoneField>();
            field.m_owner = parent;
            var bfield = parent.find<RectTransform>(templateName);
            obj.transform.SetParent(bfield, false);
            field.m_boneTemplate = bfield.transform.Find("card").GetComponent<RectTransform>();

            field.m_bonePrefab = EVRONIABoneSpriteStorage.current.BonePrefab;

            field.m_model = f;
            f.m_view = field;

            field.m_availBones = new List<EVRONIABone>();

            // m_view is the template rectangle, not the prefab instance; placeBones sizes its grid
            // from it.
            field.m_view = bfield.GetComponent<RectTransform>();
            field.m_owner.m_fieldObjects.Add(field);
            // An already populated model is rebuilt with m_immediate set, so every rotate, scale
            // and move tween in restore and placeBones runs with zero duration. The flag is
            // cleared afterwards so later layouts animate.
            if (f.bones().Count != 0)
            {
                field.m_immediate = true;
                field.restore();
                field.m_immediate = false;
            }
            return field;
        }

        protected override void onAwake()
        {
            base.onAwake();
            // The background image is looked up by the child name Back when the component wakes.
            m_background = find<Image>("Back");
        }

        public virtual List<EVRONIABone> placeBones(List<EVRONIABone> pieceArray)
        {
            if (pieceArray.Count < 1)
                return pieceArray;

            // Grid units come from the template tile: a column is half its short side and a row a
            // quarter of its long side, so an upright tile covers 2 columns by 4 rows and a lying
            // one 4 by 2. A zero-sized template would divide by zero below, so the list is
            // returned unplaced.
            var maxBoneSize = (int) Mathf.Max(m_boneTemplate.rect.width, m_boneTemplate.rect.height);
            var minBoneSize = (int) Mathf.Min(m_boneTemplate.rect.width, m_boneTemplate.rect.height);

            if (minBoneSize == 0 || maxBoneSize == 0)
            {
                return pieceArray;
            }

            // Example: a 400 x 600 view with a 40 x 80 template gives bottomLineX = -200 + 20 =
            // -180 and bottomLineY = 300 - 40 = 260, a grid of 800 / 40 = 20 columns by 2400 / 80
            // = 30 rows, and centre cell (10, 15). Cell (x, y) sits at pixel (-180 + x * 20, 260 -
            // y * 20), so y grows downward.
            var maxX = (int) m_view.rect.width;
            var maxY = (int) m_view.rect.height;
            var bottomLineX = -maxX / 2 + minBoneSize / 2;
            var bottomLineY = maxY / 2 - minBoneSize;
            maxX = maxX * 2 / minBoneSize;
            maxY = maxY * 4 / maxBoneSize;
            var center = maxX / 2;
            var center2 = maxY / 2;


            #region arrange pieces

            // Occupancy grid with one flag per cell; its size is fixed at 70 by 70 whatever the
            // view size. curX and curY hold the end cell of each of the four arms, and armDirs
            // holds the direction each arm grows in, starting as LEFT, UP, RIGHT and DOWN for arms
            // 0 to 3.
            var field = new bool[70, 70];
            var curX = new int[4];
            var curY = new int[4];
            var armDirs = new[] {0, 1, 2, 3};

            // Only the part of the grid covered by the view is cleared.
            for (curX[0] = 0; curX[0] < maxX; curX[0]++)
            {
                for (curY[0] = 0; curY[0] < maxY; curY[0]++)
                {
                    field[curX[0], curY[0]] = false;
                }
            }

            int newX, newY;
            EVRONIABone piece;

            {
                // The first tile is the centre of the layout. A dual (both values equal) starts at
                // (center - 1, center2 - 2) and stands upright; any other tile starts at (center -
                // 2, center2 - 1) and is turned 90 degrees. With 52 entries or fewer, in the
                // example, both land at pixel (0, 0): the dual at (-180 + 9 * 20, 260 - 13 * 20),
                // the other at (-180 + 8 * 20 + 20, 260 - 14 * 20 + 20).
                piece = pieceArray[0];
                if (piece.m_model.m_value1 == piece.m_model.m_value2)
                {
                    // if this is a dual
                    curX[0] = center - 1;
                    curY[0] = center2 - 2;
                }
                else
                {
                    // if this is not a dual
                    curX[0] = center - 2;
                    curY[0] = center2 - 1;
                }

                // With more than 52 entries the start cell moves 3 cells diagonally, and the first
                // matching test wins. Each test looks at one of the last four entries and at
                // entries 10 to 16, partly by comparing the tens digit of m_id with its ones digit
                // (33 gives 3 and 3, 34 gives 3 and 4).
                if (pieceArray.Count > 4 * 13)
                {
                    if (pieceArray[pieceArray.Count - 4] != null && pieceArray[10] != null &&
                        (pieceArray[10].m_model.m_id / 10 != pieceArray[10].m_model.m_id % 10 ||
                         pieceArray[14] != null))
                    {
                        curX[0] += 3;
                        curY[0] += 3;
                    }
                    else if (pieceArray[pieceArray.Count - 3] != null && pieceArray[15] != null)
                    {
                        curX[0] -= 3;
                        curY[0] += 3;
                    }
                    else if (pieceArray[pieceArray.Count - 2] != null && pieceArray[12] != null &&
                             (pieceArray[12].m_model.m_id / 10 != pieceArray[12].m_model.m_id % 10 ||
                              pieceArray[16] != null))
                    {
                        curX[0] -= 3;
                        curY[0] -= 3;
                    }
                    else if (pieceArray[pieceArray.Count - 1] != null && pieceArray[13] != null)
                    {
                        curX[0] += 3;
                        curY[0] -= 3;
                    }
                }

                newX = bottomLineX + curX[0] * minBoneSize / 2;
                newY = bottomLineY - curY[0] * maxBoneSize / 4;
                piece = pieceArray[0];
                var rect = piece.find<RectTransform>();
                // Tweens start only when the tile's local position differs from (newX, newY).
                if (piece.transform.localPosition.x != newX ||
                    piece.transform.localPosition.y != newY)
                {
                    m_owner.bringSubviewToFront(piece);
                    if (piece.m_model.m_value1 != piece.m_model.m_value2)
                    {
                        piece.rotateTo(90f, m_immediate ? 0f : piece.m_animationDuration, 0f, EVRONIATweenBase.Method.EaseInOut);
                        newY += minBoneSize / 2;
                        newX += maxBoneSize / 4;
                    }
                    else
                    {
                        piece.rotateTo(0f, m_immediate ? 0f : piece.m_animationDuration, 0f, EVRONIATweenBase.Method.EaseInOut);
                        if (piece.m_model.m_cross)
                            piece.highlightedGreen = true;
                    }
                    rect = piece.find<RectTransform>();
                    // The scale factors map the tile's own rect onto the template: a 100 x 200
                    // tile and a 40 x 80 template give 0.4 on both axes. With m_immediate set,
                    // every tween becomes an instant set.
                    piece.scaleTo(minBoneSize/rect.rect.width, maxBoneSize/rect.rect.height, m_immediate ? 0f : piece.m_animationDuration, 0f, EVRONIATweenBase.Method.EaseInOut);
                    piece.moveTo(newX, newY, m_immediate ? 0f : piece.m_animationDuration, 0f, EVRONIATweenBase.Method.EaseInOut);
                }

                // The centre tile marks a 2 by 4 block of cells from its start cell, whichever way
                // it is turned.
                field[curX[0], curY[0]] = true;
                field[curX[0] + 1, curY[0]] = true;
                field[curX[0], curY[0] + 1] = true;
                field[curX[0] + 1, curY[0] + 1] = true;
                field[curX[0], curY[0] + 2] = true;
                field[curX[0] + 1, curY[0] + 2] = true;
                field[curX[0], curY[0] + 3] = true;
                field[curX[0] + 1, curY[0] + 3] = true;
                // After marking, the cursor steps one cell: down for an upright dual, right for a
                // lying tile.
                if (piece.m_model.m_value1 == piece.m_model.m_value2)
                {
                    curY[0] += 1;
                }
                else
                {
                    curX[0] += 1;
                }

                if (piece.m_model.m_cross)
                {
                    m_crossX = curX[0];
                    m_crossY = curY[0];
                    m_cross = piece;
                    piece.highlightedGreen = true;
                }

                // The other arms are seeded next. Arms 1 and 3 start one row above and one row
                // below the cross cell, and arm 2 shares arm 0's cursor. For a lying centre tile,
                // arm 0 then steps back a column and arm 2 steps forward one, leaving them two
                // columns apart.
                curX[1] = m_crossX;
                curX[2] = curX[0];
                curX[3] = m_crossX;
                curY[1] = m_crossY;
                curY[2] = curY[0];
                curY[3] = m_crossY;
                curY[1]--;
                curY[3]++;
                if (piece.m_model.m_value1 != piece.m_model.m_value2)
                {
                    curX[0]--;
                    curX[2]++;
                }
            }

            // Tiles after the first are dealt round-robin: entry i belongs to arm (i - 1) % 4,
            // because arm advances for every entry, null slots and hidden tiles included. Entry i
            // - 4 is therefore the previous tile on the same arm.
            var arm = 0;

            for (var i = 1; i < pieceArray.Count; i++)
            {
                // A null slot or a model-less tile places nothing but still uses up its arm's
                // turn.
                if (pieceArray[i] == null || pieceArray[i].m_model == null)
                {
                    arm++;
                    if (arm == 4)
                    {
                        arm = 0;
                    }
                    continue;
                }

                piece = pieceArray[i];
                // Tiles with m_id of 10 or less are hidden and skipped. displayBones sets m_id to
                // 1 on the models of tiles it destroys, so those models fall in this range.
                if (piece.m_model.m_id <= 10)
                {
                    // disable the bone
                    piece.gameObject.SetActive(false);
                    arm++;
                    if (arm == 4)
                    {
                        arm = 0;
                    }
                    continue;
                }

                var dir1 = armDirs[arm];
                var isFree = false;
                var isDualLast = false;
                // From entry 9 on, isDualLast records whether the previous tile on this arm was a
                // dual; if so, the side directions below are checked without the turning shift.
                if (i > 8)
                {
                    var pieceO = pieceArray[i - 4];
                    if (pieceO != null && pieceO.m_model != null && pieceO.m_model.m_value1 == pieceO.m_model.m_value2)
                        isDualLast = true;
                }

                var angle = 0f;
                // Direction choice: keep the arm's direction if canMove allows it, else try the
                // opposite way, then the two side ways with the turn check. Choosing a side way
                // sets isFree, which makes a dual be laid like any other tile. If every check
                // fails, the arm keeps its direction and the tile is placed anyway. Example: arm 0
                // heading LEFT tries LEFT, then RIGHT, then UP, then DOWN.
                if (!canMove(dir1, piece.m_model, field, maxX, maxY, curX[arm], curY[arm], false))
                {
                    if (canMove((dir1 + 2) % 4, piece.m_model, field, maxX, maxY, curX[arm], curY[arm], false))
                    {
                        dir1 = (dir1 + 2) % 4;
                    }
                    else if (canMove((dir1 + 1) % 4, piece.m_model, field, maxX, maxY, curX[arm], curY[arm],!isDualLast))
                    {
                        dir1 = (dir1 + 1) % 4;
                        isFree = true;
                    }
                    else if (canMove((dir1 + 3) % 4, piece.m_model, field, maxX, maxY, curX[arm], curY[arm],!isDualLast))
                    {
                        dir1 = (dir1 + 3) % 4;
                        isFree = true;
                    }
                }

                // A successful turn check leaves a shifted start cell in g_curX and g_curY, which
                // replaces the arm's cursor. Both are then reset so the next tile starts from its
                // own cursor.
                if (g_curX > -2)
                {
                    curX[arm] = g_curX;
                }

                if (g_curY > -2)
                {
                    curY[arm] = g_curY;
                }

                g_curX = -2;
                g_curY = -2;
                switch (dir1)
                {
                    // UP, dual and not free: the cursor moves one column left and two rows up, and
                    // the tile lies across the arm at -90 degrees, marking a 4 by 2 block.
                    // Otherwise the cursor skips one more row if the two cells just above are
                    // taken and moves up 4 rows. The tile then points up at 180 degrees and marks
                    // a 2 by 4 block plus the side cells of its first and last rows.
                    case EVRONIABoneField.DIR_UP:
                    {
                        if (piece.m_model.m_value1 == piece.m_model.m_value2 && !isFree)
                        {
                            curX[arm]--;
                            curY[arm] -= 2;
                            angle = -90f;
                            newX = bottomLineX + (curX[arm] + 1) * minBoneSize / 2;
                            newY = bottomLineY - (curY[arm] - 1) * maxBoneSize / 4;
                            field[curX[arm], curY[arm]] = true;
                            field[curX[arm] + 1, curY[arm]] = true;
                            field[curX[arm] + 2, curY[arm]] = true;
                            field[curX[arm] + 3, curY[arm]] = true;
                            field[curX[arm], curY[arm] + 1] = true;
                            field[curX[arm] + 1, curY[arm] + 1] = true;
                            field[curX[arm] + 2, curY[arm] + 1] = true;
                            field[curX[arm] + 3, curY[arm] + 1] = true;
                        }
                        else
                        {
                            if (field[curX[arm], curY[arm] - 1] && field[curX[arm] + 1, curY[arm] - 1])
                                curY[arm]--;
                            curY[arm] -= 4;
                            angle = 180f;
                            newX = bottomLineX + curX[arm] * minBoneSize / 2;
                            newY = bottomLineY - curY[arm] * maxBoneSize / 4;
                            field[curX[arm], curY[arm]] = true;
                            field[curX[arm] + 1, curY[arm]] = true;
                            field[curX[arm], curY[arm] + 1] = true;
                            field[curX[arm] + 1, curY[arm] + 1] = true;
                            field[curX[arm], curY[arm] + 2] = true;
                            field[curX[arm] + 1, curY[arm] + 2] = true;
                            field[curX[arm], curY[arm] + 3] = true;
                            field[curX[arm] + 1, curY[arm] + 3] = true;
                            field[curX[arm] + 2, curY[arm]] = true;
                            field[curX[arm] - 1, curY[arm]] = true;
                            field[curX[arm] + 2, curY[arm] + 3] = true;
                            field[curX[arm] - 1, curY[arm] + 3] = true;
                        }
                    }
                        break;
                    // DOWN mirrors UP: a dual moves two rows down and lies across. Any other tile
                    // may skip one more row if the cells two rows below are taken, then moves 4
                    // rows down at 0 degrees and marks rows curY - 2 to curY + 1, so the cursor
                    // ends on the tile's lower half and newY is taken two rows up.
                    case EVRONIABoneField.DIR_DOWN:
                    {
                        if (piece.m_model.m_value1 == piece.m_model.m_value2 && !isFree)
                        {
                            curX[arm]--;
                            curY[arm] += 2;
                            angle = -90f;
                            newX = bottomLineX + (curX[arm] + 1) * minBoneSize / 2;
                            newY = bottomLineY - (curY[arm] - 1) * maxBoneSize / 4;
                            field[curX[arm], curY[arm]] = true;
                            field[curX[arm] + 1, curY[arm]] = true;
                            field[curX[arm] + 2, curY[arm]] = true;
                            field[curX[arm] + 3, curY[arm]] = true;
                            field[curX[arm], curY[arm] + 1] = true;
                            field[curX[arm] + 1, curY[arm] + 1] = true;
                            field[curX[arm] + 2, curY[arm] + 1] = true;
                            field[curX[arm] + 3, curY[arm] + 1] = true;
                        }
                        else
                        {
                            if (field[curX[arm], curY[arm] + 2] && field[curX[arm] + 1, curY[arm] + 2])
                                curY[arm]++;
                            angle = 0f;
                            curY[arm] += 4;
                            newX = bottomLineX + curX[arm] * minBoneSize / 2;
                            newY = bottomLineY - (curY[arm] - 2) * maxBoneSize / 4;
                            field[curX[arm], curY[arm]] = true;
                            field[curX[arm] + 1, curY[arm]] = true;
                            field[curX[arm], curY[arm] + 1] = true;
                            field[curX[arm] + 1, curY[arm] + 1] = true;
                            field[curX[arm], curY[arm] - 2] = true;
                            field[curX[arm] + 1, curY[arm] - 2] = true;
                            field[curX[arm], curY[arm] - 1] = true;
                            field[curX[arm] + 1, curY[arm] - 1] = true;
                            field[curX[arm] + 2, curY[arm] + 1] = true;
                            field[curX[arm] - 1, curY[arm] + 1] = true;
                            field[curX[arm] + 2, curY[arm] - 2] = true;
                            field[curX[arm] - 1, curY[arm] - 2] = true;
                        }
                    }
                        break;
                    // LEFT: a dual moves two columns left and one row up and stands upright at the
                    // initial angle 0, marking 2 by 4. Any other tile may skip one more column if
                    // the column to its left is taken, then moves 4 columns left, turns to -90 and
                    // marks a 4 by 2 block plus the cells above and below its end columns.
                    case EVRONIABoneField.DIR_LEFT:
                    {
                        if (piece.m_model.m_value1 == piece.m_model.m_value2 && !isFree)
                        {
                            curX[arm] -= 2;
                            curY[arm]--;
                            newX = bottomLineX + curX[arm] * minBoneSize / 2;
                            newY = bottomLineY - curY[arm] * maxBoneSize / 4;
                            field[curX[arm], curY[arm]] = true;
                            field[curX[arm] + 1, curY[arm]] = true;
                            field[curX[arm], curY[arm] + 1] = true;
                            field[curX[arm] + 1, curY[arm] + 1] = true;
                            field[curX[arm], curY[arm] + 2] = true;
                            field[curX[arm] + 1, curY[arm] + 2] = true;
                            field[curX[arm], curY[arm] + 3] = true;
                            field[curX[arm] + 1, curY[arm] + 3] = true;
                        }
                        else
                        {
                            if (field[curX[arm] - 1, curY[arm]] && field[curX[arm] - 1, curY[arm] + 1])
                                curX[arm]--;
                            curX[arm] -= 4;
                            angle = -90f;
                            newX = bottomLineX + (curX[arm] + 1) * minBoneSize / 2;
                            newY = bottomLineY - (curY[arm] - 1) * maxBoneSize / 4;
                            field[curX[arm], curY[arm]] = true;
                            field[curX[arm] + 1, curY[arm]] = true;
                            field[curX[arm] + 2, curY[arm]] = true;
                            field[curX[arm] + 3, curY[arm]] = true;
                            field[curX[arm], curY[arm] + 1] = true;
                            field[curX[arm] + 1, curY[arm] + 1] = true;
                            field[curX[arm] + 2, curY[arm] + 1] = true;
                            field[curX[arm] + 3, curY[arm] + 1] = true;
                            field[curX[arm], curY[arm] + 2] = true;
                            field[curX[arm] + 3, curY[arm] + 2] = true;
                            field[curX[arm], curY[arm] - 1] = true;
                            field[curX[arm] + 3, curY[arm] - 1] = true;
                        }
                    }
                        break;
                    // RIGHT mirrors LEFT: the lying tile turns to 90 degrees after moving 4
                    // columns right, marks columns curX - 2 to curX + 1, and takes its pixel
                    // position one column back.
                    case EVRONIABoneField.DIR_RIGHT:
                    {
                        if (piece.m_model.m_value1 == piece.m_model.m_value2 && !isFree)
                        {
                            curX[arm] += 2;
                            curY[arm]--;
                            newX = bottomLineX + curX[arm] * minBoneSize / 2;
                            newY = bottomLineY - curY[arm] * maxBoneSize / 4;
                            field[curX[arm], curY[arm]] = true;
                            field[curX[arm] + 1, curY[arm]] = true;
                            field[curX[arm], curY[arm] + 1] = true;
                            field[curX[arm] + 1, curY[arm] + 1] = true;
                            field[curX[arm], curY[arm] + 2] = true;
                            field[curX[arm] + 1, curY[arm] + 2] = true;
                            field[curX[arm], curY[arm] + 3] = true;
                            field[curX[arm] + 1, curY[arm] + 3] = true;
                        }
                        else
                        {
                            if (field[curX[arm] + 2, curY[arm]] && field[curX[arm] + 2, curY[arm] + 1])
                                curX[arm]++;
                            curX[arm] += 4;
                            angle = 90f;
                            newX = bottomLineX + (curX[arm] - 1) * minBoneSize / 2;
                            newY = bottomLineY - (curY[arm] - 1) * maxBoneSize / 4;
                            field[curX[arm], curY[arm]] = true;
                            field[curX[arm] + 1, curY[arm]] = true;
                            field[curX[arm] - 2, curY[arm]] = true;
                            field[curX[arm] - 1, curY[arm]] = true;
                            field[curX[arm], curY[arm] + 1] = true;
                            field[curX[arm] + 1, curY[arm] + 1] = true;
                            field[curX[arm] - 2, curY[arm] + 1] = true;
                            field[curX[arm] - 1, curY[arm] + 1] = true;
                            field[curX[arm] + 1, curY[arm] + 2] = true;
                            field[curX[arm] - 2, curY[arm] + 2] = true;
                            field[curX[arm] + 1, curY[arm] - 1] = true;
                            field[curX[arm] - 2, curY[arm] - 1] = true;
                        }
                    }
                        break;
                }

                // A dual laid by the non-free branch was shifted off the arm's line. Stepping one
                // column back after UP or DOWN, or one row down after LEFT or RIGHT, puts the
                // cursor back on the line.
                if (dir1 % 2 != 0)
                {
                    if (piece.m_model.m_value1 == piece.m_model.m_value2 && !isFree)
                    {
                        curX[arm]++;
                    }
                }
                else if (piece.m_model.m_value1 == piece.m_model.m_value2 && !isFree)
                {
                    curY[arm]++;
                }

                // Templated tiles are open spots: tinted yellow, listed in m_availBones and set at
                // once without animation. If a tile's first value does not match the second value
                // of the previous tile on its arm (the centre tile for entries 1 to 4), the tile
                // is flipped: 0 and 180 swap, and 90 becomes -90.
                if (piece.templated)
                {
                    piece.setYellow();
                    m_availBones.Add(piece);
                    if (piece.m_model.m_value1 != pieceArray[i > 4 ? i - 4 : 0].m_model.m_value2)
                        angle = angle == 0 ? 180f : angle == 180f ? 0 : -angle;
                }

                m_owner.bringSubviewToFront(piece);
                // Frozen tiles keep their rotation but are still scaled and moved.
                if (!piece.freezed)
                    piece.rotateTo(angle, m_immediate || piece.templated ? 0f : piece.m_animationDuration, 0f, EVRONIATweenBase.Method.EaseInOut);
                else
                    m_wasFreeze = piece;
                var rect = piece.find<RectTransform>();
                piece.scaleTo(minBoneSize/rect.rect.width, maxBoneSize/rect.rect.height, m_immediate || piece.templated ? 0f : piece.m_animationDuration, 0f, EVRONIATweenBase.Method.EaseInOut);
                piece.moveTo(newX, newY, m_immediate || piece.templated ? 0f : piece.m_animationDuration, 0f, EVRONIATweenBase.Method.EaseInOut);

                // A cross tile is tinted green and its cursor cell becomes the cross cell for
                // later calls; a locked tile is tinted red and shadowed.
                if (piece.m_model.m_cross)
                {
                    piece.highlightedGreen = true;
                    m_crossX = curX[arm];
                    m_crossY = curY[arm];
                    m_cross = piece;
                }

                if (piece.m_model.m_lock)
                {
                    piece.highlightedRed = true;
                    piece.shadowed = true;
                }

                // The arm keeps the direction it used, so after a turn it goes on growing the new
                // way.
                armDirs[arm] = dir1;
                arm++;
                if (arm == 4)
                {
                    arm = 0;
                }
            }

            // Unity's object test passes only for a live cross tile, which is raised to draw over
            // its neighbours.
            if (m_cross)
            {
                m_cross.transform.SetAsLastSibling();
                m_cross = null;
            }

            #endregion

            return pieceArray;
        }

        /// <summary>
        /// Reports whether a tile can be laid from cell (curX, curY) in dir without leaving the
        /// grid or touching taken cells. Each branch first returns false when the tile's far end
        /// would leave the grid, then tests probe cells at fixed offsets. It returns true without
        /// the look-ahead line when that line would lie outside the grid. It always starts by
        /// setting g_curX and g_curY to -2, so they stay set only when the turn check passes.
        /// </summary>
        bool canMove(int dir, VELDETOBone bone, bool[,] field, int maxX, int maxY, int curX, int curY, bool turn)
        {
            g_curX = -2;
            g_curY = -2;
            // Turn check: the start cell moves two cells to the side (right or down when that
            // neighbour cell is free, else left or up) and two cells back against dir. The shifted
            // cell is published in g_curX and g_curY, and the non-dual test runs from there. If
            // that test fails, the cell is restored and the plain test below runs, where turn
            // forces the non-dual variant.
            if (turn)
            {
                var curX2 = curX;
                var curY2 = curY;
                switch (dir)
                {
                    case EVRONIABoneField.DIR_UP:
                    {
                        if (!field[curX + 2, curY])
                        {
                            curX += 2;
                        }
                        else
                        {
                            curX -= 2;
                        }

                        curY += 2;
                        g_curX = curX;
                        g_curY = curY;
                        if (curX >= 1 && curX <= maxX - 3 && curY - 5 >= 0 && !field[curX + 1, curY - 2] &&
                            !field[curX, curY - 2] && !field[curX + 1, curY - 4] && !field[curX, curY - 4])
                        {
                            if (curY - 7 < 0) return true;
                            if (!field[curX - 1, curY - 7] && !field[curX + 2, curY - 7] && !field[curX + 1, curY - 7] && !field[curX, curY - 7]) return true;
                        }

                    }
                        break;
                    case EVRONIABoneField.DIR_DOWN:
                    {
                        if (!field[curX + 2, curY])
                        {
                            curX += 2;
                        }
                        else
                        {
                            curX -= 2;
                        }

                        curY -= 2;
                        g_curX = curX;
                        g_curY = curY;
                        if (curX >= 1 && curX <= maxX - 3 && curY + 7 <= maxY && !field[curX + 1, curY + 3] &&
                            !field[curX, curY + 3] && !field[curX + 1, curY + 5] && !field[curX, curY + 5])
                        {
                            if (curY + 9 > maxY) return true;
                            if (!field[curX - 1, curY + 8] && !field[curX + 2, curY + 8] && !field[curX + 1, curY + 8] && !field[curX, curY + 8]) return true;
                        }

                    }
                        break;
                    case EVRONIABoneField.DIR_LEFT:
                    {
                        if (!field[curX, curY + 2])
                        {
                            curY += 2;
                        }
                        else
                        {
                            curY -= 2;
                        }

                        curX += 2;
                        g_curX = curX;
                        g_curY = curY;
                        if (curY >= 1 && curY <= maxY - 3 && curX - 5 >= 0 && !field[curX - 2, curY + 1] &&
                            !field[curX - 2, curY] && !field[curX - 4, curY + 1] && !field[curX - 4, curY])
                        {
                            if (curX - 7 < 0) return true;
                            if (!field[curX - 7, curY - 1] && !field[curX - 7, curY + 2] && !field[curX - 7, curY + 1] && !field[curX - 7, curY]) return true;
                        }
                    }
                        break;
                    case EVRONIABoneField.DIR_RIGHT:
                    {
                        if (!field[curX, curY + 2])
                        {
                            curY += 2;
                        }
                        else
                        {
                            curY -= 2;
                        }

                        curX -= 2;
                        g_curX = curX;
                        g_curY = curY;
                        if (curY >= 1 && curY <= maxY - 3 && curX + 7 <= maxX && !field[curX + 3, curY + 1] &&
                            !field[curX + 3, curY] && !field[curX + 5, curY + 1] && !field[curX + 5, curY])
                        {
                            if (curX + 9 > maxX) return true;
                            if (!field[curX + 8, curY - 1] && !field[curX + 8, curY + 2] && !field[curX + 8, curY + 1] && !field[curX + 8, curY]) return true;
                        }
                    }
                        break;
                }
                curX = curX2;
                curY = curY2;
                g_curX = -2;
                g_curY = -2;
            }

            // Plain test: a dual that is not turning needs room for a tile laid across the arm, so
            // it probes a 4-wide line next to the cursor and another one further out. Any other
            // tile probes its own two columns or rows at two points, then a 4-wide line beyond
            // them.
            switch (dir)
            {
                case EVRONIABoneField.DIR_UP:
                    // UP dual: requires curY >= 4, a free line from column curX - 1 to curX + 2 at
                    // row curY - 2, and the same line at row curY - 5 when that row exists.
                    if (bone.m_value1 == bone.m_value2 && !turn)
                    {
                        if (curY - 4 < 0) return false;
                        if (field[curX - 1, curY - 2]) return false;
                        if (field[curX + 2, curY - 2]) return false;
                        if (field[curX + 1, curY - 2]) return false;
                        if (field[curX, curY - 2]) return false;
                        if (curY - 5 < 0) return true;
                        if (field[curX - 1, curY - 5]) return false;
                        if (field[curX + 2, curY - 5]) return false;
                        if (field[curX + 1, curY - 5]) return false;
                        if (field[curX, curY - 5]) return false;
                        return true;
                    }
                    else
                    {
                        // Example for UP and a non-dual from (9, 10) on a 20 x 30 grid: 10 - 5 >=
                        // 0 passes, and cells (9, 8), (10, 8), (9, 6) and (10, 6) must be free.
                        // Since 10 - 7 >= 0, row 3 must also be free from column 8 to 11. From (9,
                        // 6) that look-ahead is skipped because 6 - 7 < 0.
                        if (curY - 5 < 0) return false;
                        if (field[curX + 1, curY - 2]) return false;
                        if (field[curX, curY - 2]) return false;
                        if (field[curX + 1, curY - 4]) return false;
                        if (field[curX, curY - 4]) return false;
                        if (curY - 7 < 0) return true;
                        if (field[curX - 1, curY - 7]) return false;
                        if (field[curX + 2, curY - 7]) return false;
                        if (field[curX + 1, curY - 7]) return false;
                        if (field[curX, curY - 7]) return false;
                        return true;
                    }
                case EVRONIABoneField.DIR_DOWN:
                    if (bone.m_value1 == bone.m_value2 && !turn)
                    {
                        // DOWN is bounded against maxY. For example, from row 22 of a 30-row grid
                        // a non-dual passes 22 + 7 <= 30 but skips the look-ahead because 22 + 9 >
                        // 30.
                        if (curY + 6 > maxY) return false;
                        if (field[curX - 1, curY + 3]) return false;
                        if (field[curX + 2, curY + 3]) return false;
                        if (field[curX + 1, curY + 3]) return false;
                        if (field[curX, curY + 3]) return false;
                        if (curY + 7 > maxY) return true;
                        if (field[curX - 1, curY + 6]) return false;
                        if (field[curX + 2, curY + 6]) return false;
                        if (field[curX + 1, curY + 6]) return false;
                        if (field[curX, curY + 6]) return false;
                        return true;
                    }
                    else
                    {
                        if (curY + 7 > maxY) return false;
                        if (field[curX + 1, curY + 3]) return false;
                        if (field[curX, curY + 3]) return false;
                        if (field[curX + 1, curY + 5]) return false;
                        if (field[curX, curY + 5]) return false;
                        if (curY + 9 > maxY) return true;
                        if (field[curX - 1, curY + 8]) return false;
                        if (field[curX + 2, curY + 8]) return false;
                        if (field[curX + 1, curY + 8]) return false;
                        if (field[curX, curY + 8]) return false;
                        return true;
                    }
                // LEFT and RIGHT repeat the UP and DOWN tests with the axes swapped, probing
                // columns instead of rows and bounding against 0 and maxX.
                case EVRONIABoneField.DIR_LEFT:
                    if (bone.m_value1 == bone.m_value2 && !turn)
                    {
                        if (curX - 4 < 0) return false;
                        if (field[curX - 2, curY - 1]) return false;
                        if (field[curX - 2, curY + 2]) return false;
                        if (field[curX - 2, curY + 1]) return false;
                        if (field[curX - 2, curY]) return false;
                        if (curX - 5 < 0) return true;
                        if (field[curX - 5, curY - 1]) return false;
                        if (field[curX - 5, curY + 2]) return false;
                        if (field[curX - 5, curY + 1]) return false;
                        if (field[curX - 5, curY]) return false;
                        return true;
                    }
                    else
                    {
                        if (curX - 5 < 0) return false;
                        if (field[curX - 2, curY + 1]) return false;
                        if (field[curX - 2, curY]) return false;
                        if (field[curX - 4, curY + 1]) return false;
                        if (field[curX - 4, curY]) return false;
                        if (curX - 7 < 0) return true;
                        if (field[curX - 7, curY - 1]) return false;
                        if (field[curX - 7, curY + 2]) return false;
                        if (field[curX - 7, curY + 1]) return false;
                        if (field[curX - 7, curY]) return false;
                        return true;
                    }
                case EVRONIABoneField.DIR_RIGHT:
                    if (bone.m_value1 == bone.m_value2 && !turn)
                    {
                        if (curX + 6 > maxX) return false;
                        if (field[curX + 3, curY - 1]) return false;
                        if (field[curX + 3, curY + 2]) return false;
                        if (field[curX + 3, curY + 1]) return false;
                        if (field[curX + 3, curY]) return false;
                        if (curX + 7 > maxX) return true;
                        if (field[curX + 6, curY - 1]) return false;
                        if (field[curX + 6, curY + 2]) return false;
                        if (field[curX + 6, curY + 1]) return false;
                        if (field[curX + 6, curY]) return false;
                        return true;
                    }
                    else
                    {
                        if (curX + 7 > maxX) return false;
                        if (field[curX + 3, curY + 1]) return false;
                        if (field[curX + 3, curY]) return false;
                        if (field[curX + 5, curY + 1]) return false;
                        if (field[curX + 5, curY]) return false;
                        if (curX + 9 > maxX) return true;
                        if (field[curX + 8, curY - 1]) return false;
                        if (field[curX + 8, curY + 2]) return false;
                        if (field[curX + 8, curY + 1]) return false;
                        if (field[curX + 8, curY]) return false;
                        return true;
                    }
                // Any direction value outside 0 to 3 is allowed.
                default:
                    return true;
            }
        }

        /// <summary>
        /// arrange has an empty body, so this handler has no effect on the tiles.
        /// </summary>
        protected void onArrange(MonoBehaviour oo)
        {
            arrange(m_bones);
        }

        public void arrange(List<ILGVBone> bones)
        {
        }

        /// <summary>
        /// Discards the previous open-spot tiles and rebuilds a display list from m_bones, keeping
        /// null slots so arm positions hold. It runs Animate now when delay is 0, or through a
        /// one-shot scheduled event otherwise.
        /// </summary>
        public override void displayBones(float delay)
        {
            var bones = new List<EVRONIABone>();
            if (m_availBones.Count > 0)
            {
                // Discarded tiles are destroyed, and their models get m_id 1, which placeBones
                // treats as hidden.
                foreach(var bone in m_availBones) {
                    if (bone != null)
                    {
                        bone.destroy();
                        if (bone.m_model != null)
                            bone.m_model.m_id = 1;
                    }
                }
                m_availBones.Clear();
            }
            

            for(var i = 0; i < m_bones.Count; i++) {
                var bone = m_bones[i] as EVRONIABone;
                if (bone == null) {
                    bones.Add(null);
                    continue;
                }

                // A tile with no model is an open spot: it is listed in m_availBones and shown
                // white, and placeBones skips it.
                if (bone.m_model == null) {
                    m_availBones.Add(bone);
                    logMsg("yellow");
                    bone.setWhite();
                    bones.Add(bone);
                    continue;
                }

                bones.Add(bone);
            }

            // delay is in seconds and the scheduler takes milliseconds, so 0.5 becomes 500. The
            // event carries the list as its data and gets a unique name per call, so Animate can
            // unsubscribe exactly that handler.
            if (delay == 0f) {
                var e = LGEvent.lgEvent("", 0, this, bones);
                Animate(e);
            } else {
                var name = "placeBonesField_" + (++g_boneFieldCtr);
                eventSign(name, Animate);
                eventSchedule(name, 1, 0, (long) (delay * 1000f), bones);
            }
        }

        /// <summary>
        /// A named event is unsubscribed first, so the scheduled handler fires only once; an
        /// unnamed event comes from the direct call in displayBones. Each tile with a model gets
        /// disclosed cleared and is raised. If it is fully transparent, it fades to opaque over one
        /// second, and then the layout runs.
        /// </summary>
        public void Animate(LGEvent e) {

            if (e.m_name != "") {
                eventUnsign(e.m_name, Animate);
            }

            // The event data must be the List<EVRONIABone> built by displayBones. Any other type gives
            // null here and throws in the loop.
            var bones = e.m_data as List<EVRONIABone>;

            for(var i = 0; i < bones.Count; i++) {
                var bone = bones[i];
                if (bone == null || bone.m_model == null)
                    continue;
                bone.disclosed = false;
                m_owner.bringSubviewToFront(bone);
                // make it visible
                var rect = bone.find<RectTransform>();
                if (rect.getAlpha() == 0f)
                {
                    bone.alphaTo(1f, 1f, 0f);
                }
            }
            
            if(m_allowsUserInteraction)
            {
                placeBones(bones);
                return;
            }

            placeBones(bones);
        }

        /// <summary>
        /// Sets the tile at index pos, reparenting a non-null tile under the field. pos equal to
        /// the count appends, a smaller pos overwrites, and a larger one pads with nulls first:
        /// with 3 entries and pos 5, nulls go to 3 and 4 and the tile to 5. Padding keeps each
        /// tile's index, which decides its arm in placeBones.
        /// </summary>
        public override void placeBone(ILGVBone bone, int pos) {
            if (bone != null)
                ((EVRONIABone) bone).transform.SetParent(this.transform);
            if (pos == m_bones.Count) {
                m_bones.Add(bone);
                return;
            }
            if (pos < m_bones.Count) {
                m_bones[pos] = bone;
                return;
            }
            while (m_bones.Count < pos)
                m_bones.Add(null);
            m_bones.Add(bone);
        }

        /// <summary>
        /// Nulls the tile's slot instead of removing it, so later tiles keep their index and arm.
        /// Once no slot holds a tile with a model, the list is emptied, and model-less open spots
        /// go with it.
        /// </summary>
        public override void removeBone(ILGVBone bone) {
            // A bone no longer in the list (the cross tile of a rebuilt field took its slot) has no slot to clear.
            int pos = m_bones.IndexOf(bone);
            if (pos >= 0)
                m_bones[pos] = null;
            var b = true;
            foreach (EVRONIABone b1 in m_bones) {
                if (b1 != null && b1.m_model != null) {
                    b = false;
                    break;
                }
            }
            if (b)
                m_bones.Clear();
        }

        /// <summary>
        /// Rebuilds the tile views from the model and does nothing without one. A gap becomes a
        /// null slot. Every other bone gets a new view from m_bonePrefab, linked both ways, scaled
        /// to the template and put at the template's position, so placeBones moves it out from the
        /// card spot.
        /// </summary>
        public override void restore()
        {
            if (m_model == null) {
                return;
            }
            clean();
            for (var i = 0; i < m_model.bones().Count; i++) {
                var bone = m_model.bones()[i];
                if (bone.m_gap)
                    m_bones.Add(null);
                else {
                    var bv = EVRONIABone.bone(m_bonePrefab, m_owner);
                    bv.m_model = bone;
                    bone.m_view = bv;
                    m_owner.bringSubviewToFront(bv);
                    bv.scaleTo(m_boneTemplate.rect.width / bv.GetComponent<RectTransform>().rect.width, m_boneTemplate.rect.height / bv.GetComponent<RectTransform>().rect.height);
                    bv.transform.SetParent(transform);

                    bv.transform.position = m_boneTemplate.transform.position;
                    m_bones.Add(bv);
                }
            }
            // Same list build as in displayBones, except open spots are tinted yellow. With
            // m_immediate set, tiles are made transparent at once, so the fade-in in Animate
            // starts from zero.
            var bones = new List<EVRONIABone>();
            if (m_availBones.Count > 0) {
                foreach (EVRONIABone bone in m_availBones)
                   bone.destroy();
            }
            m_availBones.Clear();
            for(var i = 0; i < m_bones.Count; i++) {
                var bone = m_bones[i] as EVRONIABone;
                if (bone == null) {
                    bones.Add(null);
                    continue;
                }
                if (bone.m_model == null) {
                    m_availBones.Add(bone);
                    bone.setYellow();
                    bones.Add(bone);
                    continue;
                }
                m_owner.bringSubviewToFront(bone);
                bone.disclosed = false;
                if(m_immediate)
                    bone.alphaTo(0f, 0f, 0f);
                bones.Add(bone);
            }
            // The layout runs here and again through displayBones(0f), which calls Animate at
            // once.
            placeBones(bones);
            displayBones(0f);
        }

        /// <summary>
        /// Unregisters from the owner's field list, undoing the factory's registration, before the
        /// base teardown.
        /// </summary>
        public override void destroy() {
            m_owner.m_fieldObjects.Remove(this);
            base.destroy();
        }
    }
}
