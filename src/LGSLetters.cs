/*
 * Runs a five-letter word-guessing minigame in which a server judges each guess and the scene only
 * displays the results. The board has 25 result cells (five turns of five letters) and 32 keyboard
 * keys. Each cell or key has four variants: unknown, fail, correct and semicorrect; showing a
 * state means activating one variant's parent object and hiding the other three. On scene creation
 * the API paths are read from the context, the keys are wired and an info request replays any
 * turns already played through pressLetter and checkArray. Live play goes pressLetter/pressBack,
 * then pressCheck, turnSend and onTurnSend, which colours the row, advances m_turn and handles the
 * win, reward, loss or unknown-word outcomes.
 */
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Models;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Scene controller for the guessing game. m_turn and m_pos locate the current cell, and the three
/// letter lists hold the best status seen so far for every guessed letter.
/// </summary>
public class LGSLetters : EVRONIASceneBase
{
    // Models

    protected VELDETOBuy m_buy;
    /// <summary>
    /// Filled only by onTurnSend when a guess wins and the response carries a reward. reset and
    /// pressWheel read it to choose the button label and where to navigate.
    /// </summary>
    protected VELDETOBuy m_reward;
    /// <summary>
    /// Elapsed time of the shake animation. RotateLetters counts it up to c_rotateTime.
    /// </summary>
    private float m_time;
    private float c_rotateTime = 1f;
    public string m_gameId;
    /// <summary>
    /// Every distinct letter submitted so far. A key whose letter appears only here, and not in the
    /// two lists below, is shown as a fail.
    /// </summary>
    public List<string> m_letters = new List<string>();
    /// <summary>
    /// Letters that were ever in the right position. This status outranks all others when the
    /// keyboard is recoloured.
    /// </summary>
    public List<string> m_corrects = new List<string>();
    /// <summary>
    /// Letters present anywhere in the word. Correct letters are added here too, so this list is a
    /// superset of m_corrects.
    /// </summary>
    public List<string> m_semicorrects = new List<string>();

    // server data paths

    protected string m_pathInfo;
    protected string m_pathTurn;
    protected string m_pathEnd;

    public Text HeaderLabel;
    public Text subheaderLabel;
    public Button TryButton;
    public Button WheelButton;
    public GameObject Keyboard;
    public Text WheelButtonLabel;

    /// <summary>
    /// The four result lists each hold 25 cells, indexed turn*5+position. For example, turn 2,
    /// position 3 is index 13. Only the unknown list's text is typed into; the other lists get the
    /// letter copied in when a row is judged.
    /// </summary>
    public List<TMP_Text> m_resultsUnknown;
    public List<TMP_Text> m_resultsFail;
    public List<TMP_Text> m_resultsCorrect;
    public List<TMP_Text> m_resultsSemicorrect;

    /// <summary>
    /// The four keyboard lists each hold 32 keys in the same order, so index i is the same letter
    /// in every list. The letter itself is read from the unknown variant's text.
    /// </summary>
    public List<TMP_Text> m_keyboardUnknown;
    public List<TMP_Text> m_keyboardFail;
    public List<TMP_Text> m_keyboardCorrect;
    public List<TMP_Text> m_keyboardSemicorrect;

    /// <summary>
    /// Index of the next empty cell in the current row. Values 0 to 5 mean typing, and 5 means the
    /// row is full. The value 7 locks input after a win or loss: pressLetter rejects it because it
    /// is above 4, and pressBack and pressCheck reject it explicitly.
    /// </summary>
    public int m_pos;
    /// <summary>
    /// Number of rows already judged, from 0 to 5. It is the row offset in every turn*5+position
    /// index.
    /// </summary>
    public int m_turn;
    /// <summary>
    /// Shapes the shake of a rejected word. RotateLetters scales its output by 15 degrees.
    /// </summary>
    public AnimationCurve m_curve;

    /// <summary>
    /// Removes this scene from the navigator before switching to the bank scene.
    /// </summary>
    public void onTopUpButtonPress()
    {
        removeFromNavigator();
        m_navigator.gotoScene("LGSBank");
    }

    // Create Scene

    protected override void OnLGSceneCreate()
    {
        // Session & Navigator Setup

        base.OnLGSceneCreate();

        // initial & dynamic scene vars

        m_gameId = "";

        // init request models

        m_buy = m_context as VELDETOBuy;

        // Assign Service Urls/Paths

        m_pathInfo = m_buy.m_api["path_info"];
        // Each path is looked up by key in the context's API dictionary. m_buy must therefore be a
        // VELDETOBuy that carries all three entries, or this lookup fails before any UI is set up.
        m_pathTurn = m_buy.m_api["path_turn"];
        m_pathEnd = m_buy.m_api["path_end"];

        // Assign UI Elements

        setCaption(localizable("letters.titleLetters", "5 букв"));

        // Setup Keyboard

        for(int i = 0; i < 32; i++)
        {
            // The letter is copied into a variable that is local to the loop body, so each
            // listener captures its own letter. If the listeners captured i instead, they would
            // all see the loop's final value when clicked.
            string cur = m_keyboardUnknown[i].text;

            // All four variants of a key get the same listener, so the key types its letter
            // whichever colour state is currently active.
            m_keyboardUnknown[i].transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(()=>{
                pressLetter(cur);
            });

            m_keyboardCorrect[i].transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(()=>{
                pressLetter(cur);
            });

            m_keyboardFail[i].transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(()=>{
                pressLetter(cur);
            });

            m_keyboardSemicorrect[i].transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(()=>{
                pressLetter(cur);
            });
        }

        // Reset level

        reset();

        // Start Level

        infoSend();
    }

    /// <summary>
    /// Returns the board to an empty first turn: all cells and keys show unknown, the lists are
    /// cleared, m_pos and m_turn are 0, and the keyboard is shown with the wheel button hidden. The
    /// info response calls it again before replaying turns, so state left from an earlier load does
    /// not mix with the replay.
    /// </summary>
    public void reset()
    {
        HeaderLabel.text = localizable("letters.helpLetters","");

        if(subheaderLabel != null) subheaderLabel.text = localizable("letters.subtitleLetters","");

        // m_reward is still null on a fresh scene, so the exit label is chosen unless a minigame
        // reward has already been set.
        if(m_reward != null && m_reward.m_actionType == "minigame")
        {
            WheelButtonLabel.text = localizable("letters.awardButton","");
        }
        else
        {
            WheelButtonLabel.text = localizable("letters.exitButton","");
        }
        
        
        WheelButton.gameObject.SetActive(false);
        Keyboard.gameObject.SetActive(true);

        m_pos = 0;
        m_turn = 0;

        // The count of 25 must match the length of the result lists, and the count of 32 in the
        // next loop must match the keyboard lists. Shorter lists throw an out-of-range error here.
        for(int i = 0; i < 25; i++)
        {
            m_resultsUnknown[i].text = "";
            m_resultsCorrect[i].text = "";
            m_resultsFail[i].text = "";
            m_resultsSemicorrect[i].text = "";

            m_resultsUnknown[i].transform.parent.gameObject.SetActive(true);
            m_resultsCorrect[i].transform.parent.gameObject.SetActive(false);
            m_resultsFail[i].transform.parent.gameObject.SetActive(false);
            m_resultsSemicorrect[i].transform.parent.gameObject.SetActive(false);
        }

        for(int i = 0; i < 32; i++)
        {
            m_keyboardUnknown[i].transform.parent.gameObject.SetActive(true);
            m_keyboardCorrect[i].transform.parent.gameObject.SetActive(false);
            m_keyboardFail[i].transform.parent.gameObject.SetActive(false);
            m_keyboardSemicorrect[i].transform.parent.gameObject.SetActive(false);
        }

        // Stays disabled until pressLetter fills the fifth cell of the row.
        TryButton.interactable = false;

        m_letters.Clear();
        m_corrects.Clear();
        m_semicorrects.Clear();
    }

    // Game Logic

    public void pressLetter(string s)
	{
        Debug.Log(s);

        // Ignores input once the row is full (m_pos 5) or locked (m_pos 7).
        if(m_pos > 4)return;

        // Writes into the current row. For example, m_turn 1 and m_pos 2 write cell 7.
        m_resultsUnknown[m_turn*5+m_pos].text = s;

        m_pos++;

        // The try button becomes usable only on the fifth letter. Every other keystroke disables
        // it.
        if(m_pos == 5)
        {
            TryButton.interactable = true;
        }
        else
        {
            TryButton.interactable = false;
        }
    }

    /// <summary>
    /// Each pressBack stops at position 0, so five calls empty a row from any fill level between 1
    /// and 5.
    /// </summary>
    public void pressClear()
    {
        pressBack();
        pressBack();
        pressBack();
        pressBack();
        pressBack();
    }

    public void pressBack()
    {
        // Position 0 has nothing to delete, and 7 is the locked end-of-game state.
        if(m_pos == 0 || m_pos == 7)return;

        // Clears the last filled cell, which is one to the left of m_pos.
        m_resultsUnknown[m_turn*5+m_pos-1].text = "";

        m_pos--;

        TryButton.interactable = false;

        // Restores the white text that a rejected word turned red, and the help header below
        // replaces the "no such word" message.
        m_resultsUnknown[m_turn*5+0].color = Color.white;
        m_resultsUnknown[m_turn*5+1].color = Color.white;
        m_resultsUnknown[m_turn*5+2].color = Color.white;
        m_resultsUnknown[m_turn*5+3].color = Color.white;
        m_resultsUnknown[m_turn*5+4].color = Color.white;

        HeaderLabel.text = localizable("letters.helpLetters","");
    }

    /// <summary>
    /// Runs only when the row is full, at most five turns have been judged and the button is
    /// enabled. After a rejected word the button stays disabled until a letter is deleted and
    /// retyped.
    /// </summary>
    public void pressCheck()
    {
        if(m_pos != 5)return;
        if(m_turn > 4)return;
        if(!TryButton.interactable)return;

        string word = "";

        // Joins the five cell texts of the current row. The word is lower-cased before it is sent.
        for(int i = 0; i < 5; i++)
        {
            var id = m_turn*5 + i;
            var letter = m_resultsUnknown[id].text;
            word = word+letter;
        } 

        turnSend(word.ToLower());

        // Disabled while the request is pending. onTurnSend decides what happens next.
        TryButton.interactable = false;
    }

    /// <summary>
    /// Judges the current row against a known word on the client. A letter matching at its own
    /// position is correct, one found elsewhere in the word is semicorrect, and any other letter
    /// fails. Both comparisons ignore case. The keyboard and turn are then updated the same way as
    /// in the server-driven paths.
    /// </summary>
    public void check(string word)
	{
        bool win = true;

        for(int i = 0; i < 5; i++)
        {
            var id = m_turn*5 + i;
            var letter = m_resultsUnknown[id].text;

            if(!m_letters.Contains(letter))
            {
                m_letters.Add(letter);
            }

            m_resultsCorrect[id].text = letter;
            m_resultsFail[id].text = letter;
            m_resultsSemicorrect[id].text = letter;

            m_resultsUnknown[id].transform.parent.gameObject.SetActive(false);

            // The single character at position i is tested with Contains. For a one-letter cell
            // this amounts to an equality check.
            if(word.Substring(i,1).ToLower().Contains(letter.ToLower()))
            {
                if(!m_corrects.Contains(letter))
                {
                    m_corrects.Add(letter);
                }

                if(!m_semicorrects.Contains(letter))
                {
                    m_semicorrects.Add(letter);
                }

                m_resultsCorrect[id].transform.parent.gameObject.SetActive(true);
                m_resultsFail[id].transform.parent.gameObject.SetActive(false);
                m_resultsSemicorrect[id].transform.parent.gameObject.SetActive(false);
            }
            else if(word.ToLower().Contains(letter.ToLower()))
            {
                win = false;

                if(!m_semicorrects.Contains(letter))
                {
                    m_semicorrects.Add(letter);
                }

                m_resultsCorrect[id].transform.parent.gameObject.SetActive(false);
                m_resultsFail[id].transform.parent.gameObject.SetActive(false);
                m_resultsSemicorrect[id].transform.parent.gameObject.SetActive(true);
            }
            else
            {
                win = false;

                m_resultsCorrect[id].transform.parent.gameObject.SetActive(false);
                m_resultsFail[id].transform.parent.gameObject.SetActive(true);
                m_resultsSemicorrect[id].transform.parent.gameObject.SetActive(false);
            }
        }

        // Recolours every key by priority: correct, then semicorrect, then fail, then unknown. A
        // key therefore keeps the best status its letter ever earned. A letter that was once
        // correct stays green even if a later guess puts it in the wrong place.
        for(int i = 0; i < 32; i++)
        {
            string letter = m_keyboardUnknown[i].text;

            if(m_corrects.Contains(letter))
            {
                m_keyboardUnknown[i].transform.parent.gameObject.SetActive(false);
                m_keyboardCorrect[i].transform.parent.gameObject.SetActive(true);
                m_keyboardFail[i].transform.parent.gameObject.SetActive(false);
                m_keyboardSemicorrect[i].transform.parent.gameObject.SetActive(false);
            }
            else if(m_semicorrects.Contains(letter))
            {
                m_keyboardUnknown[i].transform.parent.gameObject.SetActive(false);
                m_keyboardCorrect[i].transform.parent.gameObject.SetActive(false);
                m_keyboardFail[i].transform.parent.gameObject.SetActive(false);
                m_keyboardSemicorrect[i].transform.parent.gameObject.SetActive(true);
            }
            else if(m_letters.Contains(letter))
            {
                m_keyboardUnknown[i].transform.parent.gameObject.SetActive(false);
                m_keyboardCorrect[i].transform.parent.gameObject.SetActive(false);
                m_keyboardFail[i].transform.parent.gameObject.SetActive(true);
                m_keyboardSemicorrect[i].transform.parent.gameObject.SetActive(false);
            }
            else
            {
                m_keyboardUnknown[i].transform.parent.gameObject.SetActive(true);
                m_keyboardCorrect[i].transform.parent.gameObject.SetActive(false);
                m_keyboardFail[i].transform.parent.gameObject.SetActive(false);
                m_keyboardSemicorrect[i].transform.parent.gameObject.SetActive(false);
            }
        }

        m_turn++;

        m_pos = 0;

        TryButton.interactable = false;

        if(win)
        {
            HeaderLabel.text = localizable("letters.winLetters","");

            // The value 7 locks all input. The keyboard is hidden and the wheel button becomes the
            // only way to leave.
            m_pos = 7;
            TryButton.gameObject.SetActive(false);
            WheelButton.gameObject.SetActive(true);
            Keyboard.SetActive(false);
        }
        else
        {
            // After the fifth failed row the header shows the loss message and input is locked.
            if(m_turn == 5)
            {
                HeaderLabel.text = localizable("letters.loseLetters","");

                m_pos = 7;
            }
        }
    }

    /// <summary>
    /// Same judging as check, but each letters[i] is a list of flags from the server. Index 1 means
    /// right position and index 0 means present in the word, and index 1 is checked first. This is
    /// used to replay turns from the info response.
    /// </summary>
    public void checkArray(List<object> letters)
	{
        bool win = true;

        for(int i = 0; i < 5; i++)
        {
            var id = m_turn*5 + i;
            var letter = m_resultsUnknown[id].text;

            if(!m_letters.Contains(letter))
            {
                m_letters.Add(letter);
            }

            m_resultsCorrect[id].text = letter;
            m_resultsFail[id].text = letter;
            m_resultsSemicorrect[id].text = letter;

            m_resultsUnknown[id].transform.parent.gameObject.SetActive(false);

            // Each element must be a list whose first two items are booleans. Any other shape
            // throws on the cast.
            if((bool)(letters[i] as List<object>)[1])
            {
                if(!m_corrects.Contains(letter))
                {
                    m_corrects.Add(letter);
                }

                if(!m_semicorrects.Contains(letter))
                {
                    m_semicorrects.Add(letter);
                }

                m_resultsCorrect[id].transform.parent.gameObject.SetActive(true);
                m_resultsFail[id].transform.parent.gameObject.SetActive(false);
                m_resultsSemicorrect[id].transform.parent.gameObject.SetActive(false);
            }
            else if((bool)(letters[i] as List<object>)[0])
            {
                win = false;

                if(!m_semicorrects.Contains(letter))
                {
                    m_semicorrects.Add(letter);
                }

                m_resultsCorrect[id].transform.parent.gameObject.SetActive(false);
                m_resultsFail[id].transform.parent.gameObject.SetActive(false);
                m_resultsSemicorrect[id].transform.parent.gameObject.SetActive(true);
            }
            else
            {
                win = false;

                m_resultsCorrect[id].transform.parent.gameObject.SetActive(false);
                m_resultsFail[id].transform.parent.gameObject.SetActive(true);
                m_resultsSemicorrect[id].transform.parent.gameObject.SetActive(false);
            }
        }

        for(int i = 0; i < 32; i++)
        {
            string letter = m_keyboardUnknown[i].text;

            if(m_corrects.Contains(letter))
            {
                m_keyboardUnknown[i].transform.parent.gameObject.SetActive(false);
                m_keyboardCorrect[i].transform.parent.gameObject.SetActive(true);
                m_keyboardFail[i].transform.parent.gameObject.SetActive(false);
                m_keyboardSemicorrect[i].transform.parent.gameObject.SetActive(false);
            }
            else if(m_semicorrects.Contains(letter))
            {
                m_keyboardUnknown[i].transform.parent.gameObject.SetActive(false);
                m_keyboardCorrect[i].transform.parent.gameObject.SetActive(false);
                m_keyboardFail[i].transform.parent.gameObject.SetActive(false);
                m_keyboardSemicorrect[i].transform.parent.gameObject.SetActive(true);
            }
            else if(m_letters.Contains(letter))
            {
                m_keyboardUnknown[i].transform.parent.gameObject.SetActive(false);
                m_keyboardCorrect[i].transform.parent.gameObject.SetActive(false);
                m_keyboardFail[i].transform.parent.gameObject.SetActive(true);
                m_keyboardSemicorrect[i].transform.parent.gameObject.SetActive(false);
            }
            else
            {
                m_keyboardUnknown[i].transform.parent.gameObject.SetActive(true);
                m_keyboardCorrect[i].transform.parent.gameObject.SetActive(false);
                m_keyboardFail[i].transform.parent.gameObject.SetActive(false);
                m_keyboardSemicorrect[i].transform.parent.gameObject.SetActive(false);
            }
        }

        m_turn++;

        m_pos = 0;

        TryButton.interactable = false;

        if(win)
        {
            HeaderLabel.text = localizable("letters.winLetters","");

            m_pos = 7;
            TryButton.gameObject.SetActive(false);
            WheelButton.gameObject.SetActive(true);
            Keyboard.SetActive(false);
        }
        else
        {
            // Unlike check, a loss here also shows the wheel button and hides the keyboard, so a
            // replayed lost game can still be exited.
            if(m_turn == 5)
            {
                HeaderLabel.text = localizable("letters.loseLetters","");

                m_pos = 7;

                WheelButton.gameObject.SetActive(true);
                Keyboard.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A minigame reward goes back from this scene and then opens the reward's URL, passing the
    /// reward as the next scene's context. A points reward, any other reward, or no reward only
    /// goes back.
    /// </summary>
    public void pressWheel()
    {
        if(m_reward != null)
        {
            if(m_reward.m_actionType == "minigame")
            {
                m_navigator.sceneBack(true);
                m_navigator.gotoScene(m_reward.m_url,m_reward);
                return;
            }
            else
            {
                m_navigator.sceneBack(false);
                return;
            }
        }

        m_navigator.sceneBack(false);
    }

    // Info request

    public void infoSend()
    {
        // Shows a waiting modal. The response handler always hides it first, before any other
        // check.
        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");

        string path = m_pathInfo;
        // The JSON is built by concatenation from the session key and the activity id. onInfoSend
        // receives the reply.
        string data =  "{\"key\":\""+LGApplication.app().session().key()+"\",\"activity_id\":\""+m_buy.m_bonusId.ToString()+"\"}";

        LGApplication.app().session().httpSend(path, data, onInfoSend, true);
    }

    private void onInfoSend(LGEvent e)
    {
        LGApplication.app().modalmanager().modalWaitHide(true);

        string s = (e.m_data as LGHttpString).responseString();

        // An empty response or a body that does not decode to an object is logged and leaves the
        // board as reset.
        if(s.Length < 1)
        {
            logMsg("Info Failed");
            return;
        }

        Dictionary<string, object> dict = MiniJson.JsonDecode(s) as Dictionary<string, object>;

        if(dict == null)
        {
            logMsg("Info Failed");
            return;
        }

        // The response must contain a string "result" key. The lookups below also expect
        // "mini_game_id" whenever the result is "ok".
        string result = dict["result"] as string;

        if(result.Equals("ok"))
        {
            logMsg("Info Successful");

            reset();

            // The game id is kept for turnSend, which sends it with every guess.
            m_gameId = LGCommon.urlDecode(dict["mini_game_id"] as string);
            
            List<object> data = dict["data"] as List<object>;

            if(data == null)
            {
                return;
            }

            // Replays each earlier turn: the word is typed letter by letter in upper case to fill
            // the current row, then checkArray judges it and advances m_turn. Each stored word
            // must be at least five characters long for the Substring calls to succeed.
            foreach(var item in data)
            {
                Dictionary<string, object> turn = item as Dictionary<string, object>;

                string word = turn["word"] as string;

                for(int j = 0; j < 5; j++)
                {
                    pressLetter(word.Substring(j,1).ToUpper());
                }
                
                checkArray(turn["letters"] as List<object>);
            }

            // When present, this text replaces the header set by the replay.
            if(dict.ContainsKey("secret_data"))
            {
                HeaderLabel.text = dict["secret_data"] as string;
            }
        }
        else
        {
            logMsg("Info Failed");
        }
    }
    
    // Turn request

    public void turnSend(string word)
    {
        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");

        string path = m_pathTurn;
        // Sends the lower-cased guess along with the key, activity id and game id. The word is
        // inserted into the JSON text as it stands.
        string data =  "{\"key\":\""+LGApplication.app().session().key()+"\",\"activity_id\":\""+m_buy.m_bonusId.ToString()+"\",\"mini_game_id\":\""+m_gameId+"\",\"data\":{\"word\":\""+word+"\"}}";

        LGApplication.app().session().httpSend(path, data, onTurnSend, true);
    }

    private void onTurnSend(LGEvent e)
    {
        LGApplication.app().modalmanager().modalWaitHide(true);

        string s = (e.m_data as LGHttpString).responseString();

        if(s.Length < 1)
        {
            logMsg("Turn Failed");
            return;
        }

        Dictionary<string, object> dict = MiniJson.JsonDecode(s) as Dictionary<string, object>;

        if(dict == null)
        {
            logMsg("Turn Failed");
            return;
        }

        // There are three outcomes: "ok" judges the row, "game_error" rejects the word without
        // using a turn, and anything else is only logged.
        string result = dict["result"] as string;

        if(result.Equals("ok"))
        {
            logMsg("Turn Successful");

            List<object> data = dict["data"] as List<object>;
            // The last entry of data is taken as the turn just played. Its "letters" flags are
            // read exactly as in checkArray.
            Dictionary<string, object> turn = data[data.Count-1] as Dictionary<string, object>;
            List<object> letters = turn["letters"] as List<object>;

            // show result

            for(int i = 0; i < 5; i++)
            {
                // The colouring code here repeats checkArray inline, but it does not track win.
                // The "same" flag below decides that instead.
                var id = m_turn*5 + i;
                var letter = m_resultsUnknown[id].text;

                if(!m_letters.Contains(letter))
                {
                    m_letters.Add(letter);
                }

                m_resultsCorrect[id].text = letter;
                m_resultsFail[id].text = letter;
                m_resultsSemicorrect[id].text = letter;

                m_resultsUnknown[id].transform.parent.gameObject.SetActive(false);

                if((bool)(letters[i] as List<object>)[1])
                {
                    if(!m_corrects.Contains(letter))
                    {
                        m_corrects.Add(letter);
                    }

                    if(!m_semicorrects.Contains(letter))
                    {
                        m_semicorrects.Add(letter);
                    }

                    m_resultsCorrect[id].transform.parent.gameObject.SetActive(true);
                    m_resultsFail[id].transform.parent.gameObject.SetActive(false);
                    m_resultsSemicorrect[id].transform.parent.gameObject.SetActive(false);
                }
                else if((bool)(letters[i] as List<object>)[0])
                {
                    if(!m_semicorrects.Contains(letter))
                    {
                        m_semicorrects.Add(letter);
                    }

                    m_resultsCorrect[id].transform.parent.gameObject.SetActive(false);
                    m_resultsFail[id].transform.parent.gameObject.SetActive(false);
                    m_resultsSemicorrect[id].transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    m_resultsCorrect[id].transform.parent.gameObject.SetActive(false);
                    m_resultsFail[id].transform.parent.gameObject.SetActive(true);
                    m_resultsSemicorrect[id].transform.parent.gameObject.SetActive(false);
                }
            }

            // Applies the same keyboard priority as the other judging paths.
            for(int i = 0; i < 32; i++)
            {
                string letter = m_keyboardUnknown[i].text;

                if(m_corrects.Contains(letter))
                {
                    m_keyboardUnknown[i].transform.parent.gameObject.SetActive(false);
                    m_keyboardCorrect[i].transform.parent.gameObject.SetActive(true);
                    m_keyboardFail[i].transform.parent.gameObject.SetActive(false);
                    m_keyboardSemicorrect[i].transform.parent.gameObject.SetActive(false);
                }
                else if(m_semicorrects.Contains(letter))
                {
                    m_keyboardUnknown[i].transform.parent.gameObject.SetActive(false);
                    m_keyboardCorrect[i].transform.parent.gameObject.SetActive(false);
                    m_keyboardFail[i].transform.parent.gameObject.SetActive(false);
                    m_keyboardSemicorrect[i].transform.parent.gameObject.SetActive(true);
                }
                else if(m_letters.Contains(letter))
                {
                    m_keyboardUnknown[i].transform.parent.gameObject.SetActive(false);
                    m_keyboardCorrect[i].transform.parent.gameObject.SetActive(false);
                    m_keyboardFail[i].transform.parent.gameObject.SetActive(true);
                    m_keyboardSemicorrect[i].transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    m_keyboardUnknown[i].transform.parent.gameObject.SetActive(true);
                    m_keyboardCorrect[i].transform.parent.gameObject.SetActive(false);
                    m_keyboardFail[i].transform.parent.gameObject.SetActive(false);
                    m_keyboardSemicorrect[i].transform.parent.gameObject.SetActive(false);
                }
            }

            m_turn++;

            m_pos = 0;

            TryButton.interactable = false;

            // reward

            if((bool)turn["same"])
            {
                HeaderLabel.text = localizable("letters.winLetters","");

                m_pos = 7;
                TryButton.interactable = false;
                WheelButton.gameObject.SetActive(true);
                Keyboard.SetActive(false);

                if(dict.ContainsKey("reward"))
                {
                    Dictionary<string, object> reward = dict["reward"] as Dictionary<string, object>;

                    m_reward = new VELDETOBuy();

                    // A reward with "activity_id" becomes a playable minigame. The id fills both
                    // m_id and m_bonusId, and its API is rebuilt below. A reward with "points"
                    // instead records only the type and the amount.
                    if(reward.ContainsKey("activity_id"))
                    {
                        m_reward.m_id = System.Convert.ToInt32(reward["activity_id"]);
                        m_reward.m_bonusId = System.Convert.ToInt32(reward["activity_id"]);
                        m_reward.m_actionType = reward["action_type"] as string;
                        m_reward.m_url = reward["url"] as string;

                        m_reward.m_api = new Dictionary<string, string>();

                        Dictionary<string, object> api = reward["api"] as Dictionary<string, object>;

                        if(api != null)
                        {
                            // A short domain name is replaced with an https URL from the session.
                            // An unrecognised domain stays as given and is used as the prefix as
                            // it is.
                            string domain = api["domain"] as string;

                            if(domain == "cgi") domain = "https://"+LGSession.getUrlCgi();
                            if(domain == "img") domain = "https://"+LGSession.getUrlImg();
                            if(domain == "ps") domain = "https://"+LGSession.getUrlPs();
                            if(domain == "Auth") domain = "https://"+LGSession.getUrlAuth();
                            if(domain == "Nodejs") domain = "https://"+LGSession.getUrlNodejs();
                            if(domain == "Single") domain = "https://"+LGSession.getUrlSingle();

                            // Only keys containing "path" are copied, each prefixed with the
                            // domain. For example, a "path_info" entry becomes domain plus its
                            // value, which is the form OnLGSceneCreate expects from its context.
                            foreach(var key in api.Keys)
                            {
                                if(key.Contains("path"))
                                {
                                    m_reward.m_api.Add(key,domain+api[key]);
                                }
                            }
                        }
                    }
                    else if(reward.ContainsKey("points"))
                    {
                        m_reward.m_actionType = reward["action_type"] as string;
                        m_reward.m_amount = System.Convert.ToInt32(reward["points"]);
                    }
                }

                // A minigame reward shows the award message. Points rewards and the no-reward case
                // both show the plain win message.
                if(m_reward != null && m_reward.m_actionType == "points")
                {
                    HeaderLabel.text = localizable("letters.winLetters","");
                }
                else if(m_reward != null && m_reward.m_actionType == "minigame")
                {
                    HeaderLabel.text = localizable("letters.awardLetters","");
                }
                else
                {
                    HeaderLabel.text = localizable("letters.winLetters","");
                }

                if(m_reward != null && m_reward.m_actionType == "minigame")
                {
                    WheelButtonLabel.text = localizable("letters.awardButton","");
                }
                else
                {
                    WheelButtonLabel.text = localizable("letters.exitButton","");
                }
            }
            else
            {
                // A non-winning fifth turn locks input and shows the loss message, and the wheel
                // button serves as the exit.
                if(m_turn == 5)
                {
                    HeaderLabel.text = localizable("letters.loseLetters","");

                    m_pos = 7;

                    WheelButton.gameObject.SetActive(true);
                    Keyboard.SetActive(false);
                }
            }

            return;
        }
        else if(result.Equals("game_error"))
        {
            HeaderLabel.text = localizable("letters.noSuchWord","");

            TryButton.interactable = false;

            logMsg("No Such word");

            m_resultsUnknown[m_turn*5+0].color = Color.red;
            m_resultsUnknown[m_turn*5+1].color = Color.red;
            m_resultsUnknown[m_turn*5+2].color = Color.red;
            m_resultsUnknown[m_turn*5+3].color = Color.red;
            m_resultsUnknown[m_turn*5+4].color = Color.red;

            error();
        }
        else
        {
            logMsg("Turn Failed");
        }
    }

    /// <summary>
    /// Starts the shake for the current row. Each call starts another coroutine, so a repeat
    /// rejection during a shake runs two coroutines at once, and both reset m_time.
    /// </summary>
    public void error()
    {
        StartCoroutine(RotateLetters());
    }

    private IEnumerator RotateLetters()
    {
        m_time = 0f;

        // Waits until the end of each frame, then adds that frame's delta. For example, halfway
        // through with a curve value of 0.5 the angle is 7.5 degrees. Cells 0, 2 and 4 tilt
        // negative and cells 1 and 3 positive, so neighbours lean opposite ways. The last computed
        // angle is left in place, so the curve's end value sets the resting tilt.
        while (m_time < c_rotateTime)
        {
            yield return new WaitForEndOfFrame();

            m_time += Time.deltaTime;

            float angle = 15f*m_curve.Evaluate(m_time/c_rotateTime);

            m_resultsUnknown[m_turn*5+0].transform.eulerAngles = new Vector3(0,0,-angle);
            m_resultsUnknown[m_turn*5+1].transform.eulerAngles = new Vector3(0,0,angle);
            m_resultsUnknown[m_turn*5+2].transform.eulerAngles = new Vector3(0,0,-angle);
            m_resultsUnknown[m_turn*5+3].transform.eulerAngles = new Vector3(0,0,angle);
            m_resultsUnknown[m_turn*5+4].transform.eulerAngles = new Vector3(0,0,-angle);
        }
    }

    /// <summary>
    /// Each physical key, on release, types the Cyrillic letter found at that key's position in the
    /// Russian keyboard layout, covering 32 letters. Backspace deletes and Return submits. All of
    /// it goes through the same guards as the on-screen buttons.
    /// </summary>
    private void Update()
    {
        if(Input.GetKeyUp(KeyCode.Q))
        {
            pressLetter("Й");
        }

        if(Input.GetKeyUp(KeyCode.W))
        {
            pressLetter("Ц");
        }

        if(Input.GetKeyUp(KeyCode.E))
        {
            pressLetter("У");
        }

        if(Input.GetKeyUp(KeyCode.R))
        {
            pressLetter("К");
        }

        if(Input.GetKeyUp(KeyCode.T))
        {
            pressLetter("Е");
        }

        if(Input.GetKeyUp(KeyCode.Y))
        {
            pressLetter("Н");
        }

        if(Input.GetKeyUp(KeyCode.U))
        {
            pressLetter("Г");
        }

        if(Input.GetKeyUp(KeyCode.I))
        {
            pressLetter("Ш");
        }

        if(Input.GetKeyUp(KeyCode.O))
        {
            pressLetter("Щ");
        }

        if(Input.GetKeyUp(KeyCode.P))
        {
            pressLetter("З");
        }

        if(Input.GetKeyUp(KeyCode.LeftBracket))
        {
            pressLetter("Х");
        }

        if(Input.GetKeyUp(KeyCode.RightBracket))
        {
            pressLetter("Ъ");
        }

        if(Input.GetKeyUp(KeyCode.A))
        {
            pressLetter("Ф");
        }

        if(Input.GetKeyUp(KeyCode.S))
        {
            pressLetter("Ы");
        }

        if(Input.GetKeyUp(KeyCode.D))
        {
            pressLetter("В");
        }

        if(Input.GetKeyUp(KeyCode.F))
        {
            pressLetter("А");
        }

        if(Input.GetKeyUp(KeyCode.G))
        {
            pressLetter("П");
        }

        if(Input.GetKeyUp(KeyCode.H))
        {
            pressLetter("Р");
        }

        if(Input.GetKeyUp(KeyCode.J))
        {
            pressLetter("О");
        }

        if(Input.GetKeyUp(KeyCode.K))
        {
            pressLetter("Л");
        }

        if(Input.GetKeyUp(KeyCode.L))
        {
            pressLetter("Д");
        }

        if(Input.GetKeyUp(KeyCode.Semicolon))
        {
            pressLetter("Ж");
        }

        if(Input.GetKeyUp(KeyCode.Quote))
        {
            pressLetter("Э");
        }
        
        if(Input.GetKeyUp(KeyCode.Z))
        {
            pressLetter("Я");
        }

        if(Input.GetKeyUp(KeyCode.X))
        {
            pressLetter("Ч");
        }

        if(Input.GetKeyUp(KeyCode.C))
        {
            pressLetter("С");
        }

        if(Input.GetKeyUp(KeyCode.V))
        {
            pressLetter("М");
        }

        if(Input.GetKeyUp(KeyCode.B))
        {
            pressLetter("И");
        }

        if(Input.GetKeyUp(KeyCode.N))
        {
            pressLetter("Т");
        }

        if(Input.GetKeyUp(KeyCode.M))
        {
            pressLetter("Ь");
        }

        if(Input.GetKeyUp(KeyCode.Comma))
        {
            pressLetter("Б");
        }

        if(Input.GetKeyUp(KeyCode.Period))
        {
            pressLetter("Ю");
        }

        if(Input.GetKeyUp(KeyCode.Backspace))
        {
            pressBack();
        }

        if(Input.GetKeyUp(KeyCode.Return))
        {
            pressCheck();
        }
    }
}
