/*
 * A plain data record for one multiplayer tutorial step: popup text, the action tied to the step,
 * an optional arrow with its position and direction, and the panel placement. The five
 * constructors combine these parts; each one sets m_bButton only for the Next and Ok actions, and
 * each one that takes an arrow position sets m_Arrow. The pivot, 3D-arrow and attach fields are
 * not set by any constructor, so they keep their defaults unless assigned afterwards.
 */
using UnityEngine;

public class MPTutorialStep
{
	public enum ArrowDirection
	{
		North,
		South,
		West,
		East,
	};
	
	public enum TutorialAction
	{
		Next,
		OpenStore,
		WaitForFiveSeconds,
		BuySniperTower,
		Ok,
		TapScreen,
		PlaceSniperTower,
		UpgradeSniperTower,
		LoadSquadSelect,
		FinishSniperTower,
		OpenRaid,
		ConfirmRaid,
		LoadEditMode,
		OpenStore2,
		LoadResults,
		RaidResult,
		LoadRaid,
		BuyHarvester,
		InputUserName,
		SelectTM,
		UpgradeTM,
		ConfirmUpgradeTM,
	};
	
	/// <summary>
	/// Stays null for steps built with a constructor that takes no text.
	/// </summary>
	public string						m_PopupText;
	public bool							usePanel 			=	true;
	public bool							m_bButton			=	false;
	public bool							m_Arrow				=	false;
	public ArrowDirection				m_ArrowDir;
	public TutorialAction				m_Action;
	public Vector3						m_PanelPos			=	Vector3.zero;
	public UIWidget.Pivot				pivot				=	UIWidget.Pivot.Center;
	public Vector3						m_ArrowPos;
	
	public bool							use3DArrow			=	false;
	public string						GameObjectToAttachName;
	public string						GameObjectAttachName;
	public bool							isGoingToAttach		=	false;
	
	public MPTutorialStep(string popupText, TutorialAction action, bool isPanel = true)
	{
		m_PanelPos = Vector3.zero;
		usePanel = isPanel;
		// Only Next and Ok mark the step as having a button.
		if( action == TutorialAction.Next || action == TutorialAction.Ok)
		{
			m_bButton = true;
		}
		m_PopupText = popupText;
		m_Action = action;
	}
	
	public MPTutorialStep(string popupText, TutorialAction action, Vector3 arrowPos, ArrowDirection dir, bool isPanel = true)
	{
		m_PanelPos = Vector3.zero;
		usePanel = isPanel;
		if( action == TutorialAction.Next || action == TutorialAction.Ok)
		{
			m_bButton = true;
		}
		m_Arrow = true;
		m_ArrowDir = dir;
		m_PopupText = popupText;
		m_Action = action;
		m_ArrowPos = arrowPos;
	}
	
	//constructor without message
	public MPTutorialStep(TutorialAction action, bool isPanel = true)
	{
		// No popup text is set, so m_PopupText stays null.
		m_PanelPos = Vector3.zero;
		
		usePanel = isPanel;
		if( action == TutorialAction.Next || action == TutorialAction.Ok)
		{
			m_bButton = true;
		}
		m_Action = action;
	}
	
	public MPTutorialStep(TutorialAction action, Vector3 arrowPos, ArrowDirection dir, bool isPanel = true)
	{
		m_PanelPos = Vector3.zero;
		usePanel = isPanel;
		if( action == TutorialAction.Next || action == TutorialAction.Ok)
		{
			m_bButton = true;
		}
		m_ArrowDir = dir;
		m_Arrow = true;
		m_ArrowPos = arrowPos;
		m_Action = action;
	}
	
	//constructor with panel positions
	
	public MPTutorialStep(string popupText, TutorialAction action, Vector3 arrowPos, ArrowDirection dir, Vector3 panelPos, bool isPanel = true)
	{
		// This is the only constructor that takes the panel position from the caller; the others
		// set it to Vector3.zero.
		usePanel = isPanel;
		if( action == TutorialAction.Next || action == TutorialAction.Ok)
		{
			m_bButton = true;
		}
		m_PanelPos = panelPos;
		m_Arrow = true;
		m_ArrowDir = dir;
		m_PopupText = popupText;
		m_Action = action;
		m_ArrowPos = arrowPos;
	}
};
