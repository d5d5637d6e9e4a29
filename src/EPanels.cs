// The panel indices that XMainPanelOperator.SetupPanelIndex gives the panels.
public enum EPanels
{
	NONEPanel = 0,
	LogoPanel = 1,
	LoadingPanel = 2,
	LoginPanel = 3,
	LobbyPanel = 4,
	BattlePanel = 5
}
