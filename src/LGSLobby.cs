/*
 * Builds the lobby's category tree from navigator configuration when the scene is created, then
 * decides where to go on start. OnLGSceneCreate reads the node named after the target, or the
 * universal node, and turns each enabled space entry into categories, rooms, quick rooms or script
 * points. Each is attached under the path its dot-separated virt attribute describes. The first
 * house entry becomes the static root s_lobby, and entries are attached only once it exists.
 * Unless the target is a club landing page, createApplicationSection then adds an other section of
 * apps before the tree becomes the scene context. onStart may then redirect to a game, the hello
 * scene or an update prompt.
 */
using System.Collections.Generic;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules.Navigator;
using UnityEngine;

public class LGSLobby : LGSCategory
{
    /// <summary>
    /// Public and static, so the root built here can be read from outside this scene. It is reset
    /// to null at the start of every create, so a rebuild starts a fresh tree.
    /// </summary>
    public static VELDETOCategory s_lobby = null;

    // other object
    protected VELDETOCategory m_cat;

    protected override void OnLGSceneCreate()
    {
        s_lobby = null;

        // Starts true when the target name contains slot, and is also set by any enabled entry
        // whose absl contains slot.
        bool isSlotLobby = LGApplication.app().targetName().Contains("slot");
        bool isClubLandingPageForGame = LGApplication.app().targetName().Contains("club");
        LGData d = LGApplication.app().navigator().data();
        // Captures an existing point entry whose absl is other, so createApplicationSection can
        // reuse it instead of adding a second one.
        VELDETOCategory other = null;

        // A node for the target itself takes precedence; a target with no node of its own uses the
        // universal node.
        if (d.isNode(LGApplication.app().targetName()))
        {
            d = d.node(LGApplication.app().targetName());
        }
        else
        {
            d = d.node("universal");
        }

        for (int i=0; i<d.nodeCount(); i++)
        {
            LGData nd = d.node(i);
            // Only children named space are read; other child nodes are ignored.
            if (nd.isName("space"))
            {
                // virt is the placement path. The first segment is the root, the middle segments
                // name subcategories to descend into, and the last segment becomes the new node's
                // m_path.
                string[] virt = nd.attrStr("virt").Split('.');
                string absl = nd.attrStr("absl");
                string type = nd.attrStr("type");
                string icon = nd.attrStr("icon");
                bool useenabled = nd.attrBool("test");
                bool mask = nd.attrBool("mask");
                string title = nd.attrStr("title");
                string quick = nd.attrStr("quick"); // quick for quick room

                // Entries whose test attribute is false are skipped entirely.
                if (useenabled)
                {
                    // lobby
                    if (absl.Contains("slot"))
                        isSlotLobby = true;

                    // Only the first house entry becomes the root. Entries of other types that
                    // come before it are ignored, and a later house entry matches none of the
                    // branches below.
                    if (type.Equals("house") && s_lobby == null)
                    {
                        s_lobby = new VELDETOCategory(absl);
                        s_lobby.m_type = type;
                        s_lobby.m_icon = icon;
                        s_lobby.m_path = virt[virt.Length - 1];
                        s_lobby.m_title = title;
                    }
                    else if (s_lobby != null)
                    {
                        // another types
                        if (type.Equals("point"))
                        {
                            VELDETOCategory newCat = new VELDETOCategory(absl);
                            // Remembered for createApplicationSection, which then only updates
                            // this node's icon.
                            if (absl == "other")
                                other = newCat;
                            
                            newCat.m_type = type;
                            newCat.m_icon = icon;
                            newCat.m_mask = mask;
                            newCat.m_path = virt[virt.Length - 1];
                            newCat.m_title = title;
                            VELDETOCategory catWorker = s_lobby;

                            // Walks from the root down the middle virt segments. For virt
                            // root.games.cards.poker it looks up games, then cards, and adds poker
                            // there. If any segment is not found, the walk stops at null and the
                            // entry is dropped.
                            for (int index = 1; catWorker != null && index < virt.Length - 1; index++)
                                catWorker = catWorker.subcategoryFind(virt[index]);
                            if (catWorker != null)
                                catWorker.subcategoryAdd(newCat);
                        }
                        else if (type.Equals("instant_tunnel"))
                        {
                            // An instant tunnel room is not added to the tree. When the balance is
                            // under 2500 it redirects to the balance scene. Otherwise it is kept
                            // in m_cat, which onStart uses to open the game directly, and a later
                            // instant tunnel entry overwrites m_cat.
                            VELDETOCategory newRoom = new VELDETOCategory(absl);
                            
                            newRoom.m_type = type;
                            newRoom.m_icon = icon;
                            newRoom.m_mask = mask;
                            newRoom.m_path = virt[virt.Length - 1];
                            newRoom.m_title = title;
                            if (LGApplication.app().session().balance() < 2500) {
                                m_navigator.gotoScene("LGSBalance");
                            } else {
                                m_cat = newRoom;
                            }
                        }
                        else if (type.Equals("quick"))
                        {
                            VELDETORoom newRoom = new VELDETORoom(absl);
                            newRoom.m_type = type;
                            newRoom.m_icon = icon;
                            newRoom.m_mask = mask;
                            // m_mask2 marks entries whose title is a single dash.
                            newRoom.m_mask2 = title == "-";
                            VELDETOCategory catWorker = s_lobby;

                            for (int index = 1; catWorker != null && index < virt.Length - 1; index++)
                                catWorker = catWorker.subcategoryFind(virt[index]);
                            // The quick key is the part after the plus sign in the last virt
                            // segment. A segment poker+fast registers the room under fast, so that
                            // segment is expected to contain a plus.
                            if (catWorker != null)
                                catWorker.quickAdd(newRoom, virt[virt.Length - 1].Split('+')[1]);
                        }
                        else if (type.Equals("room") || type.Equals("tunnel_room") || type.Equals("chat") || type.Equals("contact"))
                        {
                            VELDETORoom newRoom = new VELDETORoom(absl);
                            newRoom.m_type = type;
                            newRoom.m_icon = icon;
                            newRoom.m_mask = mask;
                            newRoom.m_mask2 = title == "-";
                            // The quick attribute is split only when it contains a slash. a/b
                            // gives two entries, while a value without a slash leaves m_quicks
                            // unset.
                            if (quick != null && quick.Contains("/")) {
                                newRoom.m_quicks = quick.Split('/');
                            }
                            VELDETOCategory catWorker = s_lobby;

                            for (int index = 1; catWorker != null && index < virt.Length - 1; index++)
                                catWorker = catWorker.subcategoryFind(virt[index]);
                            if (catWorker != null)
                                catWorker.roomAdd(newRoom);
                        }
                        else if (type.Equals("table")) {

                        }
                        else if (type.Contains("script"))
                        {
                            // Script entries are built only on the web; elsewhere continue moves
                            // to the next node without adding anything.
                            if (!LGApplication.app().isWeb())
                                continue;
                            VELDETOCategory catPoint = new VELDETOCategory(absl);
                            catPoint.m_icon = icon;
                            catPoint.m_mask = mask;
                            catPoint.m_type = type;
                            catPoint.m_title = title;
                            catPoint.m_path = virt[virt.Length - 1];
                            VELDETOCategory catWorker = s_lobby;

                            for (int index = 1; catWorker!=null && index < virt.Length - 1; index++)
                            catWorker = catWorker.subcategoryFind(virt[index]);
                            if (catWorker != null)
                            catWorker.subcategoryAdd(catPoint);

                        }                        
                    }
                }
            }
        }
        
        // Club landing pages get no application section, so their tree holds only the configured
        // entries.
        if( isClubLandingPageForGame == false)
        {
            createApplicationSection(other, isSlotLobby);
        }
        // The finished tree is assigned as the scene context before the base create step runs.
        m_context = s_lobby;
        base.OnLGSceneCreate();
    }
    
    /// <summary>
    /// Adds an other section listing apps from the navigator's other data, taking only app nodes
    /// whose group differs from the current target. An app goes directly under other when it has no
    /// category, a category of at most one character, or a category holding only it. Otherwise it
    /// goes under a pointOther folder named after its category. Apps whose localized project name
    /// is shorter than two characters are skipped. Icons come from the configured paths with
    /// ${name} replaced.
    /// </summary>
    private void createApplicationSection(VELDETOCategory other, bool isSlotLobby)
    {
        LGData dOther = LGApplication.app().navigator().dataOther();

        // Without other data no section is added, not even the other point.
        if (dOther == null)
            return;

        string appIconPath = dOther.attrStr("app_icon");
        string categoryIconPath = dOther.attrStr("category_icon");
        string gameIconPath = dOther.attrStr("game_icon");
        
        string[] virt;
        string absl, type, icon;
        string title;

        #region Special game maker section

        virt = "root.other".Split('.');
        absl = "other";
        type = "point";
        // The icon checks run in order and later ones win, so a web target whose name contains
        // slot gets the more games icon rather than the desktop one.
        icon = "icon/game/icon_tablet.png";
        if (LGApplication.app().isPhone())
        {
            icon = "icon/game/icon_phone.png";
        }
        if (LGApplication.app().isWeb()) 
        {
            icon = "icon/game/icon_desktop.png";
        }
        if (LGApplication.app().targetName().Contains("slot")) 
        {
            icon = "icon/icons_with_frame_web/icon_more_games.png";
        }

        // The title is localized per target, falling back to Flasher.
        title = localizable("enter.project_"+LGApplication.app().targetName(), "Flasher");

        VELDETOCategory otherCat = new VELDETOCategory(absl);
        otherCat.m_type = type;
        otherCat.m_icon = icon;
        otherCat.m_mask = false;
        otherCat.m_path = virt[virt.Length - 1];
        otherCat.m_title = title;
        VELDETOCategory catWorker = s_lobby;

        // If the configuration already had an other point, only its icon is replaced and the new
        // node is discarded. Otherwise the new node goes straight under the root.
        if (other == null)
            catWorker.subcategoryAdd(otherCat);
        else
            other.m_icon = icon;
        #endregion

        #region Application sections
        // Maps each category name to the groups that use it. Every list gets one group when its
        // key is added, so a count other than one means two or more apps share the category.
        Dictionary<string, List<string>> categories = new Dictionary<string, List<string>>();
        for (int i = 0; i < dOther.nodeCount(); i++)
        {
            LGData nd = dOther.node(i);
            if (nd.isName("app"))
            {
                if (nd.attrStr("group") != LGApplication.app().targetName())
                {
                    if (nd.isAttr("category") && nd.attrStr("category").Length >= 1)
                    {
                        if (categories.ContainsKey(nd.attrStr("category")))
                        {
                            categories[nd.attrStr("category")].Add(nd.attrStr("group"));
                        }
                        else
                        {
                            categories.Add(nd.attrStr("category"), new List<string>());
                            categories[nd.attrStr("category")].Add(nd.attrStr("group"));
                        }
                    }
                }
            }
        }

        for (int i = 0; i < dOther.nodeCount(); i++)
        {
            LGData nd = dOther.node(i);
            if (nd.isName("app"))
            {
                if (nd.attrStr("group") != LGApplication.app().targetName())
                {
                    // Apps with no category, a category of at most one character, or a category
                    // holding only this app are placed directly under other.
                    if (!nd.isAttr("category") || nd.attrStr("category").Length <= 1 || categories[nd.attrStr("category")].Count <= 1)
                    {
                        title = nd.attrStr("group");
                        // Apps whose localized project name, with an empty default, is shorter
                        // than two characters are skipped.
                        if (localizable("enter.project_" + title, "").Length < 2) continue;
                        virt = ("root.other." + title).Split('.');
                        type = "other";
                        // The ${name} placeholder in the configured icon path is replaced by the
                        // group, so icon/${name}.png becomes icon/cards.png for group cards.
                        icon = appIconPath.Replace("${name}", title);
                        // The node's url becomes absl, the value the new VELDETOCategory is
                        // constructed with.
                        absl = nd.attrStr("url");

                        VELDETOCategory cat = new VELDETOCategory(absl);
                        cat.m_type = type;
                        cat.m_icon = icon;
                        cat.m_mask = false;
                        cat.m_path = virt[virt.Length - 1];
                        cat.m_title = title;
                        catWorker = s_lobby;

                        // For virt root.other.cards the walk looks up only other, so the app is
                        // added under the other node. If other is not found, the app is dropped.
                        for (int index = 1; catWorker != null && index < virt.Length - 1; index++)
                            catWorker = catWorker.subcategoryFind(virt[index]);
                        if (catWorker != null)
                            catWorker.subcategoryAdd(cat);
                    }
                }
            }
        }

        // Creates one folder per shared category, named and titled by the category, with its icon
        // taken from the category icon path.
        foreach (var category in categories.Keys)
        {
            if (categories[category].Count != 1)
            {
                absl = category;
                title = category;
                virt = ("root.other." + absl).Split('.');
                type = "pointOther";
                icon = categoryIconPath.Replace("${name}", absl);

                VELDETOCategory cat = new VELDETOCategory(absl);
                cat.m_type = type;
                cat.m_icon = icon;
                cat.m_mask = false;
                cat.m_path = virt[virt.Length - 1];
                cat.m_title = title;
                catWorker = s_lobby;

                for (int index = 1; catWorker != null && index < virt.Length - 1; index++)
                    catWorker = catWorker.subcategoryFind(virt[index]);
                if (catWorker != null)
                    catWorker.subcategoryAdd(cat);
                
            }
        }
        

        for (int i = 0; i < dOther.nodeCount(); i++)
        {
            LGData nd = dOther.node(i);
            if (nd.isName("app"))
            {
                if (nd.attrStr("group") != LGApplication.app().targetName())
                {
                    // Uses the same condition as the folders above, so an app lands here only when
                    // its category folder was created. The walk for root.other.category.title
                    // descends through other and then the category.
                    if (nd.isAttr("category") && nd.attrStr("category").Length >= 1 && categories.ContainsKey(nd.attrStr("category")) && categories[nd.attrStr("category")].Count != 1)
                    {
                        title = nd.attrStr("group");
                        if (localizable("enter.project_" + title, "").Length < 2) continue;
                        virt = ("root.other." + nd.attrStr("category") + "." + title).Split('.');
                        type = "other";
                        icon = appIconPath.Replace("${name}", title);
                        absl = nd.attrStr("url");

                        VELDETOCategory cat = new VELDETOCategory(absl);
                        cat.m_type = type;
                        cat.m_icon = icon;
                        cat.m_mask = false;
                        cat.m_path = virt[virt.Length - 1];
                        cat.m_title = title;
                        catWorker = s_lobby;

                        for (int index = 1; catWorker != null && index < virt.Length - 1; index++)
                            catWorker = catWorker.subcategoryFind(virt[index]);
                        if (catWorker != null)
                            catWorker.subcategoryAdd(cat);

                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Social builds have the back button disabled whenever the lobby opens.
    /// </summary>
    protected override void OnLGSceneOpen()
    {
        if (LGApplication.app().isSocial())
        {
            disableBackButton();
        }
        base.OnLGSceneOpen();
    }

    protected override void OnLGSceneClose()
    {
        base.OnLGSceneClose();
    }

    protected override void OnLGSceneDestroy()
    {
        base.OnLGSceneDestroy();
    }

    protected override void onStart()
    {
        base.onStart();

        // An instant tunnel room found during create opens the game straight away, using the
        // room's path in a new table.
        if (m_cat != null) {
            m_navigator.gotoScene("LGSGame", new VELDETOTable(m_cat.m_path,1,0));
        } else {
            // On the first launches (launch count under 2) with a balance under 10000, the hello
            // scene opens and the update check is skipped for this start.
            if (LGApplication.app().launchCount() < 2 && LGApplication.app().session().balance() < 10000) {
                m_navigator.gotoScene("LGSHello");
                return;
            }

            // When the session reports an outdated version, a yes/no modal offers the update. Only
            // the yes answer is wired, to doUpdate.
            if (!LGApplication.app().session().versionUpToDate())
            {
                EVRONIAModalYesNo modal = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalYesNo)) as EVRONIAModalYesNo;
                string title = localizable("enter.update", "Update ");
                string yes = localizable("enter.update_yes", "Yes");
                string no = localizable("enter.update_no", "No");
                modal.setLabes(title, yes, no, localizable("enter.update_descr", "Download "));
                modal.onYesPressDelegate = doUpdate;
            }
        }
    }

    private void doUpdate()
    {
        Application.OpenURL(LGApplication.app().session().urlUpdate());
        // Invoke looks up applicationQuit by name and runs it one second after the update URL is
        // opened, so renaming that method stops the quit.
        Invoke("applicationQuit", 1.0f);
    }

    private void applicationQuit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Leaving the lobby ends the session rather than navigating back, except on the web when the
    /// bridge has a parent target to show.
    /// </summary>
    protected override void onNavbarBackButtonPress()
    {
        if (LGApplication.app().isSocial())
        {
            disableBackButton();
            return;
        }
        if (LGApplication.app().isWeb())
        {
            // With a missing or empty parent in the bridge's target context, the session is shut
            // down and back is disabled, as in non-web builds.
            if (LGApplication.app().webBridge().m_targetContext["parent"] == null)
            {
                LGApplication.app().session().shutdown();
                disableBackButton();
                return;
            }
            if (LGApplication.app().webBridge().m_targetContext["parent"].Length < 1)
            {
                LGApplication.app().session().shutdown();
                disableBackButton();
                return;
            }
            // Asks the web bridge to show the parent target. A non-null result moves to the
            // downloading scene; a null result moves to the fatal scene with the target show
            // error.
            if (LGApplication.app().webBridge().jsTargetShow(LGApplication.app().webBridge().m_targetContext["target"], LGApplication.app().webBridge().m_targetContext["parent"], LGApplication.app().session().infoUrlParam()) != null)
            {
                m_navigator.gotoScene("LGSDownloadingWeb");
                return;
            }
            m_navigator.gotoScene("LGSFatal", LGError.errorTargetShowFailed);
        }
        else
        {
            LGApplication.app().session().shutdown();
            disableBackButton();
        }
    }
}
