/*
 * Shows one playing card on a Unity UI object and animates it flipping from back to face. showCard
 * decodes an integer id into a suit and a value, then switches the backside and joker overlays and
 * picks the digit, picture and suit sprites. flipToFace starts the flip clip. While m_waitId is
 * set, onFlipToFaceMidpoint restarts the clip at its halfway point, so the card holds mid-flip
 * until showCard clears the flag. onFlipToFaceEnd turns the Animator off again.
 */
using UnityEngine;
using UnityEngine.UI;

public class EVRONIASlotCard : MonoBehaviour
{
    public enum CardSuit
    {
    	CardSuitNone		=	0,
        CardSuitSpades		=	1,
        CardSuitClubs		=	2,
        CardSuitDiamonds	=	3,
        CardSuitHearts		=	4,
        CardSuitJoker		=	5
    }
    /// <summary>
    /// Values begin at 2 so that (id-1)%13+2 maps straight onto them. Sprite arrays are indexed by
    /// value-2, so each needs 13 entries.
    /// </summary>
    public enum CardValue
    {
    	CardValueNone	=	0,
        CardValue2		=	2,
        CardValue3		=	3,
        CardValue4		=	4,
        CardValue5		=	5,
        CardValue6		=	6,
        CardValue7		=	7,
        CardValue8		=	8,
        CardValue9		=	9,
        CardValue10		=	10,
        CardValueJ		=	11,
        CardValueQ		=	12,
        CardValueK		=	13,
        CardValueA		=	14
    }
    public int													m_id;
    public CardSuit 											m_suit;
    public CardValue											m_value;

    [SerializeField]
    protected Image 												m_digitalImage;
    [SerializeField]
    protected Image 												m_suitImage;
    [SerializeField]
    protected Image 												m_suitSmallImage;
    [SerializeField]
    protected Image 												m_picImage;
    [SerializeField]
    protected Image 												m_backsideImage;
    [SerializeField]
    protected Image 												m_jokerImage;

    [SerializeField]
    protected Sprite[] 												m_digitalBlack;
    [SerializeField]
    protected Sprite[] 												m_digitalRed;
    [SerializeField]
    protected Sprite[] 												m_picBlack;
    [SerializeField]
    protected Sprite[] 												m_picRed;
    [SerializeField]
    protected Sprite[] 												m_suits;

    /// <summary>
    /// While set, each midpoint call replays the clip from 0.5 instead of letting it run on.
    /// showCard clears it.
    /// </summary>
    protected bool													m_waitId;
    /// <summary>
    /// True from flipToFace until onFlipToFaceEnd. It tells showCard whether an Animator may be
    /// switched off.
    /// </summary>
    protected bool													m_flip;
    public void Awake(){
    	m_flip						=						false;
    }
    /// <summary>
    /// Always restarts the clip from its first frame, even if a flip is already running.
    /// </summary>
    public void flipToFace(bool waitId = true){
    	m_waitId					=						waitId;
    	m_flip 						= 						true;
    	Animator anim 				= 						GetComponent<Animator>();
    	if (anim != null)
    	{
			anim.enabled					=					true;
  			anim.Play("card_back_to_face",-1,0f); 
  		}
    }
    public void onFlipToFaceMidpoint(){
    	Animator anim 				= 						GetComponent<Animator>();
    	if (anim != null)
    	{
	    	if (m_waitId)
	    	{
	    		anim.Play("card_back_to_face",-1,0.5f);
	    		Debug.LogWarning("animator stop in middle");
	    	}else{
	    		Debug.LogWarning("animator continue play from middle");
	    	}
	    }
    }
    public void onFlipToFaceEnd(){
    	m_flip 						= 						false;
    	Animator anim 				= 						GetComponent<Animator>();
    	if (anim != null)
    	{
    		anim.enabled				=						false;
  		}
    }
    public void hideCard(){
    	gameObject.SetActive(false);
    }
    /// <summary>
    /// Disabling the Animator only when no flip is under way lets a pending flip finish with the
    /// new face.
    /// </summary>
    public void showCard(int id){
    	gameObject.SetActive(true);
    	if (!m_flip)
    	{
	    	Animator anim 				= 						GetComponent<Animator>();
	    	if (anim != null)
	    	{
	    		anim.enabled				=						false;
	  		}
	  	}
    	m_waitId					=						false;
    	m_id 						= 						id;
    	// For example, id 14 gives suit 13/13+1=2 (Clubs) and value 13%13+2=2. id 26 gives Clubs
    	// and value 14 (Ace).
    	m_suit 						= 						(CardSuit)((id-1)/13+1);
	    m_value 					= 						(CardValue)((id-1)%13+2);
	    // For id 0 the formulas give suit 1 and value 1, because -1/13 truncates to 0. Both are
	    // reset here, and the back is shown.
	    if (m_id == 0)
	    {
	    	m_suit =												CardSuit.CardSuitNone;
	    	m_value =												CardValue.CardValueNone;
	    	if(m_backsideImage != null){
	    		m_backsideImage.gameObject.SetActive(true);
	    	}
	    }else if(m_backsideImage != null){
    		m_backsideImage.gameObject.SetActive(false);
    	}
	    // For id 53 the formula gives suit 5. For id 54 it gives 6, which this line overrides to
	    // Joker.
	    if (m_id == 53 || m_id == 54)
	    {
	    	m_suit 					= 						CardSuit.CardSuitJoker;
	    	if(m_jokerImage != null){
	    		m_jokerImage.gameObject.SetActive(true);
	    	}
	    }else if(m_jokerImage != null){
	    	m_jokerImage.gameObject.SetActive(false);
	    }
	    if (m_value >= CardValue.CardValue2){
	    	// Ids 1 to 26 (Spades, Clubs) take the black sprites. Every higher id takes the red
	    	// ones.
	    	if (m_id <= 26)
	    	{
	    		if (m_digitalImage != null){
		    		m_digitalImage.sprite			=					m_digitalBlack[(int)m_value-2];
	    		}
	    		if(m_picImage != null){
	    			m_picImage.sprite 				=					m_picBlack[(int)m_value-2];
	    		}
	    	}else{
	    		if (m_digitalImage != null){
		    		m_digitalImage.sprite			=					m_digitalRed[(int)m_value-2];
	    		}
	    		if(m_picImage != null){
	    			m_picImage.sprite 				=					m_picRed[(int)m_value-2];
	    		}
	    	}
    	}
    	// m_suits is indexed by suit-1, so it needs four entries. Jokers and id 0 leave the suit
    	// sprites as they were.
    	if (m_suit >= CardSuit.CardSuitSpades && m_suit <= CardSuit.CardSuitHearts){
    		if (m_suitImage != null){
	    		m_suitImage.sprite 					=					m_suits[(int)m_suit-1];
	    	}
	    	if(m_suitSmallImage != null){
    			m_suitSmallImage.sprite 			=					m_suits[(int)m_suit-1];
    		}
    	}
    }
}
