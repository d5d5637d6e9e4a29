/*
 * End-of-battle result window built on a UIPanel. Show(true) disables the game pad, brings the
 * panel in and clears the labels. When the panel's bring-in transition ends, a coroutine reveals
 * one statistic every half second from the battle's game result, then adds the total score to the
 * HUD and animates the bonus label. That label finishing its transition stops the first coroutine
 * and starts the second, which switches to page two and updates best and last score in common
 * data. Labels and pages are found by child name in Awake.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class XGameResultWindow : MonoBehaviour {
	public delegate void ShowWindowHandler();
    /// <summary>
    /// Raised at the start of Show(true), before the panel is brought in.
    /// </summary>
    public event ShowWindowHandler m_showWindowEvent;
	
	private SpriteText	_m_Bonus;
	private SpriteText	_m_Skill;
	private SpriteText _m_maxCombo;
	private SpriteText _m_money;
	private SpriteText	_m_totalKill;
	private SpriteText _m_time;
	private SpriteText _m_scoreBest;
	private SpriteText _m_scoreLast;
	private SpriteText _m_score;
	
	private UIPanel _m_Page1;
	private UIPanel _m_Page2;
	
	private UIPanel _m_Panel;
	private bool _m_isWindowShow = false;
	
	/// <summary>
	/// Step counter for ShowResultPage1: 0 to 5 reveal items in order, and 6 or more just idles.
	/// </summary>
	private int _m_showOlder;
	
	public bool isWindowShow
	{
		get { return _m_isWindowShow; }
	}
	
	
	public void Show(bool enable)
	{
		if(enable)
		{
			if(_m_Panel != null)
			{
				if(m_showWindowEvent != null)
				{
					m_showWindowEvent();
				}
				XBattleRoot.instance.playerController.enableGamePad = false;
				_m_Panel.BringIn();
				// The temporary delegate starts the reveal only after the bring-in transition
				// finishes.
				_m_Panel.AddTempTransitionDelegate(ResultWindowPanelFinish);
				_m_isWindowShow = true;
				ClearResult();
				_m_Page1.BringIn();
				_m_Page2.Dismiss();
			}
		}
		else
		{
			
			if(_m_Panel != null)
			{
				XBattleRoot.instance.playerController.enableGamePad = true;
				_m_Panel.Dismiss();
				_m_isWindowShow = false;
			}
		}
	}
	
	
	
	protected void Awake () {
		_m_Panel = GetComponent<UIPanel>();
		this.enabled = false;
		
		// Labels are matched by exact GameObject name; unmatched ones stay null and are skipped by
		// later null checks.
		SpriteText[] texts = gameObject.GetComponentsInChildren<SpriteText>();
		foreach(SpriteText text in texts){
			if( text.name == "Result_Bonus"){
				_m_Bonus = text;
				text.Text = string.Empty;
			}
			else if( text.name == "Result_Kill"){
				_m_totalKill = text;
				text.Text = string.Empty;
			}
			else if( text.name == "Result_MaxCombo"){
				_m_maxCombo = text;
				text.Text = string.Empty;
			}
			else if( text.name == "Result_Money"){
				_m_money = text;
				text.Text = string.Empty;
			}
			else if( text.name == "Result_Skill"){
				_m_Skill = text;
				text.Text = string.Empty;
			}
			else if( text.name == "Result_Time"){
				_m_time = text;
				text.Text = string.Empty;
			}
			else if( text.name == "Result_Score"){
				_m_score= text;
				text.Text = string.Empty;
			}
			else if( text.name == "Result_BestScore"){
				_m_scoreBest = text;
				text.Text = string.Empty;
			}
			else if( text.name == "Result_LastScore"){
				_m_scoreLast = text;
				text.Text = string.Empty;
			}
		}
		
		UIPanel[] panels = gameObject.GetComponentsInChildren<UIPanel>();
		foreach(UIPanel panel in panels)
		{
			if(panel.name == "ResultPage1")
			{
				_m_Page1 = panel;
			}
			else if(panel.name == "ResultPage2")
			{
				_m_Page2 = panel;
			}
		}
	}
	
	private void ClearResult()
	{
		// Resetting the step counter lets the reveal start again from the first item.
		_m_showOlder = 0;
		if(_m_Bonus != null)
		{
			_m_Bonus.Text = string.Empty;
		}
		if(_m_Skill  != null)
		{
			_m_Skill.Text = string.Empty;
		}
		if(_m_maxCombo != null)
		{
			_m_maxCombo.Text = string.Empty;
		}
		if(_m_money != null)
		{
			_m_money.Text = string.Empty;
		}
		if(_m_totalKill != null)
		{
			_m_totalKill.Text = string.Empty;
		}
		if(_m_time != null)
		{
			_m_time.Text = string.Empty;
		}
		if(_m_score != null)
		{
			_m_score.Text = string.Empty;
		}
	}
	
	private void BackToLobby()
	{
		Show(false);
		XMain.instance.stageMaanger.stage = GameStage.LOGIN_STAGE;
	}
	
	private void Feedback()
	{
		Show(false);
		Application.OpenURL("https://docs.google.com/spreadsheet/viewform?formkey=FEEDBACK_FORM_KEY#gid=0");
		XMain.instance.stageMaanger.stage = GameStage.LOGIN_STAGE;
	}
	
	private void ResultWindowPanelFinish(UIPanelBase panel, EZTransition transition)
	{
		// Only the bring-in transition of the panel named GameResultWindow starts the reveal.
		if(panel.name == "GameResultWindow" && transition.name == "Bring In Forward")
		{
			// Started by name so that StopCoroutine by the same name can end it.
			StartCoroutine("ShowResultPage1");
		}
	}
	
	private IEnumerator ShowResultPage1()
	{
		while(true)
		{
			// Once all six steps are done, the loop yields every frame until ResultPage1Finish
			// stops it.
			if(_m_showOlder<6)
			{
				XGameResult r = XBattleRoot.instance.gameRuleManager.m_gameResult;
				switch(_m_showOlder)
				{
				case 0:
					if(_m_maxCombo != null)
					{
						_m_maxCombo.Text = r.maxCombos.ToString();
					}
					break;
				case 1:
					if(_m_time != null)
					{
						_m_time.Text = r.totalTimeFormat;
					}
					break;
				case 2:
					if(_m_totalKill != null)
					{
						_m_totalKill.Text = r.totalKill.ToString();
					}
					break;
				case 3:
					if(_m_money != null)
					{
						_m_money.Text = r.money.ToString();
					}
					break;
				case 4:
					if(_m_Skill != null)
					{
						_m_Skill.Text = r.totalUsedSkill.ToString();
					}
					break;
				case 5:
					// Adds the total score to the HUD score once, in step 5; ShowResultPage2 later
					// reads that sum.
					XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud.score+=r.GetTotalScore();
					if(_m_Bonus != null)
					{
						_m_Bonus.Text = r.GetTotalScore().ToString();
						// Expects the bonus label to carry a UIPanel, whose finished bring-in
						// triggers page two.
						UIPanel panel = _m_Bonus.GetComponent<UIPanel>();
						panel.BringIn();
						panel.AddTempTransitionDelegate(ResultPage1Finish);
					}
					break;
				}
				
				_m_showOlder++;
				yield return new WaitForSeconds(0.5f);
				
			}
			else
			{
				yield return null;
			}
		}
	}
	
	private void ResultPage1Finish(UIPanelBase panel, EZTransition transition)
	{
		if(panel.name == "Result_Bonus" && transition.name == "Bring In Forward")
		{
			StopCoroutine("ShowResultPage1");
			StartCoroutine("ShowResultPage2");
		}
	}
	
	private IEnumerator ShowResultPage2()
	{
		yield return new WaitForSeconds(1f);
		_m_Page1.Dismiss();
		
		if(_m_score != null)
		{
			int score = XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud.score;
			_m_score.Text = score.ToString();
			int bestScore = XMain.instance.commonData.bestScore;
			// bestScore becomes the larger of the stored best and this score, e.g. a best of 800
			// and a score of 950 give 950.
			if(score > bestScore)
			{
				bestScore = score;
			}
			XMain.instance.commonData.bestScore = bestScore;
			if(_m_scoreBest != null)
			{
				_m_scoreBest.Text = bestScore.ToString();
			}
			if(_m_scoreLast != null)
			{
				// The last-score label shows the previous run before lastScore is overwritten with
				// the current score.
				_m_scoreLast.Text = XMain.instance.commonData.lastScore.ToString();
			}
			XMain.instance.commonData.lastScore = score;
		}
		
		_m_Page2.BringIn();
		yield return null;
	}
}
