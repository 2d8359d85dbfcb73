/*
 * Shows a news list. On start it sets the localized title and empties the news container. It then
 * sorts the news from the application's news module newest first, using their dash-separated time,
 * and creates a cell for at most the first capacity items. Each cell calls back into OnCellPress,
 * which opens a modal with that item's name and content and a localized close label.
 */
using System;
using System.Collections.Generic;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Modules.News;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIANews : EVRONIAObject {

    //  data place
    [SerializeField] protected Text m_title;    // Title Text

    // news content
    [SerializeField] protected RectTransform m_newsPlace;   // News place
    [SerializeField] protected EVRONIAObject m_newsPrefab;      // News prefab
    protected LGNews m_news;                                // News object
    protected List<VELDETONews> m_list;                         // List of news
    public const int capacity = 10;                         // Capacity of news counts

    // when activated
    public void OnCellPress(VELDETONews model)
    {
        // The result of modalShow is cast with as, so modal is null when the shown object is not
        // an EVRONIAModalNews.
        EVRONIAModalNews modal = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalNews)) as EVRONIAModalNews;
        modal.setLabes(model.m_name, model.m_content, localizable("lobby.modalExternalNo", "Close"));
    }

    protected GameObject createItem(VELDETONews model)
    {
        EVRONIANewsCell lgvnewsCell = m_newsPrefab.instantiate<EVRONIANewsCell>(m_newsPlace);
        // A press on the cell comes back to this list through the delegate, so the modal is opened
        // here and not by the cell.
        lgvnewsCell.onCellPressDelegate = OnCellPress;
        lgvnewsCell.setModel(model);
        return lgvnewsCell.gameObject;
    }

    protected override void onStart()
    {
        m_title.text = localizable("lobby.titleNews", "News");
        m_news = LGApplication.app().news();
        // DetachChildren unparents any cells already in the container, so the list built below is
        // its only content. The detached objects are not destroyed here.
        m_newsPlace.DetachChildren();

        m_list = m_news.news();
        // Compares year, then month, then day as integers, and returns -1 when x is later, so
        // newer items come first. For example, equal years with x month 5 and y month 4 return -1,
        // and x is placed before y. Equal dates return 0.
        m_list.Sort((VELDETONews x, VELDETONews y) =>
		{
			try {
				String[] xdate = x.m_time.Split('-');
				String[] ydate = y.m_time.Split('-');
				
				//year sort
				if( LGCommon.stringToInt(xdate[0]) > LGCommon.stringToInt(ydate[0])) return -1;
				if( LGCommon.stringToInt(xdate[0]) < LGCommon.stringToInt(ydate[0])) return 1;
				
				//month sort
				if( LGCommon.stringToInt(xdate[1]) > LGCommon.stringToInt(ydate[1])) return -1;
				if( LGCommon.stringToInt(xdate[1]) < LGCommon.stringToInt(ydate[1])) return 1;
				
				//day sort
				if( LGCommon.stringToInt(xdate[2]) > LGCommon.stringToInt(ydate[2])) return -1;
				if( LGCommon.stringToInt(xdate[2]) < LGCommon.stringToInt(ydate[2])) return 1;
				
				return 0;
			}
			catch(Exception e) 
			{
				// Reached when a time has fewer than three dash-separated parts, or when parsing
				// throws. The pair is then ordered by descending m_id instead.
				Debug.Log("!?");
				if (x.m_id > y.m_id) return -1;
				if (x.m_id < y.m_id) return 1;
				return 0;
			}
		});
        // Only the first capacity items after sorting get cells. With 14 news items the 10 newest
        // are shown and 4 are left out; with 3 items all 3 are shown.
        for (int i = 0; i < Mathf.Min(m_list.Count, capacity); i++)
            createItem(m_list[i]);
	}
}
