/*
 * Displays one leaderboard row. Init stores the row data and attaches the row to the scrolling
 * panel so dragging the row scrolls the list. UpdateHighScore copies the text and colours onto the
 * sprite and labels.
 */
using UnityEngine; 


public class GUI_HighScoreWindow : MonoBehaviour 
{
	public UIDragPanelContents scrptDragPanelContent;
	
	private AdditionnalCollection.HighScore scrptHighScore;
	
	public UILabel lblName;
	public UILabel lblScore;
	public UILabel lblRank;
	
	public UISprite sprtBg;
	
	public void Init(UIDraggablePanel _scrptDraggablePanel, AdditionnalCollection.HighScore _scrptHighScore)
	{
		this.scrptHighScore = _scrptHighScore;
		this.scrptDragPanelContent.draggablePanel = _scrptDraggablePanel;
		UpdateHighScore();
	}
	public void UpdateHighScore()
	{
		sprtBg.color = scrptHighScore.bgColor;
		
		lblName.text = scrptHighScore.sName;
		// Score and unit are joined with a space; the separator row's empty unit leaves only a
		// trailing space.
		lblScore.text = scrptHighScore.sScore + " " + scrptHighScore.sScoreType;
		lblRank.text = scrptHighScore.sRank;
		
		lblName.color = scrptHighScore.labelColor;
		lblScore.color = scrptHighScore.labelColor;
		lblRank.color = scrptHighScore.labelColor;
		
	}
	
	
	
	
	
	
}
