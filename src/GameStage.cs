// XStageManager indexes its stage list by (int)stage: the stages first, DEFAULT_STAGE (none) last.
public enum GameStage
{
	LOGIN_STAGE = 0,
	LOBBY_STAGE,
	BATTLE_STAGE,
	DEFAULT_STAGE
}
